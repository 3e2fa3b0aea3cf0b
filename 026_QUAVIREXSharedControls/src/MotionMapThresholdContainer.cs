/*
 * Holds a flat array of motion-map values with a sorted copy, and turns a pair of percent settings
 * into threshold values in two ways: by rank in the sorted values (distribution) and by position
 * between the smallest and largest value (magnitude). Data must be set first.
 * SetThresholdPctLimits then stores the percent pair and picks the rank-based values, and the Get
 * methods read them back. Each Get method returns false with fixed defaults while no usable data
 * is held. Every member that touches the values, limits or thresholds does so under one lock, so
 * the setter and the readers can run on different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUAVIREX.Shared.Controls
{
    public class MotionMapThresholdContainer
    {
        public static readonly float DEFAULT_MIN_PERCENT = 10f;
        public static readonly float DEFAULT_MAX_PERCENT = 97f;

        /// <summary>
        /// Guards _values, _listSortedValues, the limit fractions and the derived thresholds; every
        /// accessor of these takes it.
        /// </summary>
        private object _threshLock;

        private int _width;
        private int _height;

        /// <summary>
        /// Rank-based thresholds picked in SetThresholdPctLimits; replacing Data leaves them
        /// unchanged until that method runs again.
        /// </summary>
        double _thresh_min;
        double _thresh_max;

        int _minIdx;
        int _maxIdx;

        /// <summary>
        /// Percent limits stored as fractions (percent / 100), e.g. 97 becomes 0.97; both stay 0
        /// until SetThresholdPctLimits first succeeds.
        /// </summary>
        private float _lowLimit;
        private float _highLimit;

        private float[] _values;
        private List<float> _listSortedValues;

        public MotionMapThresholdContainer(int width, int height)
        {
            _threshLock = new object();

            _width = width;
            _height = height;

            _listSortedValues = null;
        }

        public int Width { get { return _width; } }

        public int Height { get { return _height; } }

        public float[] Data
        {
            get
            {
                lock (_threshLock)
                {
                    return _values;
                }
            }
            set
            {
                lock (_threshLock)
                {
                    // Rejects null, fewer than five values, or values whose spread is under
                    // 0.0005; each case clears both the array and the sorted list, so every reader
                    // sees no data and returns its defaults.
                    if (value == null || value.Length < 5 || Math.Abs(value.Max() - value.Min()) < 0.0005f)
                    {
                        _values = null;
                        _listSortedValues = null;
                        return;
                    }

                    // The caller's array is kept as given, while the sorted list is a separate
                    // List built from it, so sorting never reorders Data.
                    _values = value;
                    _listSortedValues = _values.ToList();
                    _listSortedValues.Sort();
                }
            }
        }

        public List<float> SortedValues
        {
            get
            {
                lock (_threshLock)
                {
                    // Returns the live list, not a copy; the lock only covers fetching the
                    // reference.
                    return _listSortedValues;
                }
            }
        }

        /// <summary>
        /// Each percent p counts values from the top: index = Count - round(Count * p / 100) - 1,
        /// and the value there becomes a percent of the min-to-max span. Example: 200 values from 0
        /// to 100, p = 5 gives index 200 - 10 - 1 = 189; if that value is 80 the output is 80. All
        /// outputs stay -1 without data or with a flat spread.
        /// </summary>
        public void GetAutoscaleLevels(float pctAsOvl, float pctAsFrq, float pctSldOvl, float pctSldFrq,
            out float asLimOvl, out float asLimFrq, out float sldRngOvl, out float sldRngFrq)
        {
            asLimOvl = -1f;
            asLimFrq = -1f;
            sldRngOvl = -1f;
            sldRngFrq = -1f;
            lock (_threshLock)
            {
                if (_listSortedValues != null)
                {
                    // Keeps the divisions below away from a near-zero span; the outputs then stay
                    // -1.
                    if (Math.Abs(_listSortedValues.Max() - _listSortedValues.Min()) < 0.0005f)
                    {
                        return;
                    }

                    int idx;
                    float val;

                    idx = _listSortedValues.Count - (int)Math.Round(_listSortedValues.Count * pctAsOvl/100f) - 1;
                    val = _listSortedValues[idx];
                    asLimOvl = 100f * (val - _listSortedValues[0])/(_listSortedValues[_listSortedValues.Count-1] - _listSortedValues[0]);

                    idx = _listSortedValues.Count - (int)Math.Round(_listSortedValues.Count * pctAsFrq/100f) - 1;
                    val = _listSortedValues[idx];
                    asLimFrq = 100f * (val - _listSortedValues[0]) / (_listSortedValues[_listSortedValues.Count - 1] - _listSortedValues[0]);

                    idx = _listSortedValues.Count - (int)Math.Round(_listSortedValues.Count * pctSldOvl/100f) - 1;
                    val = _listSortedValues[idx];
                    sldRngOvl = 100f * (val - _listSortedValues[0]) / (_listSortedValues[_listSortedValues.Count - 1] - _listSortedValues[0]);

                    idx = _listSortedValues.Count - (int)Math.Round(_listSortedValues.Count * pctSldFrq/100f) - 1;
                    val = _listSortedValues[idx];
                    sldRngFrq = 100f * (val - _listSortedValues[0]) / (_listSortedValues[_listSortedValues.Count - 1] - _listSortedValues[0]);
                }
            }
        }

        public bool GetThresholdPctLimits(out float minPct, out float maxPct)
        {
            lock (_threshLock)
            {
                if (_listSortedValues == null)
                {
                    minPct = 0f;
                    maxPct = 100f;
                    return false;
                }

                // Hands the stored fractions back as percents.
                minPct = 100f * _lowLimit;
                maxPct = 100f * _highLimit;

                return true;
            }
        }

        /// <summary>
        /// Index = truncated Count * pct / 100, clamped into 0..Count-1, and the sorted value there
        /// becomes the threshold. Example: 1000 values with 10 and 97 give indices 100 and 970; 100
        /// percent gives 1000, clamped to 999, the largest value. Without data it returns false and
        /// changes nothing.
        /// </summary>
        internal bool SetThresholdPctLimits(float minPct, float maxPct)
        {
            lock (_threshLock)
            {
                if (_listSortedValues == null)
                {
                    return false;
                }

                _lowLimit = (float)minPct / 100f;
                _highLimit = (float)maxPct / 100f;

                _minIdx = (int)(_listSortedValues.Count * minPct / 100f);
                if (_minIdx < 0)
                {
                    _minIdx = 0;
                }
                if (_minIdx > (_listSortedValues.Count - 1))
                {
                    _minIdx = _listSortedValues.Count - 1;
                }

                _thresh_min = _listSortedValues[_minIdx];

                _maxIdx = (int)(_listSortedValues.Count * maxPct / 100f);
                if (_maxIdx < 0)
                {
                    _maxIdx = 0;
                }
                if (_maxIdx > (_listSortedValues.Count - 1))
                {
                    _maxIdx = _listSortedValues.Count - 1;
                }

                _thresh_max = _listSortedValues[_maxIdx];

                return true;
            }
        }

        public bool GetDistributionRange(out float minVal, out float maxVal)
        {
            lock (_threshLock)
            {
                if (_listSortedValues == null)
                {
                    minVal = 0f;
                    maxVal = 100f;
                    return false;
                }

                minVal = (float)_thresh_min;
                maxVal = (float)_thresh_max;

                return true;
            }
        }

        public bool GetDistributionThreshold(out float thold)
        {
            lock (_threshLock)
            {
                if (_listSortedValues == null)
                {
                    thold = 100f;
                    return false;
                }

                thold = (float)_thresh_max;

                return true;
            }
        }

        /// <summary>
        /// Places the limits linearly between the smallest and largest value: min + fraction * (max
        /// - min). Example: values 2 to 12 with limits of 10 and 97 percent give 3 and 11.7.
        /// </summary>
        public bool GetMagnitudeRange(out float minVal, out float maxVal)
        {
            lock (_threshLock)
            {
                if (_listSortedValues == null || Math.Abs(_listSortedValues.Max() - _listSortedValues.Min()) < 0.0005)
                {
                    minVal = 0f;
                    maxVal = 100f;
                    return false;
                }

                Single first = (Single)_listSortedValues[0];
                Single diff = (Single)_listSortedValues[_listSortedValues.Count - 1] - first;

                minVal = first + _lowLimit * diff;
                maxVal = first + _highLimit * diff;

                return true;
            }
        }

        public bool GetMagnitudeThreshold(out float thold)
        {
            lock (_threshLock)
            {
                if (_listSortedValues == null)
                {
                    thold = 100f;
                    return false;
                }

                Single first = (Single)_listSortedValues[0];
                Single diff = (Single)_listSortedValues[_listSortedValues.Count - 1] - first;

                // Same interpolation as GetMagnitudeRange, for the upper limit only.
                thold = first + _highLimit * diff;

                return true;
            }
        }
        public bool GetAbsoluteRange(out float minAmpl, out float maxAmpl)
        {
            lock (_threshLock)
            {
                if (_listSortedValues == null)
                {
                    minAmpl = 0f;
                    maxAmpl = 0f;
                    return false;
                }

                // The extremes of the data, unaffected by the limits.
                minAmpl = _listSortedValues[0];
                maxAmpl = _listSortedValues[_listSortedValues.Count - 1];

                return true;
            }
        }
    }
}
