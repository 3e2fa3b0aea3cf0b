using System;
using System.Collections.Generic;
using System.Drawing;
using QUAVIREX.Common;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// A place on the structure whose motion the project measures: an ROI on the camera image
    /// (optical, its X, Y and, for stereo, Z measured per sample in OpticalTriaxes), or a DAQ
    /// channel (the force input or the reference accelerometer, one scalar measurement).
    /// </summary>
    [Serializable]
    public class MeasurementLocationStruct
    {
        /// <summary>
        /// A DAQ location (Input, MOTION_REFERENCE): it holds one scalar measurement.
        /// </summary>
        public MeasurementLocationStruct(string id, string name, ItemType itemType, AcquisitionType acquisitionType)
        {
            Id = id;
            Name = name;
            ItemType = itemType;
            AcquisitionType = acquisitionType;
            Measurements.Add(new MeasurementStruct(Guid.NewGuid().ToString(), name, Orientation.Scalar, id));
        }

        /// <summary>
        /// An optical location drawn on the image (of size imageSize, shown at orientation) from
        /// the given source; it measures X and Y, and Z when the acquisition is stereo.
        /// </summary>
        public MeasurementLocationStruct(string id, string name, int index, AcquisitionType acquisitionType, RectangleF roi,
            ImageSourceType imageSource, Size imageSize, FrameOrientation orientation, double distance, DistanceUnit distanceUnit)
        {
            Id = id;
            Name = name;
            Index = index;
            ItemType = ItemType.OpticalMeasurementLocation;
            AcquisitionType = acquisitionType;
            Distance = distance;
            DistanceUnit = distanceUnit;
            SetROI(roi, imageSource, imageSize, orientation);

            Measurements.Add(new MeasurementStruct(Guid.NewGuid().ToString(), name + "X", Orientation.X, id));
            Measurements.Add(new MeasurementStruct(Guid.NewGuid().ToString(), name + "Y", Orientation.Y, id));
            if (acquisitionType == AcquisitionType.Stereo)
                Measurements.Add(new MeasurementStruct(Guid.NewGuid().ToString(), name + "Z", Orientation.Z, id));
        }

        public string Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// One-based number of an optical location, which picks its trace colours.
        /// </summary>
        public int Index { get; set; }
        public ItemType ItemType { get; set; }
        public AcquisitionType AcquisitionType { get; set; }

        /// <summary>
        /// The ROI in image pixels that displacement is calculated over, and for stereo the right
        /// camera's ROI.
        /// </summary>
        public RectSurrogate CalcROI { get; set; }
        public RectSurrogate SecondaryROI { get; set; }

        public ImageSourceType ImageSource { get; set; }
        public Size ImageSize { get; set; }
        public FrameOrientation Rotation { get; set; }

        /// <summary>
        /// Distance from the camera to the location, in DistanceUnit.
        /// </summary>
        public double Distance { get; set; }
        public DistanceUnit DistanceUnit { get; set; }

        public List<MeasurementStruct> Measurements { get; set; } = new List<MeasurementStruct>();

        /// <summary>
        /// One entry per acquired sample, in the order of the project's recordings.
        /// </summary>
        public List<OpticalTriax> OpticalTriaxes { get; set; } = new List<OpticalTriax>();

        public void SetROI(RectangleF roi, ImageSourceType imageSource, Size imageSize, FrameOrientation orientation)
        {
            CalcROI = roi;
            ImageSource = imageSource;
            ImageSize = imageSize;
            Rotation = orientation;
        }

        /// <summary>
        /// The ROI to draw over an image from the given source. Live images and stored recordings
        /// share the camera's pixel grid, so it is the ROI as drawn.
        /// </summary>
        public RectSurrogate GetDisplayROI(ImageSourceType imageSource)
        {
            return CalcROI;
        }

        /// <summary>
        /// True when an optical location has no usable data along the axis in some acquired sample:
        /// no optical triax for it, or one whose axis is missing. DAQ locations read the DAQ
        /// records and never miss.
        /// </summary>
        public bool CheckForMissingMeasData(Orientation orientation)
        {
            if (ItemType != ItemType.OpticalMeasurementLocation)
                return false;
            if (OpticalTriaxes.Count == 0)
                return true;
            foreach (OpticalTriax ot in OpticalTriaxes)
            {
                if (ot == null || ot.GetAxis(orientation) == null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Drops the optical data, which no longer matches a changed ROI.
        /// </summary>
        public void ClearData()
        {
            OpticalTriaxes.Clear();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
