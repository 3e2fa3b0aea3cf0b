/*
 * Extends the shared plot settings with a time unit for the X axis and a DC adjustment flag. The
 * class does not override AllowsOverlays, so it reports false from the base. Its XML places a
 * limitToSpec element between xUnits and dcAdjust; ToXml always writes it as False, and FromXml
 * reads it back without keeping it. FromXml gates the limitToSpec and dcAdjust reads on the
 * document version.
 */
namespace QUAVIREX.Shared.Controls
{
    using QUAVIREX.Common;

    public class TransientPlotDetails : BasePlotDetails
    {
        private TimeAxis.TimeUnits _xUnits;
        private bool _dcAdjust;

        public TransientPlotDetails(TimeAxis.TimeUnits xUnits, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, bool showLegend, bool dcAdjust) : base(useExtLim, extMin, extMax, extUnit, showLegend)
        {
            this._xUnits = xUnits;
            this._dcAdjust = dcAdjust;
        }

        /// <summary>
        /// Leaves the unit and DC flag at their defaults for FromXml to fill.
        /// </summary>
        public TransientPlotDetails()
        {
        }

        /// <summary>
        /// The unit and legend flag are copied with the limits.
        /// </summary>
        public TransientPlotDetails(TransientPlotDetails src)
        {
            this._useExtLim = src._useExtLim;
            this._extMinY = src._extMinY;
            this._extMaxY = src._extMaxY;
            this._extUnit = src._extUnit;
            this._showLegend = src._showLegend;
            this._xUnits = src._xUnits;
            this._dcAdjust = src._dcAdjust;
        }

        public bool UpdateDetails(TimeAxis.TimeUnits xUnits, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, bool showLegend, bool dcAdjust)
        {
            // Begins with the base comparison, so a change to any shared field also makes the
            // result true. For example, only dcAdjust flipped sets the flag and returns true.
            bool flag = base.UpdateDetails(useExtLim, extMin, extMax, extUnit, showLegend);
            if (this._xUnits != xUnits)
            {
                this._xUnits = xUnits;
                flag = true;
            }
            if (this._dcAdjust != dcAdjust)
            {
                this._dcAdjust = dcAdjust;
                flag = true;
            }
            return flag;
        }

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

        public bool DC_Adjust
        {
            get => 
                this._dcAdjust;
            set => 
                this._dcAdjust = value;
        }

        /// <summary>
        /// Returns false for a null or other type. Otherwise it requires the shared fields, the
        /// time unit and the DC flag to match.
        /// </summary>
        public override bool IsReplica(BasePlotDetails o)
        {
            TransientPlotDetails details = o as TransientPlotDetails;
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
            if (this._dcAdjust != details._dcAdjust)
            {
                return false;
            }
            return true;
        }

        public override void ToXml(System.Xml.XmlTextWriter xw)
        {
            base.ToXml(xw);
            xw.WriteElementString("xUnits", ((int) this._xUnits).ToString());
            // Writing a constant False keeps the limitToSpec element in place, because FromXml
            // expects it in documents of version 2 and later.
            xw.WriteElementString("limitToSpec", false.ToString());
            xw.WriteElementString("dcAdjust", this._dcAdjust.ToString());
        }

        public override void FromXml(System.Xml.XmlTextReader xr, System.Globalization.CultureInfo ci)
        {
            base.FromXml(xr, ci);
            this._xUnits = (TimeAxis.TimeUnits) int.Parse(xr.ReadElementString("xUnits"));
            if (this._fromXmlVer >= 2)
            {
                // Parsed only to move the reader past the element; the value is discarded.
                bool.Parse(xr.ReadElementString("limitToSpec"));
            }
            // dcAdjust is present from version 9, the current version. Older documents leave the
            // flag unchanged.
            if (this._fromXmlVer >= 9)
            {
                this._dcAdjust = bool.Parse(xr.ReadElementString("dcAdjust"));
            }
        }
    }
}
