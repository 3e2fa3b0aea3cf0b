using System;

using QUAVIREX.Common;


namespace QUAVIREX.Shared.Controls
{
    public class DistMarkerHelpers
    {
        public static bool CalculateDistance(AnnotationContainer container, double pixLen, double span, AmpDisplayUnit spanUnit,
                                             out double distance, out AmpDisplayUnit distanceUnit)
        {
            distance = 0;
            distanceUnit = default(AmpDisplayUnit);

            // A zero or negative span yields false with distance 0 and the default unit.
            if (span <= 0.0)
            {
                return false;
            }

            // The span is narrowed to float before conversion, so very precise values lose digits.
            double spanCm = Helpers.ConvertValue(spanUnit, (float)span, AmpDisplayUnit.Mils); // mils: the divisors below are mils per foot (12000) and per meter (39370.08)

            // Scaling info is required; its absence is treated as an error and thrown instead of
            // returning false.
            if(!container.GetPixelScalingInfo(out var mmPerImgPix, out var meterInterval))
            {
                throw new Exception("CalculateDistanceMarker.CalculateDistance - GetPixelScalingInfo error");
            }

            var _mmPerImgPixFromVert = mmPerImgPix / 1000.0 / meterInterval;   // mm per image pixel  (1000.0 converts from m to mm)

            // A pixLen or scale of zero divides by zero and gives infinity rather than failing.
            var distCm = spanCm / (pixLen * _mmPerImgPixFromVert);

            // The divisor depends only on the container's distance unit; the unit returned is feet
            // for Feet and meters otherwise.
            distance = container.DistanceUnits == enDistanceUnits.Feet ? distCm / 12000.0 : distCm / 39370.07874015748;
            distanceUnit = container.DistanceUnits == enDistanceUnits.Feet ? AmpDisplayUnit.Imperical_Feet : AmpDisplayUnit.Meters;

            return true;
        }
    }
}
