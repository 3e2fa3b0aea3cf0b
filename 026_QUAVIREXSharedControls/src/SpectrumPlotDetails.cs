/*
 * Extends the shared plot settings with a frequency unit for the X axis and a flag for a
 * logarithmic Y axis. Constructors, UpdateDetails, IsReplica and the XML pair handle the base
 * fields first and these two fields after. FromXml reads both added elements whatever the document
 * version.
 */
namespace QUAVIREX.Shared.Controls
{
    using QUAVIREX.Common;

    public class SpectrumPlotDetails : BasePlotDetails
    {
        private FrequencyAxis.FrequencyUnits _xUnits;
        private bool _yLog;

        public SpectrumPlotDetails(FrequencyAxis.FrequencyUnits xUnits, bool yLog, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, bool showLegend) : base(useExtLim, extMin, extMax, extUnit, showLegend)
        {
            this._xUnits = xUnits;
            this._yLog = yLog;
        }

        /// <summary>
        /// Leaves both added fields at their defaults for FromXml to fill.
        /// </summary>
        public SpectrumPlotDetails()
        {
        }

        /// <summary>
        /// This copy takes the amplitude unit and the legend flag from src with the limits.
        /// </summary>
        public SpectrumPlotDetails(SpectrumPlotDetails src)
        {
            this._useExtLim = src._useExtLim;
            this._extMinY = src._extMinY;
            this._extMaxY = src._extMaxY;
            this._extUnit = src._extUnit;
            this._showLegend = src._showLegend;
            this._xUnits = src._xUnits;
            this._yLog = src._yLog;
        }

        public bool UpdateDetails(FrequencyAxis.FrequencyUnits xUnits, bool yLog, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, bool showLegend)
        {
            // With five arguments, this call resolves to the base overload, so the shared fields
            // are compared and set first and their result starts the flag.
            bool flag = this.UpdateDetails(useExtLim, extMin, extMax, extUnit, showLegend);
            if (this._xUnits != xUnits)
            {
                this._xUnits = xUnits;
                flag = true;
            }
            if (this._yLog != yLog)
            {
                this._yLog = yLog;
                flag = true;
            }
            return flag;
        }

        public override bool AllowsOverlays => 
            true;

        public FrequencyAxis.FrequencyUnits XAxisUnits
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

        public bool YAxisLog
        {
            get => 
                this._yLog;
            set
            {
                if (this._yLog != value)
                {
                    this._yLog = value;
                }
            }
        }

        /// <summary>
        /// Returns false for a null or any object not of this type. Otherwise it requires the
        /// shared fields, the frequency unit and the log flag to match.
        /// </summary>
        public override bool IsReplica(BasePlotDetails o)
        {
            SpectrumPlotDetails details = o as SpectrumPlotDetails;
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
            if (this._yLog != details._yLog)
            {
                return false;
            }
            return true;
        }

        public override void ToXml(System.Xml.XmlTextWriter xw)
        {
            base.ToXml(xw);
            // The unit is written as its integer value and read back with a cast, so renumbering
            // FrequencyUnits would change the meaning of stored documents.
            xw.WriteElementString("xUnits", ((int) this._xUnits).ToString());
            xw.WriteElementString("yLog", this._yLog.ToString());
        }

        public override void FromXml(System.Xml.XmlTextReader xr, System.Globalization.CultureInfo ci)
        {
            base.FromXml(xr, ci);
            // Read without a version check: every accepted document must contain xUnits and yLog
            // after the shared elements, or ReadElementString throws.
            this._xUnits = (FrequencyAxis.FrequencyUnits) int.Parse(xr.ReadElementString("xUnits"));
            this._yLog = bool.Parse(xr.ReadElementString("yLog"));
        }
    }
}
