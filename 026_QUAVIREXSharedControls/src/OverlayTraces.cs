/*
 * Overlay traces draw data taken from one ROI (the source) on the plot of another ROI (the
 * destination). The abstract base ties the two together. It listens to the destination's
 * UnitsChanged and the source's DataChanged and re-raises them as its own DestinationUnitsChanged
 * and SourceDataChanged, with the trace as sender. Release undoes both subscriptions. Each
 * subclass keeps the original arrays plus a copy scaled by the destination's CalculationContainer,
 * and rebuilds that copy on a unit change before the base event fires, so listeners see new data.
 * GetOverlayTraceFromDetails rebuilds a trace from saved details by picking the matching source
 * arrays.
 */
using System;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public abstract class BaseOverlayTrace
    {
        public static readonly String SmTag = "_sm";

        /// <summary>
        /// Destination ROI: supplies the container used to find the source, the shared settings for
        /// labels and the CalculationContainer that scales every display copy.
        /// </summary>
        protected Roi _dstRoi;
        protected Roi _srcRoi;

        protected enDirection _srcDirection;
        protected int _dataOffset;
        protected AmpDisplayUnit _ampUnit;
        protected bool _isHistorical;

        public delegate void DataChangedHandler(Object sender, bool dataValid);

        public event DataChangedHandler SourceDataChanged;

        public delegate void UnitsChangedHandler(Object sender);

        public event UnitsChangedHandler DestinationUnitsChanged;

        public abstract enPlotType DataType { get; }
         // Standard constructor from a discrete source ROI
        public BaseOverlayTrace(Roi dstRoi, String srcRoiName, enDirection srcDirection, int dataOffset)
        {
            // A null destination throws at once, before any event is touched.
            _dstRoi = dstRoi;
            if (_dstRoi == null)
            {
                throw new Exception("BaseOverlayTrace - null destination ROI");
            }

            _dstRoi.UnitsChanged += this.DestinationRoi_UnitsChanged;

            // Locate Source Roi based on inputs
            _srcRoi = _dstRoi.Container.LocateRoi(srcRoiName);
            if (_srcRoi == null)
            {
                _dstRoi.UnitsChanged -= this.DestinationRoi_UnitsChanged;
                throw new Exception("BaseOverlayTrace - Unable to locate source ROI");
            }
            _srcRoi.DataChanged += this.SourceRoi_DataChanged;

            // Init parameters
            _srcDirection = srcDirection;
            _dataOffset = dataOffset;
            // The amplitude unit starts at peak um/s here; the orbit subclass overwrites it with
            // the unit of its scaled X data.
            _ampUnit = AmpDisplayUnit.um_per_sec_pk;
            _isHistorical = false;

        }

        // Constructor from drag-drop
        public BaseOverlayTrace(Roi dstRoi, BaseDragDropContainer dragDrop)
        {
            _dstRoi = dstRoi;
            if (_dstRoi == null)
            {
                throw new Exception("BaseOverlayTrace - null destination ROI");
            }

            _dstRoi.UnitsChanged += this.DestinationRoi_UnitsChanged;

            // Locate Source Roi based on inputs
            _srcRoi = _dstRoi.Container.LocateRoi(dragDrop.SourceRoiId);
            if (_srcRoi == null)
            {
                _dstRoi.UnitsChanged -= this.DestinationRoi_UnitsChanged;
                throw new Exception("BaseOverlayTrace - Unable to locate source ROI");
            }
            _srcRoi.DataChanged += this.SourceRoi_DataChanged;

            // Init parameters
            _srcDirection = dragDrop.SourceDirection;
            _dataOffset = dragDrop.DataOffset;

            _isHistorical = dragDrop.isHistorical;
        }

        /// <summary>
        /// Rebuilds a trace from saved details. It returns null when the details are null, the
        /// source ROI can't be found, either ROI lacks a CalculationContainer, or the plot type has
        /// no case. It throws when the details name a different destination than dstRoi.
        /// </summary>
        public static BaseOverlayTrace GetOverlayTraceFromDetails(Roi dstRoi, OverlayTraceDetails otd)
        {
            if (otd == null)
            {
                return null;
            }

            if (otd.DestinationRoiName != dstRoi.Name)
            {
                throw new Exception("BaseOverlayTrace.GetOverlayTraceFromDetails - Destination ROI inconsistency");
            }

            Roi srcRoi = dstRoi.Container.LocateRoi(otd.SourceRoiName);
            if (srcRoi == null)
            {
                return null;
            }

            if (srcRoi.CalculationContainer == null)
            {
                return null;
            }

            if (dstRoi.CalculationContainer == null)
            {
                return null;
            }

            float[] xData = null;
            float[] yData = null;

            switch (otd.DataType)
            {
                // Waveform and spectrum pick one source array by orientation; an orientation other
                // than X, Y or Z leaves xData null when it reaches the constructor.
                case PlotType.Waveform:
                    switch (otd.SourceOrientation)
                    {
                        case PlotOrientation.X:
                            xData = srcRoi.CalculationContainer.WfrmX;
                            break;
                        case PlotOrientation.Y:
                            xData = srcRoi.CalculationContainer.WfrmY;
                            break;
                        case PlotOrientation.Z:
                            xData = srcRoi.CalculationContainer.WfrmZ;
                            break;
                    }

                    return new WaveformOverlayTrace(dstRoi, srcRoi, otd.SourceDirection, xData, otd.DataOffset);

                case PlotType.Spectrum:
                    switch (otd.SourceOrientation)
                    {
                        case PlotOrientation.X:
                            xData = srcRoi.CalculationContainer.SpecX;
                            break;
                        case PlotOrientation.Y:
                            xData = srcRoi.CalculationContainer.SpecY;
                            break;
                        case PlotOrientation.Z:
                            xData = srcRoi.CalculationContainer.SpecZ;
                            break;
                    }

                    return new SpectrumOverlayTrace(dstRoi, srcRoi, otd.SourceDirection, xData, otd.DataOffset);

                case PlotType.Orbit:
                    // All three source waveforms are fetched; the orbit axis orientation then
                    // picks which one becomes the trace's X data (first array) and which its Y
                    // data (second).
                    srcRoi.CalculationContainer.GetWaveforms(out var tmpX, out var tmpY, out var tmpZ);

                    OrbitPlotDetails opd = srcRoi.PlotDetails.GetOrbitDetails();
                    // Falls back to XY when the source has no orbit details, and the default case
                    // also uses XY. For example, ZX passes tmpZ as X and tmpX as Y.
                    var axisOrient = enDirectionCombination.XY;
                    if (opd != null)
                    {
                        axisOrient = opd.AxisOrientation;
                    }
                    switch (axisOrient)
                    {
                        case enDirectionCombination.XY:
                            return new OrbitOverlayTrace(dstRoi, srcRoi, otd.DataOffset, tmpX, tmpY);
                        case enDirectionCombination.XZ:
                            return new OrbitOverlayTrace(dstRoi, srcRoi, otd.DataOffset, tmpX, tmpZ);
                        case enDirectionCombination.YX:
                            return new OrbitOverlayTrace(dstRoi, srcRoi, otd.DataOffset, tmpY, tmpX);
                        case enDirectionCombination.YZ:
                            return new OrbitOverlayTrace(dstRoi, srcRoi, otd.DataOffset, tmpY, tmpZ);
                        case enDirectionCombination.ZX:
                            return new OrbitOverlayTrace(dstRoi, srcRoi, otd.DataOffset, tmpZ, tmpX);
                        case enDirectionCombination.ZY:
                            return new OrbitOverlayTrace(dstRoi, srcRoi, otd.DataOffset, tmpZ, tmpY);
                        default:
                            return new OrbitOverlayTrace(dstRoi, srcRoi, otd.DataOffset, tmpX, tmpY);
                    }
                case PlotType.Path:
                    // Path keeps only the last two outputs of GetTransientWaveforms as its X and Y
                    // data; the first two are discarded.
                    srcRoi.CalculationContainer.GetTransientWaveforms(out var pathWfrmX, out var pathWfrmY, out xData, out yData);
                    return new PathOverlayTrace(dstRoi, srcRoi, otd.DataOffset, xData, yData);

                case PlotType.Transient:
                    srcRoi.CalculationContainer.GetTransientWaveforms(out var xWfrm, out var yWfrm, out var xEnv, out var yEnv);
                    // Orientation X takes the first waveform and envelope pair; any other
                    // orientation takes the second pair.
                    if (otd.SourceOrientation == PlotOrientation.X)
                    {
                        xData = xWfrm;
                        yData = xEnv;
                    }
                    else
                    {
                        xData = yWfrm;
                        yData = yEnv;
                    }

                    return new TransientOverlayTrace(dstRoi, srcRoi, otd.SourceDirection, otd.DataOffset, xData, yData);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Short type code that starts the Key; any DataType without a case throws, which makes Key
        /// and Name throw too.
        /// </summary>
        protected string KeyType
        {
            get
            {
                switch (DataType)
                {
                    case enPlotType.Waveform: return "wf";
                    case enPlotType.Spectrum: return "sp";
                    case enPlotType.Orbit: return "ob";
                    case enPlotType.Path: return "pa";
                    case enPlotType.Transient: return "tr";
                    default: throw new Exception("BaseOverlayTrace - unsupported PlotType");
                }
            }
        }

        /// <summary>
        /// Key joins type code, source ROI name and direction, e.g. "wf|Pump|X"; Name prefixes it,
        /// giving "overlay_plot_wf|Pump|X".
        /// </summary>
        public String Key => KeyType + "|" + _srcRoi.Name + "|" + _srcDirection.ToString();

        public String Name => "overlay_plot_" + Key;

        /// <summary>
        /// Historical traces are labelled with the raw source Name, ignoring the ShowRoiNames
        /// setting and the direction.
        /// </summary>
        public virtual String LabelString
        {
            get
            {
                if (_isHistorical)
                {
                    return _srcRoi.Name;
                }

                // Example: with names shown, DisplayName "Pump" and direction Y give "Pump - Y";
                // with names hidden the label is just "Y"; with names shown and a direction
                // outside X/Y/Z it is "Pump".
                var roiName = _dstRoi.Container.SharedSettings.ShowRoiNames ? _srcRoi.DisplayName : string.Empty;
                var dirName = DirectionString(_srcDirection);

                // The direction suffix is added only when there is a name; hidden names leave the
                // direction alone as the label.
                if (roiName.Length > 0 && dirName.Length > 0)
                {
                    roiName += " - " + dirName;
                }
                else if (roiName.Length == 0)
                {
                    roiName = dirName;
                }

                return roiName;
            }
        }

        /// <summary>
        /// Only X, Y and Z have a letter; every other direction, including the orbit's X_Y, maps to
        /// an empty string.
        /// </summary>
        public String DirectionString(enDirection dir)
        {
            switch (dir)
            {
                case enDirection.X: return "X";
                case enDirection.Y: return "Y";
                case enDirection.Z: return "Z";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Forwards the source's data-changed notice only when the sender is a Roi, replacing the
        /// sender with this trace.
        /// </summary>
        protected void SourceRoi_DataChanged(Object sender, bool hasData)
        {
            if (sender as Roi != null)
            {
                SourceDataChanged?.Invoke(this, hasData);
            }
        }

        /// <summary>
        /// Virtual so subclasses can rescale their display data first and then call this to notify
        /// listeners.
        /// </summary>
        protected virtual void DestinationRoi_UnitsChanged(Object sender)
        {
            DestinationUnitsChanged?.Invoke(this);
        }

        /// <summary>
        /// Detaches both ROI handlers; until it is called the ROIs keep references to this trace
        /// and keep forwarding events to it.
        /// </summary>
        public void Release()
        {
            if (_srcRoi != null)
            {
                _srcRoi.DataChanged -= this.SourceRoi_DataChanged;
            }

            if (_dstRoi != null)
            {
                _dstRoi.UnitsChanged -= this.DestinationRoi_UnitsChanged;
            }
        }

        public Roi DestinationRoi => _dstRoi;

        public Roi SourceRoi => _srcRoi;

        public enDirection SourceDirection => _srcDirection;

        public int DataOffset => _dataOffset;

        public bool IsHistorical => _isHistorical;
    }

    public class SpectrumOverlayTrace : BaseOverlayTrace
    {
        /// <summary>
        /// Unscaled source spectrum; every rescale starts again from this array, so display
        /// conversions never build on each other.
        /// </summary>
        protected float[] _dataOriginal;
        protected double _deltaFreq;
        protected double _rpm;
        protected ScaledDataSetF _dataDisplay;
        protected float _maxAmpDisplay;
        protected enAmplitudeUnits _sourceAmpUnits;

        // Standard constructor from index-based drag-drop
        public SpectrumOverlayTrace(Roi dstRoi, SpecDragDropContainer spDragDrop)
            : base(dstRoi, spDragDrop)
        {
            _dataOriginal = spDragDrop.Data;
            _deltaFreq = spDragDrop.DeltaFreq;
            _rpm = spDragDrop.RPM;
            _sourceAmpUnits = spDragDrop.SourceAmpUnits;

            // Scaling is done by the destination's container, so the overlay follows the
            // destination's display units rather than the source's.
            _dataDisplay = _dstRoi.CalculationContainer.ScaleSpecOvlyForDisplay(_dataOriginal, _deltaFreq, _rpm,
                _sourceAmpUnits, Name, LabelString, SourceRoi.LineColor);

            // Peak magnitude of the display data, e.g. minimum -3 and maximum 2 give 3.
            _maxAmpDisplay = Math.Max(Math.Abs(_dataDisplay.Minimum), Math.Abs(_dataDisplay.Maximum));
        }

        // Constructor from new source ROI
        public SpectrumOverlayTrace(Roi dstRoi, Roi srcRoi, enDirection srcDirection, float[] data, int dataOffset)
            : base(dstRoi, srcRoi.Name, srcDirection, dataOffset)
        {
            _dataOriginal = data;
            // Frequency step, speed and amplitude units are read from the source's
            // CalculationContainer at build time and are not refreshed later.
            _deltaFreq = srcRoi.CalculationContainer.DeltaFreq;
            _rpm = srcRoi.CalculationContainer.RPM;
            _sourceAmpUnits = srcRoi.CalculationContainer.SourceAmpUnits;

            _dataDisplay = _dstRoi.CalculationContainer.ScaleSpecOvlyForDisplay(_dataOriginal, _deltaFreq, _rpm,
                _sourceAmpUnits, Name, LabelString, SourceRoi.LineColor);

            _maxAmpDisplay = Math.Max(Math.Abs(_dataDisplay.Minimum), Math.Abs(_dataDisplay.Maximum));
        }

        /// <summary>
        /// Rebuilds the display copy and its peak from the stored original values in the
        /// destination's new units, and only then raises the base event.
        /// </summary>
        protected override void DestinationRoi_UnitsChanged(Object sender)
        {
            _dataDisplay = _dstRoi.CalculationContainer.ScaleSpecOvlyForDisplay(_dataOriginal, _deltaFreq, _rpm,
                _sourceAmpUnits, Name, LabelString, SourceRoi.LineColor);

            _maxAmpDisplay = Math.Max(Math.Abs(_dataDisplay.Minimum), Math.Abs(_dataDisplay.Maximum));

            base.DestinationRoi_UnitsChanged(sender);
        }

        public override enPlotType DataType => enPlotType.Spectrum;

        public float[] DataOriginal => _dataOriginal;

        public ScaledDataSetF DataDisplay => _dataDisplay;

        public float MaxAmpDisplay => _maxAmpDisplay;

        /// <summary>
        /// Lowest frequency reported is two steps up, e.g. deltaFreq 0.5 gives 1.0.
        /// </summary>
        public double MinFrequency(double deltaFreq)
        {
            return 2 * deltaFreq;
        }

        /// <summary>
        /// Highest frequency is point count times step, e.g. 400 display points at 0.5 give 200.
        /// </summary>
        public double MaxFrequency(double deltaFreq)
        {
            return _dataDisplay.NumPoints * deltaFreq;
        }
    }

    public class WaveformOverlayTrace : BaseOverlayTrace
    {
        protected float[] _dataOriginal;
        protected double _deltaTime;
        protected double _rpm;
        protected ScaledDataSetF _dataDisplay;
        protected float _maxAmpDisplay;
        protected float _minAmpDisplay;
        protected enAmplitudeUnits _sourceAmpUnits;
        protected int _numPts;
        /// <summary>
        /// Start index into the original array used by both the first scaling and every unit-change
        /// rescale.
        /// </summary>
        private int _displayStart;

        // Constructor from index-based drag-drop
        public WaveformOverlayTrace(Roi dstRoi, WfrmDragDropContainer wfDragDrop)
            : base(dstRoi, wfDragDrop)
        {
            _dataOriginal = wfDragDrop.Data;
            _deltaTime = wfDragDrop.DeltaTime;
            _rpm = wfDragDrop.RPM;
            _sourceAmpUnits = wfDragDrop.SourceAmpUnits;
            // The base drag-drop constructor already set this flag from the same container.
            _isHistorical = wfDragDrop.isHistorical;

            // Each constructor records the point count and start that a unit change rescales with.
            _numPts = wfDragDrop.NumPoints;
            _displayStart = wfDragDrop.DataOffset;
            _dataDisplay = dstRoi.CalculationContainer.ScaleWfrmOvlyForDisplay(
                _dataOriginal, _deltaTime, _rpm, wfDragDrop.DataOffset, wfDragDrop.NumPoints, _sourceAmpUnits, Name, LabelString, SourceRoi.LineColor);

            // Unlike the spectrum trace, the minimum and maximum are kept separately with their
            // signs, not folded into one magnitude.
            _maxAmpDisplay = _dataDisplay.Maximum;
            _minAmpDisplay = _dataDisplay.Minimum;
        }

        // Constructor from new source ROI
        public WaveformOverlayTrace(Roi dstRoi, Roi srcRoi, enDirection srcDirection, float[] data, int dataOffset)
            : base(dstRoi, srcRoi.Name, srcDirection, dataOffset)
        {
            _dataOriginal = data;
            _deltaTime = srcRoi.CalculationContainer.DeltaTime;
            _rpm = srcRoi.CalculationContainer.RPM;
            _sourceAmpUnits = srcRoi.CalculationContainer.SourceAmpUnits;

            // Make sure waveform starts at trans path. Data coming in starts at 0
            var start = 0;
            var num = _dataOriginal.Length;

            // In Trans mode the range is the active path segment with both ends included, e.g.
            // PathStartIdx 100 and PathEndIdx 199 give start 100 and 100 points.
            if(srcRoi.CalculationMode == enROICalculationMode.Trans)
            {
                var currentSegment = srcRoi.CalculationContainer.TransPathActiveSegment;
                start = currentSegment.PathStartIdx;
                num = 1 + currentSegment.PathEndIdx - currentSegment.PathStartIdx;
            }

            _dataDisplay = dstRoi.CalculationContainer.ScaleWfrmOvlyForDisplay(
                _dataOriginal, _deltaTime, _rpm, start, num, _sourceAmpUnits, Name, LabelString, SourceRoi.LineColor);
            _numPts = num;
            _displayStart = start;

            _maxAmpDisplay = _dataDisplay.Maximum;
            _minAmpDisplay = _dataDisplay.Minimum;
        }

        /// <summary>
        /// Uses the stored start and point count so a unit change shows the same slice that was
        /// shown before.
        /// </summary>
        protected override void DestinationRoi_UnitsChanged(Object sender)
        {
            _dataDisplay = _dstRoi.CalculationContainer.ScaleWfrmOvlyForDisplay(_dataOriginal,
                _deltaTime, _rpm, _displayStart, _numPts, _sourceAmpUnits,
                Name, LabelString, SourceRoi.LineColor);

            _maxAmpDisplay = _dataDisplay.Maximum;
            _minAmpDisplay = _dataDisplay.Minimum;

            base.DestinationRoi_UnitsChanged(sender);
        }

        public override enPlotType DataType => enPlotType.Waveform;

        public float[] DataOriginal => _dataOriginal;

        public ScaledDataSetF DataDisplay => _dataDisplay;

        public float MaxAmpDisplay => _maxAmpDisplay;

        public float MinAmpDisplay => _minAmpDisplay;

        /// <summary>
        /// Uses the base DataOffset, not the display start, e.g. offset 50 and deltaTime 0.001 give
        /// 0.05.
        /// </summary>
        public double MinTime(double deltaTime)
        {
            return _dataOffset * deltaTime;
        }

        /// <summary>
        /// End time adds the display point count to the offset, e.g. offset 50 with 1000 points at
        /// 0.001 gives 1.05.
        /// </summary>
        public double MaxTime(double deltaTime)
        {
            return (_dataOffset + _dataDisplay.NumPoints) * deltaTime;
        }
    }

    public class OrbitOverlayTrace : BaseOverlayTrace
    {
        private enDirectionCombination _axisOrientation;

        protected float[] _dataOriginalX;
        protected float[] _dataOriginalY;
        protected ScaledDataSetF _dataDisplayX;
        protected ScaledDataSetF _dataDisplayY;
        protected float _maxAmpDisplay;

        // Constructor from index-based drag-drop
        public OrbitOverlayTrace(Roi dstRoi, OrbitDragDropContainer oDragDrop)
            : base(dstRoi, oDragDrop)
        {
            _dataOriginalX = oDragDrop.DataX;
            _dataOriginalY = oDragDrop.DataY;

            _dataDisplayX = _dstRoi.CalculationContainer.ScaleWfrmForDisplay(_dataOriginalX,
                Name, LabelString, SourceRoi.LineColor);
            _dataDisplayY = _dstRoi.CalculationContainer.ScaleWfrmForDisplay(_dataOriginalY,
                Name, LabelString, SourceRoi.LineColor);
            _axisOrientation = oDragDrop.AxisOrientation;

            // When X and Y scale to different display units, both sets are handed together to
            // Helpers.NormalizeUnits before the unit is read from the X set.
            if (_dataDisplayX.DispUnit != _dataDisplayY.DispUnit)
            {
                ScaledDataSet[] dispDataArray = { _dataDisplayX, _dataDisplayY };
                Helpers.NormalizeUnits(dispDataArray);
            }

            _ampUnit = _dataDisplayX.DispUnit;

            // Peak is the largest magnitude over both axes, e.g. X in [-2, 1] and Y in [-0.5, 4]
            // give 4.
            var maxX = Math.Max(Math.Abs(_dataDisplayX.Minimum), Math.Abs(_dataDisplayX.Maximum));
            var maxY = Math.Max(Math.Abs(_dataDisplayY.Minimum), Math.Abs(_dataDisplayY.Maximum));
            _maxAmpDisplay = Math.Max(maxX, maxY);
        }

        // Constructor from new source ROI
        public OrbitOverlayTrace(Roi dstRoi, Roi srcRoi, int dataOffset, float[] dataX, float[] dataY)
            : base(dstRoi, srcRoi.Name, enDirection.X_Y, dataOffset)
        {
            _dataOriginalX = dataX;
            _dataOriginalY = dataY;

            // Orbit data is scaled whole with ScaleWfrmForDisplay; no offset or point count limits
            // the range.
            _dataDisplayX = _dstRoi.CalculationContainer.ScaleWfrmForDisplay(_dataOriginalX,
                Name, LabelString, SourceRoi.LineColor);
            _dataDisplayY = _dstRoi.CalculationContainer.ScaleWfrmForDisplay(_dataOriginalY,
                Name, LabelString, SourceRoi.LineColor);

            if (_dataDisplayX.DispUnit != _dataDisplayY.DispUnit)
            {
                ScaledDataSet[] dispDataArray = { _dataDisplayX, _dataDisplayY };
                Helpers.NormalizeUnits(dispDataArray);
            }

            _ampUnit = _dataDisplayX.DispUnit;

            var maxX = Math.Max(Math.Abs(_dataDisplayX.Minimum), Math.Abs(_dataDisplayX.Maximum));
            var maxY = Math.Max(Math.Abs(_dataDisplayY.Minimum), Math.Abs(_dataDisplayY.Maximum));
            _maxAmpDisplay = Math.Max(maxX, maxY);
        }

        /// <summary>
        /// As in the constructors, the maximum amplitude is worked out again after a unit
        /// change.
        /// </summary>
        protected override void DestinationRoi_UnitsChanged(Object sender)
        {
            _dataDisplayX = _dstRoi.CalculationContainer.ScaleWfrmForDisplay(_dataOriginalX,
                Name, LabelString, SourceRoi.LineColor);
            _dataDisplayY = _dstRoi.CalculationContainer.ScaleWfrmForDisplay(_dataOriginalY,
                Name, LabelString, SourceRoi.LineColor);

            if (_dataDisplayX.DispUnit != _dataDisplayY.DispUnit)
            {
                ScaledDataSet[] dispDataArray = { _dataDisplayX, _dataDisplayY };
                Helpers.NormalizeUnits(dispDataArray);
            }

            _ampUnit = _dataDisplayX.DispUnit;

            var maxX = Math.Max(Math.Abs(_dataDisplayX.Minimum), Math.Abs(_dataDisplayX.Maximum));
            var maxY = Math.Max(Math.Abs(_dataDisplayY.Minimum), Math.Abs(_dataDisplayY.Maximum));
            _maxAmpDisplay = Math.Max(maxX, maxY);

            base.DestinationRoi_UnitsChanged(sender);
        }

        public override enPlotType DataType => enPlotType.Orbit;

        public float[] DataOriginalX => _dataOriginalX;

        public float[] DataOriginalY => _dataOriginalY;

        public ScaledDataSetF DataDisplayX => _dataDisplayX;

        public ScaledDataSetF DataDisplayY => _dataDisplayY;

        public float MaxAmpDisplay => _maxAmpDisplay;

        /// <summary>
        /// Drops the direction part: when names are hidden the label is empty.
        /// </summary>
        public override string LabelString
        {
            get
            {
                if (_isHistorical)
                {
                    return _srcRoi.Name;
                }
                return _dstRoi.Container.SharedSettings.ShowRoiNames ? _srcRoi.DisplayName : string.Empty;
            }
        }
    }
}
