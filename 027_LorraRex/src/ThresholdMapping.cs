/*
 * Holds a low and high threshold pair that starts at the full 0–4095 range and is replaced as a
 * pair through SetThresholds.
 */
namespace LorraRex
{
    public class ThresholdMapping
    {
        #region Member Variables
        private int _low = 0;
        private int _high = 0;
        #endregion

        #region Constants
        public static int THRESHOLD_MIN = 0;
        public static int THRESHOLD_MAX = 4095;
        public static byte THRESHOLD_MIN_8_BIT = 0;
        public static byte THRESHOLD_MAX_8_BIT = 255;
        #endregion
        #region Constructor
        public ThresholdMapping()
        {
            _low = THRESHOLD_MIN;
            _high = THRESHOLD_MAX;
        }
        #endregion

        #region Properties
        public int Low
        {
            get
            {
                return _low; 
            }
        }

        public int High
        {
            get
            {
                return _high; 
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Both values are stored as given. Nothing here clamps them to THRESHOLD_MIN and
        /// THRESHOLD_MAX or requires low to be no greater than high.
        /// </summary>
        public void SetThresholds(int low, int high)
        {
            _low = low;
            _high = high;
        }
        #endregion
    }
}
