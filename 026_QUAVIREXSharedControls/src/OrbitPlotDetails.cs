/*
 * Adds three settings to the shared plot settings: optional revolution limits, a flag for limiting
 * to the spec range, and an axis orientation. The constructors store a new OrbitRevLimits built
 * from the one given, while UpdateDetails and the RevolutionLimits setter keep the instance they
 * receive. IsReplica and the XML pair handle the base fields first and then the orbit fields. In
 * the stream, a haveOrl element marks whether a limits block follows.
 */
namespace QUAVIREX.Shared.Controls
{
    using QUAVIREX.Common;

    public class OrbitPlotDetails : BasePlotDetails
    {
        /// <summary>
        /// May be null. When set, it writes and reads its own block through its ToXml and FromXml.
        /// </summary>
        private OrbitRevLimits _orl;
        private bool _limitToSpec;
        private enDirectionCombination _axisOrientation;

        /// <summary>
        /// Stores a new OrbitRevLimits built from orl rather than orl itself; a null orl leaves the
        /// limits null.
        /// </summary>
        public OrbitPlotDetails(OrbitRevLimits orl, bool limitToSpec, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, bool showLegend, enDirectionCombination axisOrientation) : base(useExtLim, extMin, extMax, extUnit, showLegend)
        {
            this._orl = null;
            if (orl != null)
            {
                this._orl = new OrbitRevLimits(orl);
            }
            this._limitToSpec = limitToSpec;
            this._axisOrientation = axisOrientation;
        }

        /// <summary>
        /// Leaves the limits null and the flags and orientation at their defaults for FromXml to
        /// fill.
        /// </summary>
        public OrbitPlotDetails()
        {
        }

        /// <summary>
        /// This copy sets limitToSpec to false instead of copying it.
        /// </summary>
        public OrbitPlotDetails(OrbitPlotDetails src)
        {
            // Sets the base fields directly instead of calling the base copy constructor, and
            // copies the limits the same way as the other constructor.
            this._useExtLim = src._useExtLim;
            this._extMinY = src._extMinY;
            this._extMaxY = src._extMaxY;
            this._extUnit = src._extUnit;
            this._showLegend = src._showLegend;
            this._orl = null;
            if (src._orl != null)
            {
                this._orl = new OrbitRevLimits(src._orl);
            }
            this._limitToSpec = false;
            this._axisOrientation = src._axisOrientation;
        }

        public bool UpdateDetails(OrbitRevLimits orl, bool limitToSpec, bool useExtLim, double extMin, double extMax, AmpDisplayUnit extUnit, bool showLegend, enDirectionCombination axisOrientation)
        {
            // Starts from the base result, so a change in any shared field also makes the method
            // return true.
            bool flag = base.UpdateDetails(useExtLim, extMin, extMax, extUnit, showLegend);
            // The limits match only if both are null, or both are non-null replicas. When the limits differ, the
            // caller's instance is stored without a copy.
            if (((this._orl == null) != (orl == null)) || ((this._orl != null) && !this._orl.IsReplica(orl)))
            {
                this._orl = orl;
                flag = true;
            }
            if (this._limitToSpec != limitToSpec)
            {
                this._limitToSpec = limitToSpec;
                flag = true;
            }
            if (this._axisOrientation != axisOrientation)
            {
                this._axisOrientation = axisOrientation;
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

        public enDirectionCombination AxisOrientation
        {
            get => 
                this._axisOrientation;
            set => 
                this._axisOrientation = value;
        }

        public OrbitRevLimits RevolutionLimits
        {
            get => 
                this._orl;
            set
            {
                // Compares references only, so assigning a different object with equal content
                // still replaces the stored one. No copy is made.
                if ((object) this._orl != (object) value)
                {
                    this._orl = value;
                }
            }
        }

        /// <summary>
        /// After the type and shared-field checks, null limits on both sides count as equal, while
        /// a null on one side does not. Two present limits must be replicas of each other before
        /// the two flags are compared.
        /// </summary>
        public override bool IsReplica(BasePlotDetails o)
        {
            OrbitPlotDetails details = o as OrbitPlotDetails;
            if (details == null)
            {
                return false;
            }
            if (!base.IsReplica(o))
            {
                return false;
            }
            if ((this._orl == null) != (details._orl == null))
            {
                return false;
            }
            if ((this._orl != null) && ((details._orl != null) && !this._orl.IsReplica(details._orl)))
            {
                return false;
            }
            if (this._limitToSpec != details._limitToSpec)
            {
                return false;
            }
            if (this._axisOrientation != details._axisOrientation)
            {
                return false;
            }
            return true;
        }

        public override void ToXml(System.Xml.XmlTextWriter xw)
        {
            base.ToXml(xw);
            // haveOrl is written before the optional limits block so FromXml knows whether to read
            // one.
            bool flag = this._orl != null;
            xw.WriteElementString("haveOrl", flag.ToString());
            if (flag)
            {
                this._orl.ToXml(xw);
            }
            xw.WriteElementString("limitToSpec", this._limitToSpec.ToString());
            xw.WriteElementString("axisOrientation", ((int) this._axisOrientation).ToString());
        }

        public override void FromXml(System.Xml.XmlTextReader xr, System.Globalization.CultureInfo ci)
        {
            base.FromXml(xr, ci);
            // Read regardless of version. When it is False, any existing limits are cleared.
            bool flag = bool.Parse(xr.ReadElementString("haveOrl"));
            if (flag)
            {
                this._orl = new OrbitRevLimits();
                this._orl.FromXml(xr, ci);
            }
            else
            {
                this._orl = null;
            }
            // limitToSpec is present from version 2 and axisOrientation from version 7. Older
            // documents leave those fields unchanged.
            if (this._fromXmlVer >= 2)
            {
                this._limitToSpec = bool.Parse(xr.ReadElementString("limitToSpec"));
            }
            if (this._fromXmlVer >= 7)
            {
                this._axisOrientation = (enDirectionCombination) int.Parse(xr.ReadElementString("axisOrientation"));
            }
        }
    }
}
