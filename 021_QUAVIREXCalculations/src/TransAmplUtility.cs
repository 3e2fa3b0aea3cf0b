/*
 * Keeps one shared set of span limits (minimum, maximum and default) derived from the frame rate
 * and the live flag, and maps a span to and from a fixed 0..4 slider. Setting Framerate to a new
 * positive value, or changing IsLive once a frame rate exists, reruns Calculate, which stores the
 * limits that the span properties and both conversions read. Until a positive frame rate has been
 * set, the spans stay at zero.
 */
using System;


namespace QUAVIREX.Calculations
{
    public class TransAmplUtility
    {
        #region Member Data
        /// <summary>
        /// Holds -1 after Reset, which marks "no frame rate yet" and blocks IsLive from
        /// recalculating.
        /// </summary>
        private double _framerate;
        private bool _isLive;

        private int _minVal;
        private int _maxVal;
        private int _defVal;
        #endregion // Member Data

        #region Singleton pattern
        /// <summary>
        /// Created lazily on first Instance access; after Release the next access builds a fresh
        /// instance with no frame rate.
        /// </summary>
        private static TransAmplUtility _instance;
        public static TransAmplUtility Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TransAmplUtility();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Reset clears only the frame rate and live flag, so the discarded instance keeps its last
        /// computed spans.
        /// </summary>
        public static void Release()
        {
            if (_instance == null)
            {
                return;
            }
            _instance.Reset();
            _instance = null;
        }
        #endregion // Singleton pattern

        #region Constants
        /// <summary>
        /// MIN_SPAN_LIMIT is always the minimum span; MAX_SPAN_LIMIT caps the maximum.
        /// </summary>
        private readonly int MIN_SPAN_LIMIT = 2;
        private readonly int MAX_SPAN_LIMIT = 100;

        /// <summary>
        /// Smallest allowed gap between the minimum and maximum span.
        /// </summary>
        private readonly int MIN_SPAN_RANGE = 3;

        private readonly int SLIDER_RANGE = 4;
        /// <summary>
        /// The maximum span starts as 15% of the frame rate before the limits below are applied.
        /// </summary>
        private readonly double MAX_SPAN_FRAMERATE_MULT = 0.15;
        #endregion // Constants

        #region CTOR/DTOR
        private TransAmplUtility()
        {
            Reset();
        }
        public void Reset()
        {
            _framerate = -1;
            _isLive = false;
        }
        #endregion // CTOR/DOR

        #region Accessors/Mutators
        public double Framerate
        {
            get { return _framerate; }
            // Equal and non-positive values are ignored, so no recalculation happens and the
            // previous limits stay.
            set
            {
                if (_framerate != value
                 && value > 0)
                {
                    _framerate = value;
                    Calculate();
                }
            }
        }
        public bool IsLive
        {
            get { return _isLive; }
            set
            {
                if (_isLive != value)
                {
                    _isLive = value;
                    if (_framerate > 0)
                    {
                        Calculate();
                    }
                }
            }
        }
        /// <summary>
        /// Example at 30 fps: 30 * 0.15 = 4.5 rounds to even, giving 4; the gap 4 - 2 = 2 is below
        /// 3, so max becomes 5; default is (5 + 2) * 0.5 = 3.5, which rounds to even, giving 4. At
        /// 1000 fps, 150 is capped to 100 and the default is 51.
        /// </summary>
        private void Calculate()
        {
            if (Framerate <= 0)
            {
                throw new Exception("TransAmplUtility.Calculate - invalid setup!");
            }

            _minVal = MIN_SPAN_LIMIT;

            _maxVal = (int)Math.Round(_framerate * MAX_SPAN_FRAMERATE_MULT);
            if (_maxVal < _minVal)
            {
                _maxVal = _minVal + MIN_SPAN_RANGE;
            }
            if (_maxVal - _minVal < MIN_SPAN_RANGE)
            {
                _maxVal = _minVal + MIN_SPAN_RANGE;
            }

            if (_maxVal > MAX_SPAN_LIMIT)
            {
                _maxVal = MAX_SPAN_LIMIT;
            }

            if (_isLive
             && _maxVal > 255)
            {
                _maxVal = 255;
            }

            // Math.Round uses banker's rounding, so a .5 midpoint rounds to the nearest even
            // integer.
            _defVal = (int)Math.Round((_maxVal + _minVal) * 0.5f);
        }

        public int MinimumSpan
        {
            get { return _minVal; }
        }

        public int MaximumSpan
        {
            get { return _maxVal; }
        }

        public int RangeSpan
        {
            get { return _maxVal - _minVal; }
        }

        public int DefaultSpan
        {
            get { return _defVal; }
        }

        public int SliderMinimum
        {
            get { return 0; }
        }
        public int SliderMaximum
        {
            get { return SLIDER_RANGE; }
        }
        public int SliderRange
        {
            get { return SliderMaximum - SliderMinimum; }
        }
        #endregion // Accessors/Mutators

        #region Conversion
        /// <summary>
        /// Slider 0 gives the maximum span and higher positions give smaller spans, in steps of
        /// max/4. With max 5: slider 0 gives 5, slider 2 gives 2.5, which rounds to 2, and slider 4
        /// gives 0, which is clamped up to the minimum of 2.
        /// </summary>
        public int SliderValueToSpan(int sliderValue)
        {
            int span = (int)Math.Round(_maxVal - (float)(_maxVal) * (sliderValue - SliderMinimum) / SliderRange);
            if (span < _minVal)
            {
                span = _minVal;
            }
            if (span > _maxVal)
            {
                span = _maxVal;
            }

            return span;
        }
        /// <summary>
        /// Scales by the span range, so with min 2 and max 5, span 5 gives slider 0, span 2 gives
        /// slider 4, and span 3 gives 4 - 4/3 = 2.67, which rounds to 3. The result is clamped to
        /// 0..4.
        /// </summary>
        public int SpanToSliderValue(int span)
        {
            int sliderValue = (int)Math.Round((float)SliderMaximum - ((float)SliderMaximum * (span - _minVal) / RangeSpan));
            if (sliderValue < SliderMinimum)
            {
                sliderValue = SliderMinimum;
            }
            if (sliderValue > SliderMaximum)
            {
                sliderValue = SliderMaximum;
            }
    
            return sliderValue;
        }
        #endregion // Conversion
    }
}
