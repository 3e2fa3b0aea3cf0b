using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlyCapture2.Tests
{
    // The simulated bus counts its cameras from the environment when it is first used: one USB3
    // camera and two GigE cameras for every test here.
    internal static class SimulatedBus
    {
        static SimulatedBus()
        {
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", "1");
            Environment.SetEnvironmentVariable("FLYCAP_SIM_GIGE_CAMERAS", "2");
        }

        internal static void Use()
        {
        }
    }
}
