// Stand-in for Alteridem.WinTouch.ZoomEventArgs: one step of a pinch-zoom gesture (first step flagged by Begin).
using System;

namespace Alteridem.WinTouch
{
    public class ZoomEventArgs : EventArgs
    {
        public ZoomEventArgs(bool begin, double percentChange)
        {
            Begin = begin;
            PercentChange = percentChange;
        }

        public bool Begin { get; }
        /// <summary>Ratio of the finger distance to the previous step's (above 1 zooms in).</summary>
        public double PercentChange { get; }
    }
}
