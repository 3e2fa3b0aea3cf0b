/*
 * Holds the display settings that all plot kinds share: whether external Y limits are used, the
 * minimum and maximum, their amplitude unit, and the legend flag. Each subclass shown extends the
 * constructors, UpdateDetails, IsReplica and the XML pair, and calls the base version first, so
 * the shared elements always lead the stream. UpdateDetails reports whether anything changed, and
 * Same and IsReplica compare two settings objects. ToXml and FromXml write and read a fixed
 * sequence of elements headed by a version number. FromXml keeps that number in _fromXmlVer, and
 * subclasses use it to decide which of their own elements to read.
 */
namespace QUAVIREX.Shared.Controls
{
    using QUAVIREX.Common;
    using System;
    using System.Globalization;
    using System.Xml;

    public class BasePlotDetails
    {
        protected bool _useExtLim;
        protected double _extMinY;
        protected double _extMaxY;
        protected AmpDisplayUnit _extUnit;
        protected bool _showLegend;
        /// <summary>
        /// Format number written by ToXml. FromXml rejects any document that declares a higher
        /// number, and the reads in this class and its subclasses are gated on version numbers up
        /// to 9.
        /// </summary>
        protected int version = 9;
        /// <summary>
        /// Version of the document last read. It stays -1 until FromXml has accepted the version
        /// element, and subclasses check it after calling base.FromXml to decide which optional
        /// elements are present.
        /// </summary>
        protected int _fromXmlVer = -1;

        public BasePlotDetails(bool useExtLim, double extMinY, double extMaxY, AmpDisplayUnit extUnit, bool showLegend)
        {
            this._useExtLim = useExtLim;
            this._extMinY = extMinY;
            this._extMaxY = extMaxY;
            this._extUnit = extUnit;
            this._showLegend = showLegend;
        }

        /// <summary>
        /// Leaves the fields at their defaults for FromXml to fill: limits off, zero limits, the
        /// unit at its zero value and the legend hidden.
        /// </summary>
        public BasePlotDetails()
        {
        }

        /// <summary>
        /// Copies only the five shared fields. version stays 9 and _fromXmlVer stays -1 instead of
        /// coming from src.
        /// </summary>
        public BasePlotDetails(BasePlotDetails src)
        {
            this._useExtLim = src._useExtLim;
            this._extMinY = src._extMinY;
            this._extMaxY = src._extMaxY;
            this._extUnit = src._extUnit;
            this._showLegend = src._showLegend;
        }

        /// <summary>
        /// Assigns each argument that differs from the stored value and returns true if at least
        /// one did, so a caller can tell whether anything changed. For example, passing the stored
        /// values with only showLegend flipped changes just the legend flag and returns true.
        /// Doubles are compared with !=, so a NaN limit counts as a change on every call.
        /// </summary>
        public bool UpdateDetails(bool useExtLim, double extMinY, double extMaxY, AmpDisplayUnit extUnit, bool showLegend)
        {
            bool flag = false;
            if (this._useExtLim != useExtLim)
            {
                this._useExtLim = useExtLim;
                flag = true;
            }
            if (this._extMinY != extMinY)
            {
                this._extMinY = extMinY;
                flag = true;
            }
            if (this._extMaxY != extMaxY)
            {
                this._extMaxY = extMaxY;
                flag = true;
            }
            if (this._extUnit != extUnit)
            {
                this._extUnit = extUnit;
                flag = true;
            }
            if (this._showLegend != showLegend)
            {
                this._showLegend = showLegend;
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Plot kinds that accept overlay traces override this to return true.
        /// </summary>
        public virtual bool AllowsOverlays => 
            false;

        public bool UseExtLimits
        {
            get => 
                this._useExtLim;
            set
            {
                if (this._useExtLim != value)
                {
                    this._useExtLim = value;
                }
            }
        }

        public double ExtMinimum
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

        public double ExtMaximum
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

        public AmpDisplayUnit ExtUnit
        {
            get => 
                this._extUnit;
            set
            {
                if (this._extUnit != value)
                {
                    this._extUnit = value;
                }
            }
        }

        public bool ShowLegend => 
            this._showLegend;

        /// <summary>
        /// Two nulls count as the same and a single null does not. Objects of different runtime
        /// types are never the same, even when their shared fields match, and only same-type pairs
        /// reach the virtual IsReplica of pd1.
        /// </summary>
        public static bool Same(BasePlotDetails pd1, BasePlotDetails pd2)
        {
            if ((pd1 == null) && (pd2 == null))
            {
                return true;
            }
            if ((pd1 == null) || (pd2 == null))
            {
                return false;
            }
            if (pd1.GetType() != pd2.GetType())
            {
                return false;
            }
            return pd1.IsReplica(pd2);
        }

        /// <summary>
        /// Compares the five shared fields exactly; a null o throws here. Subclasses first check
        /// the type of o, then call this and compare their own fields.
        /// </summary>
        public virtual bool IsReplica(BasePlotDetails o)
        {
            return (((((this._useExtLim == o._useExtLim) && (this._extMinY == o._extMinY)) && ((this._extMaxY == o._extMaxY) && (this._extUnit == o._extUnit))) && (this._showLegend == o._showLegend)) && true);
        }

        public virtual void ToXml(XmlTextWriter xw)
        {
            // Element order must match the order FromXml reads, because ReadElementString expects
            // each named element in turn. The unit is written as its integer value.
            xw.WriteElementString("version", this.version.ToString());
            xw.WriteElementString("useExtLim", this._useExtLim.ToString());
            xw.WriteElementString("extMin", this._extMinY.ToString());
            xw.WriteElementString("extMax", this._extMaxY.ToString());
            xw.WriteElementString("extUnit", ((int) this._extUnit).ToString());
            xw.WriteElementString("showLegend", this._showLegend.ToString());
        }

        public virtual void FromXml(XmlTextReader xr, CultureInfo ci)
        {
            // Reset first, so a rejected or failed read leaves -1 rather than the number of an
            // earlier document.
            this._fromXmlVer = -1;
            int num = int.Parse(xr.ReadElementString("version"));
            // Newer documents are refused. In older ones, fields whose elements that version lacks
            // keep their current values.
            if (num > this.version)
            {
                throw new Exception("Invalid version");
            }
            this._fromXmlVer = num;
            this._useExtLim = bool.Parse(xr.ReadElementString("useExtLim"));
            this._extMinY = DrawingTools.SafeDoubleParse(xr.ReadElementString("extMin"), ci);
            this._extMaxY = DrawingTools.SafeDoubleParse(xr.ReadElementString("extMax"), ci);
            // The unit element exists from version 6, so a version 5 document leaves _extUnit
            // unchanged.
            if (this._fromXmlVer >= 6)
            {
                this._extUnit = (AmpDisplayUnit) int.Parse(xr.ReadElementString("extUnit"));
            }
            // Only version 3 documents carry overlay entries here: a count followed by that many
            // blocks keyed ovly_0, ovly_1 and so on. They are read into objects that are then
            // dropped, which moves the reader past them.
            if (this._fromXmlVer == 3)
            {
                int num4 = int.Parse(xr.ReadElementString("numOvlys"));
                for (int i = 0; i < num4; i++)
                {
                    new OverlayTraceDetails().FromXml("ovly_" + i.ToString(), xr, ci);
                }
            }
            // The legend flag is present from version 5.
            if (this._fromXmlVer >= 5)
            {
                this._showLegend = bool.Parse(xr.ReadElementString("showLegend"));
            }
        }
    }
}
