using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace LorraRex
{
    //NOTE: this class should be owned by the main camview process -- not the vl_service...
    //we keep the VL-60 threshold level values here for persistence
    //if there is no analysis enabled for a given channel, we expect the settings
    //to remain unchanged, so the new settings can be loaded when a given
    //csv file is selected at a later date...
    public class AnalysisSettings
    {
        #region Constructors

        /// <summary>
        /// Defaults: full threshold range, setBy Unknown, frame ranges at -1, grid off with no
        /// anchor and empty size.
        /// </summary>
        public AnalysisSettings()
        {
            _threshold_low = ThresholdMapping.THRESHOLD_MIN;
            _threshold_high = ThresholdMapping.THRESHOLD_MAX;
            _threshold_setBy = ThresholdSetMode.Unknown;

            //amplification startFrame/endFrame defaults
            _amplifyStartFrame = -1;
            _amplifyEndFrame = -1;

            //exportFrame start/end defaults
            _exportStartFrame = -1;
            _exportEndFrame = -1;

            //grid defaults
            _gridEnabled = false;
            _gridColor = Color.Red;
            _gridAnchor = null;
            _gridSize = SizeF.Empty;
        }

        /// <summary>
        /// Member-wise copy; all fields are value types, so the copy shares no state with src and
        /// subscribers to SettingsChanged are not carried over.
        /// </summary>
        public AnalysisSettings(AnalysisSettings src)
        {
            _threshold_low = src._threshold_low;
            _threshold_high = src._threshold_high;
            _threshold_setBy = src._threshold_setBy;

            //amplification frames
            _amplifyStartFrame = src._amplifyStartFrame;
            _amplifyEndFrame = src._amplifyEndFrame;

            //export frames
            _exportStartFrame = src._exportStartFrame;
            _exportEndFrame = src._exportEndFrame;

            //grid settings
            _gridEnabled = src._gridEnabled;
            _gridColor= src._gridColor;
            _gridAnchor = src._gridAnchor;
            _gridSize = src._gridSize;
        }

        #endregion

        #region Public Events

        public delegate void SettingsChangedHandler(object sender);

        public event SettingsChangedHandler SettingsChanged;

        #endregion

        #region Public Properties

        //VL thresholds
        public int Threshold_Low
        {
            get { return _threshold_low; }
            set
            {
                _threshold_low = value;
            }
        }

        public int Threshold_High
        {
            get { return _threshold_high; }
            set
            {
                _threshold_high = value;
            }
        }
        public ThresholdSetMode Threshold_SetBy
        {
            get { return _threshold_setBy; }
            set
            {
                _threshold_setBy = value;
            }
        }


        //amplification start/end time stamps
        public int AmplifyStartFrame
        {
            get { return _amplifyStartFrame; }
            set
            {
                _amplifyStartFrame = value;
            }
        }

        public int AmplifyEndFrame
        {
            get { return _amplifyEndFrame; }
            set
            {
                _amplifyEndFrame = value;
            }
        }


        //export recording start/end timestamps
        public int ExportStartFrame
        {
            get { return _exportStartFrame; }
            set
            {
                _exportStartFrame = value;
            }
        }

        public int ExportEndFrame
        {
            get { return _exportEndFrame; }
            set
            {
                _exportEndFrame = value;
            }
        }


        //grid settings
        public bool GridEnabled
        {
            get { return _gridEnabled; }
            set { _gridEnabled = value; }
        }

        public Color GridColor
        {
            get { return _gridColor; }
            set { _gridColor = value; }
        }

        //will be null unless the user sets the anchor
        public PointF? GridAnchor
        {
            get { return _gridAnchor; }
            set { _gridAnchor = value; }
        }

        public SizeF GridSize
        {
            get { return _gridSize; }
            set { _gridSize = value; }
        }

        #endregion

        #region Public  Methods

        public string GetSettingsXML()
        {
            StringBuilder sb = new StringBuilder();

            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter tw = new XmlTextWriter(sw))
            {
                SettingsToXml(tw);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Throws on null or empty input; SettingsChanged fires only after the whole blob parsed
        /// without error.
        /// </summary>
        public void SetSettingsXml(string blob)
        {
            if ((blob == null) || (blob.Length <= 0))
            {
                throw new Exception("AnalysisSettings.SetSettingsXml - Invalid blob specified");
            }

            using (StringReader sr = new StringReader(blob))
            using (XmlTextReader tr = new XmlTextReader(sr))
            {
                // DTDs and external entities are refused so a settings blob cannot pull in outside
                // content while being parsed.
                tr.DtdProcessing = DtdProcessing.Prohibit;
                tr.XmlResolver = null;
                SettingsFromXml(tr);
            }

            //inform everyone that settings have been updated/changed...
            if (SettingsChanged != null)
            {
                //this method is called from a background thread, so the event
                //handler methods must UI update callbacks must to switch to the main thread
                SettingsChanged.Invoke(this);
            }
        }

        /// <summary>
        /// Writes one AnalysisSettings element; the caller owns the writer and any document
        /// start/end.
        /// </summary>
        public void SettingsToXml(XmlTextWriter xw)
        {
            //make sure our version number as-saved in the file is updated
            try
            {
                xw.WriteStartElement("AnalysisSettings");

                // Bump this version whenever an element is added, and add a matching readVersion
                // gate in SettingsFromXml.
                xw.WriteElementString("version", version.ToString());
                // Written so the reader can parse culture-formatted grid values with the writer's
                // culture, not the reader's.
                xw.WriteElementString("cultureName", CultureInfo.CurrentCulture.Name);

                //threshold settings
                xw.WriteElementString("threshold_low", _threshold_low.ToString());
                xw.WriteElementString("threshold_high", _threshold_high.ToString());
                // Stored as the enum's integer value, so renumbering ThresholdSetMode changes the
                // meaning of saved files.
                xw.WriteElementString("threshold_setBy", ((int)_threshold_setBy).ToString());

                //amplification start/end frames
                xw.WriteElementString("amplifyStart", _amplifyStartFrame.ToString());
                xw.WriteElementString("amplifyEnd", _amplifyEndFrame.ToString());

                //export start/end frames
                xw.WriteElementString("exportStart", _exportStartFrame.ToString());
                xw.WriteElementString("exportEnd", _exportEndFrame.ToString());

                //add grid settings since version 4
                xw.WriteElementString("gridEnabled", _gridEnabled.ToString());
                XmlHelpers.ColorToXml(_gridColor, "gridColor", xw);
                XmlHelpers.PointFNullToXml(_gridAnchor, "gridAnchor", xw);
                XmlHelpers.SizeFToXml(_gridSize, "gridSize", xw);

                xw.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new Exception("Exception in AnalysisSettings.SettingsToXml: ", ex);
            }
        }

        /// <summary>
        /// Expects the reader positioned before the AnalysisSettings element; any parse or order
        /// failure is rethrown wrapped, and fields read before the failure stay changed.
        /// </summary>
        public void SettingsFromXml(XmlTextReader xr)
        {
            try
            {
                //initialize before we start reading...
                xr.Read();

                if (!xr.IsStartElement("AnalysisSettings"))
                {
                    throw new Exception("AnalysisSettings StartElement not found");
                }

                xr.ReadStartElement("AnalysisSettings");
                // The version element must come first; every later read is gated on it, so a file
                // written by a newer build is rejected here rather than misread field by field.
                int readVersion = int.Parse(xr.ReadElementString("version"));

                //fail if this version is more than supported
                if (readVersion > version)
                {
                    throw new Exception("Invalid AnalysisSettings version");
                }

                //check for culture settings
                CultureInfo ciDisk = (CultureInfo)CultureInfo.CurrentCulture.Clone(); //assume we're loading our own settings
                string cultureName = xr.ReadElementString("cultureName");
                if (cultureName != ciDisk.Name)
                {
                    ciDisk = new CultureInfo(cultureName);
                }

                //properties
                _threshold_low = int.Parse(xr.ReadElementString("threshold_low"));
                _threshold_high = int.Parse(xr.ReadElementString("threshold_high"));
                // Version 1 and 2 files carry no setBy element, so it falls back to Unknown
                // instead of keeping whatever value was in memory.
                if(readVersion >= 3)
                {
                    _threshold_setBy = (ThresholdSetMode)(int.Parse(xr.ReadElementString("threshold_setBy")));
                }
                else
                {
                    _threshold_setBy = ThresholdSetMode.Unknown;
                }

                //check for new item(s) in the save format
                if(readVersion >= 2)
                {
                    //amplification frames
                    _amplifyStartFrame = int.Parse(xr.ReadElementString("amplifyStart"));
                    _amplifyEndFrame = int.Parse(xr.ReadElementString("amplifyEnd"));

                    //export frames
                    _exportStartFrame = int.Parse(xr.ReadElementString("exportStart"));
                    _exportEndFrame = int.Parse(xr.ReadElementString("exportEnd"));
                }

                //check for new item(s) in the save format
                if (readVersion >= 4)
                {
                    //grid settings
                    _gridEnabled = Boolean.Parse(xr.ReadElementString("gridEnabled"));
                    _gridColor = XmlHelpers.ColorFromXml("gridColor", xr);
                    _gridAnchor = XmlHelpers.PointFNullFromXml("gridAnchor", xr, ciDisk);
                    _gridSize = XmlHelpers.SizeFFromXml("gridSize", xr, ciDisk); 
                }

                // ReadElementString reads in strict order, so element order here must match
                // SettingsToXml exactly or the load throws.
                xr.ReadEndElement();
            }
            catch (Exception ex)
            {
                throw new Exception("Exception in AnalysisSettings.SettingsFromXml: ", ex);
            }
        }

        #endregion

        #region Private Data

        //thresholds
        private int _threshold_low;
        private int _threshold_high;
        private ThresholdSetMode _threshold_setBy;

        //start/end timestamps for amplification
        private int _amplifyStartFrame;
        private int _amplifyEndFrame;

        //start/end timestamps for export recording
        private int _exportStartFrame;
        private int _exportEndFrame;

        //grid settings
        private bool _gridEnabled;
        private Color _gridColor;
        private PointF? _gridAnchor;
        private SizeF _gridSize;

        #endregion

        #region Protected Data

        /// <summary>
        /// Current save-format version; a file with a higher number is refused on load.
        /// </summary>
        protected static int version = 4;

        #endregion
    }
}
