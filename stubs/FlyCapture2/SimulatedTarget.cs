// Part of the FlyCapture2 stand-in (no counterpart in the real library): what the simulated cameras
// look at on the simulated bench, a bright square target (Side pixels, in the middle of the sensor) on a
// dark field. The target sits on the structure that the hammer of the simulated DT9837A (stand-in
// OpenLayers.Base, loaded in the same process) strikes: after each strike it rings sideways at
// RingFrequency, a sine of RingAmplitude pixels that decays with RingTimeConstant; the rings of several
// strikes add up. The strike times arrive on the hammer cable, a multicast Action<long> (Stopwatch ticks
// of a strike) kept in the AppDomain's data under HammerCableName, ahead of the strikes; a frame shows
// the target where it is at the frame's time.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FlyCapture2Managed
{
    internal static class SimulatedTarget
    {
        internal const string HammerCableName = "SimulatedBench.HammerCable";
        internal const double RingFrequency = 24.0;         // Hz, on the 2 Hz lines of strikes every 0.5 s
        internal const double RingAmplitude = 4.0;          // pixels, at the strike
        internal const double RingTimeConstant = 0.1;       // s
        internal const uint Side = 120;                     // pixels
        private const byte Dark = 24, Bright = 220;
        private const int KeptStrikes = 64;

        private static readonly List<long> s_strikes = new List<long>();
        private static bool s_connected;

        // Adds the target's input to the hammer cable, once.
        internal static void Connect()
        {
            lock (AppDomain.CurrentDomain)
            {
                if (!s_connected)
                {
                    Delegate cable = AppDomain.CurrentDomain.GetData(HammerCableName) as Delegate;
                    AppDomain.CurrentDomain.SetData(HammerCableName, Delegate.Combine(cable, new Action<long>(OnStrike)));
                    s_connected = true;
                }
            }
        }

        private static void OnStrike(long ticks)
        {
            lock (s_strikes)
            {
                s_strikes.Add(ticks);
                if (s_strikes.Count > KeptStrikes)
                {
                    s_strikes.RemoveAt(0);
                }
            }
        }

        // Sideways displacement of the target (pixels, positive to the right) at the time in Stopwatch ticks.
        internal static double Offset(long ticks)
        {
            double offset = 0.0;
            lock (s_strikes)
            {
                foreach (long strike in s_strikes)
                {
                    double t = (double)(ticks - strike) / Stopwatch.Frequency;
                    if (t >= 0.0)
                    {
                        offset += RingAmplitude * Math.Exp(-t / RingTimeConstant) * Math.Sin(2.0 * Math.PI * RingFrequency * t);
                    }
                }
            }
            return offset;
        }

        // Draws the frame of the given geometry (rows of stride bytes) at the time in Stopwatch ticks:
        // each byte takes the level of the sensor column it belongs to, the target's left and right
        // edge columns in proportion to how much of them it covers.
        internal static unsafe void Draw(byte* p, Format7ImageSettings geometry, uint stride, long ticks)
        {
            uint bits = Math.Max(8u, SimulatedCamera.BitsPerPixel(geometry.pixelFormat));
            double left = (SimulatedCamera.SensorWidth - Side) / 2.0 + Offset(ticks);
            uint top = (SimulatedCamera.SensorHeight - Side) / 2;
            byte[] field = new byte[stride];
            byte[] target = new byte[stride];
            for (uint b = 0; b < stride; b++)
            {
                double column = geometry.offsetX + b * 8 / bits;
                double cover = Math.Max(0.0, Math.Min(column + 1.0, left + Side) - Math.Max(column, left));
                field[b] = Dark;
                target[b] = (byte)Math.Round(Dark + (Bright - Dark) * Math.Min(1.0, cover));
            }
            fixed (byte* f = field, t = target)
            {
                for (uint y = 0; y < geometry.height; y++)
                {
                    uint row = y + geometry.offsetY;
                    Buffer.MemoryCopy(row >= top && row < top + Side ? t : f, p + y * stride, stride, stride);
                }
            }
        }
    }
}
