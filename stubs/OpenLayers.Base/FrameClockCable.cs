// Part of the OpenLayers.Base stand-in (no counterpart in the real library): the bench cable from the
// board's analog output 0 (the frame clock that 004's and 018's DT9837A play on it) to the trigger
// input GPIO3 of the cameras of the FlyCapture2 stand-in, which is loaded in the same process. The cable
// is a multicast Action<long, bool> kept in the AppDomain's data under CableName: each simulated camera
// adds its input to it, and the board calls it with the time (Stopwatch ticks) and the new level of
// each change of the output's TTL level (above 1.5 V is high).
using System;

namespace OpenLayers.Base
{
    internal static class FrameClockCable
    {
        internal const string CableName = "SimulatedBench.FrameClockCable";
        internal const double TtlThreshold = 1.5;

        internal static void Drive(long ticks, bool high)
        {
            (AppDomain.CurrentDomain.GetData(CableName) as Action<long, bool>)?.Invoke(ticks, high);
        }
    }
}
