/*
 * Extends the shared plot settings with a time unit for the X axis and reports that overlays are
 * allowed. Each operation handles the base fields first and then the unit, and the XML adds a
 * single xUnits element after the shared ones.
 */
namespace QUAVIREX.Shared.Controls
{
    using QUAVIREX.Common;

    public class WaveformPlotDetails : BasePlotDetails
    {
        private TimeAxis.TimeUnits _xUnits;

        public WaveformPlotDetails(TimeAxis.TimeUnits xUnits, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, bool showLegend) : base(useExtLim, extMin, extMax, extUnit, showLegend)
        {
            this._xUnits = xUnits;
        }

        /// <summary>
        /// Leaves the unit at its default for FromXml to fill.
        /// </summary>
        public WaveformPlotDetails()
        {
        }

        /// <summary>
        /// The unit and legend flag are copied with the limits, which are read in that unit.
        /// </summary>
        public WaveformPlotDetails(WaveformPlotDetails src)
        {
            this._useExtLim = src._useExtLim;
            this._extMinY = src._extMinY;
            this._extMaxY = src._extMaxY;
            this._extUnit = src._extUnit;
            this._showLegend = src._showLegend;
            this._xUnits = src._xUnits;
        }

        /// <summary>
        /// Returns true if any shared field or the unit changed. For example, passing the stored
        /// values with only xUnits different sets the unit and returns true.
        /// </summary>
        public bool UpdateDetails(TimeAxis.TimeUnits xUnits, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, bool showLegend)
        {
            bool flag = base.UpdateDetails(useExtLim, extMin, extMax, extUnit, showLegend);
            if (this._xUnits != xUnits)
            {
                this._xUnits = xUnits;
                flag = true;
            }
            return flag;
        }

        public override bool AllowsOverlays => 
            true;

        public TimeAxis.TimeUnits XAxisUnits
        {
            get => 
                this._xUnits;
            set
            {
                if (this._xUnits != value)
                {
                    this._xUnits = value;
                }
            }
        }

        /// <summary>
        /// Returns false for a null or other type. Otherwise it requires the shared fields and the
        /// unit to match.
        /// </summary>
        public override bool IsReplica(BasePlotDetails o)
        {
            WaveformPlotDetails details = o as WaveformPlotDetails;
            if (details == null)
            {
                return false;
            }
            if (!base.IsReplica(o))
            {
                return false;
            }
            if (this._xUnits != details._xUnits)
            {
                return false;
            }
            return true;
        }

        public override void ToXml(System.Xml.XmlTextWriter xw)
        {
            base.ToXml(xw);
            // Written as the enum's integer value and cast back when read, so renumbering
            // TimeUnits would change the meaning of stored documents.
            xw.WriteElementString("xUnits", ((int) this._xUnits).ToString());
        }

        public override void FromXml(System.Xml.XmlTextReader xr, System.Globalization.CultureInfo ci)
        {
            base.FromXml(xr, ci);
            // Read regardless of version, directly after the shared elements; a missing xUnits
            // element makes ReadElementString throw.
            this._xUnits = (TimeAxis.TimeUnits) int.Parse(xr.ReadElementString("xUnits"));
        }
    }
}
