using System;
using System.Drawing;

namespace QUAVIREX.Common
{
    /// <summary>
    /// This base class caches Minimum, Maximum and Mean lazily. Derived classes must clear
    /// _limitsValid whenever the values or their unit change.
    /// </summary>
    public abstract class ScaledDataSet
    {
        protected string _name;                 // Required by all derivations
        protected string _name2;                // Second part of name - usually for complex waveforms that have four parts to the name
        protected Color _idColor;               // Designator color - to ID this data set visually
        protected enAmplitudeUnits _unitType;   // What kind of data (Displacement, Velocity, Acceleration)
        protected bool _limitsValid;            // Is the cache of the entire set limits valid
        protected float _minVal, _maxVal;       // Minimum and maximum value in the set
        protected float _meanVal;               // Average Value in the set
        protected bool _flagRoi;                // Whether to flag this data set for roi history computation

        // Compute and cache the limits (Min/Max/Mean) of this data set
        protected abstract void ComputeLimits();

        // General constructor called by derived classes
        public ScaledDataSet( enAmplitudeUnits unitType, string name, string name2, Color idColor )
        {
            _name = name;
            _name2 = name2;
            _idColor = idColor;
            _unitType = unitType;
            _limitsValid = false;
            _flagRoi = false;
        }

        // Another general constructor
        public ScaledDataSet( ScaledDataSet orig )
        {
            _name = orig._name;
            _name2 = orig._name2;
            _idColor = orig._idColor;
            _unitType = orig._unitType;
            // The cached limits are copied with the validity flag, so a copy needs no recompute
            // until its values change.
            _limitsValid = orig._limitsValid;
            _minVal = orig._minVal;
            _maxVal = orig._maxVal;
            _meanVal = orig._meanVal;
            _flagRoi = orig._flagRoi;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Name2
        {
            get
            {
                return _name2;
            }
        }

        public Color IdColor
        {
            get
            {
                return _idColor;
            }
        }

        public enAmplitudeUnits UnitType
        {
            get
            {
                return _unitType;
            }
        }

        public float Minimum
        {
            get
            {
                if( !_limitsValid )
                {
                    ComputeLimits();
                }
                return _minVal;
            }
        }

        public float Maximum
        {
            get
            {
                if( !_limitsValid )
                {
                    ComputeLimits();
                }
                return _maxVal;
            }
        }

        public float Mean
        {
            get
            {
                if( !_limitsValid )
                {
                    ComputeLimits();
                }
                return _meanVal;
            }
        }

        public bool FlagRoi
        {
            get
            {
                return _flagRoi;
            }
            set
            {
                _flagRoi = value;
            }
        }

        public object Tag { get; set; }
    }

    // This class contains specific values for a data set with type float[], showing a simple waveform, analog trend, etc.
    // All data points in a given data set should share the same unit in _vals, which are stored in _origUnit and _currUnit
    // There are two times that these values can change:
    //    * DispUnit property is set (goes into and out of CurrUnit as needed)
    //    * RestoreDcOffset
    public class ScaledDataSetF : ScaledDataSet
    {
        // _origUnit keeps the unit the values were measured in, while _currUnit is the unit
        //   the values in _vals are currently expressed in, as chosen by the user.
        protected AmpDisplayUnit _origUnit;         // Original unit the values were measured in
        protected AmpDisplayUnit _currUnit;         // Current display unit of the values in _vals
        protected float[] _vals;            // Array of amplitude values
        protected int _offset;              // Offset within vals of first sample
        protected int _nPoints;             // Number of points in vals - 0 based
        protected float _delta;             // Lag between points in vals
        protected float _rpm;               // RPM for this data set

        // Fully specify the ScaledDataSetF contents (used by measurement methodss usually)
        public ScaledDataSetF( float[] vals, float delta, float rpm, int offset, int nPoints, enAmplitudeUnits unitType, AmpDisplayUnit dispUnit, string name, string name2, Color idColor )
            : base( unitType, name, name2, idColor )
        {
            // nPoints and offset are not checked against vals.Length. Accessors later assume that
            // offset + nPoints fits in the array.
            if( vals == null || vals.Length == 0 )
            {
                throw new ArgumentException( "ScaledDataSetF - invalid vals specified" );
            }

            _name = name;
            _name2 = name2;
            _idColor = idColor;
            // The caller's array is kept by reference, not copied. Setting DispUnit rescales it in
            // place, which the caller will also see.
            _vals = vals;
            _delta = delta;
            _rpm = rpm;
            _offset = offset;
            _nPoints = nPoints;
            _unitType = unitType;
            _origUnit = dispUnit;
            _currUnit = dispUnit;
            _limitsValid = false;
        }

        // Partially specify the ScaledDataSetF for lazy people (send full trend and offset = 0):
        public ScaledDataSetF( float[] vals, enAmplitudeUnits unitType, AmpDisplayUnit dispUnit, string name, string name2, Color idColor )
            : base( unitType, name, name2, idColor )
        {
            // The None check exists only in this overload.
            if( vals == null || vals.Length == 0 )
            {
                throw new ArgumentException( "ScaledDataSetF - invalid vals specified" );
            }
            if( dispUnit == AmpDisplayUnit.None )
            {
                throw new ArgumentException( "ScaledDataSetF - invalid unit specified" );
            }
            _vals = vals;
            _offset = 0;
            _nPoints = vals.Length;
            _origUnit = dispUnit;
            _currUnit = dispUnit;
            _limitsValid = false;
        }

        // Copy constructor
        public ScaledDataSetF( ScaledDataSetF orig )
            : base( orig )
        {
            _origUnit = orig._origUnit;
            _currUnit = orig._currUnit;
            // The values are deep-copied, so RestoreDcOffset and unit changes on the copy leave
            // the original untouched.
            _vals = new float[orig._vals.Length];
            orig._vals.CopyTo( _vals, 0 );
            _offset = orig._offset;
            _nPoints = orig._nPoints;
            _delta = orig._delta;
            _rpm = orig._rpm;
        }

        // Make a copy of the ScaledDataSetF, but with a certain value subtracted from each point
        //   starting at _offset.  The value at _offset plus smDelta is subtracted, so that with
        //   smDelta == 0 the value at _offset becomes 0.0.
        public ScaledDataSetF RestoreDcOffset( float smDelta = 0.0f )
        {
            // First, copy this whole object
            ScaledDataSetF ret = new ScaledDataSetF( this );
            // This fills the cache of the original, not of ret; ret's limits are invalidated
            // after the shift.
            if( !_limitsValid )
            {
                ComputeLimits();
            }

            // Get the value at "offset", add smDelta, then subtract the result from all of the values
            //   in the trend starting from ret._offset.
            float newVal = ret._vals[_offset] + smDelta;

            for( int i = 0; i < ret._nPoints; i++ )
            {
                // ret._offset + ret._nPoints must not exceed the array length, or this throws
                // IndexOutOfRangeException.
                ret._vals[i + ret._offset] -= newVal;
            }
            ret._limitsValid = false;

            return ret;
        }

        // Property accessors for the ScaledDataSetF class
        public AmpDisplayUnit NativeUnit
        {
            get
            {
                return _origUnit;
            }
        }

        // Normally, we're reporting that the Amplitude units are in Mils or Acceleration are G's etc.
        public AmpDisplayUnit DispUnit
        {
            get
            {
                return _currUnit;
            }
            set
            {
                // None is ignored, not rejected, so the unit and values are left unchanged.
                if( value == AmpDisplayUnit.None )
                {
                    return;  // Invalid value, ignore request
                }
                if( _currUnit != value )
                {
                    // Convert the values from the current display unit to the new unit
                    Helpers.ConvertValueArray( _currUnit, _vals, value );
                    _currUnit = value;
                    _limitsValid = false;
                }
            }
        }

        /// <summary>
        /// This returns the live array, not a copy, so edits to it skip the limits cache.
        /// </summary>
        public float[] Values
        {
            get
            {
                return _vals;
            }
        }

        public float Delta
        {
            get
            {
                return _delta;
            }
        }

        public float RPM
        {
            get
            {
                return _rpm;
            }
        }

        // For reasons that are not obvious (computing phase angle is a good one, CalcReplaceMinMax is also a good one),
        //   we need to be able to return the real OFFSET (velocity is unnatural that way), so in order to do that
        //   because of the way we're storing velocity here, we have to add 1 in the velocity mode, then after
        //   other math, we can subtract 1 in the WFImageFast.  It's a bit sketchy, but allows us to see the
        //   correct phase angle in all modes, and crest lines.
        public int Offset
        {
            get
            {
                // Velocity reports one past the stored offset. Code that indexes Values with
                // Offset must subtract 1 again in velocity mode.
                if( _unitType == enAmplitudeUnits.Velocity )
                {
                    return _offset + 1;
                }
                return _offset;
            }
        }

        public int NumPoints
        {
            get
            {
                return _nPoints;
            }
        }

        protected override void ComputeLimits()
        {
            _minVal = float.MaxValue;
            _maxVal = float.MinValue;
            _meanVal = 0f;

            // For the analog trend case, we need to scan all of the data points in _vals
            int arrOffset = 0;
            // The offset applies only when the array is longer than the point count. A full trend,
            // where nPoints equals the length, scans from index 0.
            if( _nPoints < _vals.Length )
            {
                arrOffset = _offset;
            }

            // This stops at the array end, but the mean still divides by the full _nPoints, and
            // _nPoints of 0 gives NaN. With no points scanned, the min and max stay at
            // float.MaxValue and float.MinValue.
            for( int i = 0; i < _nPoints && i < _vals.Length - arrOffset; i++ )
            {
                if( _vals[i + arrOffset] < _minVal )
                {
                    _minVal = _vals[i + arrOffset];
                }
                if( _vals[i + arrOffset] > _maxVal )
                {
                    _maxVal = _vals[i + arrOffset];
                }
                _meanVal += _vals[i + arrOffset];
            }
            _meanVal = _meanVal / _nPoints;

            _limitsValid = true;
        }
    }
}
