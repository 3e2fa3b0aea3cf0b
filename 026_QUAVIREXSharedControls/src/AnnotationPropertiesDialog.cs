/*
 * A floating properties form that follows the active annotation of an AnnotationContainer. The
 * constructor wires the container's active-annotation and update-request events and fills the
 * date/time format and unit combo boxes. On each active-annotation change, the name list is
 * rebuilt, the matching name is selected, and the form is shown or hidden by annotation type.
 * Assigning ActiveAnnotation then calls UpdateControls(true). In touch mode, zoom and placement
 * panels are added and DevExpress's global touch settings are switched on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.CvEnum;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Shared.Controls.ROIs;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraEditors.DXErrorProvider;

namespace QUAVIREX.Shared.Controls {
  public partial class AnnotationPropertiesDialog : Form {

    private LorraRex.QUAVIREX_log _logger;

    /// <summary>
    /// Taken from the container's Parent once in the constructor; it is not updated if the
    /// container is later reparented.
    /// </summary>
    private IAnnotatable _targetControl;
    private AnnotationContainer _annotationContainer;
    /// <summary>
    /// Shared with the container: this is the container's own Preferences object, and the dialog
    /// subscribes to its change event.
    /// </summary>
    protected ObjectPreferences _prefs;

    private AppSettingsShared _appSettingsShared;

    /// <summary>
    /// Fixed at construction; the two touch panels below are created only when it is true and stay
    /// null otherwise.
    /// </summary>
    private bool _touchUIMode;
    private TouchPlacementCtl _pnlTouchPlacement;
    private TouchZoomAnnotPrefsCtl _pnlTouchZoom;

    /// <summary>
    /// Raised while UpdateAnnotationList clears and refills cbActiveAnnot, and lowered before
    /// ActiveAnnotation is assigned.
    /// </summary>
    protected bool inActivate;
    private int bordersHeight;

    /// <summary>
    /// Backing field for ActiveAnnotation; it can be null even after a non-null assignment, because
    /// the setter rejects plain text annotations.
    /// </summary>
    private Annotation activeAnnotation;

    protected bool readOnly;

    private bool inUpdate;
    private bool showAdvanced;
    /// <summary>
    /// Never set before the constructor reads it, so it starts false and chkImageCoords begins
    /// unchecked.
    /// </summary>
    private bool showImageCoords;

    private bool _userTextEntry = false;

    protected Annotation originalAnnotation;

    private PolygonPointsDialog _ptsPopup;
    private ArrowNudgeHelper    _nudgeHelper;

    //---------------ctor--------------------
    public AnnotationPropertiesDialog(LorraRex.QUAVIREX_log logger, AnnotationContainer container, AppSettingsShared appSettingsShared, bool touchUIMode = false) {
      InitializeComponent();
      _logger = logger;
      _touchUIMode = touchUIMode;

      // The touch panels are added to Controls and their events hooked before SetupForTouch runs.
      if (_touchUIMode) {
        _pnlTouchZoom = new TouchZoomAnnotPrefsCtl(_logger);
        Controls.Add(_pnlTouchZoom);
        _pnlTouchZoom.sldZoomPct.ValueChanged += TouchSldZoomPct_ValueChanged;
        _pnlTouchZoom.nudZoomPct.EditValueChanged += TouchNudZoomPct_ValueChanged;
        _pnlTouchZoom.cbZoomConnect.CheckedChanged += TouchCbZoomConnect_CheckedChanged;
        _pnlTouchPlacement = new TouchPlacementCtl(_logger);
        Controls.Add(_pnlTouchPlacement);
        _pnlTouchPlacement.PlacementChangeRequest += _pnlTouchPlacement_PlacementChangeRequest;
        SetupForTouch();
        // WindowsFormsSettings is static, so these two assignments switch every DevExpress editor
        // in the process to touch behaviour, not just this dialog.
        DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
        DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
      }

      DoubleBuffered = true;
      _appSettingsShared = appSettingsShared;
      _annotationContainer = container;
      // The container must be non-null here; its Parent, event sources and Preferences are all
      // read from it.
      _targetControl = _annotationContainer.Parent;
      _annotationContainer.ActiveAnnotationChanged += new AnnotationContainer.ActiveAnnotationChangedHandler(_annotationContainer_ActiveAnnotationChanged);
      _annotationContainer.ActiveAnnotationUpdateRequest += new AnnotationContainer.ActiveAnnotationChangedHandler(_annotationContainer_ActiveAnnotationUpdateRequest);
      _prefs = _annotationContainer.Preferences;
      _prefs.AnnotationPreferencesChanged += new ObjectPreferences.AnnotationPreferencesChangedHandler(_prefs_AnnotationPreferencesChanged);

      cmbRois.DrawItem += CmbRois_DrawItem;
      cmbRois.DrawMode = DrawMode.OwnerDrawFixed;
      cmbRois.DropDownStyle = ComboBoxStyle.DropDownList;

      // Six entries in enum-listing order, so DateOnly is index 0 and TimeDateStack is index 5.
      cmbDTFormat.Items.Clear();
      cmbDTFormat.Items.Add(DateTimeAnnotation.DTFormatToString(DateTimeAnnotation.DateTimeFormat.DateOnly));
      cmbDTFormat.Items.Add(DateTimeAnnotation.DTFormatToString(DateTimeAnnotation.DateTimeFormat.TimeOnly));
      cmbDTFormat.Items.Add(DateTimeAnnotation.DTFormatToString(DateTimeAnnotation.DateTimeFormat.DateTime));
      cmbDTFormat.Items.Add(DateTimeAnnotation.DTFormatToString(DateTimeAnnotation.DateTimeFormat.TimeDate));
      cmbDTFormat.Items.Add(DateTimeAnnotation.DTFormatToString(DateTimeAnnotation.DateTimeFormat.DateTimeStack));
      cmbDTFormat.Items.Add(DateTimeAnnotation.DTFormatToString(DateTimeAnnotation.DateTimeFormat.TimeDateStack));

      cmbMeasUnit.Items.Clear();
      // Auto is always the first entry. With null settings it is the only entry; English units
      // give four items in total and metric gives five.
      cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Auto, "Auto"));
      if (_appSettingsShared != null) {
        if (_appSettingsShared.UnitSystem == enUnitSystem.English) {
          cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Feet, "ft"));
          cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Inches, "in"));
          cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Mils, "mils"));
        } else {
          cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Meters, "m"));
          cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Centimeters, "cm"));
          cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Millimeters, "mm"));
          cmbMeasUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Microns, "um"));
        }
      }
      // Unlike cmbMeasUnit, this list has no Auto entry, so with null settings it stays empty.
      cmbGridUnit.Items.Clear();
      if (_appSettingsShared != null) {
        if (_appSettingsShared.UnitSystem == enUnitSystem.English) {
          cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Feet, "ft"));
          cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Inches, "in"));
          cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Mils, "mils"));
        } else {
          cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Meters, "m"));
          cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Centimeters, "cm"));
          cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Millimeters, "mm"));
          cmbGridUnit.Items.Add(new MeasDispUnitItem(AmpDisplayUnit.Microns, "um"));
        }
      }
      chkImageCoords.Checked = showImageCoords;
      activeAnnotation = null;
      // Right + 10 and Top - 10 put the button outside the client area, so it can take focus
      // without being seen.
      btnHidden.Location = new Point(ClientRectangle.Right + 10, ClientRectangle.Top - 10);
      // Runs with activeAnnotation still null, passing false where the event handlers pass true.
      UpdateControls(false);
    }

    /// <summary>
    /// Refreshes the controls for the current annotation without changing which one is active.
    /// </summary>
    private void _annotationContainer_ActiveAnnotationUpdateRequest(object sender, Annotation annot) {
      UpdateControls(true);
    }

    private void _annotationContainer_ActiveAnnotationChanged(object sender, Annotation annot) {
      UpdateAnnotationList(annot);

      // The form is hidden for null, an annotation still being created, a plain TextAnnotation
      // (DateTimeAnnotation is the exception), a RoiArrayContainer and any Roi.
      bool show = annot != null && !annot.Creating;
      if (annot is TextAnnotation && !(annot is DateTimeAnnotation))
        show = false;
      if (annot is RoiArrayContainer)
        show = false;
      if (annot is Roi)
        show = false;
      this.Visible = show;
      // Moves keyboard focus to the off-screen button, so no editing control holds focus when the
      // form appears.
      if (this.Visible)
        btnHidden.Focus();
    }

    private void _prefs_AnnotationPreferencesChanged(object sender) {
      
    }

    /// <summary>
    /// Rebuilds the name list from the container, selects the given annotation's name, and then
    /// routes the annotation through the ActiveAnnotation setter.
    /// </summary>
    protected void UpdateAnnotationList(Annotation an) {
      inActivate = true;
      cbActiveAnnot.Items.Clear();
      cbActiveAnnot.SelectedIndex = -1;
      string[] ar = _annotationContainer.AnnotationNames;
      if (ar != null) {
        for (int i = 0; i < ar.Length; ++i) {
          // Null names are skipped, so list positions need not match indexes in AnnotationNames.
          if (ar[i] != null && ar.Length > 0)
            cbActiveAnnot.Items.Add(ar[i]);
        }
      }

      if (an != null)
        cbActiveAnnot.SelectedItem = an.Name;
      inActivate = false;
      // Assigned after inActivate is cleared, so the setter's UpdateControls call runs with the
      // flag false.
      ActiveAnnotation = an;
    }

    public Annotation ActiveAnnotation {
      get => activeAnnotation;
      set {
        activeAnnotation = value;
        if (activeAnnotation != null) {
          // A TextAnnotation that is not a DateTimeAnnotation is stored as null.
          // UpdateControls(true) still runs in every case.
          if (activeAnnotation is TextAnnotation && !(activeAnnotation is DateTimeAnnotation))
            activeAnnotation = null;
        }
        UpdateControls(true);
      }
    }

    /// <summary>
    /// Only stores the flag; nothing shown here reads it.
    /// </summary>
    public bool ReadOnly {
      get => readOnly;
      set => readOnly = value;
    }

    /// <summary>
    /// Owner-draw handler for cmbRois: each Roi item gets a square outline in its LineColor,
    /// centred in the item bounds. Non-Roi items get only the background.
    /// </summary>
    private void CmbRois_DrawItem(object sender, DrawItemEventArgs e) {
      e.DrawBackground();
      if (e.Index >= 0) {
        object itm = ((ComboBox)sender).Items[e.Index];
        if (itm is Roi itmRoi) {
          Pen pen = new Pen(itmRoi.LineColor, 2.0f);
          RectangleF rect = e.Bounds;
          // The side is the smaller bound minus 4. For example, 120x20 bounds give d = 16, a 16x16
          // square centred with 2 px of margin top and bottom.
          float d = Math.Min(rect.Width, rect.Height) - 4;
          float xCtr = (rect.Left + rect.Right) / 2.0f;
          float yCtr = (rect.Top + rect.Bottom) / 2.0f;
          RectangleF rectBox = new RectangleF(xCtr - d / 2, yCtr - d / 2, d, d);
          e.Graphics.DrawRectangle(pen, Rectangle.Round(rectBox));
        }
      }
    }

    private IContainer components;
    private CheckBox cbLockPoints;
    private CheckBox cbLockAnchor;
    private Button btnPolyPts;
    private ComboBox cbActiveAnnot;
    private NumericUpDown nudWidth;
    private NumericUpDown nudHeight;
    private NumericUpDown nudAngle;
    private Label lblAngle;
    private Panel pnlAdvTools;
    private NumericUpDown nudLocX;
    private NumericUpDown nudLocY;
    private Label lblX;
    private Label lblY;
    private Label lblCenter;
    private Label lblSize;
    private CheckBox cbLine;
    private CheckBox cbFill;
    private Button btnFill;
    private Button btnFont;
    private CheckBox cbArrowStart;
    private CheckBox cbArrowEnd;
    private Button btnLine;
    private Label lblLineWidth;
    private Label lblFillTransp;
    private TrackBar trkFillTransp;
    private Button btnImage;
    private CheckBox cbFixAspect;
    private Button btnHidden;
    private Panel pnlLineText;
    private Panel pnlLineWidth;
    private Panel pnlAspect;
    private Panel pnlFill;
    private Panel pnlArrow;
    private Panel pnlTransp;
    private Panel pnlFont;
    private Panel pnlImage;
    private CheckBox cbShowHighlight;
    private Button btnHighlightColor;
    private Label lblHighlightOffset;
    private NumericUpDown nudHighlightOffset;
    private NumericUpDown nudShadowOffset;
    private Label lblShadowOffset;
    private Button btnShadowColor;
    private CheckBox cbShowShadow;
    private Panel pnlFuture;
    private Panel pnlRoiPlot;
    private Label lblDirection;
    private ComboBox cmbDirection;
    private Label lblPlotType;
    private ComboBox cmbPlotType;
    private Label lblRoi;
    /// <summary>
    /// Owner-drawn with DrawMode.OwnerDrawFixed and DropDownList style, both set in the
    /// constructor.
    /// </summary>
    private ComboBox cmbRois;
    private CheckBox cbTrackPlayback;
    private CheckBox cbShowConnector;
    private Label lblFont;
    private Label lblImageVal;
    private Label lblImage;
    private Label labelLine;
    private TextBox txtFontValue;
    private CheckBox chkHidden;
    private Label label1;
    private Panel pnlHideManLock;
    private CheckBox cbShowLegend;
    private CheckBox cbShowOvlys;
    private CheckBox chkImageCoords;
    private Panel pnlAngle;
    private RadioButton rbObtuse;
    private RadioButton rbAcute;
    private CheckBox chkLocked;
    /// <summary>
    /// SpinEdit is the DevExpress editor, so line width and fill transparency use EditValue-style
    /// events instead of NumericUpDown's ValueChanged.
    /// </summary>
    private SpinEdit nudLineWidth;
    private SpinEdit nudFillTransp;
    private Panel pnlMeasUnit;
    private Label lblMeasUnit;
    /// <summary>
    /// Filled in the constructor from the unit system, with Auto first.
    /// </summary>
    private ComboBox cmbMeasUnit;
    private Panel pnlZoom;
    private CheckBox cbZoomConnect;
    private SpinEdit nudZoomPct;
    private Label lblZoomPct;
    private TrackBar trkZoomPct;
    private CheckBox chkManual;
    private Panel pnlGrid;
    private Label lblDispUnit;
    /// <summary>
    /// Filled in the constructor with the same units as cmbMeasUnit, minus Auto.
    /// </summary>
    private ComboBox cmbGridUnit;
    private SpinEdit nudRows;
    private Label lblRows;
    private Label lblCols;
    private SpinEdit nudCols;
    private SpinEdit nudXUnits;
    private SpinEdit nudYUnits;
    private Label lblYUnits;
    private Label lblXUnits;
    private Panel pnlDistance;
    private Label lblRoiDist;
    private ComboBox cmbDistance;
    private Panel pnlDTFormat;
    /// <summary>
    /// Holds the six format strings from DateTimeAnnotation.DTFormatToString, added in enum order.
    /// </summary>
    private ComboBox cmbDTFormat;
    private Label lblFormat;
    private Panel pnlAlignment;
    private GroupBox gbTxtAlign;
    private RadioButton rbTxtRight;
    private RadioButton rbTxtMiddle;
    private RadioButton rbTxtLeft;
    private Panel pnlText;
    private RichTextBox rtbText;
    private Label labelTextString;
  }
}
