/*
 * Represents a timer-type sensor stored as a Sensors row, where ParentID holds a monitoring
 * camera's CameraID. GetTimerSensors loads a camera's timers in OrderOnParent order, building each
 * one with ReadSensorProperties. CreateTimerSensor inserts a new row and returns an object built
 * with the new row id. UpdateParent moves an existing row to another camera. FindParentID joins
 * these steps by turning a camera item's guid into the CameraID stored as ParentID.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using QUAVIREX.Common;

namespace Hierarchy
{
    public class TimerSensor : SensorBase
    {
        #region Public Constructors

        /// <summary>
        /// Uses the class-wide order value of -1, the same value CreateTimerSensor stores. The
        /// connected and monitoring flags start true without any database read.
        /// </summary>
        public TimerSensor(string name, string description, int id, Guid guid, IItem parent)
            : base(name, description, id, guid, parent, _defaultOrderOnParent, enSensorType.TimerSensor)
        {
            _type = enItemType.TimerSensor;
            
            SensorConnected = true;
            SensorMonitoring = true;
        }

        #endregion Public Constructors

        #region Public Properties

        public override int ImageIndex => 34;

        public object TimerModel { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Looks up destination's Id, as guid text, in MonitoringCameras and returns that row's
        /// CameraID, or -1 when no row matches. Only the first match is read. conn must already be
        /// open, and it is left open for the caller.
        /// </summary>
        public static int FindParentID(SQLiteConnection conn, IItem destination)
        {
            int parentID = -1;

            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MonitoringCameras WHERE Guid = '" + destination.Id.ToString() + "'", conn))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    if (reader.HasRows == true)
                    {
                        parentID = Int32.Parse(reader["CameraID"].ToString());
                    }
                }
            }

            return parentID;
        }

        /// <summary>
        /// Returns an empty list when parent is null or not a MonitoringCamera. Rows are matched on
        /// the camera's TableId and the timer sensor type. After a SQLite error, the sensors read
        /// before the failure are still returned.
        /// </summary>
        public static List<TimerSensor> GetTimerSensors(IItem parent)
        {
            var retVal = new List<TimerSensor>();
            MonitoringCamera monCam = null;
            if (parent is MonitoringCamera)
            {
                monCam = parent as MonitoringCamera;
            }

            if (monCam == null)
            {
                return retVal;
            }

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(String.Format("SELECT * FROM Sensors WHERE ParentID = {0} AND SensorType = {1} ORDER BY OrderOnParent", monCam.TableId, (int)enSensorType.TimerSensor), conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            {
                                while (reader.Read())
                                {
                                    // Each sensor gets the camera found again through its ParentID
                                    // by ReadSensorProperties, not the parent object passed in.
                                    TimerSensor sensor = ReadSensorProperties(reader, parent.DatabaseID);
                                    retVal.Add(sensor);
                                }
                            }
                        }
                    }
                }
            }
            catch (SQLiteException)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Returns null unless parent is a non-null MonitoringCamera item, and also when the insert
        /// fails. If the camera's guid has no MonitoringCameras row, -1 from FindParentID is stored
        /// as ParentID.
        /// </summary>
        public static TimerSensor CreateTimerSensor(IItem parent, string sensorName, string sensorDesc, Guid sensorGuid, Guid referenceSensorGuid, byte[] referenceSensor)
        {
            if (parent == null || parent.Type != enItemType.MonitoringCamera)
            {
                return null;
            }

            TimerSensor retVal = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                int parentID = FindParentID(conn, parent);

                string query = string.Format("SELECT * FROM Sensors WHERE ParentID IS {0} AND SensorType IS {1}", parentID, (int)enSensorType.TimerSensor);
                List<string> currentNames = new List<string>();

                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        {
                            while (reader.Read())
                            {
                                string name = reader["Name"].ToString();
                                currentNames.Add(name);
                            }
                        }
                    }
                }

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // The type, both guids, the parent id and the order are formatted into the SQL
                    // text, while name, description and the reference blob are bound as
                    // parameters. A null name or description is stored as empty text, but the
                    // returned object keeps the values as they were passed.
                    cmd.CommandText = "INSERT INTO Sensors(Name, Description, SensorType, Guid, ParentID, ReferenceSensorID, ReferenceSensor, OrderOnParent)" +
                        String.Format("VALUES (@Name, @Desc, {0}, '{1:D}', {2}, '{3:D}', @ReferenceSensor, {4})",
                            (int)enSensorType.TimerSensor, sensorGuid, parentID, referenceSensorGuid, _defaultOrderOnParent);
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Name", sensorName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@Desc", sensorDesc ?? string.Empty);
                    cmd.Parameters.AddWithValue("@ReferenceSensor", referenceSensor);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        // LastInsertRowId on this same connection is the new row's SensorID. It is
                        // cast to int, so an id above int.MaxValue would not fit.
                        long id = conn.LastInsertRowId;

                        retVal = new TimerSensor(sensorName, sensorDesc, (int)id, sensorGuid, parent) { ReferenceSensorID = referenceSensorGuid, ReferenceSensor = referenceSensor };
                    }
                    catch (SQLiteException x)
                    {
                        string err = x.ToString();
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds a timer from the current reader row. The parent camera is looked up by ParentID,
        /// and the parse calls throw on NULL or malformed columns. A NULL ReferenceSensor maps to
        /// null.
        /// </summary>
        public static TimerSensor ReadSensorProperties(SQLiteDataReader reader, int dbID)
        {
            MonitoringCamera parent = MonitoringCamera.FindFromCameraId(Int32.Parse(reader["ParentID"].ToString()), dbID);
            Guid id = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorage"])) == true ? Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorage"]));
            MeasurementLocation dataStorage = MeasurementLocation.FindFromId(id, dbID);

            TimerSensor sensor = new TimerSensor(string.Format("{0}", reader["Name"]), string.Format("{0}", reader["Description"]), Int32.Parse(string.Format("{0}", reader["SensorID"])),
                Guid.Parse(string.Format("{0}", reader["Guid"])), parent)
            { ReferenceSensorID = Guid.Parse(string.Format("{0}", reader["ReferenceSensorID"])), ReferenceSensor = reader["ReferenceSensor"] as byte[], Measurements = string.Format("{0}", reader["Measurements"]), MeasurementLocationForDataStorage = dataStorage };

            return sensor;
        }

        /// <summary>
        /// Points this sensor's row at the camera whose guid matches parent; -1 is written when
        /// none matches. Only the database row changes, and this object's in-memory parent stays as
        /// it was.
        /// </summary>
        public void UpdateParent(IItem parent)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                int parentID = FindParentID(conn, parent);
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE Sensors SET ParentID = @ParentID WHERE SensorId = @Id";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@ParentID", parentID);
                    cmd.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException x)
                    {
                        string err = x.ToString();
                    }
                }
            }
        }

        #endregion Public Methods

        #region Private Fields

        /// <summary>
        /// Order value shared by every timer sensor; it is used both in the constructor and in each
        /// inserted row.
        /// </summary>
        private static int _defaultOrderOnParent = -1;

        #endregion Private Fields
    }
}
