/*
 * Holds the settings for a video stabilizer as a plain mutable object: you can create it with
 * fixed defaults or with every value given. After that, callers read or change each value through
 * its property.
 */
namespace QUAVIREX.Calculations
{
    public class StabilizerProperties
    {
        /// <summary>
        /// Sets the defaults: motion model 3, a window of 15, a wobble window of 30, a 500 ms time
        /// radius and all three flags off.
        /// </summary>
        public StabilizerProperties()
        {
            this.MotionModel = 3;
            this.SlidingWindowSize = 15;
            this.WobbleSuppression = false;
            this.SlidingWobbleWindowSize = 30;
            this.AutoDirectedMotionEst = false;
            this.AutoDirectedStabilization = false;
            this.StabilizationTimeRadiusMs = 500;
        }

        /// <summary>
        /// Stores each argument unchanged in the property with the same name, in the order listed,
        /// with no range check.
        /// </summary>
        public StabilizerProperties(
            int motionModel,
            int slidingWindowSize,
            bool wobbleSuppression,
            int slidingWobbleWindowSize,
            bool autoDirectedMotionEst,
            bool autoDirectedStabilization,
            float stabilizationTimeRadiusMs)
        {
            this.MotionModel = motionModel;
            this.SlidingWindowSize = slidingWindowSize;
            this.WobbleSuppression = wobbleSuppression;
            this.SlidingWobbleWindowSize = slidingWobbleWindowSize;
            this.AutoDirectedMotionEst = autoDirectedMotionEst;
            this.AutoDirectedStabilization = autoDirectedStabilization;
            this.StabilizationTimeRadiusMs = stabilizationTimeRadiusMs;
        }


        public int MotionModel { get; set; }

        public int SlidingWindowSize { get; set; }

        public bool WobbleSuppression { get; set; }

        public int SlidingWobbleWindowSize { get; set; }

        public bool AutoDirectedMotionEst { get; set; }

        public bool AutoDirectedStabilization { get; set; }

        /// <summary>
        /// Held as a float, so it can take fractional milliseconds, unlike the integer window
        /// sizes.
        /// </summary>
        public float StabilizationTimeRadiusMs { get; set; }

    }
}
