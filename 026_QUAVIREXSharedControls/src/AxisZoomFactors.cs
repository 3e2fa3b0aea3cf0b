using System.ComponentModel;

namespace QUAVIREX.Shared.Controls
{
    /// <summary> 
    /// Description of records used for each axis when multiple or segmented axis zoom is available.
    /// The name <c>Axis</c> is used generically here to mean X or Y.
    /// </summary>
    internal class AxisZoomFactors
    {
        protected double rangePct;
        protected double offsetPct;

        /// <summary>
        /// Both factors are stored as given, with no range check, and cannot change afterwards.
        /// </summary>
        internal AxisZoomFactors(double factRange, double factOffset)
        {
            rangePct = factRange;
            offsetPct = factOffset;
        }

        public double RangeFactor
        {
            get { return rangePct; }
        }

        public double OffsetFactor
        {
            get { return offsetPct; }
        }
    }

    /// <summary>  Storage for History part of undo metadata. </summary>
    public abstract class ZoomPanInfo
    {
        /// <summary>
        /// The protected constructor means only derived types can create instances.
        /// </summary>
        protected ZoomPanInfo()
        {
        }

    }

}
