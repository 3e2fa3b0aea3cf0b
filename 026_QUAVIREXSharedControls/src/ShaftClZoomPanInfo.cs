/*
 * Splits paired X/Y range and offset arrays into four named doubles when the object is built.
 * Read-only properties then return those values for the ShaftCl zoom and pan state.
 */
namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// The ZoomPanInfo class that is packing the ranges and offsets required by the ShaftCl algorithm.
    /// </summary>
    internal class ShaftClZoomPanInfo : ZoomPanInfo
    {
        protected double rngX;
        protected double ofsX;
        protected double rngY;
        protected double ofsY;

        /// <summary>
        /// Index 0 gives X and index 1 gives Y, and any further elements are ignored. A shorter
        /// array throws IndexOutOfRangeException, and a null array throws NullReferenceException.
        /// </summary>
        internal ShaftClZoomPanInfo(double[] ranges, double[] offsets)
        {
            this.rngX = ranges[0];
            this.ofsX = offsets[0];
            this.rngY = ranges[1];
            this.ofsY = offsets[1];
        }

        internal double RangeX
        {
            get { return this.rngX; }
        }

        internal double OffsetX
        {
            get { return this.ofsX; }
        }

        internal double RangeY
        {
            get { return this.rngY; }
        }

        internal double OffsetY
        {
            get { return this.ofsY; }
        }
    }
}
