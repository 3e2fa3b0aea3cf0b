using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

using QUAVIREX.Common;
using Hierarchy;


namespace Hierarchy
{
    /// <summary>
    /// Camera entity in the hierarchy. Each instance is one in-memory copy of a MonitoringCameras
    /// row, and several copies of the same camera can exist at once. They are kept in step through
    /// a static list of every copy, held weakly so that a copy no longer used elsewhere is collected.
    /// </summary>
    public class MonitoringCamera : HierarchyBase, IStatusViewItem
    {
        private string _serialNumber;
        private string _modelName;
        private enFrameOrientation _orientation;
        private double _defaultDistance;
        private enDistanceUnits _distanceUnits;
        private double _focalLength;
        private bool _cameraConnected;
        private bool _cameraMonitoring;
        private MonitoringDevice _parentDevice;
        private Asset _parentAsset;
        private string _displayName;

        //Default constant values here
        private const double DEF_FOCAL_LENGTH = 50;
        private const double DEF_DISTANCE_FT = 3; //default in English units, 3 feet
        private const double DEF_DISTANCE_M = 1; //metric equivalent, 1 meter

        /// <summary>
        /// Set only while this copy is taking values from another copy. It stops the Name setter
        /// and AssociateWithAsset from raising the change event again, which would bounce the
        /// change between copies.
        /// </summary>
        private bool _respondingToChangeEvent;

        /// <summary>
        /// static list shared by all instances of the camera class, through which a changed camera updates the others
        /// </summary>
        private static readonly List<WeakReference<MonitoringCamera>> _copies = new List<WeakReference<MonitoringCamera>>();

        /// <summary>
        /// Indicates to every copy still in use that a camera has been changed.
        /// </summary>
        private static void MonitoringCameraChanged(MonitoringCamera camera, bool updateConnectedMonitoringState)
        {
            lock (_copies)
            {
                foreach (WeakReference<MonitoringCamera> copy in _copies)
                    if (copy.TryGetTarget(out MonitoringCamera target))
                        target.OnMonitoringCameraChanged(camera, updateConnectedMonitoringState);
            }
        }

        /// <summary>
        /// parent is used for DatabaseID before the body runs, and parentDevice is read for its
        /// Hardware type, so neither may be null. parentAsset may be null.
        /// </summary>
        public MonitoringCamera(string name, string description, int id, Guid guid, IItem parent, int orderOnParent, string serialNumber, string modelName,
            enFrameOrientation orientation, double defaultDistance, enDistanceUnits distanceUnits, double focalLength, AcquisitionType acquisitionType,
            MonitoringDevice parentDevice, Asset parentAsset) : base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
        {
            _type = enItemType.MonitoringCamera;

            //The constructor parameters contain the instance variable values previously read from the database
            _serialNumber = serialNumber;
            _modelName = modelName;
            _orientation = orientation;
            _defaultDistance = defaultDistance;
            _distanceUnits = distanceUnits;
            _focalLength = focalLength;
            _parentDevice = parentDevice;
            _parentAsset = parentAsset;
            AcquisitionType = acquisitionType;

            // Every constructed camera is listed, weakly, so it receives every change raised while
            // it is in use; the entries of copies already collected are dropped here.
            lock (_copies)
            {
                _copies.RemoveAll(copy => !copy.TryGetTarget(out _));
                _copies.Add(new WeakReference<MonitoringCamera>(this));
            }
            _respondingToChangeEvent = false;

            // Cameras on these two hardware types are left out of the hierarchy view but are still
            // created and returned like any other camera.
            if ((parentDevice.Hardware == HardwareType.S700Axis) || (parentDevice.Hardware == HardwareType.Qmini))
            {
                // Pan/Tilt shows up in the smart-display sensor list, but doesn't need to be shown here.
                VisibleInHierarchy = false;
            }

            // Captured once from the constructor name. A later rename through Name does not change
            // DisplayName.
            _displayName = name;
        }

        /// <summary>
        /// Provides the image index value from the image list for the tree view icon
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                // This is an ordinal, case-sensitive substring test on the model name, which must
                // not be null. Each branch picks one of three icons: connected and monitoring,
                // connected only, or disconnected.
                if (_modelName.Contains("IL5QM8"))
                {
                    if (_cameraConnected)
                    {
                        if (_cameraMonitoring)
                            return 56; //IL-5-QM-8MZ-1.1-MIL
                        else
                            return 54; //IL-5-QM-8MZ-1.1
                    }
                    else
                        return 55; //IL-5-QM-8MZ-1.1-MIL-DIS
                }
                else
                {
                    if (_cameraConnected)
                    {
                        if (_cameraMonitoring)
                            return 42;
                        else
                            return 28;
                    }
                    else
                        return 29;
                }
            }
        }

        #region Public Property Getters and Setters

        /// <summary>
        /// Provides and accepts the user-defined name for the camera
        /// </summary>
        public override string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // Every copy in use, this instance among them, is told. Copies applying a change
                // skip the raise because _respondingToChangeEvent is set.
                if (!_respondingToChangeEvent)
                    MonitoringCameraChanged(this, false); //Updates all instances of this camera in the program with any changes to the camera name
            }
        }

        /// <summary>
        /// Provides and accepts the connection status for the camera
        /// </summary>
        public bool CameraConnected
        {
            get { return _cameraConnected; }
            // Setting the connection or monitoring flag alone does not notify other copies. Those
            // copies only pick up the state through AssociateWithAsset with a non-null asset.
            set { _cameraConnected = value; }
        }

        /// <summary>
        /// Provides and accepts the monitoring status for the camera
        /// </summary>
        public bool CameraMonitoring
        {
            get { return _cameraMonitoring; }
            set { _cameraMonitoring = value; }
        }

        /// <summary>
        /// Provides and accepts the serial number for the camera
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        /// <summary>
        /// Provides and accepts the model name for the camera
        /// </summary>
        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value; }
        }

        /// <summary>
        /// Provides the parent device for the camera
        /// </summary>
        public MonitoringDevice ParentMonitoringDevice
        {
            get { return _parentDevice; }
        }

        /// <summary>
        /// Provides the parent asset for the camera
        /// </summary>
        public Asset ParentAsset
        {
            get { return _parentAsset; }
        }

        /// <summary>
        /// Provides and accepts the orientation for the camera, as defined in the enFrameOrientation enumeration
        /// </summary>
        public enFrameOrientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        /// <summary>
        /// Provides and accepts the default/fixed distance for the camera
        /// </summary>
        public double DefaultDistance
        {
            get { return _defaultDistance; }
            set { _defaultDistance = value; }
        }

        /// <summary>
        /// Provides and accepts the distance units for the camera, as defined in the enDistanceUnits enumeration
        /// </summary>
        public enDistanceUnits DistanceUnits
        {
            get { return _distanceUnits; }
            set { _distanceUnits = value; }
        }

        /// <summary>
        /// Provides and accepts the focal length for the camera
        /// </summary>
        public double FocalLength
        {
            get { return _focalLength; }
            set { _focalLength = value; }
        }

        public AcquisitionType AcquisitionType { get; set; }
        public int VideoPlaybackSpeedPercent { get; set; }
        public float VideoAmplificationFactor { get; set; }
        public float VideoDurationSeconds { get; set; }
        public int VideoNumberOfFrequencyFilters { get; set; }
        public int PanPosition { get; set; }
        public int TiltPosition { get; set; }
        public bool HasAvailableLenses { get; set; }
        public bool HasAvailableExternalTriggers { get; set; }
        #endregion

        #region Public Method Definitions

        /// <summary>
        /// Returns all children of MonitoringCamera in a list of objects.
        /// </summary>
        /// <returns>List of children</returns>
        public override List<IItem> GetChildren()
        {
            // Children are cached after the first load. Refresh clears the cache so the sensor
            // tables are read again.
            if (_children != null)
                return _children;

            _children = new List<IItem>();
            // The list is ordered by sensor kind: virtual, production count, spot, then edge. The
            // typed getters below filter this one cached list.
            _children.AddRange(VirtualSensor.GetVirtualSensors(this));
            _children.AddRange(ProductionCountSensor.GetProductionCountSensors(this));
            _children.AddRange(SpotSensor.GetSpotSensors(this));
            _children.AddRange(EdgeSensor.GetEdgeSensors(this));

            return _children;
        }

        /// <summary>
        /// Provides the virtual sensors of a camera
        /// </summary>
        /// <returns>List of asset sensors</returns>
        public List<VirtualSensor> GetVirtualSensors()
        {
            // The result is a new list each call, so changing it does not touch the cached
            // children.
            List<VirtualSensor> returnVal = new List<VirtualSensor>();
            foreach (IItem child in GetChildren())
            {
                if (child is VirtualSensor)
                {
                    returnVal.Add(child as VirtualSensor);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Provides the spot sensors of a camera
        /// </summary>
        /// <returns>List of asset sensors</returns>
        public List<SpotSensor> GetSpotSensors()
        {
            List<SpotSensor> returnVal = new List<SpotSensor>();
            foreach (IItem child in GetChildren())
            {
                if (child is SpotSensor)
                {
                    returnVal.Add(child as SpotSensor);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Provides the edge sensors of a camera
        /// </summary>
        /// <returns>List of asset sensors</returns>
        public List<EdgeSensor> GetEdgeSensors()
        {
            return (from child in GetChildren().OfType<EdgeSensor>()
                    select child).ToList();
        }

        /// <summary>
        /// Provides the counter sensors of a camera
        /// </summary>
        /// <returns>List of counter sensors</returns>
        public List<ProductionCountSensor> GetProductionCountSensors()
        {
            return (from child in GetChildren().OfType<ProductionCountSensor>()
                    select child).ToList();
        }

        /// <summary>
        /// Queries the database for all the cameras under a given monitoring device or asset
        /// Insert the results into a collection of camera objects and returns this list
        /// </summary>
        /// <param name="parent">The monitoring device that is the parent of the camera(s)</param>
        /// <returns> A collection of cameras</returns>
        public static List<MonitoringCamera> GetCameras(IItem parent)
        {
            // If a database error occurs, it is swallowed and the cameras read up to that point
            // are returned. A parent that is neither a device nor an asset gets an empty list.
            List<MonitoringCamera> cameras = new List<MonitoringCamera>();

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();

                    string query;
                    MonitoringDevice parentDevice = null;
                    Asset parentAsset = null;
                    if (parent.Type == enItemType.MonitoringDevice)
                    {
                        // TableId is an integer, so it is concatenated into the SQL text directly.
                        // Rows come back in OrderOnParent order.
                        query = "SELECT * FROM MonitoringCameras WHERE ParentDeviceID = " + (parent as MonitoringDevice).TableId + " ORDER BY OrderOnParent";
                        parentDevice = parent as MonitoringDevice;
                    }
                    else if (parent.Type == enItemType.Asset)
                    {
                        query = "SELECT * FROM MonitoringCameras WHERE ParentAssetId = " + (parent as Asset).TableId + " ORDER BY OrderOnParent";
                        parentAsset = parent as Asset;
                    }
                    else
                        return cameras;


                    using (SQLiteCommand commandGetCameras = new SQLiteCommand(query, conn))
                    using (SQLiteDataReader reader = commandGetCameras.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string name, desc;
                            int id, order, deviceID, assetID;
                            Guid guid;
                            string serialNumber, model;
                            enFrameOrientation orientation;
                            double defaultDistance, focalLength;
                            enDistanceUnits distanceUnits;
                            AcquisitionType acquisType;
                            ReadCameraProperties(reader, parent.DatabaseID, out name, out desc, out id, out guid, out order, out serialNumber, out model, out orientation,
                                out defaultDistance, out distanceUnits, out focalLength, out acquisType, out deviceID, out assetID);


                            // When the parent is an asset, the device is looked up again for every
                            // row from that row's ParentDeviceID.
                            if (parentDevice == null || parent.Type == enItemType.Asset)
                                parentDevice = MonitoringDevice.FindFromTableId(deviceID, parent.DatabaseID);

                            // When the parent is a device, the asset is looked up again for every
                            // row, because each camera under one device can belong to a different
                            // asset. A ParentAssetID of -1 is passed to the lookup as is.
                            if (parentAsset == null || parent.Type == enItemType.MonitoringDevice)
                                parentAsset = Asset.FindFromTableId(assetID, parent.DatabaseID);

                            // The IItem parent is the queried item, whether that is a device or an
                            // asset, while parentDevice and parentAsset carry both links.
                            MonitoringCamera newCamera = new MonitoringCamera(name, desc, id, guid, parent, order, serialNumber, model, orientation, defaultDistance,
                                distanceUnits, focalLength, acquisType, parentDevice, parentAsset);

                            cameras.Add(newCamera);
                        }

                    }

                    conn.Close();
                }

            }
            catch (SQLiteException e)
            {
                e.ToString();
            }

            return cameras;
        }

        /// <summary>
        /// Finds the camera and deletes it from the database.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            // The row is deleted only by CameraID. Child sensor rows and other in-memory copies
            // are not touched here. removeType and dcd are not used.
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "DELETE FROM MonitoringCameras WHERE CameraID = @Id";
                    // Parameters are added after Prepare. Their values are bound when the command
                    // executes.
                    command.Prepare();
                    command.Parameters.AddWithValue("@Id", _id);
                    try
                    {
                        // A failed delete is passed on to the caller.
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                        throw;
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Updates the camera with any new information in the object's data members
        /// </summary>
        public override void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    // This writes every stored column from the fields, including AcquisitionType.
                    // ParentDeviceID and Guid are not written, so a camera never changes device
                    // through Update.
                    command.CommandText = "UPDATE MonitoringCameras SET Name = @Name, Description = @Desc, OrderOnParent = @Order, " +
                        "SerialNumber = @SerialNumber, ModelName = @Model, ParentAssetID = @AssetID, Orientation = @Orientation, " +
                        "DefaultDistance = @DefDistance, DistanceUnits = @DistUnits, FocalLength = @FocLength, AcquisitionType = @AcquisitionType WHERE CameraId = @Id";
                    command.Prepare();
                    command.Parameters.AddWithValue("@Name", _name);
                    command.Parameters.AddWithValue("@Desc", _description);
                    command.Parameters.AddWithValue("@Order", _orderOnParent);
                    command.Parameters.AddWithValue("@SerialNumber", _serialNumber);
                    command.Parameters.AddWithValue("@Model", _modelName);
                    // A camera with no asset is stored as NULL. ReadCameraProperties reads that
                    // back as -1.
                    if (_parentAsset != null)
                        command.Parameters.AddWithValue("@AssetID", _parentAsset.TableId);
                    else
                        command.Parameters.AddWithValue("@AssetID", System.DBNull.Value);
                    command.Parameters.AddWithValue("@Orientation", _orientation);
                    command.Parameters.AddWithValue("@DefDistance", _defaultDistance);
                    command.Parameters.AddWithValue("@DistUnits", _distanceUnits);
                    command.Parameters.AddWithValue("@FocLength", _focalLength);
                    command.Parameters.AddWithValue("@AcquisitionType", AcquisitionType);
                    command.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                        throw;
                    }
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Updates a pre-IL5/IL-x camera with imaging parameters that must be supplied by a previous preview image and options dialog round.
        /// </summary>
        /// <param name="focalLength"></param>
        /// <param name="distance"></param>
        /// <param name="distanceUnits"></param>
        /// <param name="orientation"></param>
        public void Update(double focalLength, double distance, enDistanceUnits distanceUnits, enFrameOrientation orientation)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    // This overload does not write AcquisitionType. The stored value is left
                    // unchanged.
                    command.CommandText = "UPDATE MonitoringCameras SET Name = @Name, Description = @Desc, OrderOnParent = @Order, " +
                        "SerialNumber = @SerialNumber, ModelName = @Model, ParentAssetID = @AssetID, Orientation = @Orientation, " +
                        "DefaultDistance = @DefDistance, DistanceUnits = @DistUnits, FocalLength = @FocLength WHERE CameraId = @Id";
                    command.Prepare();
                    command.Parameters.AddWithValue("@Name", _name);
                    command.Parameters.AddWithValue("@Desc", _description);
                    command.Parameters.AddWithValue("@Order", _orderOnParent);
                    command.Parameters.AddWithValue("@SerialNumber", _serialNumber);
                    command.Parameters.AddWithValue("@Model", _modelName);
                    if (_parentAsset != null)
                        command.Parameters.AddWithValue("@AssetID", _parentAsset.TableId);
                    else
                        command.Parameters.AddWithValue("@AssetID", System.DBNull.Value);
                    command.Parameters.AddWithValue("@Orientation", orientation);
                    command.Parameters.AddWithValue("@DefDistance", distance);
                    command.Parameters.AddWithValue("@DistUnits", distanceUnits);
                    command.Parameters.AddWithValue("@FocLength", focalLength);
                    command.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                conn.Close();
            }

            // The fields are set after the database write whether or not the write succeeded. The
            // object can then hold values that were never stored.
            _focalLength = focalLength;
            _defaultDistance = distance;
            _distanceUnits = distanceUnits;
            _orientation = orientation;
        }

        /// <summary>
        /// Refreshes the camera with any updates in the database (children)
        /// </summary>
        public override void Refresh()
        {
            _children = null;
            GetChildren();
        }

        /// <summary>
        /// Creates a new camera and inserts it into the database
        /// </summary>
        /// <returns> Monitoring Camera Object </returns>
        public static MonitoringCamera CreateCamera(IItem parent, string cameraName, string cameraDesc, Guid cameraGuid, string serialNumber, string modelName,
        enFrameOrientation orientation, double defaultDistance, enDistanceUnits distanceUnits, double focalLength, AcquisitionType acquisitionType)
        {
            // Only a monitoring device can own a new camera. For any other parent, or null, no row
            // is inserted and null is returned.
            if (parent == null || parent.Type != enItemType.MonitoringDevice)
                return null;

            // Zero means "not supplied" for both focal length and distance. For example, distance
            // 0 with English units becomes 3 (feet), and distance 0 with any other unit becomes 1
            // (meter).
            if (focalLength == 0)
                focalLength = DEF_FOCAL_LENGTH;

            if (defaultDistance == 0)
            {
                if (distanceUnits == enDistanceUnits.English)
                    defaultDistance = DEF_DISTANCE_FT;
                else
                    defaultDistance = DEF_DISTANCE_M;
            }

            MonitoringCamera newCamera = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();

                int parentID = 0;
                // FindParentID looks up the parent by Guid in MonitoringDevices and gives -1 when
                // no row matches.
                parentID = FindParentID(conn, parent);

                // Check the database to make sure the name is unique
                string dupCheckQuery = @"SELECT * FROM MonitoringCameras WHERE ParentDeviceID IS " + parentID.ToString();
                List<string> existingNames = new List<string>();
                using (SQLiteCommand dupCheckCommand = new SQLiteCommand(dupCheckQuery, conn))
                using (SQLiteDataReader reader = dupCheckCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = reader["Name"].ToString();
                        existingNames.Add(name);
                    }
                }
                // The name is made unique against the names of the existing cameras on this
                // device, so the stored name can differ from cameraName. The returned object
                // carries the adjusted name.
                string newCameraName = FindUniqueNameUnderParent(cameraName, 0, existingNames);
                // The new camera goes last. For example, three existing cameras with orders 0, 1
                // and 2 give the new one order 3. This relies on the existing orders having no
                // gaps.
                int nextOrder = existingNames.Count;

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = @"INSERT INTO MonitoringCameras(Name, Description, Guid, ParentDeviceID, OrderOnParent, SerialNumber, ModelName, " +
                        "Orientation, DefaultDistance, DistanceUnits, FocalLength, AcquisitionType) " +
                        "VALUES (@Name, @Desc, @Guid, @Parent, @Order, @SerialNum, @Model, @Orient, @DefDistance, @DistUnits, @FocLength, @AcquisitionType)";
                    command.Prepare();
                    command.Parameters.AddWithValue("@Name", newCameraName);
                    command.Parameters.AddWithValue("@Desc", cameraDesc);
                    command.Parameters.AddWithValue("@Guid", cameraGuid.ToString());
                    command.Parameters.AddWithValue("@Parent", parentID);
                    command.Parameters.AddWithValue("@Order", nextOrder);
                    command.Parameters.AddWithValue("@SerialNum", serialNumber);
                    command.Parameters.AddWithValue("@Model", modelName);
                    command.Parameters.AddWithValue("@Orient", orientation);
                    command.Parameters.AddWithValue("@DefDistance", defaultDistance);
                    command.Parameters.AddWithValue("@DistUnits", distanceUnits);
                    command.Parameters.AddWithValue("@FocLength", focalLength);
                    command.Parameters.AddWithValue("@AcquisitionType", acquisitionType);

                    try
                    {
                        command.ExecuteNonQuery();
                        // The row id is cast to int for the object. The new camera has no asset
                        // until AssociateWithAsset is called.
                        long id = conn.LastInsertRowId;

                        newCamera = new MonitoringCamera(newCameraName, cameraDesc, (int)id, cameraGuid, parent, nextOrder, serialNumber, modelName,
                            orientation, defaultDistance, distanceUnits, focalLength, acquisitionType, parent as MonitoringDevice, null);
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }

                conn.Close();
            }

            return newCamera;
        }

        /// <summary>
        /// Queries the database for a camera given its unique ID
        /// </summary>
        /// <param name="cameraId"> ID of Camera to Find</param>
        /// <param name="dbId">ID of the database to search</param>
        /// <returns>Monitoring Camera Object</returns>
        public static MonitoringCamera FindFromCameraId(int cameraId, int dbId)
        {
            MonitoringCamera camera = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbId), true))
                {
                    conn.Open();

                    // cameraId is an int, so formatting it into the SQL text directly yields only
                    // a number.
                    using (SQLiteCommand command = new SQLiteCommand(String.Format("SELECT * FROM MonitoringCameras WHERE CameraID = {0}", cameraId), conn))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Only the first matching row is used. If no row matches, HasRows is false
                        // and null is returned.
                        reader.Read();

                        if (reader.HasRows)
                        {
                            string name, desc;
                            int id, order, deviceId, assetId;
                            Guid guid;
                            string serialNum, model;
                            enFrameOrientation orientation;
                            double defaultDistance, focalLength;
                            enDistanceUnits distanceUnits;
                            AcquisitionType acquisitionType;
                            ReadCameraProperties(reader, dbId, out name, out desc, out id, out guid, out order, out serialNum, out model, out orientation,
                                out defaultDistance, out distanceUnits, out focalLength, out acquisitionType, out deviceId, out assetId);

                            // Get the parent device nstance
                            MonitoringDevice parentDevice = MonitoringDevice.FindFromTableId(deviceId, dbId);
                            // Get the asset from the current userSession
                            Asset asset = null;
                            // -1 is the marker ReadCameraProperties uses for a NULL asset column,
                            // so in that case no asset lookup is made.
                            if (assetId >= 0)
                                asset = Asset.FindFromTableId(assetId, dbId);

                            // The parent device serves both as the IItem parent and as the device
                            // link.
                            camera = new MonitoringCamera(name, desc, id, guid, parentDevice, order, serialNum, model, orientation, defaultDistance,
                                distanceUnits, focalLength, acquisitionType, parentDevice, asset);
                        }
                    }

                    conn.Close();
                }

            }
            catch (SQLiteException e)
            {
                e.ToString();
            }

            return camera;
        }

        /// <summary>
        /// Queries the database for a camera given its unique ID
        /// </summary>
        /// <param name="key"> ID of Camera to Find</param>
        /// <param name="dbId">ID of the database to search</param>
        /// <returns>Monitoring Camera Object</returns>
        public static MonitoringCamera FindFromId(Guid key, int dbId)
        {
            MonitoringCamera camera = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbId), true))
                {
                    conn.Open();

                    // Guid.ToString gives only hex digits and dashes, so the quoted literal is
                    // well formed. The match depends on the stored text using the same format as
                    // CreateCamera writes.
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MonitoringCameras WHERE Guid = '" + key.ToString() + "'", conn))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        reader.Read();

                        if (reader.HasRows)
                        {
                            string name, desc;
                            int id, order, deviceID, assetId;
                            Guid guid;
                            string serialNumber, model;
                            enFrameOrientation orientation;
                            double defaultDistance, focalLength;
                            enDistanceUnits distanceUnits;
                            AcquisitionType acquisitionType;
                            ReadCameraProperties(reader, dbId, out name, out desc, out id, out guid, out order, out serialNumber, out model, out orientation,
                                out defaultDistance, out distanceUnits, out focalLength, out acquisitionType, out deviceID, out assetId);

                             //Get the parent device instance
                            MonitoringDevice parentDevice = MonitoringDevice.FindFromTableId(deviceID, dbId);
                            //Get the asset from the current userSession
                            Asset asset = null;
                            if (assetId >= 0)
                                asset = Asset.FindFromTableId(assetId, dbId);

                            camera = new MonitoringCamera(name, desc, id, guid, parentDevice, order, serialNumber, model, orientation, defaultDistance,
                                distanceUnits, focalLength, acquisitionType, parentDevice, asset);
                        }
                    }

                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                e.ToString();
            }

            return camera;
        }

        /// <summary>
        /// Queries the database for a camera given its unique serial number
        /// </summary>
        /// <param name="serialNumber"> Serial number of Camera to Find</param>
        /// <param name="dbId">ID of the database to search</param>
        /// <returns>Monitoring Camera Object</returns>
        public static MonitoringCamera FindFromSerialNumber(string serialNumber, int dbId)
        {
            MonitoringCamera camera = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbId), true))
                {
                    conn.Open();

                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MonitoringCameras WHERE SerialNumber = @SerialNumber", conn))
                    {
                        command.Parameters.AddWithValue("@SerialNumber", serialNumber);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            reader.Read();

                            if (reader.HasRows)
                            {
                                string name, desc;
                                int id, order, deviceID, assetId;
                                Guid guid;
                                string model;
                                enFrameOrientation orientation;
                                double defaultDistance, focalLength;
                                enDistanceUnits distanceUnits;
                                AcquisitionType acquisitionType;
                                // The serialNumber parameter is overwritten with the value read
                                // from the row before the camera is built.
                                ReadCameraProperties(reader, dbId, out name, out desc, out id, out guid, out order, out serialNumber, out model, out orientation,
                                    out defaultDistance, out distanceUnits, out focalLength, out acquisitionType, out deviceID, out assetId);

                                //Get the parent device instance
                                MonitoringDevice parentDevice = MonitoringDevice.FindFromTableId(deviceID, dbId);
                                //Get the asset from the current userSession
                                Asset asset = null;
                                if (assetId >= 0)
                                    asset = Asset.FindFromTableId(assetId, dbId);

                                camera = new MonitoringCamera(name, desc, id, guid, parentDevice, order, serialNumber, model, orientation, defaultDistance,
                                    distanceUnits, focalLength, acquisitionType, parentDevice, asset);
                            }
                        }
                    }

                    conn.Close();
                }

            }
            catch (SQLiteException e)
            {
                e.ToString();
            }

            return camera;
        }

        /// <summary>
        /// Performs the move operation
        /// </summary>
        /// <param name="destination">Destination where the item should be moved to</param>
        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            // Only a cut is supported. For any other paste type nothing is moved and null is
            // returned.
            if (type == enCutCopyType.cut)
            {
                Move(destination);
                return this;
            }

            return null;
        }

        /// <summary>
        /// Performs the move operation
        /// </summary>
        /// <param name="destination">Destination where the item should be moved to</param>
        private void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();


                // Update the data object's state
                int oldOrderOnParent = _orderOnParent;

                // Update the order info for siblings under the old asset.
                Asset oldParent = _parentAsset;

                List<MonitoringCamera> oldParentSiblings = new List<MonitoringCamera>();
                // The old siblings come from the current asset, which must not be null. Their list
                // position is assumed to match OrderOnParent.
                foreach (IItem child in oldParent.Children)
                {
                    if (child.Type != enItemType.MonitoringCamera)
                        continue;
                    oldParentSiblings.Add(child as MonitoringCamera);
                }

                // Get all of the monitoring cameras under the new parent
                List<MonitoringCamera> newParentSiblings = new List<MonitoringCamera>();
                List<string> existingNames = new List<string>();
                // Children is loaded first if needed, so the name and order checks see the
                // destination's current cameras.
                if (destination.Children == null)
                    destination.GetChildren();
                foreach (IItem child in destination.Children)
                {
                    if (child.Type != enItemType.MonitoringCamera)
                        continue;
                    newParentSiblings.Add(child as MonitoringCamera);
                    existingNames.Add(child.Name);
                }

                // Make sure the name is unique under the new parent
                string newName = FindUniqueNameUnderParent(_name, 0, existingNames);
                // The moved camera goes to the end of the destination's cameras.
                int newOrderOnParent = newParentSiblings.Count;

                // The in-memory name and order change before the database write and stay changed
                // even if the write fails.
                _orderOnParent = newOrderOnParent;
                _name = newName;

                int destAssetID = (destination is Asset) ? (destination as Asset).TableId : FindParentID(conn, destination);

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "UPDATE MonitoringCameras SET Name = @Name, ParentAssetID = @ParentID, " +
                        "OrderOnParent = @Order WHERE CameraId = @Id";
                    command.Prepare();
                    command.Parameters.AddWithValue("@Name", _name);
                    command.Parameters.AddWithValue("@Order", _orderOnParent);
                    command.Parameters.AddWithValue("@ParentID", destAssetID);
                    command.Parameters.AddWithValue("@Id", _id);
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        ex.ToString();
                    }
                }

                // Iterate through the old parent siblings and update their order on their parent
                for (int i = oldOrderOnParent + 1; i < oldParentSiblings.Count; ++i)
                {
                    // Get the child
                    MonitoringCamera child = oldParentSiblings[i];
                    child.OrderOnParent = i - 1;
                    child.Update();
                }

                // Update the data object's state
                _parent = destination;
                if (destination is Asset)
                    _parentAsset = destination as Asset;

                conn.Close();
            }
        }

        /// <summary>
        /// Queries for the ID of the parent
        /// </summary>
        /// <param name="conn">SQLite Connection Object</param>
        /// <param name="destination"></param>
        /// <returns>-1 if parent could not be found, otherwise return ID</returns>
        private static int FindParentID(SQLiteConnection conn, IItem destination)
        {
            int parentID = -1;
            // The lookup is made by the destination's Guid in MonitoringDevices. If no row
            // matches, the result stays -1.
            string query = "SELECT * FROM MonitoringDevices WHERE Guid = '" + destination.Id.ToString() + "'";
            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                reader.Read();

                if (reader.HasRows)
                {
                    // The column is read as text and parsed, so a NULL DeviceID would throw a
                    // FormatException rather than give -1.
                    parentID = int.Parse(reader["DeviceID"].ToString());
                }
            }
            return parentID;
        }

        /// <summary>
        /// Reades camera properties from a reader object provided in the parameters
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadCameraProperties(SQLiteDataReader reader, int databaseID, out string name, out string desc, out int cameraId, out Guid guid,
            out int orderOnParent, out string serialNumber, out string modelName, out enFrameOrientation orientation, out double defaultDistance,
            out enDistanceUnits distanceUnits, out double focalLength, out AcquisitionType acquisitionType, out int parentDeviceID, out int parentAssetID)
        {
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();
            cameraId = int.Parse(reader["CameraID"].ToString());
            guid = new Guid(reader["Guid"].ToString());
            orderOnParent = int.Parse(reader["OrderOnParent"].ToString());
            serialNumber = reader["SerialNumber"].ToString();
            modelName = reader["ModelName"].ToString();
            // The stored integers are cast to enums without a range check, so an unknown number
            // becomes an undefined enum value.
            orientation = (enFrameOrientation)int.Parse(reader["Orientation"].ToString());
            // These values are parsed as float and widened to double, so stored values keep only
            // float precision. ToString and Parse both use the current culture, so they agree with
            // each other.
            defaultDistance = float.Parse(reader["DefaultDistance"].ToString());
            distanceUnits = (enDistanceUnits)int.Parse(reader["DistanceUnits"].ToString());
            focalLength = float.Parse(reader["FocalLength"].ToString());
            acquisitionType = (AcquisitionType)int.Parse(reader["AcquisitionType"].ToString());
            parentDeviceID = int.Parse(reader["ParentDeviceID"].ToString());
            // A NULL column becomes an empty string through ToString. That is how a camera with no
            // asset is recognised.
            string assetID = reader["ParentAssetID"].ToString();
            if (!String.IsNullOrEmpty(assetID))
                parentAssetID = int.Parse(assetID);
            else
                parentAssetID = -1;
        }

        /// <summary>
        /// This saves the whole camera, including the new asset, then tells the other copies. A
        /// non-null asset also makes them copy this copy's connection and monitoring state. A null
        /// asset clears the link but leaves their state alone.
        /// </summary>
        public void AssociateWithAsset(Asset assocAsset)
        {
            _parentAsset = assocAsset;
            bool changedAsset = true;
            if (_parentAsset == null)
                changedAsset = false;
            Update();

            if (!_respondingToChangeEvent)
                MonitoringCameraChanged(this, changedAsset); //Updates all instances of this camera in the program with any changes to the camera
        }

        private void OnMonitoringCameraChanged(MonitoringCamera sender, bool updateConnectedMonitoringState)
        {
            // The sender skips itself. Copies are matched by Id, which is not necessarily
            // reference identity.
            if (sender == this)
                return;

            if (sender.Id == Id)
            {
                // While the flag is set, assigning values raises no further event. The fields are
                // written directly anyway, so Name's setter is not involved.
                _respondingToChangeEvent = true;
                _name = sender.Name;
                if (updateConnectedMonitoringState)
                {
                    _cameraMonitoring = sender.CameraMonitoring;
                    _cameraConnected = sender.CameraConnected;
                }
                // The asset link is always copied, even when it is null, but it is not saved to
                // the database from here.
                _parentAsset = sender.ParentAsset;
                _respondingToChangeEvent = false;
            }
        }

        public bool IsPixelinkCamera
        {
            get
            {
                // Null or blank model names are never matched. Otherwise this is a
                // case-insensitive prefix test against a fixed list of model strings.
                return !(String.IsNullOrWhiteSpace(ModelName)) &&
                    (ModelName.StartsWith("PL-D753MU-AF16", StringComparison.OrdinalIgnoreCase) ||
                    ModelName.StartsWith("PL-D753MU-BL-AF", StringComparison.OrdinalIgnoreCase) ||
                    ModelName.StartsWith("PL-D753MU-T", StringComparison.OrdinalIgnoreCase) || 
                    ModelName.StartsWith("PL-X957MG-BL", StringComparison.OrdinalIgnoreCase));
            }
        }

        public bool IsBaslerGigECamera
        {
            get
            {
                return !(String.IsNullOrWhiteSpace(ModelName)) &&
                    (ModelName.StartsWith("a2A1920-165g5m", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// These capability values are the same for every camera of this class.
        /// </summary>
        public bool SupportsParameters { get { return false; } }

        public int SupportsBlockData { get { return 0; } }

        public bool SupportsMP4 { get { return true; } }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }
        #endregion
    }
}
