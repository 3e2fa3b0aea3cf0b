// Stand-in for Alteridem.WinTouch.PanEventArgs: one step of a pan gesture (first step flagged by Begin).
using System;
using System.Drawing;

namespace Alteridem.WinTouch
{
    public class PanEventArgs : EventArgs
    {
        public PanEventArgs(bool begin, Point panOffset)
        {
            Begin = begin;
            PanOffset = panOffset;
        }

        public bool Begin { get; }
        /// <summary>Movement in pixels since the previous step.</summary>
        public Point PanOffset { get; }
    }
}
