/*
 * Models one monitoring device as a node in an item hierarchy, stored as one row of the
 * MonitoringDevices table in a SQLite database chosen by a database ID. Static methods read rows
 * into instances (by parent, by DeviceID, by Guid or by machine name) and insert new rows, while
 * Update, Delete and Move write an existing instance back. Children are built lazily and cached in
 * _children: a sensor container first, then a trigger container, then the device's lights. Most
 * lookup and add/remove helpers reach cameras, sensors and triggers through that cached list. The
 * connected and monitoring flags choose the tree icon and which containers are visible, and
 * switching monitoring pushes the flag down to loaded cameras, their virtual sensors and external
 * sensors.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Xml.Serialization;
using QUAVIREX.Common;

namespace Hierarchy
{
    /// <summary>
    /// A device node whose in-memory state (connection, monitoring, cached children) lives only in
    /// this object, while name, order, Uri, machine name, storage and hardware settings round-trip
    /// through the MonitoringDevices table.
    /// </summary>
    public class MonitoringDevice : HierarchyBase
    {
        #region Member Variables
        private string _uri;
        /// <summary>
        /// Kept with the casing it was given, but Update and CreateMonitoringDevice write it
        /// upper-cased and FindFromMachineName upper-cases its search text, so lookups by machine
        /// name ignore case.
        /// </summary>
        private string _machineName;

        /// <summary>
        /// Starts false in both constructors. It drives ImageIndex and the VisibleInHierarchy of
        /// each child, and GetChildren reads it when it first builds the containers.
        /// </summary>
        private bool _deviceConnected;
        /// <summary>
        /// The DeviceMonitoring accessors take _deviceMonitoringLock around this field. ImageIndex,
        /// UpdateChildrenBasedOnMonitoringState and GetChildren read it, GetChildren through the
        /// property and the other two directly.
        /// </summary>
        private bool _deviceMonitoring;
        private readonly object _deviceMonitoringLock = new object();
        /// <summary>
        /// ImageIndex checks this camera first when the hardware is Edge, and scans the child
        /// cameras only if it is null or not a Basler GigE camera.
        /// </summary>
        public MonitoringCamera EdgeCamera { get; set; }

        /// <summary>
        /// Loaded from the UseExternalStorage column and written back by Update as its integer
        /// value. CreateMonitoringDevice stores 0 in the column and gives the new object
        /// ExternalStorageType.None.
        /// </summary>
        private ExternalStorageType _externalStorageType;
        /// <summary>
        /// CreateMonitoringDevice does not insert this column, and the object it returns holds
        /// string.Empty here. Update writes it back.
        /// </summary>
        private string _externalStoragePath;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Takes the database ID from parent.DatabaseID inside the base-constructor call, so parent
        /// must not be null. Used by the loaders that know the parent, and by
        /// CreateMonitoringDevice.
        /// </summary>
        public MonitoringDevice(
            string name, 
            string description, 
            int id, 
            Guid guid, 
            IItem parent, 
            int orderOnParent, 
            string uri, 
            string machineName, 
            ExternalStorageType externalStorageTypeType, 
            string externalStoragePath, 
            HardwareType hardwareType,
            EdgePanTiltMode edgePTMode = EdgePanTiltMode.NotApplicable,
            int edgePTMonitoringInterval = 0)
            :
            base(name, description, id, guid, parent, orderOnParent, parent.DatabaseID)
        {
            _type = enItemType.MonitoringDevice;
            _uri = uri;
            _machineName = machineName;
            // A new instance is disconnected and not monitoring, so ImageIndex shows a
            // disconnected icon and GetChildren hides both containers until DeviceConnected is
            // set.
            _deviceConnected = false;
            _deviceMonitoring = false;
            _externalStorageType = externalStorageTypeType;
            _externalStoragePath = externalStoragePath;
            Hardware = hardwareType;
            EdgePTMode = edgePTMode;
            EdgePTMonitoringInterval = edgePTMonitoringInterval;
        }

        /// <summary>
        /// Passes a null parent and takes the database ID directly. The FindFrom lookups build
        /// their results with this constructor, so those devices carry no parent until one is
        /// assigned elsewhere.
        /// </summary>
        public MonitoringDevice(
            string name, 
            string description, 
            int id, 
            Guid guid, 
            int orderOnParent, 
            int dbID, 
            string uri, 
            string machineName, 
            ExternalStorageType externalStorageType, 
            string externalStoragePath,
            HardwareType hardwareType,
            EdgePanTiltMode edgePTMode = EdgePanTiltMode.NotApplicable,
            int edgePTMonitoringInterval = 0)
            :
            base(name, description, id, guid, null, orderOnParent, dbID)
        {
            _type = enItemType.MonitoringDevice;
            _uri = uri;
            _machineName = machineName;
            _deviceConnected = false;
            _deviceMonitoring = false;
            _externalStorageType = externalStorageType;
            _externalStoragePath = externalStoragePath;
            Hardware = hardwareType;
            EdgePTMode = edgePTMode;
            EdgePTMonitoringInterval = edgePTMonitoringInterval;
        }
        #endregion

        /// <summary>
        /// Picks the ImageIndex branch and the visibility rules in
        /// UpdateChildrenBasedOnMonitoringState. When the value is EdgePanTilt, GetVirtualSensors
        /// reads virtual sensors from the sensor container instead of from cameras.
        /// </summary>
        public HardwareType Hardware { get; set; }

        /// <summary>
        /// Only takes effect together with Hardware == Edge. In that case EdgeAsInAndOutTrigger and
        /// EdgeAsPanTiltTrigger select different visibility rules, and only EdgeAsPanTiltTrigger
        /// makes GetEdgeSensors return anything.
        /// </summary>
        public EdgePanTiltMode EdgePTMode { get; set; }

        /// <summary>
        /// Read from and written to the EdgePTMonitoringInterval column. GetSpotDevices and Copy
        /// leave it at the constructor default of 0.
        /// </summary>
        public int EdgePTMonitoringInterval { get; set; }

        public bool EdgePTActiveTriggeringPeriodEnabled { get; set; }

        public DateTime EdgePTActiveTriggeringPeriod_Start { get; set; }

        public DateTime EdgePTActiveTriggeringPeriod_End { get; set; }

        public List<DayOfWeek> EdgePTActiveTriggeringPeriod_DaysOfWeek { get; set; }

        public bool IsEdgeOrEdgePanTiltHardware => Hardware == HardwareType.Edge || Hardware == HardwareType.EdgePanTilt;

        #region Properties
        /// <summary>
        /// Computed from Hardware and the two state flags, so it is excluded from XML
        /// serialization. The first group of hardware types returns SETUP_DEVICE_*, EdgePanTilt
        /// returns SETUP_SPOTDEVICE_*, and Edge returns SETUP_BASLER_* when a Basler camera is
        /// found and SETUP_DEVICE_* otherwise. Any other hardware type gives 0. Example: Edge
        /// hardware that is connected but not monitoring, with a Basler child camera, gives
        /// SETUP_BASLER_CONNECTED.
        /// </summary>
        [XmlIgnore]
        public override int ImageIndex
        {
            get
            {
                if (Hardware == HardwareType.RapidFireHS ||
                    Hardware == HardwareType.MakoMRQE ||
                    Hardware == HardwareType.ASSET_Eval)
                {
                    // Monitoring only matters when the device is connected. A device flagged as
                    // monitoring but not connected still shows the disconnected icon.
                    if (_deviceConnected)
                    {
                        if (_deviceMonitoring)
                            return (int)ImageLib.ImageIndex.SETUP_DEVICE_MONITORING;
                        else
                            return (int)ImageLib.ImageIndex.SETUP_DEVICE_CONNECTED;
                    }
                    else
                        return (int)ImageLib.ImageIndex.SETUP_DEVICE_DISCONNECTED;
                }
                else if (Hardware == HardwareType.EdgePanTilt)
                {
                    if (_deviceConnected)
                    {
                        if (_deviceMonitoring)
                            return (int)ImageLib.ImageIndex.SETUP_SPOTDEVICE_MONITORING;
                        else
                            return (int)ImageLib.ImageIndex.SETUP_SPOTDEVICE_CONNECTED;
                    }
                    else
                        return (int)ImageLib.ImageIndex.SETUP_SPOTDEVICE_DISCONNECTED;
                }
                else if (Hardware == HardwareType.Edge)
                {
                    // Evaluated before the connection check, so even a disconnected Edge device
                    // may call GetCameras, which builds the cached child list through GetChildren
                    // if it does not exist yet. The || short-circuits, so the child scan runs only
                    // when EdgeCamera is null or not Basler.
                    var isBaslerCamera = (EdgeCamera != null && EdgeCamera.IsBaslerGigECamera) || GetCameras().Any(x => x.IsBaslerGigECamera);
                    if (_deviceConnected)
                    {
                        if (_deviceMonitoring)
                        {
                            return !isBaslerCamera
                                ? (int) ImageLib.ImageIndex.SETUP_DEVICE_MONITORING
                                : (int) ImageLib.ImageIndex.SETUP_BASLER_MONITORING;
                        }
                        else
                        {
                            return !isBaslerCamera
                                ? (int) ImageLib.ImageIndex.SETUP_DEVICE_CONNECTED
                                : (int) ImageLib.ImageIndex.SETUP_BASLER_CONNECTED;
                        }
                    }
                    else
                    {
                        return !isBaslerCamera
                            ? (int) ImageLib.ImageIndex.SETUP_DEVICE_DISCONNECTED
                            : (int) ImageLib.ImageIndex.SETUP_BASLER_DISCONNECTED;
                    }
                }
                // Any hardware type not handled above falls through to index 0.
                return 0;
            }
        }

        public String Uri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        /// <summary>
        /// The getter returns the caller's casing. The stored copy is upper-cased, so comparisons
        /// against database values should not rely on this casing.
        /// </summary>
        public String MachineName
        {
            get { return _machineName; }
            set { _machineName = value; }
        }

        /// <summary>
        /// Each assignment, even one that does not change the value, re-runs the visibility rules
        /// over every child. That call goes through GetChildren, so the child list is created here
        /// if it did not exist.
        /// </summary>
        public bool DeviceConnected
        {
            get { return _deviceConnected; }
            set
            {
                _deviceConnected = value;
                UpdateChildrenBasedOnMonitoringState();
            }
        }

        /// <summary>
        /// Sets each child's VisibleInHierarchy from the connection flag using three rules. Edge
        /// with EdgeAsInAndOutTrigger, or EdgePanTilt: sensor and trigger containers follow
        /// _deviceConnected and lose their cached contents, while lights are left alone. Edge with
        /// EdgeAsPanTiltTrigger: the sensor container follows _deviceConnected, and the trigger
        /// container is visible only when connected and not monitoring. Any other hardware: every
        /// child, lights included, follows _deviceConnected. The DeviceMonitoring setter does not
        /// call this method, so the monitoring-dependent trigger rule is applied only here and when
        /// GetChildren first builds the list.
        /// </summary>
        public void UpdateChildrenBasedOnMonitoringState()
        {
            foreach (var child in GetChildren())
            {
                if ((Hardware == HardwareType.Edge && EdgePTMode == EdgePanTiltMode.EdgeAsInAndOutTrigger) ||
                    Hardware == HardwareType.EdgePanTilt)
                {
                    if (child.Type == enItemType.Sensor || child.Type == enItemType.Trigger)
                    {
                        child.VisibleInHierarchy = _deviceConnected;
                        // Clearing Children makes the helpers below, which test for null and call
                        // the container's GetChildren, load the container's contents again the
                        // next time they are used.
                        child.Children = null;
                    }
                }
                else if (Hardware == HardwareType.Edge && EdgePTMode == EdgePanTiltMode.EdgeAsPanTiltTrigger)
                {
                    if (child.Type == enItemType.Sensor)
                        child.VisibleInHierarchy = _deviceConnected;
                    if (child.Type == enItemType.Trigger)
                    {
                        // Example: Edge in EdgeAsPanTiltTrigger mode, connected and monitoring,
                        // gives true && false, so the Triggers container is hidden. GetChildren
                        // applies the same rule.
                        child.VisibleInHierarchy = _deviceConnected && !_deviceMonitoring;
                        child.Children = null;
                    }
                }
                else
                    child.VisibleInHierarchy = _deviceConnected;
            }
        }

        /// <summary>
        /// Both accessors lock _deviceMonitoringLock. The setter stores the flag and then, still
        /// under the lock, copies it to the loaded contents of each child.
        /// </summary>
        public bool DeviceMonitoring
        {
            get
            {
                lock (_deviceMonitoringLock)
                {
                    return _deviceMonitoring;
                }
            }
            set
            {
                lock (_deviceMonitoringLock)
                {
                    _deviceMonitoring = value;
                    // If GetChildren has never run there is nothing to update, and the setter does
                    // not build the list.
                    if (_children == null) return;
                    // Gathers the contents of each container one level down. A container whose
                    // Children is still null is skipped, so items that are not loaded do not
                    // receive the flag.
                    var childCollections = new List<IItem>();
                    foreach (var child in _children)
                    {
                        if (child.Children == null) continue;
                        childCollections.AddRange(child.Children);
                    }

                    foreach (var child in childCollections)
                    {
                        // A camera gets CameraMonitoring, and each of its children that is a
                        // VirtualSensor gets SensorMonitoring. The camera's other children are not
                        // touched. GetChildren on the camera may load its children here.
                        if (child.Type == enItemType.MonitoringCamera)
                        {
                            (child as MonitoringCamera).CameraMonitoring = _deviceMonitoring;
                            foreach (var grandChild in (child as MonitoringCamera).GetChildren())
                            {
                                if (grandChild is VirtualSensor)
                                    (grandChild as VirtualSensor).SensorMonitoring = _deviceMonitoring;
                            }
                            continue;
                        }

                        // External sensors get SensorMonitoring. Items of any other type, such as
                        // triggers in the trigger container, are left unchanged.
                        if (child.Type == enItemType.ExternalSensor)
                        {
                            (child as ExternalSensor).SensorMonitoring = _deviceMonitoring;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mapped to the UseExternalStorage column by Update and excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public ExternalStorageType ExternalStorageType
        {
            get { return _externalStorageType; }
            set { _externalStorageType = value; }
        }

        /// <summary>
        /// Mapped to the ExternalStoragePath column by Update and excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public string ExternalStoragePath
        {
            get { return _externalStoragePath; }
            set { _externalStoragePath = value;  }
        }
        #endregion

        #region methods
        /// <summary>
        /// Builds the list once and then returns the same cached instance on every call, so callers
        /// that add to or remove from the returned list change this device's children. The order is
        /// fixed: the Sensors container, the Triggers container, then the lights. Helpers below
        /// find the containers with Find by type.
        /// </summary>
        public override List<IItem> GetChildren()
        {
            if (_children != null) return _children;

            _children = new List<IItem>();
            // The containers are created with -1 and this device as parent. Visibility is set only
            // when they are created; later changes come from UpdateChildrenBasedOnMonitoringState.
            var snsrContainer = new SensorContainer("Sensors", string.Empty, -1, this);
            if (_deviceConnected == false) snsrContainer.VisibleInHierarchy = false;
            _children.Add(snsrContainer);

            var trgrContainer = new TriggerContainer("Triggers", string.Empty, -1, this);
            // Hidden when disconnected. When connected, it is also hidden for Edge in
            // EdgeAsPanTiltTrigger mode while monitoring, which matches the rule in
            // UpdateChildrenBasedOnMonitoringState.
            if (_deviceConnected == false) trgrContainer.VisibleInHierarchy = false;
            else if (Hardware == HardwareType.Edge && 
                     EdgePTMode == EdgePanTiltMode.EdgeAsPanTiltTrigger &&
                     DeviceMonitoring)
                trgrContainer.VisibleInHierarchy = false;
            _children.Add(trgrContainer);
            // Lights are appended after the two containers, so indexes 0 and 1 always hold the
            // containers in a freshly built list.
            _children.AddRange(MonitoringLight.GetLights(this));

            return _children;
        }

        /// <summary>
        /// Reads every matching row, ordered by OrderOnParent, into a device attached to parent,
        /// using parent.DatabaseID to choose the database. Only SQLiteException is caught. A
        /// malformed Guid, number or enum text in a row throws out of the method.
        /// </summary>
        public static List<MonitoringDevice> GetMonitoringDevices(IItem parent, bool filter = true)
        {
            List<MonitoringDevice> devices = new List<MonitoringDevice>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    // With filter set, rows whose HardwareType column is 4 are excluded, and those
                    // are exactly the rows GetSpotDevices returns. With filter cleared, all rows
                    // are read.
                    var commandText = filter ? "SELECT * FROM MonitoringDevices WHERE HardwareType <> 4 ORDER BY OrderOnParent" : "SELECT * FROM MonitoringDevices ORDER BY OrderOnParent";
                    using (SQLiteCommand command = new SQLiteCommand(commandText, conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string name = reader["Name"].ToString();
                                string desc = reader["Description"].ToString();
                                int id = Int32.Parse(reader["DeviceID"].ToString());
                                Guid guid = new Guid(reader["Guid"].ToString());
                                int order = Int32.Parse(reader["OrderOnParent"].ToString());

                                string uri = reader["Uri"].ToString();
                                string machName = reader["MachineName"].ToString();
                                // Enum.Parse accepts either the member name or its numeric text.
                                // Update writes the numeric value, so numbers are what this
                                // normally reads.
                                ExternalStorageType extStorage = (ExternalStorageType)Enum.Parse(typeof(ExternalStorageType), reader["UseExternalStorage"].ToString());
                                string extStoragePath = reader["ExternalStoragePath"].ToString();
                                HardwareType hardwareType = (HardwareType) Enum.Parse(typeof (HardwareType), reader["HardwareType"].ToString());
                                EdgePanTiltMode edgePTMode = (EdgePanTiltMode)Enum.Parse(typeof(EdgePanTiltMode), reader["EdgePTMode"].ToString());
                                int edgePTMonitoringInterval = Int32.Parse(reader["EdgePTMonitoringInterval"].ToString());

                                MonitoringDevice mon = new MonitoringDevice(
                                    name, 
                                    desc, 
                                    id, 
                                    guid, 
                                    parent, 
                                    order, 
                                    uri, 
                                    machName,
                                    extStorage,
                                    extStoragePath,
                                    hardwareType,
                                    edgePTMode,
                                    edgePTMonitoringInterval);
                                devices.Add(mon);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                // The exception is dropped and the devices read before the failure are returned,
                // so a database error can show up as a short or empty list.
                e.ToString();
            }

            return devices;
        }

        /// <summary>
        /// Returns only rows whose HardwareType column is 4, ordered by OrderOnParent. EdgePTMode
        /// and EdgePTMonitoringInterval are not read, so the results keep NotApplicable and 0
        /// whatever the row holds.
        /// </summary>
        public static List<MonitoringDevice> GetSpotDevices(IItem parent)
        {
            List<MonitoringDevice> devices = new List<MonitoringDevice>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MonitoringDevices WHERE HardwareType = 4 ORDER BY OrderOnParent", conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string name = reader["Name"].ToString();
                                string desc = reader["Description"].ToString();
                                int id = Int32.Parse(reader["DeviceID"].ToString());
                                Guid guid = new Guid(reader["Guid"].ToString());
                                int order = Int32.Parse(reader["OrderOnParent"].ToString());

                                string uri = reader["Uri"].ToString();
                                string machName = reader["MachineName"].ToString();
                                ExternalStorageType extStorage = (ExternalStorageType)Enum.Parse(typeof(ExternalStorageType), reader["UseExternalStorage"].ToString());
                                string extStoragePath = reader["ExternalStoragePath"].ToString();
                                HardwareType hardwareType = (HardwareType)Enum.Parse(typeof(HardwareType), reader["HardwareType"].ToString());

                                MonitoringDevice mon = new MonitoringDevice(
                                    name,
                                    desc,
                                    id,
                                    guid,
                                    parent,
                                    order,
                                    uri,
                                    machName,
                                    extStorage,
                                    extStoragePath,
                                    hardwareType);
                                devices.Add(mon);
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (SQLiteException e)
            {
                // As in GetMonitoringDevices, a SQLiteException ends the read and the devices
                // gathered so far are returned.
                e.ToString();
            }

            return devices;
        }

        /// <summary>
        /// Removes dependents before the device row in a fixed order: complex triggers, then the
        /// trigger container's items, then lights, then for each camera its timer, virtual, spot
        /// and edge sensors followed by the camera itself, then external sensors, and last the
        /// MonitoringDevices row. Complex triggers, cameras, timer sensors and external sensors
        /// come from static lookups. Simple triggers and lights come from this device's cached
        /// children, which GetChildren builds if needed. Each removal passes on removeType and dcd
        /// unchanged.
        /// </summary>
        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            // Delete complex triggers
            var complexTriggers = ComplexTrigger.GetComplexTriggers(this);
            foreach (var complexTrigger in complexTriggers)
            {
                complexTrigger.Delete(removeType, dcd);
            }

            // Delete triggers
            var simpleTriggers = GetAllTriggers();
            foreach (var simpleTrigger in simpleTriggers)
            {
                simpleTrigger.Delete(removeType, dcd);
            }

            // Delete lights
            var lights = GetLights();
            foreach (var light in lights)
            {
                light.Delete(removeType, dcd);
            }

            // Delete cameras and virtual sensors
            var cameras = MonitoringCamera.GetCameras(this);
            // Each camera's sensors are deleted before the camera, so no sensor is left pointing
            // at a camera that is already gone.
            foreach (var cam in cameras)
            {
                // Timer Sensors
                var timerSensors = TimerSensor.GetTimerSensors(cam);
                foreach (var timerSensor in timerSensors)
                {
                    timerSensor.Delete(removeType, dcd);
                }

                // Virtual Sensors
                var virtualSensors = cam.GetVirtualSensors();
                foreach (var vs in virtualSensors)
                {
                    vs.Delete(removeType, dcd);
                }

                // Spot Sensors
                var spotSensors = cam.GetSpotSensors();
                foreach (var spotSensor in spotSensors)
                {
                    spotSensor.Delete(removeType, dcd);
                }

                // Edge Sensors
                var edgeSensors = cam.GetEdgeSensors();
                foreach (var edgeSensor in edgeSensors)
                {
                    edgeSensor.Delete(removeType, dcd);
                }

                cam.Delete(removeType, dcd);
            }

            // Delete sensors
            var sensors = ExternalSensor.GetExternalSensors(this);
            foreach (var sens in sensors)
            {
                sens.Delete(removeType, dcd);
            }

            // delete this object
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    // Prepare runs before the parameter is added and the parameter is still bound
                    // when ExecuteNonQuery runs. Deleting by DeviceID removes at most this one
                    // row.
                    command.CommandText = "DELETE FROM MonitoringDevices WHERE DeviceID = @Id";
                    command.Prepare();
                    command.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        // A SQLiteException here is ignored. The dependents above are already
                        // deleted by then, and this object and its cached children are left as
                        // they are.
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Writes every persisted field back to the row with this DeviceID. Guid and DeviceID
        /// themselves are not changed. Enums are stored as their integer values, and the machine
        /// name is upper-cased, so _machineName must not be null. A SQLiteException is caught and
        /// dropped, leaving the row as it was.
        /// </summary>
        public override void Update()
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "UPDATE MonitoringDevices SET Name = @Name, Description = @Desc, OrderOnParent = @Order, Uri = @UriStr, MachineName = @MachName, UseExternalStorage = @UseExternalStorage, ExternalStoragePath = @ExternalStoragePath, HardwareType = @HardwareType, EdgePTMode = @EdgePTMode, EdgePTMonitoringInterval = @EdgePTMonInt WHERE DeviceId = @Id";
                    command.Prepare();

                    command.Parameters.AddWithValue("@Name", _name);
                    command.Parameters.AddWithValue("@Desc", _description);
                    command.Parameters.AddWithValue("@Order", _orderOnParent);
                    command.Parameters.AddWithValue("@UriStr", _uri);
                    command.Parameters.AddWithValue("@MachName", _machineName.ToUpper());
                    command.Parameters.AddWithValue("@UseExternalStorage", (int)_externalStorageType);
                    command.Parameters.AddWithValue("@ExternalStoragePath", _externalStoragePath);
                    command.Parameters.AddWithValue("@HardwareType", (int)Hardware);
                    command.Parameters.AddWithValue("@EdgePTMode", (int)EdgePTMode);
                    command.Parameters.AddWithValue("@EdgePTMonInt", EdgePTMonitoringInterval);
                    command.Parameters.AddWithValue("@Id", _id);

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }
                conn.Close();
            }
        }

        public override void Refresh()
        {
            // NOOP
        }

        public static MonitoringDevice CreateMonitoringDevice(
            IItem parent, 
            string deviceName, 
            string deviceDesc, 
            string uri, 
            string machineName, 
            HardwareType hardwareType,
            EdgePanTiltMode edgePTMode = EdgePanTiltMode.NotApplicable,
            int edgePTMonitoringInterval = 0)
        {
            var deviceGuid = Guid.NewGuid();
            return CreateMonitoringDevice(parent, deviceName, deviceDesc, deviceGuid, uri, machineName, hardwareType, edgePTMode, edgePTMonitoringInterval);
        }

        /// <summary>
        /// Returns null without touching the database unless parent is the DeviceRoot item.
        /// Otherwise it inserts a row with a unique name and the next order value and returns a
        /// device built from the same values. It also returns null if the insert fails.
        /// </summary>
        public static MonitoringDevice CreateMonitoringDevice(
            IItem parent, 
            string deviceName, 
            string deviceDesc, 
            Guid deviceGuid, 
            string uri, 
            string machineName, 
            HardwareType hardwareType,
            EdgePanTiltMode edgePTMode,
            int edgePTMonitoringInterval)
        {
            if (parent.Type != enItemType.DeviceRoot) return null;

            MonitoringDevice device = null;
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(parent.DatabaseID), true))
            {
                conn.Open();
                // Reads the Name of every row in the table, not only rows under this parent and
                // including the rows GetSpotDevices returns, so new names are unique across the
                // whole table.
                string commandText = "SELECT * FROM MonitoringDevices";
                List<string> sensorNames = new List<string>();
                using (SQLiteCommand command = new SQLiteCommand(commandText, conn))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string name = reader["Name"].ToString();
                            sensorNames.Add(name);
                        }
                    }
                }
                
                // The base-class helper derives a name not already in sensorNames, starting its
                // search from 0.
                string uniqueName = FindUniqueNameUnderParent(deviceName, 0, sensorNames);

                // Appends the device after all existing rows. Example: with three rows already
                // present, the new device gets OrderOnParent 3, whatever order values those rows
                // hold.
                int orderOnParent = sensorNames.Count;

                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.CommandText = "INSERT INTO MonitoringDevices(Name, Description, Guid, OrderOnParent, Uri, MachineName, UseExternalStorage, HardwareType, EdgePTMode, EdgePTMonitoringInterval)" +
                                          "VALUES (@Name, @Desc, @Guid, @Order, @UriStr, @MachName, @UseExternalStorage, @HardwareType, @EdgePTMode, @EdgePTMonInt)";
                    command.Prepare();

                    command.Parameters.AddWithValue("@Name", uniqueName);
                    command.Parameters.AddWithValue("@Desc", deviceDesc);
                    command.Parameters.AddWithValue("@Guid", deviceGuid.ToString());
                    command.Parameters.AddWithValue("@Order", orderOnParent);
                    command.Parameters.AddWithValue("@UriStr", uri);
                    // The row gets the upper-cased machine name, while the returned object keeps
                    // the caller's casing.
                    command.Parameters.AddWithValue("@MachName", machineName.ToUpper());
                    command.Parameters.AddWithValue("@UseExternalStorage", (int)0);
                    command.Parameters.AddWithValue("@HardwareType", (int)hardwareType);
                    command.Parameters.AddWithValue("@EdgePTMode", (int)edgePTMode);
                    command.Parameters.AddWithValue("@EdgePTMonInt", edgePTMonitoringInterval);

                    try
                    {
                        command.ExecuteNonQuery();
                        // The new device's numeric id is the SQLite rowid of the inserted row,
                        // narrowed to int.
                        var lastRowId = conn.LastInsertRowId;
                        device = new MonitoringDevice(
                            uniqueName,
                            deviceDesc,
                            (int)lastRowId,
                            deviceGuid,
                            parent,
                            orderOnParent,
                            uri,
                            machineName,
                            ExternalStorageType.None,
                            string.Empty,
                            hardwareType,
                            edgePTMode,
                            edgePTMonitoringInterval);
                    }
                    catch (SQLiteException e)
                    {
                        e.ToString();
                    }
                }
                conn.Close();
            }
            return device;
        }

        /// <summary>
        /// A cut moves this same instance and returns it. A copy returns a new device from Copy,
        /// which is null when the destination is not the DeviceRoot.
        /// </summary>
        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            if (type == enCutCopyType.Cut)
            {
                Move(destination);
                return this;
            }
            
            return Copy(destination);
        }

        /// <summary>
        /// Renames the device so its name is unique among the destination's Asset children, gives
        /// it the next order after those assets, writes the new name and order to its row, and
        /// shifts later Asset siblings under the old parent down by one. _parent must be non-null.
        /// This method does not add this device to, or remove it from, any parent's Children list.
        /// </summary>
        internal void Move(IItem destination)
        {
            using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(_dbID), true))
            {
                conn.Open();

                int tempOrder = _orderOnParent;
                var tempParent = _parent;

                List<Asset> tempOrigAssets = new List<Asset>();
                foreach (var item in tempParent.Children)
                {
                    if (item.Type == enItemType.Asset)
                        tempOrigAssets.Add(item as Asset);
                }

                List<Asset> tempAssets = new List<Asset>();
                List<String> tempAssetNames = new List<String>();
                // Loads the destination's children so its assets can be counted and their names
                // compared.
                if (destination.Children == null)
                {
                    destination.GetChildren();
                }

                foreach (var item in destination.Children)
                {
                    if (item.Type == enItemType.Asset)
                    {
                        tempAssets.Add(item as Asset);
                        tempAssetNames.Add(item.Name);
                    }
                }

                string uniqueName = FindUniqueNameUnderParent(_name, 0, tempAssetNames);

                // Example: a destination holding two assets gives this device OrderOnParent 2.
                _orderOnParent = tempAssets.Count;
                _name = uniqueName;

                String query = "SELECT * FROM Folders WHERE Guid = @Guid";
                Guid testGuid = destination.Id;

                using (SQLiteCommand command = new SQLiteCommand(query, conn))
                {
                    command.Parameters.AddWithValue("@Guid", testGuid.ToString());
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        using (SQLiteCommand command2 = new SQLiteCommand(conn))
                        {
                            // Read is called once and HasRows decides the branch. A device row
                            // has no parent column, so both branches write only its name and
                            // order.
                            reader.Read();
                            if (reader.HasRows)
                            {
                                int destFolderId = Int32.Parse(reader["FolderID"].ToString());
                                command2.CommandText = "UPDATE MonitoringDevices SET Name = @Name, OrderOnParent = @Order WHERE DeviceID = @Id";
                                command2.Prepare();
                                // The statement has no @ParentID, so this parameter is not used.
                                command2.Parameters.AddWithValue("@ParentID", destFolderId);
                            }
                            else
                            {
                                command2.CommandText = "UPDATE MonitoringDevices SET Name = @Name, OrderOnParent = @Order WHERE DeviceID = @Id";
                                command2.Prepare();
                            }
                            command2.Parameters.AddWithValue("@Name", _name);
                            command2.Parameters.AddWithValue("@Order", _orderOnParent);
                            command2.Parameters.AddWithValue("@Id", _id);

                            try
                            {
                                command2.ExecuteNonQuery();
                            }
                            catch (SQLiteException e)
                            {
                                e.ToString();
                            }
                        }
                    }
                }

                // Assumes the old parent's assets appear in list position equal to their order.
                // Example: the device had order 1 among four assets, so the assets at positions 2
                // and 3 get orders 1 and 2, and each is written with Update.
                for (int i = tempOrder + 1; i < tempOrigAssets.Count; i++)
                {
                    Asset temp = tempOrigAssets[i];
                    temp.OrderOnParent = i - 1;
                    temp.Update();
                }

                // The in-memory parent changes only after the database writes. A failed UPDATE
                // above is dropped and does not stop this assignment.
                _parent = destination;

                conn.Close();
            }
        }

        /// <summary>
        /// Creates a new device with a new Guid from Name, Description, Uri, MachineName and
        /// Hardware only. EdgePTMode, the monitoring interval and external storage fall back to the
        /// create defaults, and the name may be changed to stay unique. Of this device's children,
        /// only those whose Type is Job are copied.
        /// </summary>
        internal IItem Copy(IItem destination)
        {
            MonitoringDevice deviceCopy = CreateMonitoringDevice(destination, Name, Description, Uri, MachineName, Hardware);
            if (deviceCopy == null) return null;

            // Builds the source's child list if it has not been built, so any children it holds
            // are known before copying.
            if (_children == null)
            {
                GetChildren();
            }

            if (_children != null)
                foreach (var child in _children)
                {
                    if (child.Type == enItemType.Job)
                    {
                        (child as Job).Copy(deviceCopy);
                    }
                }
            // Builds the copy's containers and lights before it is returned.
            deviceCopy.GetChildren();

            return deviceCopy;
        }

        /// <summary>
        /// Cameras are reached through the Sensors container. An empty list is returned if no such
        /// container exists.
        /// </summary>
        public List<MonitoringCamera> GetCameras()
        {
            List<MonitoringCamera> cameras = new List<MonitoringCamera>();
            var sensors = GetChildren().Find(x => x.Type == enItemType.Sensor);
            var sensorContainer = sensors as SensorContainer;
            if (sensorContainer == null)
                return cameras;
            return sensorContainer.GetCameras();
        }

        /// <summary>
        /// EdgePanTilt devices keep their virtual sensors directly in the Sensors container. Other
        /// hardware collects them from each camera in that container. GetChildren always adds a
        /// Sensors container, so the EdgePanTilt branch relies on it being present.
        /// </summary>
        public List<VirtualSensor> GetVirtualSensors()
        {
            List<VirtualSensor> vSensors = new List<VirtualSensor>();
            List<MonitoringCamera> cameras = new List<MonitoringCamera>();
            IItem sensors = GetChildren().Find(x => x.Type == enItemType.Sensor);
            if (Hardware == HardwareType.EdgePanTilt)
            {
                var things = sensors.GetChildren().FindAll(x => x.Type == enItemType.VirtualSensor);
                foreach (var thing in things)
                {
                    vSensors.Add((thing as VirtualSensor));
                }
                return vSensors;
            }
            else
            {
                var sensorContainer = sensors as SensorContainer;
                cameras = sensorContainer?.GetCameras() ?? cameras;
            }
            
            // Where is lazy and each camera's GetVirtualSensors runs once in this filter and again
            // in AddRange. A camera with none adds nothing either way.
            var camerasWithVirtualSensors = cameras.Where(camera => camera.GetVirtualSensors().Count > 0);
            foreach (var camera in camerasWithVirtualSensors)
            {
                vSensors.AddRange(camera.GetVirtualSensors());
            }

            return vSensors;
        }

        /// <summary>
        /// Follows the same camera path as GetVirtualSensors but with no hardware branch. It
        /// returns an empty list when there is no Sensors container or no camera has spot sensors.
        /// </summary>
        public List<SpotSensor> GetSpotSensors()
        {
            List<SpotSensor> spotSensors = new List<SpotSensor>();
            List<MonitoringCamera> cameras = new List<MonitoringCamera>();
            var sensors = GetChildren().Find(x => x.Type == enItemType.Sensor);
            var sensorContainer = sensors as SensorContainer;
            cameras = sensorContainer?.GetCameras() ?? cameras;
            var camerasWithSpotSensors = cameras.Where(camera => camera.GetSpotSensors().Count > 0);
            foreach (var camera in camerasWithSpotSensors)
            {
                spotSensors.AddRange(camera.GetSpotSensors());
            }

            return spotSensors;
        }

        /// <summary>
        /// Returns null, not an empty list, unless the hardware is Edge in EdgeAsPanTiltTrigger
        /// mode and the static camera lookup finds at least one camera. The first camera it returns
        /// is used. Callers must null-check, as GetStatusViewItems does.
        /// </summary>
        public List<EdgeSensor> GetEdgeSensors()
        {
            if (Hardware == HardwareType.Edge && EdgePTMode == EdgePanTiltMode.EdgeAsPanTiltTrigger)
            {
                var cam = MonitoringCamera.GetCameras(this).FirstOrDefault(); //get the one camera
                if (cam != null)
                    return cam.GetEdgeSensors();
            }
            
            return null;
        }

        /// <summary>
        /// Returns a new list of the lights among the cached children. The early return gives the
        /// same empty result the later path would.
        /// </summary>
        public List<MonitoringLight> GetLights()
        {
            List<MonitoringLight> lights = new List<MonitoringLight>();
            var children = GetChildren().Where(x => x.Type == enItemType.MonitoringLight);
            if (children.Count() == 0)
                return lights;

            lights.AddRange(children.Select(light => light as MonitoringLight));
            return lights;
        }

        /// <summary>
        /// Delegates to the Sensors container and returns an empty list when there is none.
        /// </summary>
        public List<ExternalSensor> GetNonTachSensors()
        {
            var sensors = new List<ExternalSensor>();
            var child = GetChildren().Find(x => x.Type == enItemType.Sensor);
            var sensorContainer = child as SensorContainer;
            if (sensorContainer == null)
                return sensors;
            return sensorContainer.GetNonTachSensors();
        }

        /// <summary>
        /// Returns null when there is no Sensors container, and otherwise whatever the container's
        /// GetTachSensor returns.
        /// </summary>
        public ExternalSensor GetTachSensor()
        {
            var child = GetChildren().Find(x => x.Type == enItemType.Sensor);
            var sensorContainer = child as SensorContainer;
            return sensorContainer?.GetTachSensor();
        }

        /// <summary>
        /// Delegates to the Sensors container and returns an empty list when there is none.
        /// </summary>
        public List<ExternalSensor> GetAllSensors()
        {
            var sensors = new List<ExternalSensor>();
            var child = GetChildren().Find(x => x.Type == enItemType.Sensor);
            var sensorContainer = child as SensorContainer;
            if (sensorContainer == null)
                return sensors;

            return sensorContainer.GetAllSensors();
        }

        /// <summary>
        /// Returns the trigger container's own Children list, not a copy, so changing the result
        /// changes the container. The container's contents are loaded first if they were cleared.
        /// </summary>
        public List<IItem> GetAllTriggers()
        {
            var temp = GetChildren().Find(x => x.Type == enItemType.Trigger);
            var triggerContainer = temp as TriggerContainer;
            if (triggerContainer.Children == null)
                triggerContainer.GetChildren();

            return triggerContainer.Children;
        }

        /// <summary>
        /// Inserts only into the in-memory Sensors container, with no database write. That
        /// container's Children must already be loaded, and index must lie between 0 and its Count.
        /// </summary>
        public void AddMonitoringCamera(int index, MonitoringCamera camera)
        {
            var cameras = GetChildren().Find(x => x.Type == enItemType.Sensor).Children;
            cameras.Insert(index, camera);
        }

        /// <summary>
        /// Removes the camera from the in-memory Sensors container only. List.Remove matches by
        /// Equals and does nothing if the camera is absent.
        /// </summary>
        public void RemoveMonitoringCamera(MonitoringCamera camera)
        {
            var cameras = GetChildren().Find(x => x.Type == enItemType.Sensor).Children;
            cameras.Remove(camera);
        }

        /// <summary>
        /// Appends to the device's cached child list after the containers and any existing lights,
        /// with no database write.
        /// </summary>
        public void AddMonitoringLight(MonitoringLight light)
        {
            GetChildren().Add(light);
        }

        public void RemoveMonitoringLight(MonitoringLight light)
        {
            GetChildren().Remove(light);
        }

        /// <summary>
        /// Appends to the loaded Sensors container in memory, with no duplicate check. That
        /// container's Children must be non-null.
        /// </summary>
        public void AddExternalSensor(ExternalSensor externalSensor)
        {
            var sensors = GetChildren().Find(x => x.Type == enItemType.Sensor).Children;
            sensors.Add(externalSensor);
        }

        /// <summary>
        /// Loads the trigger container if its contents were cleared, then adds the trigger only if
        /// no child has the same Id, so adding it twice keeps a single entry.
        /// </summary>
        public void AddTrigger(Trigger trigger)
        {
            var temp = GetChildren().Find(x => x.Type == enItemType.Trigger);
            var triggerContainer = temp as TriggerContainer;

            if (triggerContainer.Children == null)
                triggerContainer.GetChildren();
            
            if (!triggerContainer.Children.Any(x => x.Id.Equals(trigger.Id)))
                triggerContainer.Children.Add(trigger);
        }

        /// <summary>
        /// Removes by the list's Equals match after making sure the container is loaded. An absent
        /// trigger is ignored.
        /// </summary>
        public void RemoveTrigger(TriggerBase trigger)
        {
            var temp = GetChildren().Find(x => x.Type == enItemType.Trigger);
            var triggerContainer = temp as TriggerContainer;

            if (triggerContainer.Children == null)
                triggerContainer.GetChildren();
            
            triggerContainer.Children.Remove(trigger);
        }

        public void AddComplexTrigger(ComplexTrigger complexTrigger)
        {
            var temp = GetChildren().Find(x => x.Type == enItemType.Trigger);
            var triggerContainer = temp as TriggerContainer;

            // Loads the trigger container's contents first, so the Id check below compares against
            // the stored triggers and not an empty list.
            if (triggerContainer.Children == null)
                triggerContainer.GetChildren();

            //only add this complex trigger if a trigger with the same ID doesn't already exist and the complex trigger is not the variable duration base trigger (which it could be if we're deserializing a variable duration trigger)
            if (!triggerContainer.Children.Any(x => x.Id.Equals(complexTrigger.Id)) && 
                !complexTrigger.IsVariableDurationTriggerComponent)
            {
                triggerContainer.Children.Add(complexTrigger);
            }
        }

        /// <summary>
        /// Unlike the other trigger helpers, this one does nothing when there is no trigger
        /// container or its contents cannot be loaded. It still skips a trigger whose Id is already
        /// present.
        /// </summary>
        public void AddVariableDurationTrigger(VariableDurationTrigger variableDurationTrigger)
        {
            var trgRootItem = GetChildren().Find(x => x.Type == enItemType.Trigger);
            var trgRootContainer = trgRootItem as TriggerContainer;

            if (trgRootContainer != null)
            {
                if(trgRootContainer.Children == null)
                    trgRootContainer.GetChildren();

                //only add this VD trigger if a trigger with the same ID doesn't already exist
                if (trgRootContainer.Children != null && !trgRootContainer.Children.Any(x => x.Id.Equals(variableDurationTrigger.Id)))
                {
                    trgRootContainer.Children?.Add(variableDurationTrigger);
                }
            }
        }

        /// <summary>
        /// Looks up one row by DeviceID and builds a parentless device for it. It returns null when
        /// no row matches or a SQLiteException occurs. The device gets the id argument, which
        /// equals the row's DeviceID because the query matched on it.
        /// </summary>
        public static MonitoringDevice FindFromTableId(int id, int databaseID)
        {
            MonitoringDevice device = null;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MonitoringDevices WHERE DeviceID = @Id", conn))
                    {
                        command.Parameters.AddWithValue("@Id", id);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            // Read moves to the first result, and HasRows then decides whether
                            // there is anything to build. At most one row is used.
                            reader.Read();
                            if (reader.HasRows)
                            {
                                string name;
                                string desc;
                                int deviceId;
                                Guid guid;
                                string uri;
                                string machineName;
                                int order;
                                ExternalStorageType extStorage;
                                string extStoragePath;
                                HardwareType hardwareType;
                                EdgePanTiltMode edgePanTiltMode;
                                int edgePTMonitoringInterval;
                                ReadDeviceProperties(reader,
                                                     out name,
                                                     out desc,
                                                     out deviceId,
                                                     out guid,
                                                     out uri,
                                                     out machineName,
                                                     out order,
                                                     out extStorage,
                                                     out extStoragePath,
                                                     out hardwareType,
                                                     out edgePanTiltMode,
                                                     out edgePTMonitoringInterval);

                                device = new MonitoringDevice(name,
                                                              desc,
                                                              id,
                                                              guid,
                                                              order,
                                                              databaseID,
                                                              uri,
                                                              machineName,
                                                              extStorage,
                                                              extStoragePath,
                                                              hardwareType,
                                                              edgePanTiltMode,
                                                              edgePTMonitoringInterval);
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

            return device;
        }
        
        /// <summary>
        /// Looks up by the Guid's text form, which is the form CreateMonitoringDevice writes. It
        /// returns a parentless device, or null when nothing matches or a SQLiteException occurs.
        /// </summary>
        public static MonitoringDevice FindFromId(Guid key, int dbId)
        {
            MonitoringDevice device = null;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(dbId), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MonitoringDevices WHERE Guid = @Guid", conn))
                    {
                        command.Parameters.AddWithValue("@Guid", key.ToString());
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                string name;
                                string desc;
                                int deviceId;
                                Guid guid;
                                string uri;
                                string machineName;
                                int order;
                                ExternalStorageType extStorage;
                                string extStoragePath;
                                HardwareType hardwareType;
                                EdgePanTiltMode edgePanTiltMode;
                                int edgePTMonitoringInterval;
                                ReadDeviceProperties(reader,
                                                     out name, 
                                                     out desc,
                                                     out deviceId,
                                                     out guid,
                                                     out uri,
                                                     out machineName,
                                                     out order,
                                                     out extStorage,
                                                     out extStoragePath,
                                                     out hardwareType,
                                                     out edgePanTiltMode,
                                                     out edgePTMonitoringInterval);

                                device = new MonitoringDevice(name,
                                                              desc, 
                                                              deviceId, 
                                                              guid, 
                                                              order, 
                                                              dbId,
                                                              uri, 
                                                              machineName,
                                                              extStorage, 
                                                              extStoragePath,
                                                              hardwareType,
                                                              edgePanTiltMode,
                                                              edgePTMonitoringInterval);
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

            return device;
        }

        /// <summary>
        /// Returns null before opening a connection for a null or empty name. Otherwise it searches
        /// the upper-cased name, which matches the upper-cased stored values. With several matching
        /// rows, only the first row the query returns is used.
        /// </summary>
        public static MonitoringDevice FindFromMachineName(string machineName, int databaseID)
        {
            MonitoringDevice device = null;
            try
            {
                if (String.IsNullOrEmpty(machineName)) return device;  /// no machine name to search for

                using (SQLiteConnection conn = new SQLiteConnection(HierarchyAccess.GetConnectionString(databaseID), true))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM MonitoringDevices WHERE MachineName = @MachName", conn))
                    {
                        command.Parameters.AddWithValue("@MachName", machineName.ToUpper());
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            reader.Read();
                            if (reader.HasRows)
                            {
                                string name;
                                string desc;
                                int deviceId;
                                Guid guid;
                                string uri;
                                string currentMachineName;
                                int order;
                                ExternalStorageType extStorage;
                                string extStoragePath;
                                HardwareType hardwareType;
                                EdgePanTiltMode edgePanTiltMode;
                                int edgePTMonitoringInterval;

                                ReadDeviceProperties(reader,
                                                     out name,
                                                     out desc,
                                                     out deviceId,
                                                     out guid,
                                                     out uri,
                                                     out currentMachineName,
                                                     out order,
                                                     out extStorage,
                                                     out extStoragePath,
                                                     out hardwareType,
                                                     out edgePanTiltMode,
                                                     out edgePTMonitoringInterval);

                                // The device is built with the caller's machineName argument, so
                                // its MachineName has the caller's casing, not the stored one.
                                device = new MonitoringDevice(name,
                                                              desc,
                                                              deviceId, 
                                                              guid, 
                                                              order,
                                                              databaseID, 
                                                              uri, 
                                                              machineName, 
                                                              extStorage, 
                                                              extStoragePath,
                                                              hardwareType,
                                                              edgePanTiltMode,
                                                              edgePTMonitoringInterval);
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

            return device;
        }

        /// <summary>
        /// Maps one row's columns to the values the parentless constructor needs, for the FindFrom
        /// lookups. Int32.Parse, the Guid constructor and Enum.Parse throw on malformed text, and
        /// the callers catch only SQLiteException.
        /// </summary>
        private static void ReadDeviceProperties(
            SQLiteDataReader reader, 
            out string name,
            out string desc,
            out int deviceId,
            out Guid guid,
            out string uri,
            out string machineName,
            out int orderOnParent,
            out ExternalStorageType externalStorageType,
            out string externalStoragePath,
            out HardwareType hardwareType,
            out EdgePanTiltMode edgePanTiltMode,
            out int edgePTMonitoringInterval)
        {
            name = reader["Name"].ToString();
            desc = reader["Description"].ToString();
            deviceId = Int32.Parse(reader["DeviceID"].ToString());
            guid = new Guid(reader["Guid"].ToString());
            uri = reader["Uri"].ToString();
            machineName = reader["MachineName"].ToString();
            orderOnParent = Int32.Parse(reader["OrderOnParent"].ToString());
            externalStorageType = (ExternalStorageType)Enum.Parse(typeof(ExternalStorageType), reader["UseExternalStorage"].ToString());
            externalStoragePath = reader["ExternalStoragePath"].ToString();
            hardwareType = (HardwareType) Enum.Parse(typeof (HardwareType), reader["HardwareType"].ToString());
            edgePanTiltMode = (EdgePanTiltMode)Enum.Parse(typeof(EdgePanTiltMode), reader["EdgePTMode"].ToString());
            edgePTMonitoringInterval = Int32.Parse(reader["EdgePTMonitoringInterval"].ToString());
        }
        #endregion

        /// <summary>
        /// Concatenates, in this order, virtual sensors, edge sensors and external sensors.
        /// GetEdgeSensors returns null for any device that is not Edge in EdgeAsPanTiltTrigger
        /// mode, so each part is null-checked. The list may be empty but is never null.
        /// </summary>
        public List<IStatusViewItem> GetStatusViewItems()
        {
            List<IStatusViewItem> statusViewItems = new List<IStatusViewItem>();
            var virtualSensors = GetVirtualSensors();
            if (virtualSensors != null)
            {
                statusViewItems.AddRange(virtualSensors);
            }

            var edgeSensors = GetEdgeSensors();
            if (edgeSensors != null)
            {
                statusViewItems.AddRange(edgeSensors);
            }

            var externalSensors = GetAllSensors();
            if (externalSensors != null)
            {
                statusViewItems.AddRange(externalSensors);
            }

            return statusViewItems;
        }
    }
}
