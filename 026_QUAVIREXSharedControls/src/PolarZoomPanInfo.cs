/*
 * Packs an AxisZoomFactors value with the angular and radial coordinates of a polar center. The
 * constructor sets all three, and read-only internal properties return them unchanged.
 */
namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// The ZoomPanInfo class that is packing the AxisZoomFactors required by the PolarPlot.
    /// </summary>
    internal class PolarZoomPanInfo : ZoomPanInfo
    {
        protected AxisZoomFactors zoomFact;
        protected float fAngPolarCenter;
        protected float fRPolarCenter;

        /// <summary>
        /// The angle and radius are stored as passed, with no range or unit check, so the caller
        /// must supply consistent polar coordinates.
        /// </summary>
        internal PolarZoomPanInfo(AxisZoomFactors zFact, float fAng, float fR)
        {
            this.zoomFact = zFact;
            this.fAngPolarCenter = fAng;
            this.fRPolarCenter = fR;
        }

        internal AxisZoomFactors ZoomFactors
        {
            get { return this.zoomFact; }
        }

        internal float CenterAngularCoord
        {
            get { return this.fAngPolarCenter; }
        }

        internal float CenterRadialCoord
        {
            get { return this.fRPolarCenter; }
        }
    }
}
