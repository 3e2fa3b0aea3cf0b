/*
 * Holds the shared state of a hierarchy sensor and keeps it in step with one row of the Sensors
 * table. Refresh copies that row's columns into the properties. Update writes the properties back,
 * and Delete removes the row. Each of these opens its own SQLite connection from the database id
 * given at construction. Refresh picks its storage-location columns by SensorType: virtual sensors
 * read DataStorageX and DataStorageY, and every other type reads DataStorage. A static query
 * returns per-row measurement text and parsed guids without building sensor objects. Measurement
 * describes one measured quantity with a frequency band and units.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data.SQLite;
using QUAVIREX.Common;

namespace Hierarchy
{
    public abstract class SensorBase : HierarchyBase
    {
        /// <summary>
        /// parent must not be null, because its DatabaseID is read in the base call before the body
        /// runs. The id goes to the base and is also kept in SensorID, which Refresh uses as its
        /// row key.
        /// </summary>
        protected SensorBase(string name, string description, int id, Guid guid, IItem parent, int orderOnParent, enSensorType sensorType)
            : base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
        {
            SensorID = id;
            SensorType = sensorType;

            // Starts as an empty list rather than null, so callers can add trigger measurements
            // straight away.
            TriggerMeasurements = new List<Measurement>();
        }

        public bool SensorConnected { get; set; }

        public bool SensorMonitoring { get; set; }

        public int SensorID { get; set; }

        public enSensorType SensorType { get; }

        public string SerialNumber { get; set; }

        public string ManufacturerID { get; set; }

        public Guid ReferenceSensorID { get; set; }

        public byte[] ReferenceSensor { get; set; }

        /// <summary>
        /// Raw text of the Measurements column, stored and read back unchanged;
        /// GetMeasurementsCSVAndLocationGuids returns it under the name csv.
        /// </summary>
        public string Measurements { get; set; }

        /// <summary>
        /// Storage location matched to the DataStorage column; Refresh sets it only for sensors
        /// whose type is not VirtualSensor.
        /// </summary>
        public MeasurementLocation MeasurementLocationForDataStorage { get; set; }

        /// <summary>
        /// Paired with MeasurementLocationForDataStorageY for virtual sensors; Refresh sets both
        /// only when SensorType is VirtualSensor and leaves them as they were otherwise.
        /// </summary>
        public MeasurementLocation MeasurementLocationForDataStorageX { get; set; }

        public MeasurementLocation MeasurementLocationForDataStorageY { get; set; }

        public bool Deleted { get; set; }

        public List<Measurement> TriggerMeasurements { get; set; }

        #region Public Methods

        /// <summary>
        /// Only a cut is acted on; any other cut/copy type changes nothing and returns null.
        /// </summary>
        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            if (type == enCutCopyType.Cut)
            {
                Move(destination);
                return this;
            }
            return null;
        }

        /// <summary>
        /// Removes only this sensor's own row, matched on the base id; no other table or row is
        /// touched.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "DELETE FROM Sensors WHERE SensorID = @Id";
                    cmd.Prepare();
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

        public override List<IItem> GetChildren()
        {
            return null;
        }

        public override void Refresh()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(String.Format("SELECT * FROM Sensors WHERE SensorID = {0}", SensorID), conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // Read is called once, so only the first matching row is used. When no
                            // row matches, HasRows is false and every property keeps its current
                            // value.
                            reader.Read();
                            if (reader.HasRows == true)
                            {
                                Name = reader["Name"].ToString();
                                Description = reader["Description"].ToString();
                                // Guid.Parse throws FormatException when the column is NULL or not
                                // a valid guid; only SQLiteException is caught below, so that
                                // exception reaches the caller.
                                ReferenceSensorID = Guid.Parse(string.Format("{0}", reader["ReferenceSensorID"]));
                                // A NULL blob comes back as DBNull, which is read as a null
                                // array.
                                ReferenceSensor = reader["ReferenceSensor"] as byte[];
                                Measurements = string.Format("{0}", reader["Measurements"]);
                                if (SensorType == enSensorType.VirtualSensor)
                                {
                                    // string.Format turns a NULL column into empty text, so NULL
                                    // and empty both reach FindFromId as Guid.Empty instead of
                                    // being parsed; any other text must be a valid guid.
                                    Guid id = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorageX"])) == true ? Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorageX"]));
                                    MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(id, this._dbID);

                                    Guid idY = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorageY"])) == true ? Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorageY"]));
                                    MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(idY, this._dbID);
                                }
                                else
                                {
                                    Guid id = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorage"])) == true ? Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorage"]));
                                    MeasurementLocationForDataStorage = MeasurementLocation.FindFromId(id, this._dbID);
                                }
                            }
                        }
                    }
                }
            }
            catch (SQLiteException)
            {
            }
        }

        /// <summary>
        /// Writes every property to the row whose SensorId matches the base id. All three storage
        /// columns are written whatever the sensor type. A null location is stored as empty text,
        /// which Refresh then reads back as Guid.Empty.
        /// </summary>
        public override void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE Sensors SET Name = @Name, Description = @Desc, " +
                        "SensorType = @SensorType, SerialNumber = @SerialNumber, ManufacturerID = @ManufID, Guid = @Guid, " +
                        "ReferenceSensorID = @ReferenceSensorID, ReferenceSensor = @ReferenceSensor, Measurements = @Measurements, " +
                        "DataStorage = @DataStorage, DataStorageX = @DataStorageX, DataStorageY = @DataStorageY, OrderOnParent = @Order WHERE SensorId = @Id";

                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Name", _name);
                    cmd.Parameters.AddWithValue("@Desc", _description);
                    cmd.Parameters.AddWithValue("@SensorType", SensorType);
                    cmd.Parameters.AddWithValue("@SerialNumber", SerialNumber);
                    cmd.Parameters.AddWithValue("@ManufID", ManufacturerID);
                    cmd.Parameters.AddWithValue("@Guid", _guid.ToString());
                    // The D format writes the hex digits in hyphenated 8-4-4-4-12 groups, a form
                    // that Guid.Parse in Refresh accepts.
                    cmd.Parameters.AddWithValue("@ReferenceSensorID", string.Format("{0:D}", ReferenceSensorID));
                    cmd.Parameters.AddWithValue("@ReferenceSensor", ReferenceSensor);
                    cmd.Parameters.AddWithValue("@Measurements", Measurements);

                    if (MeasurementLocationForDataStorage != null)
                    {
                        cmd.Parameters.AddWithValue("@DataStorage", MeasurementLocationForDataStorage.Id.ToString());
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DataStorage", string.Empty);
                    }

                    if (MeasurementLocationForDataStorageX != null)
                    {
                        cmd.Parameters.AddWithValue("@DataStorageX", MeasurementLocationForDataStorageX.Id.ToString());
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DataStorageX", string.Empty);
                    }

                    if (MeasurementLocationForDataStorageY != null)
                    {
                        cmd.Parameters.AddWithValue("@DataStorageY", MeasurementLocationForDataStorageY.Id.ToString());
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DataStorageY", string.Empty);
                    }

                    cmd.Parameters.AddWithValue("@Order", _orderOnParent);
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

        /// <summary>
        /// Reads every Sensors row in database dbID, across all parents and types, and returns one
        /// tuple per row. Each tuple holds the reference sensor guid, the Measurements text, the
        /// DataStorageX guid and the DataStorageY guid. The DataStorage column is not read. On a
        /// SQLite error, the tuples gathered before the failure are returned.
        /// </summary>
        public static List<(Guid, string, Guid, Guid)> GetMeasurementsCSVAndLocationGuids(int dbID)
        {
            var retVal = new List<(Guid, string, Guid, Guid)>();
                       
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(@"SELECT * FROM Sensors", conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A NULL column gives empty text here rather than throwing.
                                var csv = reader["Measurements"].ToString();

                                // TryParse leaves the guid at Guid.Empty when the text is NULL,
                                // empty or malformed, so a bad value never stops the loop.
                                Guid.TryParse(reader["ReferenceSensorID"].ToString(), out Guid referenceSensorGuid);
                                Guid.TryParse(reader["DataStorageX"].ToString(), out Guid dataStorageGuid);
                                Guid.TryParse(reader["DataStorageY"].ToString(), out Guid dataStorageGuidY);

                                retVal.Add((referenceSensorGuid, csv, dataStorageGuid, dataStorageGuidY));
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException ex)
            {
                string err = ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Returns only Name, so any list or tree that shows the object through ToString shows the
        /// sensor's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion Public Methods

        #region Protected Methods

        protected void Move(IItem destination)
        {
            throw new NotImplementedException("SensorBase.Move(" + destination.Name + ") not yet implemented!");
        }

        #endregion Protected Methods
    }

    /// <summary>
    /// Describes one measured quantity. Every value set by the constructor is read-only afterwards,
    /// and Orientation is the only settable property.
    /// </summary>
    public class Measurement
    {
        #region Public Constructors

        public Measurement(Guid id, string name, enCalculationType measurementType,
            double low, double high, string units)
        {
            Id = id;
            Name = name;
            MeasurementType = measurementType;
            // The band limits are stored as given; the constructor does not check that low is
            // below high.
            FrequencyLow = low;
            FrequencyHigh = high;
            Units = units;
        }

        #endregion Public Constructors

        #region Public Properties

        public Guid Id { get; }

        public string Name { get; }

        public enCalculationType MeasurementType { get; }

        public double FrequencyLow { get; }

        public double FrequencyHigh { get; }

        public string Units { get; }

        public ROIOrientation Orientation { get; set; }

        #endregion Public Properties
    }
}
