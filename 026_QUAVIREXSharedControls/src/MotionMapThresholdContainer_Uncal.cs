using System;
using System.Collections.Generic;
using System.Linq;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This class contains a float image whose values (floats) represent some measure as in the case of sound,
    /// with an associated threshold level deviser which can have any of the following calibrations:
    /// magnitude
    /// relative distribution of values
    /// absolute range of values
    /// The class provides for the translation of a floating point value to
    /// one of these calibrations.
    /// </summary>
    public class MotionMapThresholdContainer_Uncal
    {
        /// <summary>
        /// Default lower bound for magnitude calibration ( = 10 percent )
        /// </summary>
        public static readonly float DEFAULT_MIN_PERCENT = 10;
        /// <summary>
        /// Default upper bound for magnitude calibration ( = 97 percent )
        /// </summary>
        public static readonly float DEFAULT_MAX_PERCENT = 97;

        /// <summary>
        /// Every read and write of the fields below goes through this lock, so a new map and its
        /// sorted list are always published together.
        /// </summary>
        private object _threshLock;   // allow control of thread-safe access to non-reentrant code
        private int _width, _height;
        private double _thresh_min, _thresh_max;
        private int _minIdx, _maxIdx;
        private float _lowLimit;
        private float _highLimit;
        private float[] _values;
        private List<float> _listSortedValues = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="width">Width of motion map to be stored in container.</param>
        /// <param name="height">Height of motion map to be stored in container.</param>
        public MotionMapThresholdContainer_Uncal(int width, int height)
        {
            _threshLock = new object();
            _width = width;
            _height = height;
            _listSortedValues = null;
        }

        /// <summary>
        /// Gets the width of the motion map stored in the container.
        /// </summary>
        public int Width { get { return _width; } }
        /// <summary>
        /// Gets the height of the motion map stored in the container.
        /// </summary>
        public int Height { get { return _height; } }
        /// <summary>
        /// Allows access to the motion map stored in the container
        /// </summary>
        public float[] Data
        {
            get { lock (_threshLock) { return _values; } }
            set
            {
                lock (_threshLock)
                {
                    // try to catch blank data
                    if ((null == value) || (5 > value.Length) || (0.0005f > Math.Abs(value.Max() - value.Min())))
                    {
                        _values = null;
                        _listSortedValues = null;
                        return;
                    }
                    // The array is kept by reference and not copied. Only the sorted list is a
                    // separate copy, so later writes into the array change Data but not
                    // SortedValues.
                    _values = value;
                    // sorted copy of the values
                    _listSortedValues = _values.ToList();
                    // Ascending order is relied on throughout: index 0 is the minimum, the last
                    // index is the maximum, and percent indexes read percentiles.
                    _listSortedValues.Sort();
                }
            }
        }
        /// <summary>
        /// Allows access to the sorted motion map values.
        /// </summary>
        public List<float> SortedValues
        {
            // Hands out the live list. The lock covers only the read of the reference, not later
            // use of the list by the caller.
            get { lock (_threshLock) { return _listSortedValues;} }
        }

        /// <summary>
        /// Getter to determine percent range thresholds to maximize dynamic range in the overview and frequency 
        /// image renderings for the current motion map in the container - These values also correspond
        /// to the respective pulldown boundary settings
        /// </summary>
        /// <param name="pctAsOvl">Desired autoscale pct for Overview image</param>
        /// <param name="pctAsFrq">Desired autoscale pct for Frequency image</param>
        /// <param name="pctSldOvl">Desired pulldown range pct for Overview image</param>
        /// <param name="pctSldFrq">Desired pulldown range pct for Frequency image</param>
        /// <param name="asLimOvl">Returns the correct autoscale pct for Overview image</param>
        /// <param name="asLimFrq">Returns the correct autoscale pct for Frequency image</param>
        /// <param name="sldRngOvl">Returns the correct pulldown range pct for Overview image</param>
        /// <param name="sldRngFrq">Returns the correct pulldown range pct for Frequency image</param>
        public void GetAutoscaleLevels(float pctAsOvl, float pctAsFrq, float pctSldOvl, float pctSldFrq,
                                       out float asLimOvl, out float asLimFrq, out float sldRngOvl, out float sldRngFrq)
        {
            // initialize
            asLimOvl = -1;
            asLimFrq = -1;
            sldRngOvl = -1;
            sldRngFrq = -1;

            lock (_threshLock)
            {
                if (null != _listSortedValues)
                {
                    // Guards the division by the span below. The same 0.0005 cutoff is used when
                    // Data is set, so a list that passed that check also passes here.
                    if (0.0005f > Math.Abs(_listSortedValues.Max() - _listSortedValues.Min()))
                    {
                        return;
                    }
                    // Index counts down from the top of the sorted list: pctAs is the share of
                    // values left above the cut. With 1000 values and 3 percent, 1000 - 30 - 1 =
                    // 969. A percent of 0 gives the last index, so the result is 100. A percent
                    // above about 100 gives a negative index and throws.
                    int iThreshMax = _listSortedValues.Count - (int)Math.Round((_listSortedValues.Count * pctAsOvl / 100.0f)) - 1;
                    float fMax = _listSortedValues[iThreshMax];
                    // Turns the value at that index back into a percent of the full min-to-max
                    // span, so the result is a magnitude percent and not a percentile.
                    asLimOvl = 100 * (fMax - _listSortedValues.First()) / (_listSortedValues.Last() - _listSortedValues.First());

                    iThreshMax = _listSortedValues.Count - (int)Math.Round((_listSortedValues.Count * pctAsFrq / 100.0f)) - 1;
                    fMax = _listSortedValues[iThreshMax];
                    asLimFrq = 100 * (fMax - _listSortedValues.First()) / (_listSortedValues.Last() - _listSortedValues.First());

                    iThreshMax = _listSortedValues.Count - (int)Math.Round((_listSortedValues.Count * pctSldOvl / 100.0f)) - 1;
                    fMax = _listSortedValues[iThreshMax];
                    sldRngOvl = 100 * (fMax - _listSortedValues.First()) / (_listSortedValues.Last() - _listSortedValues.First());

                    iThreshMax = _listSortedValues.Count - (int)Math.Round((_listSortedValues.Count * pctSldFrq / 100.0f)) - 1;
                    fMax = _listSortedValues[iThreshMax];
                    sldRngFrq = 100 * (fMax - _listSortedValues.First()) / (_listSortedValues.Last() - _listSortedValues.First());
                }
            }

        }

        /// <summary>
        /// Getter method to report percent range thresholds (as of last settings) for pulling threshold - values 
        /// are to be interpreted relative to percentile distribution
        /// </summary>
        /// <param name="minPct">lower threshold percent</param>
        /// <param name="maxPct">upper threshold percent</param>
        /// <returns>true if all _values are valid</returns>
        public bool GetThresholdPctLimits(out float minPct, out float maxPct)
        {
            lock (_threshLock)
            {
                // if no data return default low-limit values
                if (null == _listSortedValues)
                {
                    minPct = 0.0f;
                    maxPct = 100.0f;
                    return false;
                }

                // _lowLimit and _highLimit stay at 0 until SetThresholdPctLimits succeeds, so
                // before that this reports 0 and 0 while returning true.
                minPct = 100 * _lowLimit;
                maxPct = 100 * _highLimit;
            }

            return true;
        }
        /// <summary>
        /// Setter method to report percentile boundaries for all calibrations - color threshold will follow
        /// </summary>
        /// <param name="minPct">up to [0,100]</param>
        /// <param name="maxPct">up to [0,100]</param>
        /// <returns>true if limits are valid</returns>
        internal bool SetThresholdPctLimits(float minPct, float maxPct)
        {
            lock (_threshLock)
            {
                if (null == _listSortedValues)
                {
                    return false;
                }
                else
                {
                    // Stored as fractions in 0..1. GetThresholdPctLimits multiplies by 100 again,
                    // and the magnitude getters use them as shares of the value span.
                    _lowLimit = minPct / 100.0f;
                    _highLimit = maxPct / 100.0f;
                    // The percent picks an index into the sorted values. With 200 values and 97
                    // percent, (int)(194.0) = 194. The cast truncates, and the clamps below keep
                    // the index inside 0..Count-1, so 100 percent maps to the last value.
                    _minIdx = (int)((float)_listSortedValues.Count() * minPct / 100.0f);
                    if (_minIdx < 0)
                    {
                        _minIdx = 0;
                    }
                    if (_minIdx > (_listSortedValues.Count() - 1))
                    {
                        _minIdx = _listSortedValues.Count() - 1;
                    }

                    _thresh_min = _listSortedValues[_minIdx];

                    _maxIdx = (int)((float)_listSortedValues.Count() * maxPct / 100.0f);
                    if (_maxIdx < 0)
                    {
                        _maxIdx = 0;
                    }
                    if (_maxIdx > (_listSortedValues.Count() - 1))
                    {
                        _maxIdx = _listSortedValues.Count() - 1;
                    }
                    // _thresh_min and _thresh_max are only updated here. After Data is replaced,
                    // they keep values from the old map until this method runs again.
                    _thresh_max = _listSortedValues[_maxIdx];

                    return true;
                }
            }
        }
        /// <summary>
        /// Getter method to report distribution boundaries (as of last settings) for pulling threshold - values
        /// are the motion map values found at the lower and upper percentile settings.
        /// </summary>
        /// <param name="minVal">value at the lower percentile</param>
        /// <param name="maxVal">value at the upper percentile</param>
        /// <returns>true if all _values are valid</returns>
        public bool GetDistributionRange(out float minVal, out float maxVal)
        {
            lock (_threshLock)
            {
                if (null == _listSortedValues)
                {
                    minVal = 0.0f;
                    maxVal = 100.0f;
                    return false;
                }
            
                // These are the actual map values at the chosen percentiles, as last set by
                // SetThresholdPctLimits.
                minVal = (float)_thresh_min;
                maxVal = (float)_thresh_max;
            }

            return true;
        }
        /// <summary>
        /// Getter method to report first threshold (as of last settings) for pulling threshold - value
        /// is the motion map value found at the upper percentile setting ("relative distribution calibration").
        /// </summary>
        /// <param name="thold">value at the upper percentile</param>
        /// <returns>true if value is valid</returns>
        public bool GetDistributionThreshold(out float thold)
        {
            lock (_threshLock)
            {
                if (null == _listSortedValues)
                {
                    thold = 100.0f;
                    return false;
                }

                thold = (float)_thresh_max;
            }

            return true;
        }

        /// <summary>
        /// Getter method to report magnitude range (i.e. threshold limits) for pulling threshold and color threshold 
        /// - these limits are the values lying at the lower and upper percent settings of the full dynamic range
        /// spanned by the min and max values in the motion map.
        /// </summary>
        /// <param name="minVal">Magnitude threshold setting (low)</param>
        /// <param name="maxVal">Magnitude threshold setting (high)</param>
        /// <returns>true if all _values are valid</returns>
        public bool GetMagnitudeRange(out float minVal, out float maxVal)
        {
            float norm;

            lock (_threshLock)
            {
                // The flat-map check matches the one in the Data setter, so the default 0 to 100
                // is returned whenever no usable map is stored.
                if ((null == _listSortedValues) || (0.0005 > Math.Abs(_listSortedValues.Max() - _listSortedValues.Min())))
                {
                    minVal = 0.0f;
                    maxVal = 100.0f;
                    return false;
                }
                float min = _listSortedValues[0];
                float max = _listSortedValues[_listSortedValues.Count - 1];
                norm = max - min;

                // Linear in the value span, not the distribution. With values from 2 to 12 and
                // limits of 0.1 and 0.97, the result is 3.0 and 11.7.
                minVal = min + _lowLimit * norm;
                maxVal = min + _highLimit * norm;
            }

            return true;
        }

        /// <summary>
        /// Getter method to report first threshold (as of last settings) for pulling threshold - value
        /// lies at the upper percent setting of the full dynamic range ("magnitude calibration").
        /// </summary>
        /// <param name="thold">magnitude threshold</param>
        /// <returns>true if value is valid</returns>
        public bool GetMagnitudeThreshold(out float thold)
        {
            lock (_threshLock)
            {
                if (null == _listSortedValues)
                {
                    thold = 100.0f;
                    return false;
                }

                float min = _listSortedValues[0];
                float max = _listSortedValues[_listSortedValues.Count - 1];
                float norm = max - min;
                // Unlike GetMagnitudeRange, there is no flat-span check here. A list that exists
                // always has a span of at least 0.0005 because of the Data setter.
                thold = min + _highLimit * norm;
            }

            return true;
        }
        /// <summary>
        /// Getter method to report absolute amplitude range of the motion map, i.e. its lowest and
        /// highest values.
        /// </summary>
        /// <param name="minAmpl">Lowest value in the motion map</param>
        /// <param name="maxAmpl">Highest value in the motion map</param>
        /// <returns>true if all _values are valid</returns>
        public bool GetAbsoluteRange(out float minAmpl, out float maxAmpl)
        {
            lock (_threshLock)
            {
                if (null == _listSortedValues)
                {
                    // Unlike the other getters, the no-data fallback here is 0 for both bounds.
                    minAmpl = 0.0f;
                    maxAmpl = 0.0f;
                    return false;
                }
                else
                {
                    minAmpl = _listSortedValues[0];
                    maxAmpl = _listSortedValues[_listSortedValues.Count - 1];
                }
            }

            return true;
        }
    }
}
