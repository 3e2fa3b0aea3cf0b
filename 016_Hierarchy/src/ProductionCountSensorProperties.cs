/*
 * Holds one Sensors row as ReadSensorProperties parses it, so the readers can check ParentId or
 * resolve DataStorage before building a sensor.
 */
using System;
using System.Drawing;

namespace Hierarchy
{
    public class ProductionCountSensorProperties
    {
        #region Public Members

        public string Name { get; set; }
        public string Desc { get; set; }
        public int SensorId { get; set; }
        public Guid Guid { get; set; }
        public int OrderOnParent { get; set; }
        public string SerialNumber { get; set; }
        public Guid ReferenceSensorId { get; set; }
        public byte[] ReferenceSensor { get; set; }
        public string Measurements { get; set; }
        public Bitmap ROIImage { get; set; }
        public int ParentId { get; set; }
        /// <summary>
        /// Guid.Empty when the row has no DataStorage value.
        /// </summary>
        public Guid DataStorage { get; set; }
        #endregion
    }
}
