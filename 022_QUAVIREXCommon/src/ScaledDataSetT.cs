/*
 * A set of time-stamped float values, one value per time, that finds its time and value ranges
 * lazily. The constructor checks both arrays, keeps the same array references without copying, and
 * marks the limits invalid. MinimumTime and MaximumTime call ComputeLimits on first use, which
 * scans every point once and marks the limits valid.
 */
using System;
using System.Drawing;

namespace QUAVIREX.Common
{
    public class ScaledDataSetT : ScaledDataSet
    {
        protected DateTime[] _times;
        protected float[] _vals;

        protected DateTime _minTime;
        protected DateTime _maxTime;


        public ScaledDataSetT(DateTime[] times, float[] vals, enAmplitudeUnits unitType, string name, string name2, Color idColor)
            : base(unitType, name, name2, idColor)
        {
            // times must be non-empty and vals must have exactly one entry per time; otherwise an
            // ArgumentException is thrown.
            if (times == null || times.Length == 0)
            {
                throw new ArgumentException("ScaledDataSetT - invalid times specified");
            }

            if (vals == null || vals.Length != times.Length)
            {
                throw new ArgumentException("ScaledDataSetT - invalid vals specified");
            }

            _times = times;
            _vals = vals;

            // Limits are cached after the first scan, so later edits to the passed-in arrays are
            // not reflected until _limitsValid is cleared again.
            _limitsValid = false;
        }


        public DateTime[] Times
        {
            get { return _times; }
        }

        public float[] Values
        {
            get { return _vals; }
        }

        public int NumPoints
        {
            get { return _times.Length; }
        }

        protected override void ComputeLimits()
        {
            _minVal = float.MaxValue;
            _maxVal = float.MinValue;

            _minTime = DateTime.MaxValue;
            _maxTime = DateTime.MinValue;

            // Times need not be sorted. For times t2, t0, t1 the scan still finds t0 and t2, and
            // values 3, -1, 5 give a minimum of -1 and a maximum of 5.
            for (int i = 0; i < NumPoints; i++)
            {
                if (_times[i] < _minTime) _minTime = _times[i];
                if (_times[i] > _maxTime) _maxTime = _times[i];

                if (_vals[i] < _minVal) _minVal = _vals[i];
                if (_vals[i] > _maxVal) _maxVal = _vals[i];
            }

            _limitsValid = true;
        }

        public DateTime MinimumTime
        {
            get
            {
                if (!_limitsValid) ComputeLimits();
                return _minTime;
            }
        }

        public DateTime MaximumTime
        {
            get
            {
                if (!_limitsValid) ComputeLimits();
                return _maxTime;
            }
        }

    }
}
