/*
 * Holds an X/Y path drawn over a destination ROI's plot. The raw X and Y arrays come either from a
 * drag-drop container or from explicit arrays, and the destination ROI's calculation container
 * scales each one for display. Every axis gets two variants up front: the scaled set, and a copy
 * made by RestoreDcOffset(0.0f). _dcAdjust picks which pair is exposed. Each time the exposed pair
 * is chosen, differing display units go to NormalizeUnits, and X's unit becomes _ampUnit. A units
 * change on the destination ROI repeats the whole build from the untouched originals, then defers
 * to the base handler.
 */
using System;
using System.Linq;

using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class PathOverlayTrace : BaseOverlayTrace
    {

        #region Protected Members
        /// <summary>
        /// These are the unscaled source arrays that every rescale reads. Nothing in this class
        /// reassigns them after construction.
        /// </summary>
        protected float[] _dataOriginalX;
        protected float[] _dataOriginalY;

        protected ScaledDataSetF _dataDisplayX_noDC;
        protected ScaledDataSetF _dataDisplayY_noDC;
        /// <summary>
        /// These are RestoreDcOffset(0.0f) copies of the no-DC sets, shown while _dcAdjust is
        /// false. Keeping both pairs lets DC_Adjust switch by reference without rescaling.
        /// </summary>
        protected ScaledDataSetF _dataDisplayX_DC;
        protected ScaledDataSetF _dataDisplayY_DC;

        protected ScaledDataSetF _dataDisplayX;
        protected ScaledDataSetF _dataDisplayY;

        /// <summary>
        /// Holds the last MaxAmpDisplay result. The getter recomputes it on every read.
        /// </summary>
        protected float _maxAmpDisplay;

        /// <summary>
        /// Starts true, so a new trace shows the no-DC pair until DC_Adjust is set false.
        /// </summary>
        protected bool _dcAdjust = true;
        #endregion


        /// <summary>
        /// Scaling reads LabelString and SourceRoi. C# runs the base constructor before this body,
        /// so whatever state they need must already come from it.
        /// </summary>
        public PathOverlayTrace(Roi dstRoi, PathDragDropContainer pDragDrop) :
            base(dstRoi, pDragDrop)
        {
            _dataOriginalX = pDragDrop.DataX;
            _dataOriginalY = pDragDrop.DataY;
            _dataDisplayX_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(_dataOriginalX, Name, LabelString, SourceRoi.LineColor);
            _dataDisplayY_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(_dataOriginalY, Name, LabelString, SourceRoi.LineColor);
            _dataDisplayX_DC = _dataDisplayX_noDC.RestoreDcOffset(0.0f);
            _dataDisplayY_DC = _dataDisplayY_noDC.RestoreDcOffset(0.0f);
            if (_dcAdjust)
            {
                _dataDisplayX = _dataDisplayX_noDC;
                _dataDisplayY = _dataDisplayY_noDC;
            }
            else
            {
                _dataDisplayX = _dataDisplayX_DC;
                _dataDisplayY = _dataDisplayY_DC;
            }
            // Only the exposed pair is aligned. The result of NormalizeUnits is not kept, so any
            // change lands on the passed objects, and X's unit is then taken as the trace's unit.
            if (_dataDisplayX.DispUnit != _dataDisplayY.DispUnit)
            {
                ScaledDataSet[] scaledDataSets = { _dataDisplayX, _dataDisplayY };
                QUAVIREX.Common.Helpers.NormalizeUnits(scaledDataSets, AmpDisplayUnit.Auto);
            }
            _ampUnit = _dataDisplayX.DispUnit;
        }


        /// <summary>
        /// Builds the trace from explicit arrays. The direction is fixed to X_Y, and only the
        /// source ROI's name reaches the base.
        /// </summary>
        public PathOverlayTrace(Roi dstRoi, Roi srcRoi, int dataOffset, float[] dataX, float[] dataY) :
            base(dstRoi, srcRoi.Name, enDirection.X_Y, dataOffset)
        {
            _dataOriginalX = dataX;
            _dataOriginalY = dataY;
    
            _dataDisplayX_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(_dataOriginalX, Name, LabelString, SourceRoi.LineColor);
            _dataDisplayY_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(_dataOriginalY, Name, LabelString, SourceRoi.LineColor);
            _dataDisplayX_DC = _dataDisplayX_noDC.RestoreDcOffset(0.0f);
            _dataDisplayY_DC = _dataDisplayY_noDC.RestoreDcOffset(0.0f);
            if (_dcAdjust)
            {
                _dataDisplayX = _dataDisplayX_noDC;
                _dataDisplayY = _dataDisplayY_noDC;
            }
            else
            {
                _dataDisplayX = _dataDisplayX_DC;
                _dataDisplayY = _dataDisplayY_DC;
            }
            if (_dataDisplayX.DispUnit != _dataDisplayY.DispUnit)
            {
                ScaledDataSet[] scaledDataSets = { _dataDisplayX, _dataDisplayY };
                QUAVIREX.Common.Helpers.NormalizeUnits(scaledDataSets, AmpDisplayUnit.Auto);
            }
            _ampUnit = _dataDisplayX.DispUnit;
        }


        /// <summary>
        /// Rescales from the original arrays, so repeated unit changes start from the same raw
        /// values. It rebuilds both DC variants and reselects by _dcAdjust. The base handler is
        /// called last, so it runs with the new data and _ampUnit in place.
        /// </summary>
        protected override void DestinationRoi_UnitsChanged(object sender)
        {
            _dataDisplayX_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(_dataOriginalX, Name, LabelString, SourceRoi.LineColor);
            _dataDisplayY_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(_dataOriginalY, Name, LabelString, SourceRoi.LineColor);
            _dataDisplayX_DC = _dataDisplayX_noDC.RestoreDcOffset(0.0f);
            _dataDisplayY_DC = _dataDisplayY_noDC.RestoreDcOffset(0.0f);
            if (_dcAdjust)
            {
                _dataDisplayX = _dataDisplayX_noDC;
                _dataDisplayY = _dataDisplayY_noDC;
            }
            else
            {
                _dataDisplayX = _dataDisplayX_DC;
                _dataDisplayY = _dataDisplayY_DC;
            }
            if (_dataDisplayX.DispUnit != _dataDisplayY.DispUnit)
            {
                ScaledDataSet[] scaledDataSets = { _dataDisplayX, _dataDisplayY };
                QUAVIREX.Common.Helpers.NormalizeUnits(scaledDataSets, AmpDisplayUnit.Auto);
            }
            _ampUnit = _dataDisplayX.DispUnit;
            base.DestinationRoi_UnitsChanged(sender);
        }

        #region Public Properties
        public override enPlotType DataType
        {
            get
            {
                return enPlotType.Path;
            }
        }

        public float[] DataOriginalX
        {
            get
            {
                return _dataOriginalX;
            }
        }
        public float[] DataOriginalY
        {
            get
            {
                return _dataOriginalY;
            }
        }

        public ScaledDataSetF DataDisplayX
        {
            get
            {
                return _dataDisplayX;
            }
        }
        public ScaledDataSetF DataDisplayY
        {
            get
            {
                return _dataDisplayY;
            }
        }

        /// <summary>
        /// Returns the largest absolute value over both exposed axes. Example: X spans -3..2 and Y
        /// spans -1..4, giving 3 and 4, so the result is 4.
        /// </summary>
        public float MaxAmpDisplay
        {
            get
            {
                float maxAmpX = Math.Max(Math.Abs(_dataDisplayX.Minimum), Math.Abs(_dataDisplayX.Maximum));
                float maxAmpY = Math.Max(Math.Abs(_dataDisplayY.Minimum), Math.Abs(_dataDisplayY.Maximum));
                _maxAmpDisplay = Math.Max(maxAmpX, maxAmpY);
                return _maxAmpDisplay;
            }
        }


        public bool DC_Adjust
        {
            get
            {
                return _dcAdjust;
            }
            set
            {
                // Setting the same value does nothing. A change only swaps references to the
                // prebuilt pair and reruns unit alignment; nothing is rescaled.
                if (_dcAdjust != value)
                {
                    _dcAdjust = value;
                    if (_dcAdjust)
                    {
                        _dataDisplayX = _dataDisplayX_noDC;
                        _dataDisplayY = _dataDisplayY_noDC;
                    }
                    else
                    {
                        _dataDisplayX = _dataDisplayX_DC;
                        _dataDisplayY = _dataDisplayY_DC;
                    }
                    if (_dataDisplayX.DispUnit != _dataDisplayY.DispUnit)
                    {
                        ScaledDataSet[] scaledDataSets = { _dataDisplayX, _dataDisplayY };
                        QUAVIREX.Common.Helpers.NormalizeUnits(scaledDataSets, AmpDisplayUnit.Auto);
                    }
                    _ampUnit = _dataDisplayX.DispUnit;
                }
            }
        }


        /// <summary>
        /// Returns LabelString, the string to display in legend
        /// </summary>
        public override string LabelString
        {
            get
            {
                // Historical traces always use the source ROI's Name. Live traces use DisplayName
                // only when the container's ShowRoiNames setting is on, and otherwise an empty
                // string.
                if (_isHistorical)
                    return _srcRoi.Name;
                else
                {
                    bool showRoiNames = _dstRoi.Container.SharedSettings.ShowRoiNames;
                    return (showRoiNames ? _srcRoi.DisplayName : string.Empty);
                }
            }
        }
        #endregion  //Public Properties

    }
}
