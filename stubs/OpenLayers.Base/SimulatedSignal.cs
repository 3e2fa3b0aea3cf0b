// Part of the OpenLayers.Base stand-in (no counterpart in the real library): the signal the simulated
// board measures, in volts at time t since the start. Channel 0, the hammer, fires a 5 ms half-sine
// strike of 1 V every half second (the first at 1 s, as an operator strikes a while after arming, so
// that a pre-trigger history exists) and is 0 V between strikes; channels 1 to 6 carry a 0.5 V sine of
// 10 Hz times (channel + 1). Channel 7 is the output's readback.
using System;

namespace OpenLayers.Base
{
    internal static class SimulatedSignal
    {
        internal const double StrikePeriod = 0.5, StrikeStart = 1.0, StrikeLength = 0.005;

        internal static double Volts(int channel, double t)
        {
            if (channel == 0)
            {
                double since = (t - StrikeStart) % StrikePeriod;
                return t >= StrikeStart && since < StrikeLength ? Math.Sin(Math.PI * since / StrikeLength) : 0.0;
            }
            return 0.5 * Math.Sin(2 * Math.PI * 10.0 * (channel + 1) * t);
        }
    }
}
