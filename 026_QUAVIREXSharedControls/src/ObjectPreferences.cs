/*
 * Holds one process-wide set of default annotation settings (font, sizes, colors, fill opacity,
 * line width, arrows, shadow, highlight, window positions and grid font). It saves them to, and
 * loads them from, an XML file in the user's isolated storage for the assembly. GetInstance
 * creates the single instance, Instance reads it afterwards, and Release drops it. Setters tell
 * listeners through AnnotationPreferencesChanged so they can refresh. Save and Load run through
 * ToXml/FromXml, which wrap CoreToXml and CoreFromXml; those two must handle the same elements in
 * the same order, and CoreFromXml also accepts older layouts chosen by the stored version number.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;

using LorraRex;
using QUAVIREX.Common;

using QUAVIREX.Shared.Controls.Properties;
namespace QUAVIREX.Shared.Controls
{ 
  /// <summary>
  /// This is a settings class that tracks the defaults for various properties of annotations and annotation dialogs.
  /// It is a singleton class and should be loaded at application startup.
  /// </summary>
  [Serializable]
  public class ObjectPreferences
  {
    /// <summary>
    /// Creates the shared instance on the first call only; later calls return that same object and
    /// ignore their arguments. So the logger, application id and shared settings passed first
    /// decide the settings file name and the "MS" font override. Call it at startup before anything
    /// reads Instance.
    /// </summary>
    public static ObjectPreferences GetInstance(QUAVIREX_log logger, string appID, AppSettingsShared appSettingsShared)
    {
      if (_instance == null)
      {
        _instance = new ObjectPreferences(logger, appID, appSettingsShared);
      }
      
      return _instance;
    }
    
    /// <summary>
    /// Returns null until GetInstance has run, and again after Release.
    /// </summary>
    public static ObjectPreferences Instance
    {
      get { return _instance; }
    }

    /// <summary>
    /// Only drops the static reference. Code already holding the old instance keeps it, along with
    /// that instance's event subscribers. The next GetInstance builds a fresh instance with field
    /// defaults, not loaded values, until Load is called on it.
    /// </summary>
    public static void Release()
    {
      if(_instance != null)
      {
        _instance = null;
      }
    }
    protected QUAVIREX_log _logger;
    protected string _appId;
    protected AppSettingsShared _appSettingsShared;

    /// <summary>
    /// Format version written by CoreToXml. CoreFromXml rejects files with a higher number and uses
    /// lower numbers to pick older element layouts, so raising it goes together with a new version
    /// branch there.
    /// </summary>
    protected int _version = 9;

    /// <summary>
    /// Replaced in the constructor by a name built from the application id.
    /// </summary>
    protected string _filename			                  = "quavirex_objectPrefs.cfg";

    protected bool _trackDefaults                         = true;
    protected string	_defFontFamily			              = Resources.Annotation_DefaultFontFamily;
    /// <summary>
    /// Starts at the enum's zero value, FontStyle.Regular, until FactoryDefaults or a load sets it;
    /// the same holds for the grid font style below.
    /// </summary>
    protected FontStyle _defFontStyle;
    protected float _defFontImageHeightFract              = 0.05f;

    protected float	_defScreenWidth                     = 100f;
	  protected float	_defScreenHeight                    = 100f;
    protected Color _defLineColor                          = Color.Red;
    protected Color _defFillColor                         = Color.Blue;
    protected int _defAlphaFill                           = 255; // transparent = 0; opaque = 255;
    protected float	_defLineWidthImage                    = 1f;
    protected bool	_defArrowStart = false;
    protected bool	_defArrowEnd = false;
    protected bool	_defShowShadow = false;
    protected Color _defShadowColor                       = Color.Black;
    protected float	_defShadowOffset                      = 1f;
    protected bool	_defShowHighlight = false;
    protected Color _defHighlightColor                    = Color.White;
    protected float	_defHighlightOffset                   = 1f;
    protected bool	_defShowLine                          = true;
    protected bool  _defShowFill                          = false;
    protected bool  _defFixAspectRatio                    = true;

    /// <summary>
    /// Empty point and empty size mean no position or size has been stored yet; FactoryDefaults
    /// puts them back to empty.
    /// </summary>
    protected Point _dlgLocation                          = Point.Empty;
    protected Point _pupLocation                          = Point.Empty;
    protected Size _textDlgSize                           = Size.Empty;

    protected QUAVIREX.Common.AmpDisplayUnit _defMeasDistUnitImperial;
    protected QUAVIREX.Common.AmpDisplayUnit _defMeasDistUnitMetric;

    protected string _defGridFontFamily = Resources.Annotation_DefaultFontFamily;
    protected FontStyle _defGridFontStyle;
    protected float _defGridFontImageHeightFract = 0.03f;

    protected bool _defHighlightRoi                       = false;

    private ObjectPreferences(QUAVIREX_log logger, string appId, AppSettingsShared appSettingsShared)
    {
      _logger = logger;
      _appId = appId;
      _appSettingsShared = appSettingsShared;
      if (_appId != null)
      {
        // For the "MS" id the property setters change font family and size fraction. No listener
        // can be subscribed before the constructor returns, so no change event reaches anyone
        // here.
        if (_appId == "MS")
        {
          DefaultFontFamily = "Segoe UI";
          DefaultFontImageHeightFract = 0.1F;
        }
      }
      // Each application id gets its own settings file. A null id gives
      // "quavirex__objectPrefs.cfg".
      _filename = "quavirex_" + _appId + "_objectPrefs.cfg";
    }

    public AppSettingsShared SharedSettings
    {
      get { return _appSettingsShared; }
      // Raises the change event on every assignment, even when the same object is assigned again.
      set
      {
        _appSettingsShared = value;
        AnnotationPreferencesChanged?.Invoke(this);
      }
    }
    public string Filename
    {
      get { return _filename; }
    }

    public bool TrackDefaults
    {
      get { return _trackDefaults; }
      set 
      {                                                 
        // Comparing first means assigning the current value raises no event; most setters below
        // follow this pattern.
        if (_trackDefaults != value)
        {
          _trackDefaults = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }
    
    [Description("The default font to be used for creation of new annotations.")]
    public string DefaultFontFamily
    {
      get { return _defFontFamily; }
      set
      {
        if (_defFontFamily != value)
        {
          _defFontFamily = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default font style to be used for creation of new annotations.")]
    public FontStyle DefaultFontStyle
    {
      get { return _defFontStyle; }
      set
      {
        if (_defFontStyle != value)
        {
          _defFontStyle = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default font size as a fraction of the height of the current image.")]
    public float DefaultFontImageHeightFract
    {
      get { return _defFontImageHeightFract; }
      set
      {
        if (_defFontImageHeightFract != value)
        {
          _defFontImageHeightFract = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }
    
    [Description("The default screen coordinate width of an annotation.")]
    public float DefaultScreenWidth
    {
      get { return _defScreenWidth; }
      set 
      {  
        if (_defScreenWidth != value)
        {
          _defScreenWidth = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default screen coordinate height of an annotation.")]
    public float DefaultScreenHeight
    {
      get { return _defScreenHeight; }
      set
      {
        if (_defScreenHeight != value)
        {
          _defScreenHeight = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default color to be used for lines and borders of new annotations.")]
    public Color DefaultLineColor
    {
      get { return _defLineColor; }
      set
      {
        if (_defLineColor != value)
        {
          _defLineColor = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default color used to fill annotations.")]
    public Color DefaultFillColor
    {
      get { return _defFillColor; }
      set
      {
        if (_defFillColor != value)
        {
          _defFillColor = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("How opaque or transparent the fill color is. 0 is transparent, 100 is opaque")]
    [Category("Appearance")]
    public int DefaultFillOpacity
    {
      get
      {
        // Converts the stored 0–255 alpha to a 0–100 percent, adding 0.5 before truncating so the
        // result rounds: alpha 255 gives 100.5, clamped to 100; alpha 128 gives 50.7, returned as
        // 50.
        float opac = 0.5f + (100f * _defAlphaFill / 255f);
        if (opac > 100)
          opac = 100f;
        if (opac < 0)
          opac = 0f;
        return (int)opac;
      }
      set
      {
        // Scales 0–100 back to 0–255 and truncates: 50 gives 127.5, stored as 127, which reads
        // back as 50. Inputs such as 150 (382) or -10 (-25) clamp to 255 or 0.
        int op = (int)(value * 255f / 100f);
        if (op > 255)
          op = 255;
        if (op < 0)
          op = 0;
        _defAlphaFill = op;
      }
    }

    [Description("The default width for lines used for drawing annotations.")]
    public float DefaultLineWidthImage
    {
      get { return _defLineWidthImage; }
      set
      {
        if (_defLineWidthImage != value)
        {
          _defLineWidthImage = value;
          // The clamp runs after the change check, so any value below 0.1, such as 0 or -2, is
          // stored as 0.1. Setting 0.05 while already at 0.1 still raises the event, because 0.05
          // differed from the old value.
          if (_defLineWidthImage < 0.1F)
            _defLineWidthImage = 0.1F;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default  setting for display of an arrow at the start of line annotations.")]
    public bool DefaultArrowStart
    {
      get { return _defArrowStart; }
      set 
      {  
        if (_defArrowStart != value)
        {
          _defArrowStart = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default  setting for display of an arrow at the end of line annotations.")]
    public bool DefaultArrowEnd
    {
      get { return _defArrowEnd; }
      set 
      {  
        if (_defArrowEnd != value)
        {
          _defArrowEnd = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default value for the ShowShadow flag for creation of new annotations.")]
    public bool DefaultShowShadow
    {
      get { return _defShowShadow; }
      set 
      {  
        if (_defShowShadow != value)
        {
          _defShowShadow = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default shadow color to be used for creation of new annotations.")]
    public Color DefaultShadowColor
    {
      get { return _defShadowColor; }
      set
      {
        if (_defShadowColor != value)
        {
          _defShadowColor = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default shadow offset for new annotation creation.")]
    public float DefaultShadowOffset
    {
      get { return _defShadowOffset; }
      set 
      {  
        if (_defShadowOffset != value)
        {
          _defShadowOffset = value;
          // Negative offsets are stored as 0, so -3 becomes 0.
          if (_defShadowOffset < 0)
            _defShadowOffset = 0;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default value for the ShowHighlight flag for creation of new annotations.")]
    public bool DefaultShowHighlight
    {
      get { return _defShowHighlight; }
      set 
      {  
        if (_defShowHighlight != value)
        {
          _defShowHighlight = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default highlight color to be used for creation of new annotations.")]
    public Color DefaultHighlightColor
    {
      get { return _defHighlightColor; }
      set
      {
        if (_defHighlightColor != value)
        {
          _defHighlightColor = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default highlight offset for new annotation creation.")]
    public float DefaultHighlightOffset
    {
      get { return _defHighlightOffset; }
      set 
      {  
        if (_defHighlightOffset != value)
        {
          _defHighlightOffset = value;
          // Same lower bound of 0 as DefaultShadowOffset.
          if (_defHighlightOffset < 0)
            _defHighlightOffset = 0;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    public bool DefaultShowLine
    {
      get { return _defShowLine; }
      set 
      {  
        if (_defShowLine != value)
        {
          _defShowLine = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    public bool DefaultShowFill
    {
      get { return _defShowFill; }
      set 
      {  
        if (_defShowFill != value)
        {
          _defShowFill = value;
        }
        // This notification sits outside the change check, so it fires on every assignment,
        // including one that keeps the current value.
        if (AnnotationPreferencesChanged != null)
        {
          AnnotationPreferencesChanged(this);
        }
      }
    }

    public bool DefaultFixAspectRatio
    {
      get { return _defFixAspectRatio; }
      set
      {
        if (_defFixAspectRatio != value)
        {
          _defFixAspectRatio = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    /// <summary>
    /// Browsable(false) hides it from a PropertyGrid and EditorBrowsable Never hides it from code
    /// completion; it holds a window position, not an annotation default.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public Point DialogLocation
    {
      get { return _dlgLocation; }
      set
      {
        if (_dlgLocation != value)
        {
          _dlgLocation = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public Point PopupLocation
    {
      get { return _pupLocation; }
      set
      {
        if (_pupLocation != value)
        {
          _pupLocation = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public Size TextDialogSize
    {
      get { return _textDlgSize; }
      set
      {
        if (_textDlgSize != value)
        {
          _textDlgSize = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }
    public AmpDisplayUnit MeasAnnotDistUnitImperial
    {
      get
      {

          return _defMeasDistUnitImperial;
      }
      set
      {
          if (_defMeasDistUnitImperial != value)
          {
              _defMeasDistUnitImperial = value;
              if (AnnotationPreferencesChanged != null)
              {
                  AnnotationPreferencesChanged(this);
              }
          }
      }
    }
    public AmpDisplayUnit MeasAnnotDistUnitMetric
    {
      get
      {

          return _defMeasDistUnitMetric;
      }
      set
      {
          if (_defMeasDistUnitMetric != value)
          {
              _defMeasDistUnitMetric = value;
              if (AnnotationPreferencesChanged != null)
              {
                  AnnotationPreferencesChanged(this);
              }
          }
      }
    }

    [Description("The default font to be used for creation of new scaled gridannotations.")]
    public string DefaultGridFontFamily
    {
      get { return _defGridFontFamily; }
      set
      {
        if (_defGridFontFamily != value)
        {
          _defGridFontFamily = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default font style to be used for creation of new scaled grid annotations.")]
    public FontStyle DefaultGridFontStyle
    {
      get { return _defGridFontStyle; }
      set
      {
        if (_defGridFontStyle != value)
        {
          _defGridFontStyle = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    [Description("The default font size for a scaled grid as a fraction of the height of the current image.")]
    public float DefaultGridFontImageHeightFract
    {
      get { return _defGridFontImageHeightFract; }
      set
      {
        if (_defGridFontImageHeightFract != value)
        {
          _defGridFontImageHeightFract = value;
          if (AnnotationPreferencesChanged != null)
          {
            AnnotationPreferencesChanged(this);
          }
        }
      }
    }

    public bool DefaultHighlightRoi
    {
      get { return _defHighlightRoi; }
      set
      {
        if (_defHighlightRoi != value)
        {
          _defHighlightRoi = value;
          AnnotationPreferencesChanged?.Invoke(this);
        }
      }
    }
    /// <summary>
    /// Wraps the core elements in an ObjectPreferences element; being virtual, a derived class can
    /// write its own wrapper. Any writer failure is rethrown as one exception with the cause as
    /// InnerException.
    /// </summary>
    public virtual void ToXml(XmlTextWriter xw)
    {
      try
      {
        xw.WriteStartElement("ObjectPreferences");
        CoreToXml(xw);
        xw.WriteEndElement();
      }
      catch (Exception ex)
      {
        throw new Exception("ObjectPreferences serialize exception", ex);
      }
    }

    /// <summary>
    /// Assigns the fields directly, so setter clamps and per-property events are skipped. It then
    /// raises AnnotationPreferencesChanged once, so listeners refresh a single time. Nothing is
    /// written to the file; call Save to persist the reset.
    /// </summary>
    public void FactoryDefaults()
    {
      _trackDefaults                  = true;
      _defFontFamily                  = Resources.Annotation_DefaultFontFamily;
      _defFontStyle                   = FontStyle.Regular;
      _defFontImageHeightFract        = 0.05f;

      _defScreenWidth                 = 100f;
      _defScreenHeight                = 100f;
      _defLineColor                    = Color.Red;
      _defFillColor                   = Color.Blue;
      _defAlphaFill                   = 255;
      _defLineWidthImage              = 1f;
      _defArrowStart                  = false;
      _defArrowEnd                    = false;
      _defShowShadow                  = false;
      _defShadowColor                 = Color.Black;
      _defShadowOffset                = 1f;
      _defShowHighlight               = false;
      _defHighlightColor              = Color.White;
      _defHighlightOffset             = 1f;
      _defShowLine                    = true;
      _defShowFill                    = false;
      _defFixAspectRatio              = true;
      _dlgLocation                    = Point.Empty;
      _pupLocation                    = Point.Empty;
      _textDlgSize                    = Size.Empty;

      _defGridFontFamily              = Resources.Annotation_DefaultFontFamily;
      _defGridFontStyle               = FontStyle.Regular;
      _defGridFontImageHeightFract    = 0.05f;

      if (AnnotationPreferencesChanged != null)
      {
        AnnotationPreferencesChanged(this);
      }
    }

    /// <summary>
    /// Writes one element per setting in a fixed order. CoreFromXml reads them back with
    /// ReadElementString, which accepts only the next element by name. Adding, dropping or moving
    /// an element here therefore needs the same change there, plus a version bump.
    /// </summary>
    protected void CoreToXml(XmlTextWriter xw)
    {
      // version of config file
      xw.WriteElementString("version", _version.ToString());
      // current culture
      xw.WriteElementString("cultureName", CultureInfo.CurrentCulture.Name);

      // track defaults
      xw.WriteElementString("trackDefaults", _trackDefaults.ToString());
      // annotation font
      xw.WriteElementString("defFontFamily", _defFontFamily);
      // Font style is stored as its integer flags value; for example, Bold|Italic writes 3.
      xw.WriteElementString("defFontStyle", ((int)_defFontStyle).ToString());
      // Floats are formatted with the current culture, so a comma-decimal culture writes "0,05".
      // The cultureName element written above lets CoreFromXml parse with that same culture.
      xw.WriteElementString("defFontImageHeightFract", _defFontImageHeightFract.ToString());

      xw.WriteElementString("defScreenWidth", _defScreenWidth.ToString());
      xw.WriteElementString("defScreenHeight", _defScreenHeight.ToString());

      //annotation colors
      DrawingTools.ColorToXml(_defLineColor, "defLineColor", xw);
      DrawingTools.ColorToXml(_defFillColor, "defFillColor", xw);
      // Raw alpha from 0 to 255, not the 0–100 percent exposed by DefaultFillOpacity.
      xw.WriteElementString("defAlphaFill", _defAlphaFill.ToString());
      // The element name is defLineWidth; CoreFromXml reads the same name.
      xw.WriteElementString("defLineWidth", _defLineWidthImage.ToString());
      xw.WriteElementString("defArrowStart", _defArrowStart.ToString());
      xw.WriteElementString("defArrowEnd", _defArrowEnd.ToString());
      xw.WriteElementString("defShowShadow", _defShowShadow.ToString());
      DrawingTools.ColorToXml(_defShadowColor, "defShadowColor", xw);
      xw.WriteElementString("defShadowOffset", _defShadowOffset.ToString());
      xw.WriteElementString("defShowHighlight", _defShowHighlight.ToString());
      DrawingTools.ColorToXml(_defHighlightColor, "defHighlightColor", xw);
      xw.WriteElementString("defHighlightOffset", _defHighlightOffset.ToString());
      xw.WriteElementString("defShowLine", _defShowLine.ToString());
      xw.WriteElementString("defShowFill", _defShowFill.ToString());
      xw.WriteElementString("defFixAspectRatio", _defFixAspectRatio.ToString());

      // grid annotation font
      xw.WriteElementString("defGridFontFamily", _defGridFontFamily);
      xw.WriteElementString("defGridFontStyle", ((int)_defGridFontStyle).ToString());
      xw.WriteElementString("defGridFontImageHeightFract", _defGridFontImageHeightFract.ToString());

      // DialogLocation
      DrawingTools.PointFToXml(_dlgLocation, "dlgLocation", xw);
      // AnalysResultsDialogLocation
      DrawingTools.PointFToXml(_pupLocation, "pupLocation", xw);
      // Text dialog size is the last element written; CoreFromXml reads it only for files of
      // version 7 or later.
      DrawingTools.SizeToXml(_textDlgSize, "textDlgSize", xw);
    }

    /// <summary>
    /// Expects the reader to be positioned at the ObjectPreferences start element. Errors such as a
    /// newer file version, a missing element or an unknown culture name come back as one exception
    /// with the cause inside. Fields read before the failure keep their new values.
    /// </summary>
    public void FromXml(XmlTextReader xr)
    {
      try
      {
        xr.ReadStartElement("ObjectPreferences");
        CoreFromXml(xr);
        xr.ReadEndElement();
      }
      catch (Exception ex)
      {
        throw new Exception("ObjectPreferences deserialize exception", ex);
      }
    }

    protected void CoreFromXml(XmlTextReader xr)
    {
      // The version must be the first element, because every later branch depends on it.
      int ver = int.Parse(xr.ReadElementString("version"));
      if (ver > _version)
        throw new Exception("Invalid ObjectPreferences version");

      // Starts from a clone of the current culture and switches to the culture named in the file
      // only when the names differ. An unknown name makes the CultureInfo constructor throw.
      CultureInfo prefCI = (CultureInfo)CultureInfo.CurrentCulture.Clone();
      string strCultureName = xr.ReadElementString("cultureName");
      if (strCultureName != prefCI.Name)
      {
        prefCI = new CultureInfo(strCultureName);
      }

      // bool.Parse accepts the "True"/"False" text written by bool.ToString.
      _trackDefaults = bool.Parse(xr.ReadElementString("trackDefaults"));  
      
      if (ver < 3)
      {
        // Before version 3 a whole font element was stored. It is parsed only to move the reader
        // past it, and the result is dropped, so font family and style keep their current values.
        DrawingTools.FontFromXml("defFont", xr, prefCI);
      }
      else
      {
        _defFontFamily = xr.ReadElementString("defFontFamily");
        _defFontStyle = (FontStyle)int.Parse(xr.ReadElementString("defFontStyle"));
        if (ver < 4)
        {
          // Version 3 stored a size with no matching field. It is read and discarded, leaving the
          // height fraction as it was.
          float.Parse(xr.ReadElementString("defFontImageSize"), NumberStyles.Any, prefCI);
        }
        else
        {
          _defFontImageHeightFract = float.Parse(xr.ReadElementString("defFontImageHeightFract"), NumberStyles.Any, prefCI);
        }
      }
      _defScreenWidth = float.Parse(xr.ReadElementString("defScreenWidth"), NumberStyles.Any, prefCI);
      _defScreenHeight = float.Parse(xr.ReadElementString("defScreenHeight"), NumberStyles.Any, prefCI);
      _defLineColor = DrawingTools.ColorFromXml("defLineColor", xr);
      if (ver < 2)  // for backwards compatibility
        DrawingTools.ColorFromXml("defTextColor", xr); // handled but ignored

      _defFillColor = DrawingTools.ColorFromXml("defFillColor", xr);
      // Read raw, without the 0–255 clamp that the DefaultFillOpacity setter applies; likewise the
      // offsets and line width below skip their setter limits.
      _defAlphaFill = int.Parse(xr.ReadElementString("defAlphaFill"));
      _defLineWidthImage = float.Parse(xr.ReadElementString("defLineWidth"), NumberStyles.Any, prefCI);
      _defArrowStart = bool.Parse(xr.ReadElementString("defArrowStart"));
      _defArrowEnd = bool.Parse(xr.ReadElementString("defArrowEnd"));

      _defShowShadow = bool.Parse(xr.ReadElementString("defShowShadow"));
      _defShadowColor = DrawingTools.ColorFromXml("defShadowColor", xr);
      _defShadowOffset = float.Parse(xr.ReadElementString("defShadowOffset"), NumberStyles.Any, prefCI);
      _defShowHighlight = bool.Parse(xr.ReadElementString("defShowHighlight"));
      _defHighlightColor = DrawingTools.ColorFromXml("defHighlightColor", xr);
      _defHighlightOffset = float.Parse(xr.ReadElementString("defHighlightOffset"), NumberStyles.Any, prefCI);
      _defShowLine = bool.Parse(xr.ReadElementString("defShowLine"));
      _defShowFill = bool.Parse(xr.ReadElementString("defShowFill"));

      _defFixAspectRatio = bool.Parse(xr.ReadElementString("defFixAspectRatio"));

      // Version 9 writes the grid annotation font here, before the dialog location.
      if (ver >= 9)
      {
        _defGridFontFamily = xr.ReadElementString("defGridFontFamily");
        _defGridFontStyle = (FontStyle)int.Parse(xr.ReadElementString("defGridFontStyle"));
        // For files older than version 9, the grid font fields keep their current values here;
        // version 8 sets two of them further down.
        _defGridFontImageHeightFract = float.Parse(xr.ReadElementString("defGridFontImageHeightFract"), NumberStyles.Any, prefCI);
      }

      if (ver < 2) // for backwards compatibility
        xr.ReadElementString("defFrameMargin"); // handled but ignored

      _dlgLocation = DrawingTools.PointFromXml("dlgLocation", xr);
      if (ver >= 6) // reads analys results location for newer versions kept _pupLocation default if pre v6
      {
        _pupLocation = DrawingTools.PointFromXml("pupLocation", xr);
      }
      // Files before version 7 leave the text dialog size as it was.
      if (ver >= 7)
        _textDlgSize = DrawingTools.SizeFromXml("textDlgSize", xr);

      // Version 8 stored the grid font after the text dialog size, with a defGridFontSize that is
      // read and dropped.
      if (ver == 8)
      {
        // From version 8 only family and style are kept, so the grid height fraction stays at its
        // current value.
        _defGridFontFamily = xr.ReadElementString("defGridFontFamily");
        _defGridFontStyle = (FontStyle)int.Parse(xr.ReadElementString("defGridFontStyle"));
        // handled but ignored
        xr.ReadElementString("defGridFontSize");
      }
    }

    /// <summary>
    /// Creates or overwrites the named file in the user's isolated store for this assembly, then
    /// writes the XML. Any failure, from opening the store to serialization, is caught and reported
    /// only as a false return.
    /// </summary>
    public bool Save()
    {
      try
      {
        IsolatedStorageFile isoStoreFile = IsolatedStorageFile.GetUserStoreForAssembly();
        using (IsolatedStorageFileStream isoStoreStream = new IsolatedStorageFileStream(_filename, FileMode.Create, isoStoreFile))
        {
          // write the file
          using (XmlTextWriter xw = new XmlTextWriter(isoStoreStream, null))
          {
            ToXml(xw);

            //close the stream
            xw.Close();
          }
          // Closing the XmlTextWriter also closes the stream it wraps, and closing a stream again
          // has no effect, so this extra close is harmless.
          isoStoreStream.Close();
        }

        return true;
      }
      catch (Exception ex)
      {
        ex.ToString();
        return false;
      }
    }

    /// <summary>
    /// Opens the existing file; a missing file, an unavailable store or any parse error makes it
    /// return false. Because CoreFromXml sets fields directly, a successful load raises no
    /// AnnotationPreferencesChanged.
    /// </summary>
    public bool Load()
    {
      try
      {
        IsolatedStorageFile isoStoreFile = IsolatedStorageFile.GetUserStoreForAssembly();
        using (IsolatedStorageFileStream isoStoreStream = new IsolatedStorageFileStream(_filename, FileMode.Open, isoStoreFile))
        {
          // read the file
          using (XmlTextReader xr = new XmlTextReader(isoStoreStream))
          {
            FromXml(xr);

            // close the stream
            xr.Close();
          }
          isoStoreStream.Close();
        }
        return true;
      }
      catch (Exception ex)
      {
        ex.ToString();
        return false;
      }
    }

    /// <summary>
    /// Removes the settings file if it exists and does nothing otherwise. Unlike Save and Load,
    /// store errors are not caught and reach the caller.
    /// </summary>
    public void DeleteFile()
    {
      IsolatedStorageFile isoStoreFile = IsolatedStorageFile.GetUserStoreForAssembly();
      if (isoStoreFile.FileExists(_filename))
      {
        isoStoreFile.DeleteFile(_filename);
      }
    }

    /// <summary>
    /// Color.FromArgb takes alpha first, so these two are semi-transparent: alpha 50 of 255, about
    /// 20% opacity.
    /// </summary>
    public static readonly Color RegionExcludeColor = Color.FromArgb(50, 255, 0, 0);
    public static readonly Color RegionIncludeColor = Color.FromArgb(50, 75, 255, 0);                     
    /// <summary>
    /// Alpha 255, fully opaque.
    /// </summary>
    public static readonly Color RegionOutlineColor = Color.FromArgb(255, 62, 120, 179);                       
    public static readonly float RegionBorderWidth = 2F;

    /// <summary>
    /// Handlers receive the ObjectPreferences instance as sender. The event does not say which
    /// property changed, so handlers read whatever they need.
    /// </summary>
    public delegate void AnnotationPreferencesChangedHandler(object sender);
    public event AnnotationPreferencesChangedHandler AnnotationPreferencesChanged;

    /// <summary>
    /// Set by GetInstance and cleared by Release.
    /// </summary>
    private static ObjectPreferences _instance = null;
  }

  /// <summary>
  /// Pairs a display unit with its label. ToString returns the label, so list controls that show
  /// items through ToString, such as a ComboBox without a DisplayMember, display Text.
  /// </summary>
  public class MeasDispUnitItem
  {
    public QUAVIREX.Common.AmpDisplayUnit Unit;
    public String Text;
    public MeasDispUnitItem(QUAVIREX.Common.AmpDisplayUnit unit, String text)
    {
      Unit = unit;
      Text = text;
    }
    public override string ToString()
    {
      return Text;
    }
  }
}
