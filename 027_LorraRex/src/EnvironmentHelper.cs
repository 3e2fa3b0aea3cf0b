using System;

namespace LorraRex
{
    public class EnvironmentHelper
    {
        /// <summary>
        /// Set the environment variables for our software
        /// </summary>
        public static void SetEnvironmentVariables()
        {
            // The read result is discarded. The value set below applies to this process and to
            // children started afterwards.
            _ = Environment.GetEnvironmentVariable("KMP_AFFINITY");

            // remove warning about CPU chip misidentification - Emgu.CV causes this
            Environment.SetEnvironmentVariable("KMP_AFFINITY", "disabled");
        }
    }
}
