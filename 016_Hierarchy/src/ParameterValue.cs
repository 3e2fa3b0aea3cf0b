using System;
using System.Collections.Generic;
using System.Drawing;
using QUAVIREX.Common;


namespace Hierarchy {
    /// <summary>
    /// A Parameter Value represents one result measured for a sequnece
    /// of acoustic recordings. 
    /// </summary>
    public partial class ParameterValue: IItem, IBlockDataItem {
        /// <summary>
        /// A description
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// This constructor instantiates an instance from the child list within
        /// a parameter collection.
        /// </summary>
        /// <param name="guid">The GUID</param>
        /// <param name="name">The name</param>
        /// <param name="parent">The parent</param>
        /// <param name="parameterType">The parameter type</param>
        /// <param name="timestamp">The time stamp</param>
        /// <param name="value">The measurement value</param>
        public ParameterValue(Guid guid, string name, IItem parent, enCalculationType parameterType, DateTime timestamp, float value) {
            // Values are built only from a collection's XML blob and have no table row of their
            // own.
            Id = guid;
            Name = name;

            Type = enItemType.ParameterValue;
            Parent = parent;
            // DatabaseID is get-only and is taken from the parent; with no parent it stays zero.
            DatabaseID = parent!=null?parent.DatabaseID:DatabaseID;

            ParameterType = parameterType;
            Timestamp = timestamp;
            Value = value;
        }

        /// <summary>
        /// The database ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The item type
        /// </summary>
        public enItemType Type { get; set; }

        /// <summary>
        /// The children. Typically empty
        /// </summary>
        public List<IItem> Children { get; set; }

        /// <summary>
        /// The parent
        /// </summary>
        public IItem Parent { get; set; }

        /// <summary>
        /// The company ID indicating the database
        /// </summary>
        public int DatabaseID { get; }

        /// <summary>
        /// The image
        /// </summary>
        public int ImageIndex => 9; // This gives us a black bar chart square

        /// <summary>
        /// The size on disk, which is always -1
        /// </summary>
        public long SizeOnDisk => -1;

        /// <summary>
        /// An extension to the AudioCAT that's not implemented at this time.
        /// </summary>
        public enCalculationType ParameterType { get; private set; }

        /// <summary>
        /// The timestamp of the measurement
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The measurement value
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// Holds the ROI Image from the ultrasonic aray
        /// </summary>
        public Bitmap ROIImage => null;

        /// <summary>
        /// Holds the hydrogram plot
        /// </summary>
        public Bitmap PlotImage => null;

        /// <summary>
        /// The unique string createtd when the measurement was taken.
        /// We split out multiple measurements into multiple recording groups.
        /// </summary>
        public Guid RecordingID => Guid.Empty;

        /// <summary>
        /// Returns null
        /// </summary>
        /// <returns></returns>
        public List<IItem> GetChildren() { return null; }

        /// <summary>
        /// Values are not shown as tree nodes, unlike their collection.
        /// </summary>
        public bool VisibleInHierarchy { get => false; set { } }
    }
}
