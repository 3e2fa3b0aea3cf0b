// Part of the OpenLayers.Base stand-in (no counterpart in the real library): the bench's hammer as the
// simulated cameras (stand-in FlyCapture2, loaded in the same process) see it. The hammer whose strikes
// the board measures on channel 0 (SimulatedSignal) hits the structure that carries the cameras' target.
// The cable is a multicast Action<long> kept in the AppDomain's data under CableName: the target adds its
// input to it, and the input subsystem calls it with the time (Stopwatch ticks) of each strike when it
// takes the buffer that holds the strike, so before the strike falls due.
using System;

namespace OpenLayers.Base
{
    internal static class HammerCable
    {
        internal const string CableName = "SimulatedBench.HammerCable";

        internal static void Strike(long ticks)
        {
            (AppDomain.CurrentDomain.GetData(CableName) as Action<long>)?.Invoke(ticks);
        }
    }
}
