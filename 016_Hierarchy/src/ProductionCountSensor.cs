/*
 * Models a production-count sensor that sits under a MonitoringCamera and maps it to rows of the
 * SQLite Sensors table. The static readers each open their own connection and query rows of the
 * ProductionCount sensor type. ReadSensorProperties turns each row into a
 * ProductionCountSensorProperties, and the readers build sensors from those values.
 * CreateProductionCountSensor inserts a new row and returns the matching object. The instance
 * methods write changes back: Update stores the ROI image as base64 BMP text after base.Update,
 * and the MeasurementLocation methods set or clear the DataStorage link.
 */
using ImageAccess;
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Hierarchy
{
    /// <summary>
    /// A SensorBase of type ProductionCount that adds an ROI bitmap and a few constant capability
    /// values, and is built hidden from the hierarchy tree.
    /// </summary>
    public class ProductionCountSensor : SensorBase
    {
        #region Public Constructors

        /// <summary>
        /// Throws for any parent that is not a MonitoringCamera, so every instance has a camera
        /// parent. The connected and monitoring states are read from that camera once, here.
        /// </summary>
        public ProductionCountSensor( string name, string description, int id, Guid guid, IItem parent, 
            int orderOnParent, string serialNumber, Bitmap roiImage  ) : 
            base( name, description, id, guid, parent, orderOnParent, enSensorType.ProductionCount)
        {
            MonitoringCamera cam = parent as MonitoringCamera;
            if (cam == null)
            {
                throw( new System.Exception("parent is not a MonitoringCamera"));
            }

            // Sets the item type to ProductionCountSensor; the base constructor only receives the
            // sensor type.
            _type = enItemType.ProductionCountSensor;
            ROIImage = roiImage;
            SerialNumber = serialNumber;
            SensorConnected = cam.CameraConnected;
            SensorMonitoring = cam.CameraMonitoring;

            // We are not currently using this sensor type in the hierarchy tree. 
            VisibleInHierarchy = false;
        }
        #endregion

        #region Public Members

        /// <summary>
        /// A constant index into an image list, the same for every instance.
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                return 59;
            }
        }
        /// <summary>
        /// Get or set the ROI image for this sensor
        /// </summary>
        public Bitmap ROIImage { get; set; }
        #endregion

        #region Static Data Access

        /// <summary>
        /// Find the parent ID for a ProductionCountSensor
        /// </summary>
        /// <param name="conn">Database connection</param>
        /// <param name="destination">ProductionCountSensor</param>
        /// <returns>ID of the parent</returns>
        public static int FindParentId(SQLiteConnection conn, IItem destination)
        {
            // Stays -1 when no camera row matches. The lookup compares destination.Id with the
            // Guid column of MonitoringCameras, so the item passed in must be the camera itself;
            // CreateProductionCountSensor passes its parent.
            int parentID = -1;

            using (var command = new SQLiteCommand(string.Format("SELECT * FROM MonitoringCameras WHERE Guid = '{0}'", destination.Id), conn))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    // Read is called once, so only the first matching row is used. When there is
                    // no row, HasRows is false and the -1 is returned.
                    reader.Read();
                    if (reader.HasRows)
                    {
                        // CameraID is parsed from its string form, so a NULL or non-integer value
                        // makes int.Parse throw out of this method.
                        parentID = int.Parse(reader["CameraID"].ToString());
                    }
                }
            }

            return parentID;
        }

        /// <summary>
        /// Get a list of ProductionCountSensors associated with the specified MonitoringCamera
        /// </summary>
        /// <param name="parent">MonitoringCamera</param>
        /// <returns>List of ProductionCountSensors associated with the specified MonitoringCamera</returns>
        public static List<ProductionCountSensor> GetProductionCountSensors(IItem parent)
        {
            var sensors = new List<ProductionCountSensor>();
            // A parent that is not a MonitoringCamera gives an empty list rather than an
            // exception.
            MonitoringCamera cam = parent as MonitoringCamera;
            if (cam == null)
            {
                return sensors;
            }

            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    // Rows are filtered by the camera's TableId and the ProductionCount type and
                    // sorted by OrderOnParent, so the list follows the stored sibling order.
                    using (var command = new SQLiteCommand(string.Format("SELECT * FROM Sensors WHERE ParentID = {0} AND SensorType = {1} ORDER BY OrderOnParent", cam.TableId, (int)enSensorType.ProductionCount), conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ProductionCountSensorProperties sensorProperties = ReadSensorProperties(reader);
                                // The reference, measurement and data-storage values are set after
                                // construction. DataStorage is resolved to a MeasurementLocation
                                // in the parent's database, with Guid.Empty standing for a row
                                // that has none.
                                var sensor = new ProductionCountSensor(sensorProperties.Name, sensorProperties.Desc, sensorProperties.SensorId, sensorProperties.Guid, parent, sensorProperties.OrderOnParent, sensorProperties.SerialNumber, sensorProperties.ROIImage)
                                {
                                    ReferenceSensorID = sensorProperties.ReferenceSensorId,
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
                /* Just eat it */
            }

            // Holds whatever was built before an SQLiteException, so a failure partway gives a
            // partial or empty list. Other exceptions, such as a parse failure in
            // ReadSensorProperties, are not caught here.
            return sensors;
        }

        /// <summary>
        /// Get a list of all ProductionCountSensors for the specified database.
        /// </summary>
        /// <param name="databaseId">Database Id</param>
        /// <returns>List of ProductionCountSensors</returns>
        public static List<ProductionCountSensor> GetAllProductionCountSensors(int databaseId)
        {
            var sensors = new List<ProductionCountSensor>();
            
            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseId), true))
                {
                    conn.Open();
                    // No parent filter, and the sort is only by OrderOnParent, so rows of
                    // different cameras that share an order value end up next to each other.
                    using (var command = new SQLiteCommand(string.Format("SELECT * FROM Sensors WHERE SensorType = {0} ORDER BY OrderOnParent", (int)enSensorType.ProductionCount), conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ProductionCountSensorProperties sensorProperties = ReadSensorProperties(reader);
                                // The parent is looked up per row; if it is not found, cam is null
                                // and the row is skipped.
                                MonitoringCamera cam = MonitoringCamera.FindFromCameraId(sensorProperties.ParentId, databaseId);
                                if (cam == null)
                                {
                                    continue;
                                }
                                // Unlike GetProductionCountSensors, the parent is the camera found
                                // from the row's ParentId, and the measurement location is looked
                                // up in that camera's DatabaseID.
                                var sensor = new ProductionCountSensor(sensorProperties.Name, sensorProperties.Desc, sensorProperties.SensorId, sensorProperties.Guid, cam, sensorProperties.OrderOnParent, sensorProperties.SerialNumber, sensorProperties.ROIImage)
                                {
                                    ReferenceSensorID = sensorProperties.ReferenceSensorId,
                                    ReferenceSensor = sensorProperties.ReferenceSensor,
                                    Measurements = sensorProperties.Measurements,
                                    MeasurementLocationForDataStorage = MeasurementLocation.FindFromId(sensorProperties.DataStorage, cam.DatabaseID)
                                };
                                sensors.Add(sensor);
                            }
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            {
                /* Just eat it */
            }
            // As in GetProductionCountSensors, an SQLiteException leaves the rows read so far.
            return sensors;
        }
        /// <summary>
        /// Get the unassigned ProductionCountSensors of a MonitoringCamera
        /// </summary>
        /// <param name="parent">MonitoringCamera</param>
        /// <returns>List of unasssigned ProductionCountSensors</returns>
        public static List<ProductionCountSensor> GetUnassignedSensors(IItem parent)
        {
            var sensors = new List<ProductionCountSensor>();
            // A non-camera parent gives an empty list before any database work.
            MonitoringCamera cam = parent as MonitoringCamera;
            if (cam == null)
            {
                return sensors;
            }

            try
            {
                using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    // The same query as GetProductionCountSensors: this camera's ProductionCount
                    // rows in OrderOnParent order.
                    using (var command = new SQLiteCommand(string.Format("SELECT * FROM Sensors WHERE ParentID = {0} AND SensorType = {1} ORDER BY OrderOnParent", cam.TableId, (int)enSensorType.ProductionCount), conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ProductionCountSensorProperties sensorProperties = ReadSensorProperties(reader);
                                // Built as in GetProductionCountSensors, but
                                // MeasurementLocationForDataStorage is not resolved.
                                var sensor = new ProductionCountSensor(sensorProperties.Name, sensorProperties.Desc, sensorProperties.SensorId, sensorProperties.Guid, parent, sensorProperties.OrderOnParent, sensorProperties.SerialNumber, sensorProperties.ROIImage)
                                {
                                    ReferenceSensorID = sensorProperties.ReferenceSensorId,
                                    ReferenceSensor = sensorProperties.ReferenceSensor,
                                    Measurements = sensorProperties.Measurements,
                                };

                                sensors.Add(sensor);
                            }
                        }
                    }

                    // Find all the sensors already referenced by a production count trigger
                    List<int> productionCountTriggerIds = Trigger.GetProductionCountTriggers(cam.ParentMonitoringDevice)
                        .ConvertAll(x => x.ReferenceSensorID);

                    // Restrict the sensors to those not referenced by a production count trigger
                    sensors = sensors.Where(x => productionCountTriggerIds.Contains(x.SensorID) == false).ToList();
                }
            }
            catch (SQLiteException ex)
            {
                /* Just eat it */
            }

            // Example: sensor IDs 4, 5 and 6, with triggers whose ReferenceSensorID values are 5
            // and 9, give 4 and 6. The filter is applied only after the trigger lookup returns; if
            // that lookup lets an SQLiteException escape, the unfiltered list is returned.
            return sensors;
        }

        /// <summary>
        /// Create a new ProductionCountSensor object and adds it to the database.
        /// </summary>
        /// <param name="parent">Parent monitoring camera</param>
        /// <param name="sensorName">Name of the sensor</param>
        /// <param name="sensorDesc">Description of the sensor</param>
        /// <param name="sensorGuid">Guid of the sensor</param>
        /// <param name="serialNumber">Serial number of the sensor</param>
        /// <param name="referenceSensorGuid">Guid of the reference sensor</param>
        /// <param name="referenceSensor">Reference sensor data</param>
        /// <param name="measurements">Measurements</param>
        /// <returns>Null on failure</returns>
        public static ProductionCountSensor CreateProductionCountSensor(IItem parent, string sensorName, string sensorDesc, Guid sensorGuid,
            string serialNumber, Guid referenceSensorGuid, byte[] referenceSensor, string measurements)
        {
            // A null parent or any item type other than MonitoringCamera returns null without
            // opening the database.
            if (parent == null || parent.Type != enItemType.MonitoringCamera )
                return null;

            // Stays null when the insert throws an SQLiteException, which is how that failure
            // reaches the caller. Errors from opening the connection or from the name query are
            // not caught and propagate.
            ProductionCountSensor newSensor = null;

            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                // Get the parent ID, based on the destination
                int parentID = FindParentId(conn, parent);

                // Create a list of the names of all child items
                var existingSensorNames = new List<string>();
                // The names come from every ProductionCount row in the database, not only this
                // camera's, so both the name check and the order value span the whole database.
                using (var command = new SQLiteCommand(string.Format("SELECT * FROM Sensors WHERE SensorType IS {0}", (int)enSensorType.ProductionCount), conn))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var name = reader["Name"].ToString();
                            existingSensorNames.Add(name);
                        }
                    }
                }

                // The new row's OrderOnParent is the number of existing ProductionCount rows. With
                // three rows it gets 3, which sorts after order values 0 to 2.
                int orderOnParent = existingSensorNames.Count;

                // Make sure we have a unique name
                string uniqueName = HierarchyBase.FindUniqueNameUnderParent( sensorName, 0, existingSensorNames );

                // Insert the sensor into the database
                using (var command = new SQLiteCommand(conn))
                {
                    // The type, ManufacturerID (an empty string), Guid, parent ID, reference Guid
                    // and order are formatted into the SQL text. Both Guids use the D format
                    // (hyphenated, no braces). The caller's strings and the reference blob go
                    // through parameters.
                    command.CommandText =
                              "INSERT INTO Sensors(Name, Description, SensorType, SerialNumber, ManufacturerID, Guid, ParentID, ReferenceSensorID, ReferenceSensor, Measurements, OrderOnParent)" +
                                                string.Format("VALUES (@Name, @Description, {0}, @SerialNumber, '{1}', '{2:D}', {3}, '{4:D}', @ReferenceSensor, @Measurements, {5})",
                                                    (int)enSensorType.ProductionCount, string.Empty, sensorGuid, parentID, referenceSensorGuid, orderOnParent);

                    // Null strings are bound as empty strings, while referenceSensor is bound as
                    // given.
                    command.Prepare();
                    command.Parameters.AddWithValue("@Name", uniqueName ?? string.Empty);
                    command.Parameters.AddWithValue("@Description", sensorDesc ?? string.Empty);
                    command.Parameters.AddWithValue("@SerialNumber", serialNumber ?? string.Empty);
                    command.Parameters.AddWithValue("@ReferenceSensor", referenceSensor);
                    command.Parameters.AddWithValue("@Measurements", measurements ?? string.Empty);
                    try
                    {
                        command.ExecuteNonQuery();
                        // LastInsertRowId is the rowid that the insert just made on this
                        // connection, and it becomes the sensor's ID.
                        var rowId = conn.LastInsertRowId;
                        // The object uses uniqueName rather than sensorName and has no ROI image.
                        // sensorDesc and serialNumber are passed as given, so a null stays null
                        // here while the row holds an empty string.
                        newSensor = new ProductionCountSensor(uniqueName, sensorDesc, (int)rowId, sensorGuid, parent, orderOnParent, serialNumber, null)
                        {
                            ReferenceSensorID = referenceSensorGuid,
                            ReferenceSensor = referenceSensor,
                            Measurements = measurements
                        };
                    }
                    catch (SQLiteException ex)
                    {
                        /* Just eat it */
                        ex.ToString();
                    }
                }
            }

            return newSensor;
        }

        public static ProductionCountSensorProperties ReadSensorProperties(SQLiteDataReader reader)
        {
            // Text columns go through string.Format, so a NULL becomes an empty string. SensorID,
            // Guid, OrderOnParent, ReferenceSensorID and ParentID are parsed and throw when NULL
            // or malformed. ReferenceSensor is null unless the column holds a blob. An empty
            // DataStorage maps to Guid.Empty.
            ProductionCountSensorProperties sensorProperties = new ProductionCountSensorProperties
            {
                   Name = string.Format("{0}", reader["Name"]),
                   Desc = string.Format("{0}", reader["Description"]),
                   SensorId = int.Parse(string.Format("{0}", reader["SensorID"])),
                   Guid = Guid.Parse(string.Format("{0}", reader["Guid"])),
                   OrderOnParent = int.Parse(reader["OrderOnParent"].ToString()),
                   SerialNumber = string.Format("{0}", reader["SerialNumber"]),
                   ReferenceSensorId = Guid.Parse(string.Format("{0}", reader["ReferenceSensorID"])),
                   ReferenceSensor = reader["ReferenceSensor"] as byte[],
                   Measurements = string.Format("{0}", reader["Measurements"]),
                   ParentId = int.Parse(reader["ParentID"].ToString()),
                   DataStorage = string.IsNullOrEmpty( string.Format("{0}", reader["DataStorage"]) ) ? Guid.Empty : Guid.Parse( string.Format("{0}", reader["DataStorage"]))
            };

            // The ROI image is stored as base64 text; an empty or NULL column gives a null image.
            string str = reader["ROIImage"].ToString();
            if (!string.IsNullOrEmpty(str))
            {
                using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(str)))
                {
                    // The decoded bitmap is copied into a new Bitmap before the stream is
                    // disposed, because a GDI+ Bitmap built from a stream needs that stream open
                    // for its whole lifetime.
                    using (var streamImage = new Bitmap(memStream))
                    {
                        sensorProperties.ROIImage = new Bitmap(streamImage);
                    }
                }
            }
            else
            {
                sensorProperties.ROIImage = null;
            }

            return sensorProperties;
        }

        #endregion

        #region Update

        /// <summary>
        /// Writes the base fields first, then the ROI image in a separate UPDATE on a new
        /// connection. A null ROIImage writes an empty string, which ReadSensorProperties reads
        /// back as no image.
        /// </summary>
        public override void Update()
        {
            //Push any changes to the database.
            base.Update();

            //Update the ROI image in the database
            string imageStr = string.Empty;
 
            if (ROIImage != null)
            {
                // The image is saved as BMP bytes from a copy, and that base64 text is what
                // ReadSensorProperties decodes.
                using (var img = new Bitmap(ROIImage))
                {
                    using (var memStream = new MemoryStream())
                    {
                        img.Save(memStream, System.Drawing.Imaging.ImageFormat.Bmp);
                        imageStr = Convert.ToBase64String(memStream.ToArray());
                    }
                }
            }

            // The row is found by the base-class _dbID and _id.
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (var command = new SQLiteCommand(conn))
                {
                    command.CommandText =
                              "UPDATE Sensors SET ROIImage = @ROIImage WHERE SensorId = @Id";

                    command.Prepare();
                    command.Parameters.AddWithValue("@ROIImage", imageStr);
                    command.Parameters.AddWithValue("@Id", _id);

                    // An SQLiteException here is caught, which leaves the base fields written but
                    // the stored image unchanged.
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        /* just eat it */
                        ex.ToString();
                    }
                }
            }
        }
        #endregion

        #region MeasurementLocation support

        /// <summary>
        /// Sets the link and calls base.Update only, so the ROI image is not rewritten.
        /// </summary>
        public void AssociateWithMeasLoc( MeasurementLocation assocMeasLoc )
        {
            MeasurementLocationForDataStorage = assocMeasLoc;
            base.Update();
        }
        /// <summary>
        /// Sets DataStorage to NULL in the row directly, then clears the in-memory link and calls
        /// this class's Update, which also rewrites the ROI image.
        /// </summary>
        public void RemoveAssociation()
        {
            using (var conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(this.DatabaseID), true))
            {
                conn.Open();
                using (var command = new SQLiteCommand(conn))
                {
                    command.CommandText =
                              "UPDATE Sensors SET DataStorage = @DataStorage WHERE SensorId = @Id";

                    command.Prepare();
                    command.Parameters.AddWithValue("@DataStorage", System.DBNull.Value);
                    command.Parameters.AddWithValue("@Id", this.Id);

                    // Every exception is caught. When the UPDATE fails, the in-memory link is
                    // kept, so the object and the row still agree.
                    try
                    {
                        command.ExecuteNonQuery();
                        MeasurementLocationForDataStorage = null;
                        Update();
                    }
                    catch (SQLiteException)
                    {
                        /* just eat it */
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return;
        }
        #endregion

        /// <summary>
        /// Indication of whether this sensor supports configurable parameters.
        /// </summary>
        public bool SupportsParameters { get { return true; } }

        /// <summary>
        /// How many block data channels does this device support, not including MP4.
        /// </summary>
        public int SupportsBlockData { get { return 2; } }

        /// <summary>
        /// Indication of whether this sensor supports MP4 data.
        /// </summary>
        public bool SupportsMP4 { get { return false; } }

        /// <summary>
        /// Name to display in the Data Center.
        /// </summary>
        public string DisplayName { get { return _name; } }

    }
}
