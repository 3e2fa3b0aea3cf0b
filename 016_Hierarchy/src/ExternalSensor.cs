/*
 * Represents sensors attached to a monitoring device and converts between Sensors table rows and
 * objects. Static methods open their own SQLite connection from the parent's database ID and run a
 * query. Each row is turned into ExternalSensorProperties through ReadSensorProperties, and an
 * ExternalSensor is built from those values, with the linked measurement location looked up
 * separately. GetTachSensor and GetNonTachSensors filter the list from GetExternalSensors, and
 * CreateExternalSensor inserts a row after picking a name unique among the parent's sensors.
 * Instance methods change the stored measurement-location link, and ImageIndex picks an image
 * number from the sensor type and the connected and monitoring flags.
 */
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Hierarchy
{
    public class ExternalSensor : SensorBase, IStatusViewItem
    {
        /// <summary>
        /// Both status flags start false, so a newly built sensor reports a disconnected image
        /// until a caller sets them. The item type is always ExternalSensor, whatever sensorType is
        /// passed.
        /// </summary>
        public ExternalSensor(string name, string description, int id, Guid guid, IItem parent, int orderOnParent,
            string serialNumber, string manufacturerId,
            enSensorType sensorType)
            : base(name, description, id, guid, parent, orderOnParent, sensorType)
        {
            _type = enItemType.ExternalSensor;
            SerialNumber = serialNumber;
            ManufacturerID = manufacturerId;

            SensorConnected = false;
            SensorMonitoring = false;

            _displayName = name;
        }

        /// <summary>
        /// Tachometers use 49, 50 and 51, and every other type uses 36, 37 and 44. For example, a
        /// connected tachometer that is not monitoring gives 49, and a disconnected sensor gives 50
        /// or 37 whatever the monitoring flag says.
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                if (SensorType == enSensorType.Tachometer)
                {
                    if (SensorConnected)
                    {
                        return SensorMonitoring ? 51 : 49;
                    }
                    else
                    {
                        return 50;
                    }
                }
                else
                {
                    if (SensorConnected)
                    {
                        return SensorMonitoring ? 44 : 36;
                    }
                    else
                    {
                        return 37;
                    }
                }
            }
        }

        /// <summary>
        /// None of the loading methods here fill SubType, Units, Sensitivity or Offset. SubType is
        /// set only on the object that CreateExternalSensor returns.
        /// </summary>
        public SensorSubType SubType { get; set; }
        public string Units { get; set; }
        public double Sensitivity { get; set; }
        public double Offset { get; set; }

        /// <summary>
        /// Returns the first tachometer in OrderOnParent order, or null when the device has no
        /// external sensors or none of them is a tachometer.
        /// </summary>
        public static ExternalSensor GetTachSensor(IItem parent)
        {
            var sensors = GetExternalSensors(parent);

            if (sensors == null || sensors.Count == 0)
            {
                return null;
            }

            foreach (ExternalSensor sensor in sensors)
            {
                if (sensor.SensorType == enSensorType.Tachometer)
                {
                    return sensor;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when GetExternalSensors finds nothing, but an empty list when every sensor
        /// found is a tachometer, so callers must handle both. For example, no rows give null,
        /// while two tachometers and nothing else give an empty list.
        /// </summary>
        public static List<ExternalSensor> GetNonTachSensors(IItem parent)
        {
            var sensors = GetExternalSensors(parent);

            if (sensors == null || sensors.Count == 0)
            {
                return null;
            }

            var nontachSensors = new List<ExternalSensor>();

            foreach (ExternalSensor sensor in sensors)
            {
                if (sensor.SensorType != enSensorType.Tachometer)
                {
                    nontachSensors.Add(sensor);
                }
            }

            return nontachSensors;
        }

        /// <summary>
        /// Returns an empty list, not null, when parent is not a MonitoringDevice. Otherwise it
        /// reads the device's rows whose SensorType is above ClipOn, in OrderOnParent order, gives
        /// every sensor the passed item as parent, and drops the three types tested below.
        /// </summary>
        public static List<ExternalSensor> GetExternalSensors(IItem parent)
        {
            var sensors = new List<ExternalSensor>();

            MonitoringDevice monitoringDevice = null;

            if (parent is MonitoringDevice)
            {
                monitoringDevice = parent as MonitoringDevice;
            }

            if (monitoringDevice == null)
            {
                return sensors;
            }

            // Only SQLiteException is caught: on that error the sensors built so far are returned,
            // while a FormatException from ReadSensorProperties reaches the caller.
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(string.Format("SELECT * FROM Sensors " +
                                                                     "WHERE ParentID IS {0} AND SensorType > {1} " +
                                                                     "ORDER BY OrderOnParent",
                                                                     monitoringDevice.TableId, (int)enSensorType.ClipOn), conn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ExternalSensorProperties sensorProperties = ReadSensorProperties(reader);

                                // These three types pass the SQL filter but are left out of the
                                // result. GetUnassignedSensors drops only the first two and keeps
                                // ProcessTemperature.
                                if (sensorProperties.SensorType == enSensorType.Current4To20mA ||
                                    sensorProperties.SensorType == enSensorType.ShockPulse ||
                                    sensorProperties.SensorType == enSensorType.ProcessTemperature)
                                {
                                    continue;
                                }

                                // MeasurementLocation.FindFromId runs once per row with the row's
                                // DataStorage Guid, which is Guid.Empty when that column is NULL
                                // or empty.
                                var sensor = new ExternalSensor(sensorProperties.Name, sensorProperties.Desc, sensorProperties.SensorID, sensorProperties.Guid, parent, sensorProperties.OrderOnParent,
                                                                sensorProperties.SerialNumber, sensorProperties.ManufacturerID, sensorProperties.SensorType)
                                {
                                    ReferenceSensorID = sensorProperties.ReferenceSensorID,
                                    ReferenceSensor = sensorProperties.ReferenceSensor,
                                    Measurements = sensorProperties.Measurements,
                                    MeasurementLocationForDataStorage = MeasurementLocation.FindFromId(sensorProperties.DataStorage, parent.DatabaseID)
                                };

                                sensors.Add(sensor);
                            }
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            {
                ex.ToString();
            }

            return sensors;
        }

        /// <summary>
        /// Works like GetExternalSensors but matches ParentID with '=' and keeps ProcessTemperature
        /// sensors. When includeTachometerSensors is false it also drops tachometers in SQL, and at
        /// the end it removes each sensor referenced by one of the parent's external-sensor
        /// triggers.
        /// </summary>
        public static List<ExternalSensor> GetUnassignedSensors(IItem parent, bool includeTachometerSensors = true)
        {
            List<ExternalSensor> sensors = new List<ExternalSensor>();

            MonitoringDevice monitoringDevice = null;

            if (parent is MonitoringDevice)
            {
                monitoringDevice = parent as MonitoringDevice;
            }

            if (monitoringDevice == null)
            {
                return sensors;
            }

            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    // With the flag false, tachometers are excluded in the WHERE clause rather
                    // than after reading. For example, a device with one tachometer and two other
                    // sensors yields at most those two.
                    using (var cmd = new SQLiteCommand(includeTachometerSensors ? string.Format("SELECT * FROM Sensors " +
                                                                     "WHERE ParentID = {0} AND SensorType > {1} " +
                                                                     "ORDER BY OrderOnParent",
                                                                     monitoringDevice.TableId, (int)enSensorType.ClipOn) :
                                                                     string.Format("SELECT * FROM Sensors " +
                                                                     "WHERE ParentID = {0} AND SensorType > {1} AND SensorType != {2} " +
                                                                     "ORDER BY OrderOnParent",
                                                                     monitoringDevice.TableId, (int)enSensorType.ClipOn, Convert.ToInt32(enSensorType.Tachometer)), conn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ExternalSensorProperties sensorProperties = ReadSensorProperties(reader);

                                if (sensorProperties.SensorType == enSensorType.Current4To20mA ||
                                    sensorProperties.SensorType == enSensorType.ShockPulse)
                                {
                                    continue;
                                }

                                var sensor = new ExternalSensor(sensorProperties.Name, sensorProperties.Desc, sensorProperties.SensorID, sensorProperties.Guid, parent, sensorProperties.OrderOnParent,
                                                                sensorProperties.SerialNumber, sensorProperties.ManufacturerID, sensorProperties.SensorType)
                                {
                                    ReferenceSensorID = sensorProperties.ReferenceSensorID,
                                    ReferenceSensor = sensorProperties.ReferenceSensor,
                                    Measurements = sensorProperties.Measurements,
                                    MeasurementLocationForDataStorage = MeasurementLocation.FindFromId(sensorProperties.DataStorage, parent.DatabaseID)
                                };

                                sensors.Add(sensor);
                            }
                        }
                    }
                    // Remove Sensors that are currently assigned to triggers
                    List<int> externalTriggerIds = Trigger.GetExternalSensorTriggers(parent).ConvertAll(x => x.ReferenceSensorID);
                    // Sensors are matched by SensorID against each trigger's ReferenceSensorID. If
                    // the trigger lookup throws a SQLiteException, the catch below returns the
                    // list as it was before this filtering.
                    sensors = sensors.Where(x => !externalTriggerIds.Contains(x.SensorID)).ToList();
                }
            }
            catch (SQLiteException)
            {
            }

            return sensors;
        }

        /// <summary>
        /// Expects an already open connection. It returns the DeviceID of the MonitoringDevices row
        /// whose Guid text equals destination.Id, or -1 when no row matches, and reads only the
        /// first row.
        /// </summary>
        public static int FindParentID(SQLiteConnection conn, IItem destination)
        {
            int parentID = -1;
            using (var cmd = new SQLiteCommand("SELECT * FROM MonitoringDevices WHERE Guid = '" + destination.Id + "'", conn))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    if (reader.HasRows)
                    {
                        parentID = int.Parse(reader["DeviceID"].ToString());
                    }
                }
            }

            return parentID;
        }

        public static ExternalSensor CreateExternalSensor(IItem parent, string sensorName, string sensorDesc, Guid sensorGuid, string serialNumber, string manufacturerID,
                                                          enSensorType sensorType, SensorSubType subType, Guid referenceSensorGuid, byte[] referenceSensor, string measurements)
        {
            // Any parent that is not a monitoring device, or a null parent, makes the method
            // return null without opening the database.
            if (parent == null || parent.Type != enItemType.MonitoringDevice)
            {
                return null;
            }

            ExternalSensor externalSensor = null;

            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                // When the device row is missing this is -1, and the name query and the INSERT
                // below then use -1 as ParentID.
                int parentID = FindParentID(conn, parent);

                // Query unique name and unique order
                string query = string.Format("SELECT * FROM Sensors WHERE ParentID IS {0} AND " +
                                             "(SensorType <> {1} OR SensorType <> {2} OR SensorType <> {3})",
                                             parentID, (int)enSensorType.Undefined, (int)enSensorType.ClipOn, (int)enSensorType.Current4To20mA);

                var existingNames = new List<string>();

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string measName = reader["Name"].ToString();
                            existingNames.Add(measName);
                        }
                    }
                }

                // The names read above may change sensorName here. Their count also becomes the
                // new row's OrderOnParent, so with three rows read the new sensor gets order 3.
                sensorName = HierarchyBase.FindUniqueNameUnderParent(sensorName, 0, existingNames);
                int maxOrderOnParent = existingNames.Count;

                using (var cmd = new SQLiteCommand(conn))
                {
                    // Text fields are bound as parameters, with null turned into an empty string.
                    // Type, the two Guids in D format, parentID and order are formatted into the
                    // SQL text, and ReferenceSensor is bound as given.
                    cmd.CommandText = "INSERT INTO Sensors(Name, Description, SensorType, SerialNumber, ManufacturerID, Guid, ParentID, ReferenceSensorID, ReferenceSensor, Measurements, OrderOnParent)" +
                                      string.Format("VALUES (@Name, @Description, {0}, @SerialNumber, @ManufacturerID, '{1:D}', {2}, '{3:D}', @ReferenceSensor, @Measurements, {4})",
                                                    (int)sensorType, sensorGuid, parentID, referenceSensorGuid, maxOrderOnParent);
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Name", sensorName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@Description", sensorDesc ?? string.Empty);
                    cmd.Parameters.AddWithValue("@SerialNumber", serialNumber ?? string.Empty);
                    cmd.Parameters.AddWithValue("@ManufacturerID", manufacturerID ?? string.Empty);
                    cmd.Parameters.AddWithValue("@ReferenceSensor", referenceSensor);
                    cmd.Parameters.AddWithValue("@Measurements", measurements ?? string.Empty);

                    // Only the INSERT is guarded: a SQLiteException here leaves externalSensor
                    // null, while failures when opening the connection or reading names reach the
                    // caller.
                    try
                    {
                        cmd.ExecuteNonQuery();
                        // LastInsertRowId is the rowid from this INSERT on this connection and is
                        // cast to int to become the sensor's ID.
                        long id = conn.LastInsertRowId;

                        // The returned object carries SubType, which the INSERT has no column for,
                        // and has no data-storage location set.
                        externalSensor = new ExternalSensor(sensorName, sensorDesc, (int)id, sensorGuid,
                                                            parent, maxOrderOnParent, serialNumber, manufacturerID, sensorType)
                        {
                            SubType = subType,
                            ReferenceSensorID = referenceSensorGuid,
                            ReferenceSensor = referenceSensor,
                            Measurements = measurements
                        };
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }
            }

            return externalSensor;
        }

        /// <summary>
        /// Finds one sensor by its Guid and rebuilds its parent through
        /// MonitoringDevice.FindFromTableId using the row's ParentID. Returns null when no row
        /// matches or a SQLiteException occurs.
        /// </summary>
        public static ExternalSensor FindFromId(Guid key, int dbID)
        {
            ExternalSensor sensor = null;
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbID), true))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand("SELECT * FROM Sensors WHERE Guid = '" + key + "'", conn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            // Read is called once and HasRows is checked after it, so only the
                            // first matching row is used.
                            reader.Read();

                            if (reader.HasRows)
                            {
                                ExternalSensorProperties sensorProperties = ReadSensorProperties(reader);
                                MonitoringDevice monitoringDevice = MonitoringDevice.FindFromTableId(sensorProperties.ParentID, dbID);

                                sensor = new ExternalSensor(sensorProperties.Name, sensorProperties.Desc, sensorProperties.SensorID, sensorProperties.Guid,
                                                            monitoringDevice, sensorProperties.OrderOnParent, sensorProperties.SerialNumber, sensorProperties.ManufacturerID, sensorProperties.SensorType)
                                {
                                    ReferenceSensorID = sensorProperties.ReferenceSensorID,
                                    ReferenceSensor = sensorProperties.ReferenceSensor,
                                    Measurements = sensorProperties.Measurements,
                                    MeasurementLocationForDataStorage = MeasurementLocation.FindFromId(sensorProperties.DataStorage, dbID)
                                };
                            }
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            {
                ex.ToString();
            }

            return sensor;
        }

        /// <summary>
        /// Columns are parsed strictly: a NULL or malformed SensorID, Guid, OrderOnParent,
        /// SensorType, ReferenceSensorID or ParentID throws a FormatException, which callers do not
        /// catch. A NULL ReferenceSensor maps to null.
        /// </summary>
        public static ExternalSensorProperties ReadSensorProperties(SQLiteDataReader reader)
        {
            // string.Format turns a DBNull column into an empty string, so NULL text columns
            // become empty and a NULL or empty DataStorage becomes Guid.Empty. Enum.ToObject also
            // accepts numbers that match no named enSensorType member.
            return new ExternalSensorProperties
            {
                Name = string.Format("{0}", reader["Name"]),
                Desc = string.Format("{0}", reader["Description"]),
                SensorID = int.Parse(string.Format("{0}", reader["SensorID"])),
                Guid = Guid.Parse(string.Format("{0}", reader["Guid"])),
                OrderOnParent = int.Parse(reader["OrderOnParent"].ToString()),
                SerialNumber = string.Format("{0}", reader["SerialNumber"]),
                ManufacturerID = string.Format("{0}", reader["ManufacturerID"]),
                SensorType = (enSensorType)Enum.ToObject(typeof(enSensorType), int.Parse(string.Format("{0}", reader["SensorType"]))),
                ReferenceSensorID = Guid.Parse(string.Format("{0}", reader["ReferenceSensorID"])),
                ReferenceSensor = reader["ReferenceSensor"] as byte[],
                Measurements = string.Format("{0}", reader["Measurements"]),
                DataStorage = string.IsNullOrEmpty(string.Format("{0}", reader["DataStorage"])) ? Guid.Empty : Guid.Parse(string.Format("{0}", reader["DataStorage"])),
                ParentID = int.Parse(reader["ParentID"].ToString())
            };
        }

        /// <summary>
        /// The link is set on the object before Update is called.
        /// </summary>
        public void AssociateWithMeasLoc(MeasurementLocation assocMeasLoc)
        {
            MeasurementLocationForDataStorage = assocMeasLoc;
            Update();
        }

        /// <summary>
        /// Sets DataStorage to NULL for the row whose SensorId matches Id. The in-memory link is
        /// cleared and Update is called only after the UPDATE succeeds. Exceptions from either are
        /// caught and dropped, and a failed UPDATE leaves the link as it was.
        /// </summary>
        public void RemoveAssociation()
        {
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
            {
                conn.Open();

                using (var cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "UPDATE Sensors SET DataStorage = @DataStorage WHERE SensorId = @Id";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@DataStorage", DBNull.Value);
                    cmd.Parameters.AddWithValue("@Id", Id);

                    try
                    {
                        cmd.ExecuteNonQuery();
                        MeasurementLocationForDataStorage = null;
                        Update();
                    }
                    catch (SQLiteException)
                    {
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        #region IViewItem
        public bool SupportsParameters
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returned as the integer 1 rather than a bool; all three values here are the same
        /// constants for every external sensor.
        /// </summary>
        public int SupportsBlockData
        {
            get
            {
                return 1;
            }
        }

        public bool SupportsMP4
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// Set only in the constructor from its name argument; nothing in this class assigns it
        /// later, and DisplayName has no setter.
        /// </summary>
        private string _displayName;
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }
    }
}
