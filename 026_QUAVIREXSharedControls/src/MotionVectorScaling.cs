/*
 * Holds the settings for sizing and drawing motion vectors: an absolute scaling value or a
 * percentage of the image, plus color, units and which orientation to include. Changing any of the
 * three scaling settings, or calling ForceRescale, stamps LastChanged with the current time, which
 * gives holders a timestamp to compare. Color, units, orientation and the override flag leave that
 * timestamp unchanged. ToXml and FromXml store everything as a versioned MVScaling element, and
 * its child elements must be read back in the order they are written.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Globalization;

using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class MotionVectorScaling
    {
        /// <summary>
        /// Format version written by ToXml; FromXml rejects a stored version above it and reads
        /// fewer elements for lower ones.
        /// </summary>
        protected static int version = 5;

        public enum enMotionVectorValue { Displacement, Velocity }

        private bool _overrideRoiColors;
        private Color _mvColor = Color.Orange;
        private QUAVIREX.Common.enAmplitudeUnits _calcType;
        private enMotionVectorOrientation _incOrientation;
        private bool _absoluteScaling;
        /// <summary>
        /// These defaults of 5 and 20 take effect through the parameterless constructor; the others
        /// assign the values explicitly.
        /// </summary>
        private float _absoluteValue = 5.0f;
        private float _percentImage = 20.0f;
        private DateTime _lastChanged;

        public MotionVectorScaling(bool absScaling, float absValue, float pctImage)
        {
            _absoluteScaling = absScaling;
            _absoluteValue = absValue;
            _percentImage = pctImage;
            _lastChanged = DateTime.Now;
        }

        /// <summary>
        /// Sets up percentage-only scaling, turning absolute scaling off and resetting the absolute
        /// value to 5.
        /// </summary>
        public MotionVectorScaling(float pctImage)
        {
            _absoluteScaling = false;
            _absoluteValue = 5.0f;
            _percentImage = pctImage;
            _lastChanged = DateTime.Now;
        }

        public MotionVectorScaling()
        {
            _lastChanged = DateTime.Now;
        }

        /// <summary>
        /// Copies only the scaling fields and the timestamp; color, override flag, units and
        /// orientation get their field defaults (Orange, false and each enum's default value), not
        /// the source's values.
        /// </summary>
        public MotionVectorScaling(MotionVectorScaling mvs)
        {
            _absoluteScaling = mvs._absoluteScaling;
            _absoluteValue = mvs._absoluteValue;
            _percentImage = mvs._percentImage;
            // Taking the source timestamp instead of DateTime.Now gives the copy the same
            // LastChanged as the object it came from.
            _lastChanged = mvs._lastChanged;
        }

        public DateTime LastChanged => _lastChanged;

        /// <summary>
        /// Moves LastChanged forward without altering any setting, so a rescale can be signalled
        /// even when no scaling value differs.
        /// </summary>
        public void ForceRescale()
        {
            _lastChanged = DateTime.Now;
        }

        public bool OverrideRoiColors 
        { 
            get => _overrideRoiColors;
            set => _overrideRoiColors = value;  
        }

        public System.Drawing.Color VectorColor 
        { 
            get => _mvColor;
            set => _mvColor = value; 
        }

        public enAmplitudeUnits VectorUnits 
        { 
            get => _calcType;
            set => _calcType = value; 
        }

        public enMotionVectorOrientation VectorIncludedOrientation 
        { 
            get => _incOrientation;
            set => _incOrientation = value; 
        }

        public bool UseAbsoluteScaling
        {
            get => _absoluteScaling;
            set
            {
                // The timestamp moves only on an actual change, so assigning the current value
                // again leaves LastChanged as it was.
                if (_absoluteScaling != value)
                {
                    _absoluteScaling = value;
                    _lastChanged = DateTime.Now;
                }
            }
        }

        public float AbsoluteScalingValue
        {
            get => _absoluteValue;
            set
            {
                // Comparison is exact, so any differing float counts as a change; assigning NaN
                // counts every time because NaN never equals itself.
                if (_absoluteValue != value)
                {
                    _absoluteValue = value;
                    _lastChanged = DateTime.Now;
                }
            }
        }

        public float PercentImage
        {
            get => _percentImage;
            set
            {
                if (_percentImage != value)
                {
                    _percentImage = value;
                    _lastChanged = DateTime.Now;
                }
            }
        }

        public void ToXml(XmlTextWriter xw)
        {
            try
            {
                xw.WriteStartElement("MVScaling");
                xw.WriteElementString("version", version.ToString());
                // The culture name is stored because the float values below are formatted by
                // ToString with the current culture, and FromXml needs that culture to parse them.
                xw.WriteElementString("cultureName", CultureInfo.CurrentCulture.Name);
                xw.WriteElementString("absoluteScaling", _absoluteScaling.ToString());
                xw.WriteElementString("absoluteValue", _absoluteValue.ToString());
                xw.WriteElementString("percentImage", _percentImage.ToString());
                xw.WriteElementString("overrideRoiColors", _overrideRoiColors.ToString());
                DrawingTools.ColorToXml(_mvColor, "mvColor", xw);
                // Enums are stored as their integer values and cast back from integers when read.
                xw.WriteElementString("calcType", ((int)_calcType).ToString());
                xw.WriteElementString("incOrientation", ((int)_incOrientation).ToString());
                xw.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new Exception("Exception in MotionVectorScaling.ToXml: ", e);
            }
        }
        public void FromXml(XmlTextReader xr)
        {
            try
            {
                // IsStartElement moves to the next content node and checks its name, so a missing
                // or differently named element fails here.
                if (!xr.IsStartElement("MVScaling"))
                    throw new Exception("MVScaling StartElement not found");

                xr.ReadStartElement("MVScaling");
                int readVer = int.Parse(xr.ReadElementString("version"));
                // Lower versions are accepted; only a version newer than this class is refused.
                if (readVer > version)
                    throw new Exception("Invalid MotionVectorScaling version");

                // Parsing uses the writer's culture, so "5,5" written under a comma-decimal
                // culture reads back as 5.5 even where the current culture uses a period. An
                // unknown name makes the CultureInfo constructor throw, and the catch below wraps
                // that exception.
                CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                string cultureName = xr.ReadElementString("cultureName");
                if (cultureName != culture.Name)
                    culture = new CultureInfo(cultureName);

                _absoluteScaling = bool.Parse(xr.ReadElementString("absoluteScaling"));
                _absoluteValue = float.Parse(xr.ReadElementString("absoluteValue"), NumberStyles.Any, culture);
                _percentImage = float.Parse(xr.ReadElementString("percentImage"), NumberStyles.Any, culture);
                // Elements are read only for the versions that contain them; a version 1 element
                // holds just the three scaling values, and the fields it lacks keep their current
                // values.
                if (readVer >= 2)
                {
                    _overrideRoiColors = bool.Parse(xr.ReadElementString("overrideRoiColors"));
                    _mvColor = DrawingTools.ColorFromXml("mvColor", xr);

                    // Versions 2 and 3 carry an arrowheads element, which is read and discarded so
                    // the reader moves past it.
                    if (readVer < 4)
                        bool.Parse(xr.ReadElementString("arrowheads"));
                }
                if (readVer >= 3)
                    _calcType = (enAmplitudeUnits)int.Parse(xr.ReadElementString("calcType"));
                if (readVer >= 5)
                {
                    _incOrientation = (enMotionVectorOrientation)int.Parse(xr.ReadElementString("incOrientation"));
                }
                // Consumes the MVScaling end tag, leaving the reader just after this element for
                // the caller.
                xr.ReadEndElement();
            }
            catch (Exception e)
            {
                // Any failure, such as a parse error or an element name mismatch, is rethrown with
                // the original as the inner exception.
                throw new Exception("Exception in MotionVectorScaling.FromXml: ", e);
            }
        }
    }
}
