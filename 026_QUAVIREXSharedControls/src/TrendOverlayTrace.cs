/*
 * Holds a trend overlay. The destination ROI's calculation container scales the timestamped values
 * and their calculation type into a ScaledDataSetT, and its minimum and maximum are cached. A
 * units change on the destination ROI rebuilds the set from the stored originals, then calls the
 * base handler. The time-span helpers turn the inherited data offset and the point count into
 * times, using a step the caller supplies.
 */
using System;

using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class TrendOverlayTrace : BaseOverlayTrace
    {
        #region Protected Members
        protected float[] _dataOriginal;
        protected DateTime[] _times;

        protected ScaledDataSetT _dataDisplay;

        protected float _maxAmpDisplay;
        protected float _minAmpDisplay;

        protected enCalculationType _paramType;
        #endregion

        public TrendOverlayTrace(Roi dstRoi, TrendDragDropContainer tDragDrop) : base(dstRoi, tDragDrop)
        {
            _dataOriginal = tDragDrop.Data;
            _times = tDragDrop.Times;
            _paramType = tDragDrop.ParamType;
             
            _dataDisplay = dstRoi.CalculationContainer.ScaleTrendForDisplay(
                _times, _dataOriginal, _paramType, Name, LabelString, SourceRoi.LineColor);
            // Min and max are captured here and refreshed on unit change, so they stay in
            // the current display units.
            _maxAmpDisplay = _dataDisplay.Maximum;
            _minAmpDisplay = _dataDisplay.Minimum;
        }

        protected override void DestinationRoi_UnitsChanged(object sender)
        {
            // Rescales from the stored raw values and times, so repeated unit changes start from
            // the same data. The cached extremes are refreshed before the base handler runs.
            _dataDisplay = _dstRoi.CalculationContainer.ScaleTrendForDisplay(
                _times, _dataOriginal, _paramType, Name, LabelString, SourceRoi.LineColor);
            _maxAmpDisplay = _dataDisplay.Maximum;
            _minAmpDisplay = _dataDisplay.Minimum;
            base.DestinationRoi_UnitsChanged(sender);
        }

        #region Public Properties
        public override enPlotType DataType
        {
            get
            {
                return enPlotType.Waveform;
            }
        }

        public float[] DataOriginal
        {
            get
            {
                return _dataOriginal;
            }
        }

        public ScaledDataSetT DataDisplay
        {
            get
            {
                return _dataDisplay;
            }
        }

        public float MaxAmpDisplay
        {
            get
            {
                return _maxAmpDisplay;
            }
        }

        public float MinAmpDisplay
        {
            get
            {
                return _minAmpDisplay;
            }
        }

        
        /// <summary>
        /// Start and end times are index times step. Example: _dataOffset 10, 50 points and
        /// deltaTime 0.5 give MinTime 5.0 and MaxTime 30.0. MaxTime is one step past the last
        /// sample's index.
        /// </summary>
        public double MinTime(double deltaTime)
        {
            return _dataOffset * deltaTime;
        }
        public double MaxTime(double deltaTime)
        {
            return (_dataOffset + _dataDisplay.NumPoints) * deltaTime;
        }

        /// <summary>
        /// Returns LabelString, the string to display in legend
        /// </summary>
        public override string LabelString
        {
            // Unlike the live path overlay, this label is always the source ROI's Name, whatever
            // the name display setting.
            get
            {
                return _srcRoi.Name;
            }
        }
        #endregion
    }
}
