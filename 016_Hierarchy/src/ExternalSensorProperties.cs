/*
 * Carries one Sensors row's column values from ExternalSensor.ReadSensorProperties to the code
 * that builds an ExternalSensor. ParentID and DataStorage are used to find the parent device and
 * the measurement location, and the class has no behaviour of its own.
 */
using QUAVIREX.Common;
using System;

namespace Hierarchy
{
    public class ExternalSensorProperties
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public int SensorID { get; set; }
        public Guid Guid { get; set; }
        public int OrderOnParent { get; set; }
        public string SerialNumber { get; set; }
        public string ManufacturerID { get; set; }
        public enSensorType SensorType { get; set; }
        public Guid ReferenceSensorID { get; set; }
        public byte[] ReferenceSensor { get; set; }
        public string Measurements { get; set; }
        public Guid DataStorage { get; set; }
        public int ParentID { get; set; }
    }
}
