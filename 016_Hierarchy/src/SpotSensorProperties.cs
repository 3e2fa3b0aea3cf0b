/*
 * Holds one spot sensor's identifying fields, descriptive text, stored-data Guids, reference
 * sensor bytes and ROI image as plain settable properties. It has no logic, so nothing here
 * validates or links these values.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;

namespace Hierarchy
{
    public class SpotSensorProperties
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public int SensorID { get; set; }
        public Guid Guid { get; set; }
        public int OrderOnParent { get; set; }
        public string SerialNumber { get; set; }

        /// <summary>
        /// The ReferenceSensorID Guid and the ReferenceSensor bytes are set independently, and
        /// nothing here keeps them consistent.
        /// </summary>
        public Guid ReferenceSensorID { get; set; }
        public Byte[] ReferenceSensor { get; set; }
        public string Measurements { get; set; }
        public Guid DataStorageX { get; set; }
        public Guid DataStorageY { get; set; }

        /// <summary>
        /// Image of this spot sensor ROI within the base image
        /// </summary>
        public Bitmap ROIImage { get; set; }

        public int ParentID { get; set; }
    }
}
