/*
 * Holds an inclusive start/end index pair into a data series, plus a narrower "path" window that
 * trims SMOOTH_CLIP points from each end. Valid and MinimumSegmentPoints judge length on that
 * trimmed window. The indices can be written to XML and read back under a caller-supplied key
 * prefix.
 */
using System.Linq;
using System.Xml;

namespace QUAVIREX.Calculations
{
    public class TransPathSegment
    {
        #region Constants

        // used when trying to smooth the path segment - this is cut from each end
        public static readonly int SMOOTH_CLIP = 4;

        /// <summary>
        /// The minimum distance, in points, required between PathEndIdx and PathStartIdx for Valid.
        /// </summary>
        public static readonly int MIN_SEG_LENGTH = 12;
        
        #endregion // Constants

        // indices for current segment
        private int _startIdx;
        private int _endIdx;

        public int DataStartIdx 
        {
            get { return _startIdx; } 
            set { _startIdx = value; } 
        }
        public int DataEndIdx 
        {
            get { return _endIdx; } 
            set { _endIdx = value; } 
        }
        /// <summary>
        /// Inclusive count, so a segment built with a single start index has length 1.
        /// </summary>
        public int DataLength
        {
            get { return 1 + DataEndIdx - DataStartIdx; }
        }

        // these are the indices used for consistency score calcs - the smoothed segment peaks
        // are dropped from either side
        public int PathStartIdx
        {
            get { return _startIdx + SMOOTH_CLIP; }
        }
        public int PathEndIdx
        {
            get { return _endIdx - SMOOTH_CLIP; }
        }
        /// <summary>
        /// Example: data 10..30 gives path 14..26 and PathLength 13.
        /// </summary>
        public int PathLength
        {
            get { return 1 + PathEndIdx - PathStartIdx; }
        }

        /// <summary>
        /// 12 + 2 * 4 = 20 points.
        /// </summary>
        public static int MinimumSegmentPoints
        {
            get { return MIN_SEG_LENGTH + 2 * SMOOTH_CLIP; }
        }

        /// <summary>
        /// Needs end - start - 8 &gt;= 12, that is end - start &gt;= 20, so DataLength must be at
        /// least 21. The -1/-1 default gives path 3..-5, which is invalid.
        /// </summary>
        public bool Valid 
        {
            get
            {
                if (PathEndIdx - PathStartIdx >= MIN_SEG_LENGTH)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }
        public TransPathSegment()
        {
            _startIdx = -1;
            _endIdx = -1;
        }
        public TransPathSegment(int start)
        {
            _startIdx = start;
            _endIdx = start;
        }
        public TransPathSegment(TransPathSegment src)
        {
            _startIdx = src._startIdx;
            _endIdx = src._endIdx;
        }

        #region Serialization
        public void ToXml(string key, XmlTextWriter xw)
        {
            xw.WriteElementString(key + "_start", _startIdx.ToString());
            xw.WriteElementString(key + "_end", _endIdx.ToString());
        }
        /// <summary>
        /// Elements must appear in the order ToXml writes them, start before end. A missing element
        /// or non-integer text throws.
        /// </summary>
        public void FromXml(string key, XmlTextReader xr)
        {
            _startIdx = int.Parse(xr.ReadElementString(key + "_start"));
            _endIdx = int.Parse(xr.ReadElementString(key + "_end"));
        }
        #endregion // Serialization
    }
}
