/*
 * Holds a transient overlay on a destination ROI's plot as two series: the raw waveform and its
 * smoothed counterpart. The destination ROI's calculation container scales each series for display
 * over a start index and point count. Both series get a no-DC set and a RestoreDcOffset(0.0f)
 * copy, and _dcAdjust picks the exposed pair. When the two exposed units differ, the pair goes to
 * NormalizeUnits, and the raw series' unit becomes _ampUnit. On a destination units change, the
 * same window is rescaled from the originals and the base handler is called afterwards.
 */
using System;
using System.Linq;

using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class TransientOverlayTrace : BaseOverlayTrace
    {
        #region Protected Members
        
        /// <summary>
        /// The raw and smoothed arrays stay unscaled, and every rescale reads them. Both are always
        /// scaled with the same start index and point count.
        /// </summary>
        protected float[] _dataOriginal;
        protected float[] _dataSmoothOriginal;
        
        /// <summary>
        /// Keeping the no-DC and DC variants of both series lets DC_Adjust swap references without
        /// rescaling.
        /// </summary>
        protected ScaledDataSetF _dataDisplay_noDC;
        protected ScaledDataSetF _dataSmoothDisplay_noDC;
        protected ScaledDataSetF _dataDisplay_DC;
        protected ScaledDataSetF _dataSmoothDisplay_DC;
        
        protected ScaledDataSetF _dataDisplay;
        protected ScaledDataSetF _dataSmoothDisplay;
        

        /// <summary>
        /// Starts true, so a new trace shows the no-DC pair first.
        /// </summary>
        protected bool _dcAdjust = true;

        #endregion

        /// <summary>
        /// The window comes from the container's DataOffset and NumPoints. The smoothed series is
        /// named with SmTag appended, so its name differs from the raw one.
        /// </summary>
        public TransientOverlayTrace(Roi dstRoi, TransientDragDropContainer tDragDrop) :
            base(dstRoi, tDragDrop)
        {
            _dataOriginal = tDragDrop.Data;
            _dataSmoothOriginal = tDragDrop.DataSmooth;
            _dataDisplay_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(
                _dataOriginal, tDragDrop.DataOffset, tDragDrop.NumPoints, Name, LabelString, SourceRoi.LineColor);
            _dataSmoothDisplay_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(
                _dataSmoothOriginal, tDragDrop.DataOffset, tDragDrop.NumPoints, Name + SmTag, LabelString, SourceRoi.LineColor);

            _dataDisplay_DC = _dataDisplay_noDC.RestoreDcOffset(0.0f);
            _dataSmoothDisplay_DC = _dataSmoothDisplay_noDC.RestoreDcOffset(0.0f);

            if (_dcAdjust)
            {
                _dataDisplay = _dataDisplay_noDC;
                _dataSmoothDisplay = _dataSmoothDisplay_noDC;
            }
            else
            {
                _dataDisplay = _dataDisplay_DC;
                _dataSmoothDisplay = _dataSmoothDisplay_DC;
            }

            // Units are aligned only for the exposed pair. The result of NormalizeUnits is not
            // kept, so any alignment applies to the passed sets themselves.
            if (_dataDisplay.DispUnit != _dataSmoothDisplay.DispUnit)
            {
                ScaledDataSet[] scaledDataSets = { _dataDisplay, _dataSmoothDisplay };
                QUAVIREX.Common.Helpers.NormalizeUnits(scaledDataSets, AmpDisplayUnit.Auto);
            }
            _ampUnit = _dataDisplay.DispUnit;
        }


        /// <summary>
        /// Here the window defaults to the whole raw array from index 0, and dataOffset only goes
        /// to the base.
        /// </summary>
        public TransientOverlayTrace(Roi dstRoi, Roi srcRoi, enDirection srcDirection, int dataOffset, float[] data, float[] dataSm)
            : base(dstRoi, srcRoi.Name, srcDirection, dataOffset)
        {
            _dataOriginal = data;
            _dataSmoothOriginal = dataSm;
            int startIdx = 0;
            int numPoints = _dataOriginal.Length;

            // For a path-mode source ROI, the window narrows to the active segment, counted
            // inclusively. Example: PathStartIdx 100 and PathEndIdx 199 give startIdx 100 and
            // numPoints 100.
            if (srcRoi.CalculationMode == enROICalculationMode.Path)
            {
                QUAVIREX.Calculations.TransPathSegment activeSegment = srcRoi.CalculationContainer.TransPathActiveSegment;
                startIdx = activeSegment.PathStartIdx;
                numPoints = 1 + (activeSegment.PathEndIdx - activeSegment.PathStartIdx);
            }

            _dataDisplay_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(
                _dataOriginal, startIdx, numPoints, Name, LabelString, SourceRoi.LineColor);
            _dataSmoothDisplay_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(
                _dataSmoothOriginal, startIdx, numPoints, Name + SmTag, LabelString, SourceRoi.LineColor);

            _dataDisplay_DC = _dataDisplay_noDC.RestoreDcOffset(0.0f);
            _dataSmoothDisplay_DC = _dataSmoothDisplay_noDC.RestoreDcOffset(0.0f);

            if (_dcAdjust)
            {
                _dataDisplay = _dataDisplay_noDC;
                _dataSmoothDisplay = _dataSmoothDisplay_noDC;
            }
            else
            {
                _dataDisplay = _dataDisplay_DC;
                _dataSmoothDisplay = _dataSmoothDisplay_DC;
            }

            if (_dataDisplay.DispUnit != _dataSmoothDisplay.DispUnit)
            {
                ScaledDataSet[] scaledDataSets = { _dataDisplay, _dataSmoothDisplay };
                QUAVIREX.Common.Helpers.NormalizeUnits(scaledDataSets, AmpDisplayUnit.Auto);
            }
            _ampUnit = _dataDisplay.DispUnit;
        }

        protected override void DestinationRoi_UnitsChanged(object sender)
        {
            // The window is read from the current no-DC set before that set is replaced, so a
            // rescale keeps the start and count chosen at construction.
            int startIdx = _dataDisplay_noDC.Offset;
            int numPoints = _dataDisplay_noDC.NumPoints;

            // The label passed here is the direction string of SourceDirection.
            _dataDisplay_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(
                _dataOriginal, startIdx, numPoints, Name, DirectionString(SourceDirection), SourceRoi.LineColor);
            _dataSmoothDisplay_noDC = _dstRoi.CalculationContainer.ScaleTransientWfrmForDisplay(
                _dataSmoothOriginal, startIdx, numPoints, Name + SmTag, DirectionString(SourceDirection), SourceRoi.LineColor);

            _dataDisplay_DC = _dataDisplay_noDC.RestoreDcOffset(0.0f);
            _dataSmoothDisplay_DC = _dataSmoothDisplay_noDC.RestoreDcOffset(0.0f);

            if (_dcAdjust)
            {
                _dataDisplay = _dataDisplay_noDC;
                _dataSmoothDisplay = _dataSmoothDisplay_noDC;
            }
            else
            {
                _dataDisplay = _dataDisplay_DC;
                _dataSmoothDisplay = _dataSmoothDisplay_DC;
            }

            if (_dataDisplay.DispUnit != _dataSmoothDisplay.DispUnit)
            {
                ScaledDataSet[] scaledDataSets = { _dataDisplay, _dataSmoothDisplay };
                QUAVIREX.Common.Helpers.NormalizeUnits(scaledDataSets, AmpDisplayUnit.Auto);
            }
            _ampUnit = _dataDisplay.DispUnit;
            // The base handler runs last, after the new sets and _ampUnit are in place.
            base.DestinationRoi_UnitsChanged(sender);
        }
        #region Public Properties
        public override enPlotType DataType
        {
            get
            {
                return enPlotType.Transient;
            }
        }

        public float[] DataOriginal
        {
            get
            {
                return _dataOriginal;
            }
        }

        public ScaledDataSetF DataDisplay
        {
            get
            {
                return _dataDisplay;
            }
        }

        public float[] DataSmoothOriginal
        {
            get
            {
                return _dataSmoothOriginal;
            }
        }

        public ScaledDataSetF DataSmoothDisplay
        {
            get
            {
                return _dataSmoothDisplay;
            }
        }


        /// <summary>
        /// Returns the largest absolute value across the exposed raw and smoothed sets, computed on
        /// each read. Example: raw -5..3 and smoothed -2..4 give 5 and 4, so the result is 5.
        /// </summary>
        public float MaxAmpDisplay
        {
            get
            {
                float maxAmp1 = Math.Max(Math.Abs(_dataDisplay.Minimum), Math.Abs(_dataDisplay.Maximum));
                float maxAmp2 = Math.Max(Math.Abs(_dataSmoothDisplay.Minimum), Math.Abs(_dataSmoothDisplay.Maximum));
                return Math.Max(maxAmp1, maxAmp2);
                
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
                // Setting the same value does nothing. A change only swaps to the prebuilt pair
                // and reruns unit alignment; nothing is rescaled.
                if (_dcAdjust != value)
                {
                    _dcAdjust = value;
                    if (_dcAdjust)
                    {
                        _dataDisplay = _dataDisplay_noDC;
                        _dataSmoothDisplay = _dataSmoothDisplay_noDC;
                    }
                    else
                    {
                        _dataDisplay = _dataDisplay_DC;
                        _dataSmoothDisplay = _dataSmoothDisplay_DC;
                    }
                    if (_dataDisplay.DispUnit != _dataSmoothDisplay.DispUnit)
                    {
                        ScaledDataSet[] scaledDataSets = { _dataDisplay, _dataSmoothDisplay };
                        QUAVIREX.Common.Helpers.NormalizeUnits(scaledDataSets, AmpDisplayUnit.Auto);
                    }
                    _ampUnit = _dataDisplay.DispUnit;
                }
            }
        }

        #endregion
    }
}
