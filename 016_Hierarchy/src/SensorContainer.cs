/*
 * Groups a monitoring device's sensors under one tree node and builds the node's children the
 * first time they are asked for. The first GetChildren call adds cameras, then external sensors.
 * For Edge hardware, or RedEye hardware in virtual-sensor mode, it then adds the virtual sensors
 * found through the first camera. The list is cached in _children and returned by later calls.
 * Each typed getter filters that cached list, so its result reflects the children as first loaded.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using QUAVIREX.Common;

namespace Hierarchy
{
    public class SensorContainer : HierarchyBase
    {
        #region Public Constructors

        /// <summary>
        /// parent is expected to be a MonitoringDevice, whose hardware and pan-tilt mode are read
        /// here. A new guid is created on each construction, and the order on the parent is fixed
        /// at 0. A RedEye device in pan-tilt mode hides this node from the hierarchy.
        /// </summary>
        public SensorContainer(string name, string description, int id, IItem parent)
            : base(name, description, id, Guid.NewGuid(), parent, 0, parent.DatabaseID)
        {
            _type = enItemType.Sensor;
            ImageIndex = 57;

            var mondev = parent as MonitoringDevice;
            if(mondev.Hardware == HardwareType.RedEye && mondev.EdgePTMode == EdgePanTiltMode.PanTilt)
            {
                VisibleInHierarchy = false;
            }
        }

        #endregion Public Constructors

        public override int ImageIndex { get; }

        public override void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd)
        {
            throw new NotImplementedException();
        }

        public override List<IItem> GetChildren()
        {
            // Returns the cached list once it exists; nothing here rebuilds it, so children added
            // to the database later show up only after _children is cleared.
            if (_children != null)
                return _children;

            _children = new List<IItem>();

            _children.AddRange(MonitoringCamera.GetCameras(this.Parent));

            _children.AddRange(ExternalSensor.GetExternalSensors(this.Parent));
            
            if (this.Parent is MonitoringDevice mondev)
            {
                if (mondev.Hardware == HardwareType.Edge ||                    
                    ((mondev.Hardware == HardwareType.RedEye) && (mondev.EdgePTMode == EdgePanTiltMode.VirtualSensor)))
                {
                    // Takes the first camera in child order. If there is none, monCam stays null
                    // and that null is what GetVirtualSensors receives.
                    MonitoringCamera monCam = null;
                    foreach (var child in _children)
                    {
                        if (child is MonitoringCamera)
                        {
                            monCam = (MonitoringCamera)child;
                            break;
                        }
                    }
                    _children.AddRange(VirtualSensor.GetVirtualSensors(monCam));
                }
            }

            return _children;
        }        

        /// <summary>
        /// Every getter goes through GetChildren, so whichever getter is called first triggers the
        /// database load.
        /// </summary>
        public List<MonitoringCamera> GetCameras()
        {
            List<MonitoringCamera> retVal = new List<MonitoringCamera>();

            foreach (IItem item in GetChildren())
            {
                if (item is MonitoringCamera)
                {
                    retVal.Add(item as MonitoringCamera);
                }
            }

            return retVal;
        }

        public List<ExternalSensor> GetAllSensors()
        {
            List<ExternalSensor> retVal = new List<ExternalSensor>();

            foreach (IItem item in GetChildren())
            {
                if (item is ExternalSensor)
                {
                    retVal.Add(item as ExternalSensor);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Keeps every external sensor except tach sensors, in child order.
        /// </summary>
        public List<ExternalSensor> GetNonTachSensors()
        {
            List<ExternalSensor> retVal = new List<ExternalSensor>();

            foreach (IItem item in GetChildren())
            {
                if (item is ExternalSensor && (item as ExternalSensor)?.SensorType != enSensorType.TachSensor)
                {
                    retVal.Add(item as ExternalSensor);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the first tach sensor in child order, or null if there is none; any further tach
        /// sensors are ignored.
        /// </summary>
        public ExternalSensor GetTachSensor()
        {
            foreach (IItem item in GetChildren())
            {
                if (item is ExternalSensor && (item as ExternalSensor)?.SensorType == enSensorType.TachSensor)
                {
                    return item as ExternalSensor;
                }
            }

            return null;
        }

        public override IItem Paste(IItem destination, enCutCopyType type)
        {
            throw new NotImplementedException();
        }

        public override void Refresh()
        {
            throw new NotImplementedException();
        }

        public override void Update()
        {
            throw new NotImplementedException();
        }
    }
}
