/*
 * Reads, creates and edits virtual sensors, stored as Sensors rows whose SensorType is the
 * virtual-sensor type and whose ParentID is a camera's CameraID. Each reader opens its own
 * connection, maps every row through ReadSensorProperties, then builds a VirtualSensor under a
 * MonitoringCamera and resolves its X and Y measurement locations from the stored guids.
 * CreateVirtualSensor inserts a row through FindParentID; Update stores the ROI image as base64
 * BMP text that ReadSensorProperties decodes; AssociateWithMeasLoc and RemoveAssociation set or
 * clear the per-orientation links.
 */
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Hierarchy
{
    public class VirtualSensor : SensorBase, IStatusViewItem
	{
        /// <summary>
        /// Parent must be a MonitoringCamera; its CameraConnected and CameraMonitoring values are
        /// copied into SensorConnected and SensorMonitoring once, here.
        /// </summary>
        public VirtualSensor(string name, string description, int id, Guid guid, IItem parent, int orderOnParent, string serialNumber, Bitmap roiImage) 
            : base(name, description, id, guid, parent, orderOnParent, enSensorType.VirtualSensor)
        {
            _type = enItemType.VirtualSensor;
            SerialNumber = serialNumber;
            var cam = parent as MonitoringCamera;
            SensorConnected = cam.CameraConnected;
            SensorMonitoring = cam.CameraMonitoring;
            ROIImage = roiImage;
        }
        /// <summary>
        /// Every branch returns Virtual_Sensor, position 59 in enSmallHierarchyImageIndexes, so the
        /// icon is the same for any camera state; Parent must still be a MonitoringCamera because
        /// its flags are read.
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                var cam = Parent as MonitoringCamera;
                if (cam.CameraConnected)
                {
                    if (cam.CameraMonitoring)
                    {
                        return (int)enSmallHierarchyImageIndexes.Virtual_Sensor;
                    }
                    else
                    {
                        return (int)enSmallHierarchyImageIndexes.Virtual_Sensor;
                    }
                }
                else
                {
                    return (int)enSmallHierarchyImageIndexes.Virtual_Sensor;
                }
            }
        }
        /// <summary>
        /// Only Update writes this to the ROIImage column; CreateVirtualSensor leaves it null.
        /// </summary>
        public Bitmap ROIImage { get; set; }

        #region Static Functions

        /// <summary>
        /// Gets the PK [CameraID] of the owning MonitoringCamera (destination) from analysis of the destination parameter
        /// </summary>
        public static int FindParentID(SQLiteConnection conn, IItem destination)
        {
            // Stays -1 when no MonitoringCameras row has the destination's Guid; otherwise it
            // becomes the CameraID that Sensors.ParentID stores.
            var id = -1;

            string sql = "SELECT * FROM MonitoringCameras WHERE Guid = '" + destination.Id + @"'";

            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    rdr.Read();
                    if (rdr.HasRows)
                    {
                        // CameraID is parsed from its text form.
                        id = int.Parse(rdr["CameraID"].ToString());
                    }
                }
            }

            return id;
        }
        /// <summary>
        /// Returns the camera's virtual sensors, matched on ParentID = TableId and sorted by
        /// OrderOnParent; a null or non-camera parent gives an empty list.
        /// </summary>
        public static List<VirtualSensor> GetVirtualSensors(IItem parent)
        {
            var list = new List<VirtualSensor>();
            MonitoringCamera camera = null;

            if (parent is MonitoringCamera)
            {
                camera = parent as MonitoringCamera;
            }

            if (camera == null)
            {
                return list;
            }

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(string.Format("SELECT * FROM Sensors WHERE ParentID = {0} AND SensorType = {1} ORDER BY OrderOnParent", camera.TableId, (int)QUAVIREX.Common.enSensorType.VirtualSensor), conn))
                    {

                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                var sensor = ReadSensorProperties(rdr);

                                // Every row shares the same parent object; the X and Y locations
                                // are looked up by DataStorageX and DataStorageY, which are
                                // Guid.Empty when those columns are empty.
                                var sub = new VirtualSensor(sensor.Name, sensor.Desc, sensor.SensorID, sensor.Guid, parent, sensor.OrderOnParent, sensor.SerialNumber, sensor.ROIImage)
                                {
                                    ReferenceSensorID = sensor.ReferenceSensorID,
                                    ReferenceSensor = sensor.ReferenceSensor,
                                    Measurements = sensor.Measurements,
                                    MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(sensor.DataStorageX, parent.DatabaseID),
                                    MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(sensor.DataStorageY, parent.DatabaseID)
                                };
                                list.Add(sub);
                            }
                        }
                    }
                }
            }
            catch (SQLiteException)
            {
            }

            // After a SQLiteException the sensors built so far are returned.
            return list;
        }
        /// <summary>
        /// Covers every camera in one database; ORDER BY sorts the whole table, so sensors of
        /// different cameras interleave, e.g. camera A's sensor at order 1 comes after camera B's
        /// sensor at order 0.
        /// </summary>
        public static List<VirtualSensor> GetAllVirtualSensors(int databaseId)
        {
            var list = new List<VirtualSensor>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseId), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(string.Format("SELECT * FROM Sensors WHERE SensorType = {0} ORDER BY OrderOnParent", (int)QUAVIREX.Common.enSensorType.VirtualSensor), conn))
                    {
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                var sensor = ReadSensorProperties(rdr);
                                // ParentID holds the camera's CameraID, so the parent is found by
                                // that key.
                                var parent = MonitoringCamera.FindFromCameraId(sensor.ParentID, databaseId);

                                // Parent comes from a lookup; rows with no matching camera are
                                // skipped.
                                if (parent == null)
                                {
                                    continue;
                                }
                                var sub = new VirtualSensor(sensor.Name, sensor.Desc, sensor.SensorID, sensor.Guid, parent, sensor.OrderOnParent, sensor.SerialNumber, sensor.ROIImage)
                                {
                                    ReferenceSensorID = sensor.ReferenceSensorID,
                                    ReferenceSensor = sensor.ReferenceSensor,
                                    Measurements = sensor.Measurements,
                                    MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(sensor.DataStorageX, databaseId),
                                    MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(sensor.DataStorageY, databaseId)
                                };
                                list.Add(sub);
                            }
                        }
                    }
                }
            }
            catch (SQLiteException)
            {
            }

            return list;
        }
        /// <summary>
        /// Same read as GetVirtualSensors, minus any sensor that an ROI trigger of the camera's
        /// ParentMonitoringDevice references.
        /// </summary>
        public static List<VirtualSensor> GetUnassignedSensors(IItem parent)
        {
            var list = new List<VirtualSensor>();
            MonitoringCamera camera = null;

            if (parent is MonitoringCamera)
            {
                camera = parent as MonitoringCamera;
            }

            if (camera == null)
            {
                return list;
            }

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(string.Format("SELECT * FROM Sensors WHERE ParentID = {0} AND SensorType = {1} ORDER BY OrderOnParent", camera.TableId, (int)QUAVIREX.Common.enSensorType.VirtualSensor), conn))
                    {

                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                var sensor = ReadSensorProperties(rdr);

                                var sub = new VirtualSensor(sensor.Name, sensor.Desc, sensor.SensorID, sensor.Guid, parent, sensor.OrderOnParent, sensor.SerialNumber, sensor.ROIImage)
                                {
                                    ReferenceSensorID = sensor.ReferenceSensorID,
                                    ReferenceSensor = sensor.ReferenceSensor,
                                    Measurements = sensor.Measurements,
                                    MeasurementLocationForDataStorageX = MeasurementLocation.FindFromId(sensor.DataStorageX, parent.DatabaseID),
                                    MeasurementLocationForDataStorageY = MeasurementLocation.FindFromId(sensor.DataStorageY, parent.DatabaseID)
                                };
                                list.Add(sub);
                            }
                        }
                    }

                    // Example: sensors 5, 7 and 9 with one ROI trigger whose ReferenceSensorID is
                    // 7 leave 5 and 9.
                    var roiTriggerIds = Trigger.GetROITriggers(camera.ParentMonitoringDevice).ConvertAll(x => x.ReferenceSensorID);
                    list = list.Where(x => !roiTriggerIds.Contains(x.SensorID)).ToList();
                }
            }
            catch (SQLiteException)
            {
            }

            return list;
        }
        /// <summary>
        /// Returns null for a null or non-camera parent and when the insert throws SQLiteException;
        /// failures opening the connection or reading names are not caught here.
        /// </summary>
        public static VirtualSensor CreateVirtualSensor(IItem parent, string sensorName, string sensorDesc, Guid sensorGuid, string serialNumber, Guid referenceSensorGuid, byte[] referenceSensor, string measurements)
        {
            if (parent == null || parent.Type != enItemType.MonitoringCamera)
            {
                return null;
            }

            VirtualSensor retVal = null;

            // Required Parent
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                // CameraID for the new row's ParentID column, or -1 if no camera row has the
                // parent's Guid.
                var parentId = VirtualSensor.FindParentID(conn, parent);

                // Find Unique name for Sensor
                string cmdtext = string.Format("SELECT * FROM Sensors WHERE SensorType IS {0}", (int)QUAVIREX.Common.enSensorType.VirtualSensor);
                // Names come from every virtual sensor in the database, not only this camera's,
                // and feed FindUniqueNameUnderParent.
                var names = new List<string>();
                using (SQLiteCommand cmd = new SQLiteCommand(cmdtext, conn))
                {
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            var tempName = rdr["Name"].ToString();
                            names.Add(tempName);
                        }
                    }
                }
                string uniqueName = FindUniqueNameUnderParent(sensorName, (int)QUAVIREX.Common.enSensorType.VirtualSensor, names);
                
                // OrderOnParent for the new row is that database-wide count: with three virtual
                // sensors anywhere, the new one gets 3.
                int currCount = names.Count;

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // Type, guids (D format, hyphenated), parent id and order go into the SQL text
                    // and ManufacturerID is an empty string; the text values, with null replaced
                    // by empty, and the reference blob are bound as parameters.
                    cmd.CommandText = @"INSERT INTO Sensors(Name, Description, SensorType, SerialNumber, ManufacturerID, Guid, ParentID, ReferenceSensorID, ReferenceSensor, Measurements, OrderOnParent)" +
                    string.Format("VALUES (@Name, @Description, {0}, @SerialNumber, '{1}', '{2:D}', {3}, '{4:D}', @ReferenceSensor, @Measurements, {5})",
                    (int)QUAVIREX.Common.enSensorType.VirtualSensor, string.Empty, sensorGuid, parentId, referenceSensorGuid, currCount);
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@Name", uniqueName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@Description", sensorDesc ?? string.Empty);
                    cmd.Parameters.AddWithValue("@SerialNumber", serialNumber ?? string.Empty);
                    cmd.Parameters.AddWithValue("@ReferenceSensor", referenceSensor);
                    cmd.Parameters.AddWithValue("@Measurements", measurements ?? string.Empty);

                    try
                    {
                        cmd.ExecuteNonQuery();
                        var sensorId = (int)conn.LastInsertRowId;

                        // The returned object has no ROI image and keeps sensorDesc and
                        // serialNumber as passed, even null, while the row holds empty strings;
                        // its SensorID is the connection's last insert row id.
                        retVal = new VirtualSensor(uniqueName, sensorDesc, sensorId, sensorGuid, parent, currCount, serialNumber, null)
                        {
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

            return retVal;
        }

        /// <summary>
        /// Text columns go through interpolation, so NULL becomes an empty string; SensorID,
        /// OrderOnParent and ParentID must parse as int and Guid and ReferenceSensorID as Guid, or
        /// a FormatException is thrown, which the readers' SQLiteException handlers do not catch.
        /// ReferenceSensor is null unless the column holds a byte array.
        /// </summary>
        public static VirtualSensorProperties ReadSensorProperties(SQLiteDataReader reader)
        {
            var sensor = new VirtualSensorProperties()
            {
                Name = $"{reader["Name"]}",
                Desc = $"{reader["Description"]}",
                SensorID = int.Parse($"{reader["SensorID"]}"),
                Guid = Guid.Parse($"{reader["Guid"]}"),
                OrderOnParent = int.Parse(reader["OrderOnParent"].ToString()),
                SerialNumber = $"{reader["SerialNumber"]}",
                ReferenceSensorID = Guid.Parse($"{reader["ReferenceSensorID"]}"),
                ReferenceSensor = reader["ReferenceSensor"] as byte[],

                Measurements = $"{reader["Measurements"]}",

                DataStorageX = String.IsNullOrEmpty($"{reader["DataStorageX"]}") ? Guid.Empty : Guid.Parse($"{reader["DataStorageX"]}"),
                DataStorageY = String.IsNullOrEmpty($"{reader["DataStorageY"]}") ? Guid.Empty : Guid.Parse($"{reader["DataStorageY"]}"),

                ParentID = int.Parse(reader["ParentID"].ToString())
            };

            // Load Image
            var imgStr = reader["ROIImage"].ToString();
            // Empty or NULL gives a null image; otherwise the text is the base64 BMP that Update
            // writes.
            if (!String.IsNullOrEmpty(imgStr))
            {
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(imgStr)))
                {
                    using (var loaded = new Bitmap(ms))
                    {
                        // The copy detaches the image from the MemoryStream, which GDI+ needs open
                        // for the lifetime of a bitmap built on it, so the stream and temporary
                        // bitmap can be disposed.
                        sensor.ROIImage = new Bitmap(loaded);
                    }
                }
            }
            else
            {
                sensor.ROIImage = null;
            }

            return sensor;
        }

        #endregion // Static Functions

        /// <summary>
        /// Any orientation other than X is treated as Y. The location held for the other
        /// orientation, if any, is refreshed, then SensorBase's Update runs rather than this
        /// class's override, so the ROI image is not rewritten.
        /// </summary>
        public void AssociateWithMeasLoc(MeasurementLocation assocMeasLoc, enOrientation orient)
        {
            MeasurementLocation updateOppOrientationMeasLoc;

            if (orient == enOrientation.X)
            {
                MeasurementLocationForDataStorageX = assocMeasLoc;
                updateOppOrientationMeasLoc = MeasurementLocationForDataStorageY;
            }
            else
            {
                MeasurementLocationForDataStorageY = assocMeasLoc;
                updateOppOrientationMeasLoc = MeasurementLocationForDataStorageX;
            }

            if(updateOppOrientationMeasLoc != null)
            {
                updateOppOrientationMeasLoc.Refresh();
            }

            base.Update();
        }
        /// <summary>
        /// Writes NULL to DataStorageX or DataStorageY, which ReadSensorProperties reads back as
        /// Guid.Empty; the in-memory location is cleared only after the statement succeeds, and any
        /// exception is absorbed.
        /// </summary>
        public void RemoveAssociation(enOrientation orient)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(DatabaseID), true))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = (orient == enOrientation.X) ? "UPDATE Sensors SET DataStorageX = @DataStorage WHERE SensorId = @Id"
                                                                  : "UPDATE Sensors SET DataStorageY = @DataStorage WHERE SensorId = @Id";
                    cmd.Prepare();

                    cmd.Parameters.AddWithValue("@DataStorage", DBNull.Value);
                    cmd.Parameters.AddWithValue("@Id", Id);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        if(orient == enOrientation.X)
                        {
                            MeasurementLocationForDataStorageX = null;
                        }
                        else
                        {
                            MeasurementLocationForDataStorageY = null;
                        }

                       base.Update();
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
        /// <summary>
        /// SensorBase's update runs first, then ROIImage is written in its own statement; a null
        /// image writes an empty string, which ReadSensorProperties turns back into null.
        /// </summary>
        public override void Update()
        {
			base.Update();
			string imageBase64 = string.Empty;

			if (ROIImage != null)
			{
				// Create a copy of the image
				using (var bmpCopy = new Bitmap(ROIImage))
				{
					// Saving a copy as BMP leaves ROIImage itself untouched; the copy and stream
					// are disposed once the base64 text is built.
					using (var ms = new MemoryStream())
					{
						bmpCopy.Save(ms, ImageFormat.Bmp);
						imageBase64 = Convert.ToBase64String(ms.ToArray());
					}
				}
			}

			// Targets the database chosen by _dbID and the row whose SensorId equals _id; a
			// SQLiteException leaves the column unchanged.
			using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
			{
				conn.Open();

				using (SQLiteCommand cmd = new SQLiteCommand(conn))
				{
					cmd.CommandText = "UPDATE Sensors SET ROIImage = @ROIImage WHERE SensorId = @Id";
					cmd.Prepare();

					cmd.Parameters.AddWithValue("@ROIImage", imageBase64);
					cmd.Parameters.AddWithValue("@Id", _id);

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException ex)
					{
						ex.ToString();
					}
				}
			}
           
        }

        #region IStatusViewItem

        /// <summary>
        /// Virtual sensors report parameter support, a SupportsBlockData value of 2 and no MP4
        /// support; DisplayName returns the stored _name.
        /// </summary>
        public bool SupportsParameters
        {
            get
            {
                return true;
            }
        }
        public int SupportsBlockData
        {
            get
            {
                return 2;
            }
        }
        public bool SupportsMP4
        {
            get
            {
                return false;
            }
        }
        public string DisplayName
        {
            get
            {
                return this._name;
            }
        }
        #endregion // IStatusViewItem
    }

    /// <summary>
    /// Carrier for one Sensors row, filled by ReadSensorProperties; the readers copy its fields
    /// into a VirtualSensor.
    /// </summary>
    public class VirtualSensorProperties
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public int SensorID { get; set; }
        public Guid Guid { get; set; }
        public int OrderOnParent { get; set; }
        public string SerialNumber { get; set; }
        public Guid ReferenceSensorID { get; set; }
        public byte[] ReferenceSensor { get; set; }
        public string Measurements { get; set; }

        public Guid DataStorageX { get; set; }
        public Guid DataStorageY { get; set; }

        public Bitmap ROIImage { get; set; }

        /// <summary>
        /// The owning camera's CameraID, which GetAllVirtualSensors uses to find the parent.
        /// </summary>
        public int ParentID { get; set; }
    }
}
