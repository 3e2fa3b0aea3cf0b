using System;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Angle and distance math for a two-camera rig. Angles are in degrees unless the name says
    /// rad.
    /// </summary>
    public class StereoHelper
    {
        /// <summary>
        /// Convert radians to degrees
        /// </summary>
        /// <param name="rad">radians</param>
        /// <returns>Angle in degrees</returns>
        public static double RadToDeg(double rad)
        {
            return (180 / Math.PI) * rad;
        }

        /// <summary>
        /// Convert degrees to radians
        /// </summary>
        /// <param name="deg">degrees</param>
        /// <returns>Angle in radians</returns>
        public static double DegToRad(double deg)
        {
            return deg * Math.PI / 180;
        }



        // equation for calculating FOV taken from Wikipedia
        // https://en.wikipedia.org/wiki/Angle_of_view
        // 
        public static double FovAngle(
            double sensorWidth,
            double focalLen)
        {
            // Full angle of view is 2·atan(w / 2f), with width and focal length in the same unit.
            // For example, 11.3 and 25 give 2·atan(0.226) ≈ 25.5°.
            var radrange = 2 * Math.Atan(sensorWidth / 2 / focalLen);
            var angle = RadToDeg(radrange);
            return angle;
        }


        public static double StereoIntersectDistance(
            double baseline,
            double fovAngle)
        {
            // B is the base angle of the isosceles triangle closed by the two inner view edges.
            // For example, baseline 100 and FOV 30° give B = 75° and 0.5·100·tan 75° ≈ 186.6, in
            // the baseline's unit.
            double B = (180 - fovAngle) / 2;
            return 0.5 * baseline * Math.Tan(DegToRad(B));
        }

        //
        // Calculate the length of the long side of the region where the two cameras can see the same thing. 
        // So, for a target 6" wide, this is how far apart you could move the cameras along the target
        // while always being able to see the entire thing
        //
        public double CalcStereoOverlapSizeMM(
            double distance,
            double baseline,
            double fovAngle)
        {
            var overlapSizeMM = 0.0;
            var intersectDistance = StereoIntersectDistance(baseline, fovAngle);

            // if the distance to target is less than the intersect distance
            // we assume that the cameras are toed-in too much for object
            // to be inside their overlapping field of views
            // That isn't exactly physically the case, if you keep adding toe-in
            // a part closer than intersect distance from the camera could be
            // still inside the overlap zone
            //
            // But, in the end, 
            // (a) the closer the part is, the smaller the overlap zone is
            // BUT
            // (b) as toe-in increases,
            //     the intersect distance increases
            //     the FOV angle decreases
            //
            // For a fixed part, (a) and (b) counteract. So, for fixed baseline and overlap distance,
            // as toe-in increases, eventually overlap (calc'd with equation below) increases.
            // That is, (b) effects dominate.
            //
            // But, if you fix the overall overlap field and vary distance,
            // as toe-in increases, eventually the overlap from individual object distances decreases.
            // That is, (a) effects dominate
            //
            var distToTarget = distance - intersectDistance;

            // Closer than the intersect distance, the result is clamped to zero rather than going
            // negative.
            if (distToTarget < 0.0)
            {
                overlapSizeMM = 0.0;
            }
            else
            {
                // For example, distance 1000, intersect 186.6 and FOV 30° give 2·813.4·tan 15° ≈
                // 436.
                overlapSizeMM = 2.0 * distToTarget * Math.Tan(DegToRad(fovAngle / 2));
            }

            return overlapSizeMM;
        }

        /// <summary>
        /// Calculate stereo offset in rotation degrees
        /// </summary>
        /// <param name="distance">Distance to target in distance units</param>
        /// <param name="pixelSize">Pixel size in microns</param>
        /// <param name="focalLength">Focal length in mm</param>
        /// <param name="baseline">Stereoscopic baseline in centimeters</param>
        /// <returns>Stereoscopic offset in degrees, as a float. It's an int in the end.</returns>
        public static float StereoOffset(double distance, enDistanceUnits distanceUnits, double pixelSize, double focalLength, double baseline)
        {
            // Only Feet is special-cased; every other unit is taken as meters. These factors
            // duplicate MilsPerFoot and MilsPerMeter as literals, so changing those constants does
            // not reach this method.
            double distanceInMils;
            if (distanceUnits == enDistanceUnits.Feet)
            {
                distanceInMils = distance * 12000;
            }
            else
            {
                distanceInMils = distance * 39370.07874015748;
            }

            // Pixel size goes from microns to mm. For example, 10 ft (120000 mils), 5.86 µm and 25
            // mm give 120000·0.00586/25 ≈ 28.13. A baseline of 30 then returns 30/(0.0254·28.13) ≈
            // 42.0.
            double displacement = distanceInMils * (pixelSize / 1000.0) / (focalLength);
            return (float)Math.Abs(baseline / (0.0254 * displacement));
        }

        /// <summary>
        /// Calculates the closest and furthest distances for stereo
        /// </summary>
        /// <param name="pixelSize">Pixel size in microns</param>
        /// <param name="focalLength">Focal Length in mm</param>
        /// <param name="baseline">Baseline in centimeters</param>
        public static bool StereoDistanceLimits(double pixelSize, double focalLength, double baseline, out double ang_rad, out double zeroDist)
        {
            // Uses a fixed 1920-pixel extent. For example, 5.86 µm gives 11.25 mm; with f = 25 mm,
            // ang_rad = 90° − atan(0.225) ≈ 77.3°, and baseline 30 gives zeroDist = 15·0.225 ≈
            // 3.4.
            double height = 1920f * pixelSize / 1000.0;

            //angle in radians
            ang_rad = (Math.PI / 2) - (Math.Atan2(0.5 * height, focalLength));
            var ang = RadToDeg(ang_rad);

            //distance to zero deflection
            zeroDist = Math.Abs(0.5 * baseline / Math.Tan(ang_rad));

            // Always returns true; the results come back through the out parameters.
            return true;
        }
        /// <summary>
        /// Calculates the stereo overlap percentage
        /// </summary>
        /// <param name="distance">Distance to the target</param>
        /// <param name="baseline">Baseline in centimeters</param>
        /// <param name="ang_rad">angle in radians</param>
        /// <param name="zeroDist">Distance at which overlap is at 0%</param>
        /// <returns>Stereo overlap percentage</returns>
        public static double StereoOverlapPercent(double distance, double baseline, double ang_rad, double zeroDist)
        {
            // At or inside zeroDist the result is 0, which keeps TCX from going negative.
            if (distance <= zeroDist)
            {
                return 0.0;
            }

            double temp = Math.Tan(ang_rad);

            double TCX = 2.0 * (distance - zeroDist) * temp;

            // For positive inputs this approaches but never reaches 100. For example, d = 10,
            // zeroDist = 3.4, tan ang = 4.44 and baseline 30 give TCX ≈ 58.6 and about 66%.
            double overlap = 100.0 * TCX / (TCX + baseline);

            return overlap;
        }
    }
}
