/*
 * A serializable record for one named recording distance: its value and units, a pin colour,
 * whether it is the active entry, and a point. The colour is stored as an ARGB int behind a
 * read/write property, and PinColor rebuilds a Color from that int on every read. XmlSerializer
 * writes PinColor_ARGB but skips the get-only PinColor, so the colour round-trips only through the
 * int.
 */
using System.Drawing;

namespace QUAVIREX.Common
{
    [System.Serializable]
    public class RecordingDistance
    {
        #region Member Variables

        private string _locationName;
        private double _distance;
        private enDistanceUnits _distanceUnits;

        private int _pinColor_ARGB;

        private bool _activeDistance;

        private Point _position;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every field at its default: a null name, zero distance, colour value 0 and
        /// inactive. XmlSerializer, used by RecordingDistanceContainer, needs this parameterless
        /// constructor.
        /// </summary>
        public RecordingDistance()
        {
        }

        public RecordingDistance(string name, double distance, enDistanceUnits units, Color clr, bool active, Point position)
        {
            _locationName = name;
            _distance = distance;
            _distanceUnits = units;

            // ToArgb packs alpha, red, green and blue into one int. Color.FromArgb in PinColor
            // gives an unnamed Color, even when clr was a named colour.
            _pinColor_ARGB = clr.ToArgb();

            _activeDistance = active;

            _position = position;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// 

        public RecordingDistance(RecordingDistance rd)
        {
            // rd must not be null because its fields are read directly. Point is a struct, so the
            // copy gets its own position.
            _locationName = rd._locationName;
            _distance = rd._distance;
            _distanceUnits = rd._distanceUnits;

            _pinColor_ARGB = rd._pinColor_ARGB;

            _activeDistance = rd._activeDistance;

            _position = rd._position;
        }


        #endregion


        #region Properties

        public string LocationName
        {
            get
            {
                return _locationName;
            }

            set
            {
                _locationName = value;
            }
        }

        public double Distance
        {
            get
            {
                return _distance;
            }

            set
            {
                _distance = value;
            }
        }

        public enDistanceUnits DistanceUnits
        {
            get
            {
                return _distanceUnits;
            }

            set
            {
                _distanceUnits = value;
            }
        }

        /// <summary>
        /// This property is static and always returns an empty string; it is not tied to any
        /// instance's LocationName.
        /// </summary>
        public static string DefaultDistanceName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// RecordingDistanceContainer.ActiveDistance picks the first entry in its list that has
        /// this flag set.
        /// </summary>
        public bool ActiveDistance
        {
            get { return _activeDistance; }
            set { _activeDistance = value; }
        }

        public int PinColor_ARGB
        {
            get
            {
                return _pinColor_ARGB;
            }

            set
            {
                _pinColor_ARGB = value;
            }
        }

        public Color PinColor
        {
            get
            {
                return Color.FromArgb(_pinColor_ARGB);
            }
        }

        public Point Position
        {
            get
            {
                return _position;
            }

            set
            {
                _position = value;
            }
        }


        #endregion
    }
}
