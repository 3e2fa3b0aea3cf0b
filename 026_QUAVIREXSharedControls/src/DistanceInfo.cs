/*
 * Holds a named distance with its unit and builds text for it. ToString formats the value in its
 * stored unit, while SetDisplayString converts the value into a chosen unit system through
 * ConvertDistanceValue and caches the text in DisplayString. IsReplica compares the three stored
 * fields, and the static helpers convert values and name units.
 */
using QUAVIREX.Common;
using QUAVIREX.Common.UI;

namespace QUAVIREX.Shared.Controls
{
    public class DistanceInfo
    {
        private string _locationName;           // user entered string to identify the distance
        private double _distance;               // distance in feet or meters
        private enDistanceUnits _distanceUnit;  // feet or meters

        public string DisplayString { get; set; } = string.Empty;

        public DistanceInfo(string name, double distance, enDistanceUnits units)
        {
            _locationName = name;
            _distance = distance;
            _distanceUnit = units;
        }

        /// <summary>
        /// Copies the three backing values only. DisplayString is not copied and starts empty, so
        /// the copy needs its own SetDisplayString call.
        /// </summary>
        public DistanceInfo(DistanceInfo di)
        {
            _locationName = di.LocationName;
            _distance = di.Distance;
            _distanceUnit = di.DistanceUnit;
        }

        public string LocationName
        {
            get { return _locationName; }
            set { _locationName = value; }
        }

        public double Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public enDistanceUnits DistanceUnit
        {
            get { return _distanceUnit; }
            set { _distanceUnit = value; }
        }

        public override string ToString()
        {
            var distUnitName = DistanceUnit == enDistanceUnits.Feet ? Properties.Resources.DistUnit_Feet : Properties.Resources.DistUnit_Meters;
            // Uses the stored unit with no conversion and two decimals. For example, 12.5 feet
            // named Pole gives 12.50, then the feet resource name, then (Pole).
            return _distance.ToString("f2") + " " + distUnitName + " (" + _locationName + ")";
        }

        public bool IsReplica(DistanceInfo other)
        {
            // Uses exact double equality. DisplayString takes no part in the comparison.
            if (this._distance != other._distance)
            {
                return false;
            }
            if (this._distanceUnit != other._distanceUnit)
            {
                return false;
            }
            if (this._locationName != other._locationName)
            {
                return false;
            }
            return true;
        }

        public void SetDisplayString(enUnitSystem unitSystem)
        {
            var distUnitName = unitSystem == enUnitSystem.English ? Properties.Resources.DistUnit_Feet : Properties.Resources.DistUnit_Meters;
            // forDisplay is true here, so the stored value is converted into the chosen system
            // before it is formatted.
            double distVal = ConvertDistanceValue(_distance, _distanceUnit, unitSystem, true);
            DisplayString = distVal.ToString("f2") + " " + distUnitName + " (" + _locationName + ")";
        }

        /// <summary>
        /// Multiplies by one of two Helpers factors only when the stored unit and the unit system
        /// differ; a matching pair returns the value unchanged. For display, Feet shown as Metric
        /// uses CFT2M and Meters shown as English uses CM2FT. With forDisplay false, the same pairs
        /// use the opposite factors.
        /// </summary>
        public static double ConvertDistanceValue(double value, enDistanceUnits distanceUnits, enUnitSystem unitSystem, bool forDisplay)
        {
            var distVal = value;
            if (forDisplay)
            {
                if (distanceUnits == enDistanceUnits.Feet && unitSystem == enUnitSystem.Metric)
                {
                    distVal *= Helpers.CFT2M;
                }
                else if (distanceUnits == enDistanceUnits.Meters && unitSystem == enUnitSystem.English)
                {
                    distVal *= Helpers.CM2FT;
                }
            }
            else
            {
                if (distanceUnits == enDistanceUnits.Feet && unitSystem == enUnitSystem.Metric)
                {
                    distVal *= Helpers.CM2FT;
                }
                else if (distanceUnits == enDistanceUnits.Meters && unitSystem == enUnitSystem.English)
                {
                    distVal *= Helpers.CFT2M;
                }
            }
            return distVal;
        }


        public static string GetDisplayUnitString(enUnitSystem unitSystem)
        {
            // Returns the enum member name, not the localized resource text used by ToString and
            // SetDisplayString.
            return unitSystem == enUnitSystem.English ? enDistanceUnits.Feet.ToString() : enDistanceUnits.Meters.ToString();
        }

        public static string GetDisplayUnitString(enDistanceUnits distanceUnits)
        {
            return distanceUnits.ToString();
        }
    }
}
