namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// The ZoomPanInfo class that is packing the zoom factors required by the CircW form.
    /// </summary>
    internal class CircWFormZoomPanInfo : ZoomPanInfo
    {
        protected int zoomCount;
        protected float fAngPolarCenter;
        protected float fRPolarCenter;

        /// <summary>
        /// The zoom is kept as a step count rather than a factor, together with the polar centre,
        /// and cannot change after construction.
        /// </summary>
        internal CircWFormZoomPanInfo(int zCount, float fAng, float fR)
        {
            this.zoomCount = zCount;
            this.fAngPolarCenter = fAng;
            this.fRPolarCenter = fR;
        }

        /// <summary>
        /// Returns the stored step count, not a scale factor, despite the name.
        /// </summary>
        internal int ZoomFactor
        {
            get { return this.zoomCount;}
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
