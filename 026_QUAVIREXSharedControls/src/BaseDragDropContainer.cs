/*
 * Carries the payload of a plot drag-and-drop: the source ROI's id and display name, a direction,
 * one or two float arrays, a data offset, the plot, amplitude units and a historical flag, all
 * captured at construction. Each subclass adds values for one kind of plot, such as sample
 * spacing, speed, point count, timestamps, calculation type or axis orientation. Each subclass
 * also picks the base constructor, and that choice decides whether the second array is filled and
 * whether amplitude units are set. Data and DataX share one backing array, as do DataY and
 * DataSmooth, so a write through either name of a pair changes both.
 */
using System;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Only the data arrays, the offset and the plot can be replaced after construction; every
    /// other value is read-only once a constructor has run.
    /// </summary>
    public class BaseDragDropContainer
    {
        #region Fields

        private string _sourceRoiId;
        private string _sourceRoiDispName;
        private enDirection _sourceDirection;
        /// <summary>
        /// Backing store for both Data and DataX.
        /// </summary>
        private float[] _dataX = null;
        /// <summary>
        /// Backing store for both DataY and DataSmooth; the single-array constructor sets it to
        /// null.
        /// </summary>
        private float[] _dataY = null;
        private int _dataOffset;
        private QuavirexPlotXY _plot;
        /// <summary>
        /// Only the single-array constructor assigns this; the two paired-array constructors leave
        /// it at the enum's default value.
        /// </summary>
        QUAVIREX.Common.enAmplitudeUnits _sourceAmpUnits;
        /// <summary>
        /// Set by the two constructors that take isHistorical; the third constructor never assigns
        /// it, so it stays false there.
        /// </summary>
        private bool _isHistorical;

        #endregion

        #region Constructors

        /// <summary>
        /// Single-series constructor: the one array goes to the X slot and the Y slot is nulled, so
        /// DataY and DataSmooth read null for these containers.
        /// </summary>
        public BaseDragDropContainer(string sourceRoiId, string sourceRoiDispName, enDirection direction, float[] data, int dataOffset, QuavirexPlotXY plot, QUAVIREX.Common.enAmplitudeUnits sourceAmpUnits, bool isHistorical = false)
        {
            _sourceRoiId = sourceRoiId;
            _sourceRoiDispName = sourceRoiDispName;
            _sourceDirection = direction;
            _dataX = data;
            _dataY = null;
            _dataOffset = dataOffset;
            _plot = plot;
            _sourceAmpUnits = sourceAmpUnits;
            _isHistorical = isHistorical;
        }

        /// <summary>
        /// Paired-series constructor: direction is forced to enDirection.X_Y and amplitude units
        /// are not assigned, so SourceAmpUnits returns the enum default.
        /// </summary>
        public BaseDragDropContainer(string sourceRoiId, string sourceRoiDispName, float[] dataX, float[] dataY, int dataOffset, QuavirexPlotXY plot, bool isHistorical = false)
        {
            _sourceRoiId = sourceRoiId;
            _sourceRoiDispName = sourceRoiDispName;
            _sourceDirection = enDirection.X_Y;
            _dataX = dataX;
            _dataY = dataY;
            _dataOffset = dataOffset;
            _plot = plot;
            _isHistorical = isHistorical;
        }

        /// <summary>
        /// Two arrays with a caller-chosen direction; neither amplitude units nor the historical
        /// flag are set, so they keep their default values.
        /// </summary>
        public BaseDragDropContainer(string sourceRoiId, string sourceRoiDispName, enDirection direction, float[] dataX, float[] dataY, int dataOffset, QuavirexPlotXY plot)
        {
            _sourceRoiId = sourceRoiId;
            _sourceRoiDispName = sourceRoiDispName;
            _sourceDirection = direction;
            _dataX = dataX;
            _dataY = dataY;
            _dataOffset = dataOffset;
            _plot = plot;
        }

        #endregion

        #region Properties

        public string SourceRoiId
        {
            get { return _sourceRoiId; }
        }

        public string SourceRoiDispName
        {
            get { return _sourceRoiDispName; }
        }

        public enDirection SourceDirection
        {
            get { return _sourceDirection; }
        }

        /// <summary>
        /// Same storage as DataX: both read and write _dataX.
        /// </summary>
        public float[] Data
        {
            get { return _dataX; }
            set { _dataX = value; }
        }

        public float[] DataX
        {
            get { return _dataX; }
            set { _dataX = value; }
        }

        public float[] DataY
        {
            get { return _dataY; }
            set { _dataY = value; }
        }

        /// <summary>
        /// Same storage as DataY; the transient container fills this slot with its smoothed array.
        /// </summary>
        public float[] DataSmooth
        {
            get { return _dataY; }
            set { _dataY = value; }
        }

        /// <summary>
        /// Stored as given; SpecDragDropContainer always supplies 0.
        /// </summary>
        public int DataOffset
        {
            get { return _dataOffset; }
            set { _dataOffset = value; }
        }

        public QuavirexPlotXY Plot
        {
            get { return _plot; }
            set { _plot = value; }
        }

        public QUAVIREX.Common.enAmplitudeUnits SourceAmpUnits
        {
            get { return _sourceAmpUnits; }
        }

        public bool isHistorical
        {
            get { return _isHistorical; }
        }

        #endregion
    }

    /// <summary>
    /// Container class to provide information for DragDrop event.
    ///  Added specifically for use with RoiWfrm
    /// </summary>
    public class WfrmDragDropContainer : BaseDragDropContainer
    {
        #region Fields

        protected double _deltaTime;
        protected double _rpm;
        protected int _numPts;

        #endregion

        #region Constructors

        /// <summary>
        /// Goes through the single-series base constructor, so DataY is null; offset becomes
        /// DataOffset, and numPts is stored on its own rather than taken from the array length.
        /// </summary>
        public WfrmDragDropContainer(string sourceRoiId, string sourceRoiDispName, enDirection direction, float[] data, double deltaTime, double rpm, int offset, int numPts, QuavirexPlotXY plot, QUAVIREX.Common.enAmplitudeUnits sourceAmpUnits, bool isHistorical = false)
            : base(sourceRoiId, sourceRoiDispName, direction, data, offset, plot, sourceAmpUnits, isHistorical)
        {
            _deltaTime = deltaTime;
            _rpm = rpm;
            _numPts = numPts;
        }

        #endregion

        #region Properties

        public double DeltaTime
        {
            get { return _deltaTime; }
        }

        public double RPM
        {
            get { return _rpm; }
        }

        public int NumPoints
        {
            get { return _numPts; }
        }

        #endregion
    }

    /// <summary>
    /// Container class to provide information for DragDrop event
    /// Added specifically for use with RoiTrend
    /// </summary>
    public class TrendDragDropContainer : BaseDragDropContainer
    {
        #region Fields

        protected System.DateTime[] _times;
        protected QUAVIREX.Common.enCalculationType _paramType;

        #endregion

        #region Constructors

        /// <summary>
        /// Always passes false for isHistorical, so a trend container never reports historical
        /// data.
        /// </summary>
        public TrendDragDropContainer(string sourceRoiId, string sourceRoiDispName, enDirection direction, System.DateTime[] times, float[] data, int offset, QuavirexPlotXY plot, QUAVIREX.Common.enAmplitudeUnits sourceAmpUnits, QUAVIREX.Common.enCalculationType paramType)
            : base(sourceRoiId, sourceRoiDispName, direction, data, offset, plot, sourceAmpUnits, false)
        {
            _times = times;
            _paramType = paramType;
        }

        #endregion

        #region Properties

        public DateTime[] Times
        {
            get { return _times; }
        }

        public QUAVIREX.Common.enCalculationType ParamType
        {
            get { return _paramType; }
        }

        #endregion
    }

    /// <summary>
    /// Container class to provide information for DragDrop event.
    ///  Added specifically for use with RoiSpec
    /// </summary>
    public class SpecDragDropContainer : BaseDragDropContainer
    {
        #region Fields

        protected double _deltaFreq;
        protected double _rpm;

        #endregion

        #region Constructors

        /// <summary>
        /// Offset is fixed at 0 for every spectrum container.
        /// </summary>
        public SpecDragDropContainer(string sourceRoiId, string sourceRoiDispName, enDirection direction, float[] data, double deltaFreq, double rpm, QuavirexPlotXY plot, QUAVIREX.Common.enAmplitudeUnits sourceAmpUnits, bool isHistorical = false)
            : base(sourceRoiId, sourceRoiDispName, direction, data, 0, plot, sourceAmpUnits, isHistorical)
        {
            _deltaFreq = deltaFreq;
            _rpm = rpm;
        }

        #endregion

        #region Properties

        public double DeltaFreq
        {
            get { return _deltaFreq; }
        }

        public double RPM
        {
            get { return _rpm; }
        }

        #endregion
    }

    /// <summary>
    /// Container class to provide information for DragDrop event.
    ///  Added specifically for use with RoiOrbit
    /// </summary>
    public class OrbitDragDropContainer : BaseDragDropContainer
    {
        #region Fields

        private enDirectionCombination _axisOrientation;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses the paired-series base constructor, so SourceDirection is always X_Y and
        /// SourceAmpUnits keeps the enum default; the pairing of directions is carried by
        /// axisOrientation instead.
        /// </summary>
        public OrbitDragDropContainer(string sourceRoiId, string sourceRoiDispName, float[] data_X, float[] data_Y, int dataOffset, QuavirexPlotXY plot, enDirectionCombination axisOrientation)
            : base(sourceRoiId, sourceRoiDispName, data_X, data_Y, dataOffset, plot)
        {
            _axisOrientation = axisOrientation;
        }

        #endregion

        #region Properties

        public enDirectionCombination AxisOrientation
        {
            get { return _axisOrientation; }
        }

        #endregion
    }

    /// <summary>
    /// Container class to provide information for DragDrop event.
    ///  Added specifically for use with RoiPath
    /// </summary>
    public class PathDragDropContainer : BaseDragDropContainer
    {
        /// <summary>
        /// Adds no state; it only selects the paired-series base constructor, so SourceDirection is
        /// X_Y and SourceAmpUnits is the enum default.
        /// </summary>
        public PathDragDropContainer(string sourceRoiId, string sourceRoiDispName, float[] data_X, float[] data_Y, int dataOffset, QuavirexPlotXY plot, bool isHistorical = false)
            : base(sourceRoiId, sourceRoiDispName, data_X, data_Y, dataOffset, plot, isHistorical)
        {
        }
    }

    /// <summary>
    /// Container class to provide information for DragDrop event.
    ///  Added specifically for use with RoiTransient
    /// </summary>
    public class TransientDragDropContainer : BaseDragDropContainer
    {
        #region Fields

        private int _numPts;

        #endregion

        #region Constructors

        /// <summary>
        /// The smoothed array is passed as the base Y slot, so it is read back through DataSmooth
        /// or DataY; amplitude units and isHistorical keep their defaults.
        /// </summary>
        public TransientDragDropContainer(string sourceRoiId, string sourceRoiDispName, enDirection direction, float[] data, float[] dataSm, int offset, int numPts, QuavirexPlotXY plot)
            : base(sourceRoiId, sourceRoiDispName, direction, data, dataSm, offset, plot)
        {
            _numPts = numPts;
        }

        #endregion

        #region Properties

        public int NumPoints
        {
            get { return _numPts; }
        }

        #endregion
    }
}
