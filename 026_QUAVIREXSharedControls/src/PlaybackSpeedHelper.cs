using System;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public class PlaybackSpeedHelper
    {
        /// <summary>
        /// Static, so the granularity warning appears at most once per process across every caller.
        /// </summary>
        private static bool _showGranularityWarning = true;

        /// <summary>
        /// Translates a speed index (number of slots above or below normal (0) speed)
        /// to an integer in frames per second.
        /// </summary>
        /// <param name="speedIndex">Speed index.</param>
        /// <param name="framerate">Framerate.</param>
        public static uint GetPlaybackSpeedFromIndex(int speedIndex, double framerate)
        {
            // With no usable framerate, the index is used directly as frames per second, and
            // negative indexes become 0.
            if (framerate <= 0)
            {
                // Bypass scaling.
                return ((speedIndex < 0) ? 0 : (uint)speedIndex);
            }

            int ispeed;

            if (speedIndex == 0)
            {
                // Normal playback (no dropping of frames).
                ispeed = (int)Math.Round(framerate);
            }
            else if (speedIndex > 0)
            {
                // Boost upwards (speed greater than normal).
                ispeed = (int)Math.Round(framerate * (1 + speedIndex * 0.1F));
            }
            else
            {
                // Slow motion.
                float diffPositive = (int)framerate - 1;
                // Each step below zero drops about one frame per second. At 25 fps, index -1 gives
                // 24 and index -23 gives 2.
                ispeed = 1 + (int)Math.Round(1 + ((float)speedIndex - 1 + diffPositive) * (framerate - 1) / diffPositive);
            }

            // Deep slow-motion indexes come out negative here; clamping keeps the uint cast from
            // wrapping.
            if (ispeed < 0)
            {
                ispeed = 0;
            }

            return (uint)ispeed;
        }

        /// <summary>
        /// Translates a playback speed (frames per second) into the equivalent speed index.
        /// </summary>
        /// <param name="speed">Speed (frames per second).</param>
        /// <param name="framerate">Framerate.</param>
        /// <returns>Speed index position in scaled positive (0 to n) and negative (-n to 0) integer range.</returns>
        public static int GetIndexFromSpeed(int speed, double framerate)
        {
            if (framerate <= 0)
            {
                return speed; // bypass scaling
            }

            int index;
            if (speed == (int)framerate)
            {
                index = 0; // normal speed
            }
            else if (speed > (int)framerate)
            {
                // fast forward
                double diff = (double)speed - framerate;
                double framerateUnits = framerate * 0.1;
                // Each step is 10% of the framerate. At 25 fps, a speed of 30 gives 5 / 2.5 = 2,
                // while 31 gives 2.4, which warns and rounds to 2.
                double boost = diff / framerateUnits;
                if (boost - (int)boost != 0.0 && _showGranularityWarning)
                {
                    // granularity warning (speed falls between fast-forward steps)
                    MessageBox.Show(Shared.Controls.Properties.Resources.ID_PlaybackSpeedGranularity, Shared.Controls.Properties.Resources.ID_Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    _showGranularityWarning = false;
                }
                index = (int)Math.Round(boost, 0);
            }
            else
            {
                // slow motion: the inverse of the slow-motion step of GetPlaybackSpeedFromIndex,
                // so a fractional framerate gives each speed its own index back (29.97 fps: 28 fps
                // is index -2, 9 fps is index -20).
                int diffPositive = (int)framerate - 1;
                index = diffPositive > 0
                    ? (int)Math.Round((speed - 2) * diffPositive / (framerate - 1)) + 1 - diffPositive
                    : (int)(speed - framerate);
            }
            return index;
        }
    }
}
