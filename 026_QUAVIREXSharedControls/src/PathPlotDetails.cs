/*
 * Extends the shared plot settings with optional X-axis limits and unit, a spec-range flag, and a
 * DC adjustment flag. The base minimum, maximum and unit serve as the Y limits, reachable both
 * through the base properties and through the Y-named properties here. The X limits are nullable.
 * ToXml writes a have flag before each X limit so FromXml can tell an absent limit from a present
 * one. UpdateDetails, IsReplica and the XML pair each run the base step first.
 */
namespace QUAVIREX.Shared.Controls
{
    using QUAVIREX.Common;

    public class PathPlotDetails : BasePlotDetails
    {
        private bool _limitToSpec;
        private bool _dcAdjust;
        /// <summary>
        /// Null means no X minimum is set; the same holds for _extMaxX and _extUnitX.
        /// </summary>
        protected double? _extMinX;
        protected double? _extMaxX;
        protected AmpDisplayUnit? _extUnitX;

        /// <summary>
        /// The Y values go to the base constructor. The X values are stored as given, nulls
        /// included.
        /// </summary>
        public PathPlotDetails(bool limitToSpec, bool useExtLim, double extMinY, double extMaxY, AmpDisplayUnit extUnitY, double? extMinX, double? extMaxX, AmpDisplayUnit? extUnitX, bool showLegend, bool dcAdjust) : base(useExtLim, extMinY, extMaxY, extUnitY, showLegend)
        {
            this._extMinX = extMinX;
            this._extMaxX = extMaxX;
            this._extUnitX = extUnitX;
            this._limitToSpec = limitToSpec;
            this._dcAdjust = dcAdjust;
        }

        /// <summary>
        /// Leaves the X limits null and both flags false for FromXml to fill.
        /// </summary>
        public PathPlotDetails()
        {
        }

        /// <summary>
        /// This copy resets limitToSpec to false.
        /// </summary>
        public PathPlotDetails(PathPlotDetails src)
        {
            // Sets the base fields directly and copies the X limits and unit as they are. The DC
            // flag is read through its property.
            this._useExtLim = src._useExtLim;
            this._extMinY = src._extMinY;
            this._extMaxY = src._extMaxY;
            this._extUnit = src._extUnit;
            this._showLegend = src._showLegend;
            this._extMinX = src._extMinX;
            this._extMaxX = src._extMaxX;
            this._extUnitX = src._extUnitX;
            this._limitToSpec = false;
            this._dcAdjust = src.DC_Adjust;
        }

        public bool UpdateDetails(bool limitToSpec, bool useExtLim, double extMinY, double extMaxY, AmpDisplayUnit extUnitY, double? extMinX, double? extMaxX, AmpDisplayUnit? extUnitX, bool showLegend, bool dcAdjust)
        {
            // A change in any shared field already makes the result true.
            bool flag = base.UpdateDetails(useExtLim, extMinY, extMaxY, extUnitY, showLegend);
            if (this._limitToSpec != limitToSpec)
            {
                this._limitToSpec = limitToSpec;
                flag = true;
            }
            if (this._dcAdjust != dcAdjust)
            {
                this._dcAdjust = dcAdjust;
                flag = true;
            }
            // Uses nullable comparison: null equals null, and null differs from any value. Setting
            // or clearing a limit therefore counts as a change; for example, a stored null and an
            // argument of 5.0 stores 5.0 and returns true.
            if (this._extMinX != extMinX)
            {
                this._extMinX = extMinX;
                flag = true;
            }
            if (this._extMaxX != extMaxX)
            {
                this._extMaxX = extMaxX;
                flag = true;
            }
            if (this._extUnitX != extUnitX)
            {
                this._extUnitX = extUnitX;
                flag = true;
            }
            return flag;
        }

        public override bool AllowsOverlays => 
            true;

        public bool LimitToSpecRange
        {
            get => 
                this._limitToSpec;
            set => 
                this._limitToSpec = value;
        }

        public bool DC_Adjust
        {
            get => 
                this._dcAdjust;
            set => 
                this._dcAdjust = value;
        }

        /// <summary>
        /// Reads and writes the same field as the base ExtMinimum; ExtMaximumY likewise shares the
        /// base maximum.
        /// </summary>
        public double ExtMinimumY
        {
            get => 
                this._extMinY;
            set
            {
                if (this._extMinY != value)
                {
                    this._extMinY = value;
                }
            }
        }

        public double ExtMaximumY
        {
            get => 
                this._extMaxY;
            set
            {
                if (this._extMaxY != value)
                {
                    this._extMaxY = value;
                }
            }
        }

        /// <summary>
        /// Null clears the X minimum. ToXml then writes haveExtMinX as False and no extMinX
        /// element.
        /// </summary>
        public double? ExtMinimumX
        {
            get => 
                this._extMinX;
            set
            {
                if (this._extMinX != value)
                {
                    this._extMinX = value;
                }
            }
        }

        public double? ExtMaximumX
        {
            get => 
                this._extMaxX;
            set
            {
                if (this._extMaxX != value)
                {
                    this._extMaxX = value;
                }
            }
        }

        public AmpDisplayUnit? ExtUnitX
        {
            get => 
                this._extUnitX;
            set
            {
                if (this._extUnitX != value)
                {
                    this._extUnitX = value;
                }
            }
        }

        /// <summary>
        /// After the type and shared-field checks, compares both flags and the nullable X limits,
        /// where two nulls are equal and null against a value is not.
        /// </summary>
        public override bool IsReplica(BasePlotDetails o)
        {
            PathPlotDetails details = o as PathPlotDetails;
            if (details == null)
            {
                return false;
            }
            if (!base.IsReplica(o))
            {
                return false;
            }
            if (this._limitToSpec != details._limitToSpec)
            {
                return false;
            }
            if (this._dcAdjust != details._dcAdjust)
            {
                return false;
            }
            if (this._extMinX != details._extMinX)
            {
                return false;
            }
            if (this._extMaxX != details._extMaxX)
            {
                return false;
            }
            return true;
        }

        public override void ToXml(System.Xml.XmlTextWriter xw)
        {
            base.ToXml(xw);
            xw.WriteElementString("limitToSpec", this._limitToSpec.ToString());
            // The have flag comes before the value, so FromXml reads extMinX only when the flag is
            // True.
            bool haveMinX = this._extMinX.HasValue;
            xw.WriteElementString("haveExtMinX", haveMinX.ToString());
            if (haveMinX)
            {
                xw.WriteElementString("extMinX", this._extMinX.ToString());
            }
            bool haveMaxX = this._extMaxX.HasValue;
            xw.WriteElementString("haveExtMaxX", haveMaxX.ToString());
            if (haveMaxX)
            {
                xw.WriteElementString("extMaxX", this._extMaxX.ToString());
            }
            xw.WriteElementString("dcAdjust", this._dcAdjust.ToString());
        }

        public override void FromXml(System.Xml.XmlTextReader xr, System.Globalization.CultureInfo ci)
        {
            base.FromXml(xr, ci);
            // limitToSpec is present from version 2, the X limits from version 4 and dcAdjust from
            // version 8. An older document leaves the missing fields at their current values.
            if (this._fromXmlVer >= 2)
            {
                this._limitToSpec = bool.Parse(xr.ReadElementString("limitToSpec"));
            }
            if (this._fromXmlVer >= 4)
            {
                // A False have flag clears the limit instead of keeping the previous value.
                if (bool.Parse(xr.ReadElementString("haveExtMinX")))
                {
                    this._extMinX = DrawingTools.SafeDoubleParse(xr.ReadElementString("extMinX"), ci);
                }
                else
                {
                    this._extMinX = null;
                }
                if (bool.Parse(xr.ReadElementString("haveExtMaxX")))
                {
                    this._extMaxX = DrawingTools.SafeDoubleParse(xr.ReadElementString("extMaxX"), ci);
                }
                else
                {
                    this._extMaxX = null;
                }
            }
            if (this._fromXmlVer >= 8)
            {
                this._dcAdjust = bool.Parse(xr.ReadElementString("dcAdjust"));
            }
        }
    }
}
