using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace QUAVIREX.Shared.Controls
{
    public partial class AnnotationPropertiesDialog : Form
    {
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnnotationPropertiesDialog));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.KeyShortcut keyShortcut1 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions2 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject7 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions3 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject9 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject10 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject11 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject12 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions4 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject13 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject14 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject15 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject16 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions5 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.KeyShortcut keyShortcut2 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject17 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject18 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject19 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject20 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions6 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject21 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject22 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject23 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject24 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions7 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.KeyShortcut keyShortcut3 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject25 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject26 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject27 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject28 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions8 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject29 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject30 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject31 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject32 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions9 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.KeyShortcut keyShortcut4 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject33 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject34 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject35 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject36 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions10 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject37 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject38 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject39 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject40 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions11 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.KeyShortcut keyShortcut5 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject41 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject42 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject43 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject44 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions12 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject45 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject46 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject47 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject48 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions13 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.KeyShortcut keyShortcut6 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject49 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject50 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject51 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject52 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions14 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject53 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject54 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject55 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject56 = new DevExpress.Utils.SerializableAppearanceObject();
            nudWidth = new System.Windows.Forms.NumericUpDown();
            nudHeight = new System.Windows.Forms.NumericUpDown();
            nudAngle = new System.Windows.Forms.NumericUpDown();
            lblAngle = new System.Windows.Forms.Label();
            pnlAdvTools = new System.Windows.Forms.Panel();
            chkImageCoords = new System.Windows.Forms.CheckBox();
            cbActiveAnnot = new System.Windows.Forms.ComboBox();
            lblSize = new System.Windows.Forms.Label();
            btnPolyPts = new System.Windows.Forms.Button();
            lblCenter = new System.Windows.Forms.Label();
            lblY = new System.Windows.Forms.Label();
            lblX = new System.Windows.Forms.Label();
            nudLocX = new System.Windows.Forms.NumericUpDown();
            nudLocY = new System.Windows.Forms.NumericUpDown();
            cbLockPoints = new System.Windows.Forms.CheckBox();
            cbLockAnchor = new System.Windows.Forms.CheckBox();
            cbLine = new System.Windows.Forms.CheckBox();
            cbFill = new System.Windows.Forms.CheckBox();
            btnFill = new System.Windows.Forms.Button();
            btnFont = new System.Windows.Forms.Button();
            cbArrowStart = new System.Windows.Forms.CheckBox();
            cbArrowEnd = new System.Windows.Forms.CheckBox();
            btnLine = new System.Windows.Forms.Button();
            lblLineWidth = new System.Windows.Forms.Label();
            lblFillTransp = new System.Windows.Forms.Label();
            trkFillTransp = new System.Windows.Forms.TrackBar();
            btnImage = new System.Windows.Forms.Button();
            cbFixAspect = new System.Windows.Forms.CheckBox();
            btnHidden = new System.Windows.Forms.Button();
            pnlLineText = new System.Windows.Forms.Panel();
            labelLine = new System.Windows.Forms.Label();
            pnlLineWidth = new System.Windows.Forms.Panel();
            nudLineWidth = new DevExpress.XtraEditors.SpinEdit();
            pnlAspect = new System.Windows.Forms.Panel();
            pnlFill = new System.Windows.Forms.Panel();
            pnlArrow = new System.Windows.Forms.Panel();
            pnlTransp = new System.Windows.Forms.Panel();
            nudFillTransp = new DevExpress.XtraEditors.SpinEdit();
            pnlFont = new System.Windows.Forms.Panel();
            txtFontValue = new System.Windows.Forms.TextBox();
            lblFont = new System.Windows.Forms.Label();
            pnlImage = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            lblImageVal = new System.Windows.Forms.Label();
            lblImage = new System.Windows.Forms.Label();
            cbShowHighlight = new System.Windows.Forms.CheckBox();
            btnHighlightColor = new System.Windows.Forms.Button();
            lblHighlightOffset = new System.Windows.Forms.Label();
            nudHighlightOffset = new System.Windows.Forms.NumericUpDown();
            nudShadowOffset = new System.Windows.Forms.NumericUpDown();
            lblShadowOffset = new System.Windows.Forms.Label();
            btnShadowColor = new System.Windows.Forms.Button();
            cbShowShadow = new System.Windows.Forms.CheckBox();
            pnlFuture = new System.Windows.Forms.Panel();
            pnlRoiPlot = new System.Windows.Forms.Panel();
            cbShowLegend = new System.Windows.Forms.CheckBox();
            cbShowOvlys = new System.Windows.Forms.CheckBox();
            cbShowConnector = new System.Windows.Forms.CheckBox();
            cbTrackPlayback = new System.Windows.Forms.CheckBox();
            lblDirection = new System.Windows.Forms.Label();
            cmbDirection = new System.Windows.Forms.ComboBox();
            lblPlotType = new System.Windows.Forms.Label();
            cmbPlotType = new System.Windows.Forms.ComboBox();
            lblRoi = new System.Windows.Forms.Label();
            cmbRois = new System.Windows.Forms.ComboBox();
            chkHidden = new System.Windows.Forms.CheckBox();
            pnlHideManLock = new System.Windows.Forms.Panel();
            chkManual = new System.Windows.Forms.CheckBox();
            chkLocked = new System.Windows.Forms.CheckBox();
            pnlAngle = new System.Windows.Forms.Panel();
            rbObtuse = new System.Windows.Forms.RadioButton();
            rbAcute = new System.Windows.Forms.RadioButton();
            pnlMeasUnit = new System.Windows.Forms.Panel();
            lblMeasUnit = new System.Windows.Forms.Label();
            cmbMeasUnit = new System.Windows.Forms.ComboBox();
            pnlZoom = new System.Windows.Forms.Panel();
            cbZoomConnect = new System.Windows.Forms.CheckBox();
            nudZoomPct = new DevExpress.XtraEditors.SpinEdit();
            lblZoomPct = new System.Windows.Forms.Label();
            trkZoomPct = new System.Windows.Forms.TrackBar();
            pnlGrid = new System.Windows.Forms.Panel();
            lblYUnits = new System.Windows.Forms.Label();
            lblXUnits = new System.Windows.Forms.Label();
            lblCols = new System.Windows.Forms.Label();
            lblRows = new System.Windows.Forms.Label();
            lblDispUnit = new System.Windows.Forms.Label();
            cmbGridUnit = new System.Windows.Forms.ComboBox();
            nudRows = new DevExpress.XtraEditors.SpinEdit();
            nudCols = new DevExpress.XtraEditors.SpinEdit();
            nudXUnits = new DevExpress.XtraEditors.SpinEdit();
            nudYUnits = new DevExpress.XtraEditors.SpinEdit();
            pnlDistance = new System.Windows.Forms.Panel();
            lblRoiDist = new System.Windows.Forms.Label();
            cmbDistance = new System.Windows.Forms.ComboBox();
            pnlDTFormat = new System.Windows.Forms.Panel();
            cmbDTFormat = new System.Windows.Forms.ComboBox();
            lblFormat = new System.Windows.Forms.Label();
            pnlAlignment = new System.Windows.Forms.Panel();
            gbTxtAlign = new System.Windows.Forms.GroupBox();
            rbTxtRight = new System.Windows.Forms.RadioButton();
            rbTxtMiddle = new System.Windows.Forms.RadioButton();
            rbTxtLeft = new System.Windows.Forms.RadioButton();
            pnlText = new System.Windows.Forms.Panel();
            rtbText = new System.Windows.Forms.RichTextBox();
            labelTextString = new System.Windows.Forms.Label();

            ((System.ComponentModel.ISupportInitialize)nudWidth).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudHeight).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudAngle).BeginInit();
            pnlAdvTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudLocX).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudLocY).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trkFillTransp).BeginInit();
            pnlLineText.SuspendLayout();
            pnlLineWidth.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudLineWidth.Properties).BeginInit();
            pnlAspect.SuspendLayout();
            pnlFill.SuspendLayout();
            pnlArrow.SuspendLayout();
            pnlTransp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudFillTransp.Properties).BeginInit();
            pnlFont.SuspendLayout();
            pnlImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudHighlightOffset).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudShadowOffset).BeginInit();
            pnlFuture.SuspendLayout();
            pnlRoiPlot.SuspendLayout();
            pnlHideManLock.SuspendLayout();
            pnlAngle.SuspendLayout();
            pnlMeasUnit.SuspendLayout();
            pnlZoom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudZoomPct.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)trkZoomPct).BeginInit();
            pnlGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudRows.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudCols.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudXUnits.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudYUnits.Properties).BeginInit();
            pnlDistance.SuspendLayout();
            pnlDTFormat.SuspendLayout();
            pnlAlignment.SuspendLayout();
            gbTxtAlign.SuspendLayout();
            pnlText.SuspendLayout();
            SuspendLayout();
            nudWidth.DecimalPlaces = 2;
            resources.ApplyResources(this.nudWidth, "nudWidth");
            this.nudWidth.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudWidth.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudWidth.Name = "nudWidth";
            this.nudWidth.ValueChanged += new System.EventHandler(this.nudWidth_ValueChanged);
            this.nudHeight.DecimalPlaces = 2;
            resources.ApplyResources(this.nudHeight, "nudHeight");
            this.nudHeight.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudHeight.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudHeight.Name = "nudHeight";
            this.nudHeight.ValueChanged += new System.EventHandler(this.nudHeight_ValueChanged);
            this.nudAngle.DecimalPlaces = 1;
            resources.ApplyResources(this.nudAngle, "nudAngle");
            this.nudAngle.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nudAngle.Name = "nudAngle";
            this.nudAngle.ValueChanged += new System.EventHandler(this.nudAngle_ValueChanged);
            // 
            // lblAngle
            // 
            resources.ApplyResources(this.lblAngle, "lblAngle");
            this.lblAngle.Name = "lblAngle";
            // 
            // pnlAdvTools
            // 
            resources.ApplyResources(this.pnlAdvTools, "pnlAdvTools");
            this.pnlAdvTools.Controls.Add(this.chkImageCoords);
            this.pnlAdvTools.Controls.Add(this.cbActiveAnnot);
            this.pnlAdvTools.Controls.Add(this.lblSize);
            this.pnlAdvTools.Controls.Add(this.btnPolyPts);
            this.pnlAdvTools.Controls.Add(this.lblCenter);
            this.pnlAdvTools.Controls.Add(this.lblY);
            this.pnlAdvTools.Controls.Add(this.lblX);
            this.pnlAdvTools.Controls.Add(this.nudLocX);
            this.pnlAdvTools.Controls.Add(this.nudLocY);
            this.pnlAdvTools.Controls.Add(this.nudWidth);
            this.pnlAdvTools.Controls.Add(this.nudHeight);
            this.pnlAdvTools.Controls.Add(this.nudAngle);
            this.pnlAdvTools.Controls.Add(this.lblAngle);
            this.pnlAdvTools.Name = "pnlAdvTools";
            // 
            // chkImageCoords
            // 
            resources.ApplyResources(this.chkImageCoords, "chkImageCoords");
            this.chkImageCoords.Name = "chkImageCoords";
            this.chkImageCoords.UseVisualStyleBackColor = true;
            this.chkImageCoords.CheckedChanged += new System.EventHandler(this.chkImageCoords_CheckedChanged);
            // 
            // cbActiveAnnot
            // 
            this.cbActiveAnnot.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbActiveAnnot.FormattingEnabled = true;
            resources.ApplyResources(this.cbActiveAnnot, "cbActiveAnnot");
            this.cbActiveAnnot.Name = "cbActiveAnnot";
            this.cbActiveAnnot.SelectedIndexChanged += new System.EventHandler(this.cbActiveAnnot_SelectedIndexChanged);
            // 
            // lblSize
            // 
            resources.ApplyResources(this.lblSize, "lblSize");
            this.lblSize.Name = "lblSize";
            // 
            // btnPolyPts
            // 
            resources.ApplyResources(this.btnPolyPts, "btnPolyPts");
            this.btnPolyPts.Name = "btnPolyPts";
            this.btnPolyPts.Click += new System.EventHandler(this.btnPolyPts_Click);
            // 
            // lblCenter
            // 
            resources.ApplyResources(this.lblCenter, "lblCenter");
            this.lblCenter.Name = "lblCenter";
            // 
            // lblY
            // 
            resources.ApplyResources(this.lblY, "lblY");
            this.lblY.Name = "lblY";
            // 
            // lblX
            // 
            resources.ApplyResources(this.lblX, "lblX");
            this.lblX.Name = "lblX";
            this.nudLocX.DecimalPlaces = 2;
            resources.ApplyResources(this.nudLocX, "nudLocX");
            this.nudLocX.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudLocX.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudLocX.Name = "nudLocX";
            this.nudLocX.ValueChanged += new System.EventHandler(this.nudLocX_ValueChanged);
            this.nudLocY.DecimalPlaces = 2;
            resources.ApplyResources(this.nudLocY, "nudLocY");
            this.nudLocY.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.nudLocY.Minimum = new decimal(new int[] {
            5000,
            0,
            0,
            -2147483648});
            this.nudLocY.Name = "nudLocY";
            this.nudLocY.ValueChanged += new System.EventHandler(this.nudLocY_ValueChanged);
            // 
            // cbLockPoints
            // 
            resources.ApplyResources(this.cbLockPoints, "cbLockPoints");
            this.cbLockPoints.Name = "cbLockPoints";
            this.cbLockPoints.UseVisualStyleBackColor = true;
            // 
            // cbLockAnchor
            // 
            resources.ApplyResources(this.cbLockAnchor, "cbLockAnchor");
            this.cbLockAnchor.Name = "cbLockAnchor";
            this.cbLockAnchor.UseVisualStyleBackColor = true;
            // 
            // cbLine
            // 
            resources.ApplyResources(this.cbLine, "cbLine");
            this.cbLine.Name = "cbLine";
            this.cbLine.CheckedChanged += new System.EventHandler(this.cbBorder_CheckedChanged);
            // 
            // cbFill
            // 
            resources.ApplyResources(this.cbFill, "cbFill");
            this.cbFill.Name = "cbFill";
            this.cbFill.CheckedChanged += new System.EventHandler(this.cbFill_CheckedChanged);
            // 
            // btnFill
            // 
            resources.ApplyResources(this.btnFill, "btnFill");
            this.btnFill.Name = "btnFill";
            this.btnFill.Click += new System.EventHandler(this.btnFill_Click);
            // 
            // btnFont
            // 
            resources.ApplyResources(this.btnFont, "btnFont");
            this.btnFont.Name = "btnFont";
            this.btnFont.Click += new System.EventHandler(this.btnFont_Click);
            // 
            // cbArrowStart
            // 
            resources.ApplyResources(this.cbArrowStart, "cbArrowStart");
            this.cbArrowStart.Name = "cbArrowStart";
            this.cbArrowStart.CheckedChanged += new System.EventHandler(this.cbArrowStart_CheckedChanged);
            // 
            // cbArrowEnd
            // 
            resources.ApplyResources(this.cbArrowEnd, "cbArrowEnd");
            this.cbArrowEnd.Name = "cbArrowEnd";
            this.cbArrowEnd.CheckedChanged += new System.EventHandler(this.cbArrowEnd_CheckedChanged);
            // 
            // btnLine
            // 
            resources.ApplyResources(this.btnLine, "btnLine");
            this.btnLine.Name = "btnLine";
            this.btnLine.Click += new System.EventHandler(this.btnLine_Click);
            // 
            // lblLineWidth
            // 
            resources.ApplyResources(this.lblLineWidth, "lblLineWidth");
            this.lblLineWidth.Name = "lblLineWidth";
            // 
            // lblFillTransp
            // 
            resources.ApplyResources(this.lblFillTransp, "lblFillTransp");
            this.lblFillTransp.Name = "lblFillTransp";
            resources.ApplyResources(this.trkFillTransp, "trkFillTransp");
            this.trkFillTransp.Maximum = 100;
            this.trkFillTransp.Name = "trkFillTransp";
            this.trkFillTransp.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trkFillTransp.ValueChanged += new System.EventHandler(this.trkFillTransp_ValueChanged);
            // 
            // btnImage
            // 
            resources.ApplyResources(this.btnImage, "btnImage");
            this.btnImage.Name = "btnImage";
            this.btnImage.Click += new System.EventHandler(this.btnImage_Click);
            // 
            // cbFixAspect
            // 
            resources.ApplyResources(this.cbFixAspect, "cbFixAspect");
            this.cbFixAspect.Name = "cbFixAspect";
            this.cbFixAspect.CheckedChanged += new System.EventHandler(this.cbFixAspect_CheckedChanged);
            // 
            // btnHidden
            // 
            this.btnHidden.BackColor = System.Drawing.Color.Transparent;
            this.btnHidden.ForeColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnHidden, "btnHidden");
            this.btnHidden.Name = "btnHidden";
            this.btnHidden.UseVisualStyleBackColor = false;
            // 
            // pnlLineText
            // 
            resources.ApplyResources(this.pnlLineText, "pnlLineText");
            this.pnlLineText.Controls.Add(this.labelLine);
            this.pnlLineText.Controls.Add(this.cbLine);
            this.pnlLineText.Controls.Add(this.btnLine);
            this.pnlLineText.Name = "pnlLineText";
            // 
            // labelLine
            // 
            resources.ApplyResources(this.labelLine, "labelLine");
            this.labelLine.Name = "labelLine";
            // 
            // pnlLineWidth
            // 
            resources.ApplyResources(this.pnlLineWidth, "pnlLineWidth");
            this.pnlLineWidth.Controls.Add(this.nudLineWidth);
            this.pnlLineWidth.Controls.Add(this.lblLineWidth);
            this.pnlLineWidth.Name = "pnlLineWidth";
            // 
            // nudLineWidth
            //
            resources.ApplyResources(this.nudLineWidth, "nudLineWidth");
            nudLineWidth.Name = "nudLineWidth";
            this.nudLineWidth.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudLineWidth.Properties.Appearance.Font")));
            this.nudLineWidth.Properties.Appearance.Options.UseFont = true;
            this.nudLineWidth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudLineWidth.Properties.Buttons"))), resources.GetString("nudLineWidth.Properties.Buttons1"), ((int)(resources.GetObject("nudLineWidth.Properties.Buttons2"))), ((bool)(resources.GetObject("nudLineWidth.Properties.Buttons3"))), ((bool)(resources.GetObject("nudLineWidth.Properties.Buttons4"))), ((bool)(resources.GetObject("nudLineWidth.Properties.Buttons5"))), editorButtonImageOptions1, keyShortcut1, serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("nudLineWidth.Properties.Buttons6"), resources.GetObject("nudLineWidth.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudLineWidth.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudLineWidth.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudLineWidth.Properties.Buttons10"))), resources.GetString("nudLineWidth.Properties.Buttons11"), ((int)(resources.GetObject("nudLineWidth.Properties.Buttons12"))), ((bool)(resources.GetObject("nudLineWidth.Properties.Buttons13"))), ((bool)(resources.GetObject("nudLineWidth.Properties.Buttons14"))), ((bool)(resources.GetObject("nudLineWidth.Properties.Buttons15"))), editorButtonImageOptions2, keyShortcut1, serializableAppearanceObject5, serializableAppearanceObject6, serializableAppearanceObject7, serializableAppearanceObject8, resources.GetString("nudLineWidth.Properties.Buttons16"), resources.GetObject("nudLineWidth.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudLineWidth.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudLineWidth.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudLineWidth.Properties.Buttons20"))))});
            this.nudLineWidth.Properties.IsFloatValue = false;
            this.nudLineWidth.Properties.Mask.EditMask = resources.GetString("nudLineWidth.Properties.Mask.EditMask");
            this.nudLineWidth.Properties.MaxValue = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.nudLineWidth.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudLineWidth.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudLineWidth.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudLineWidth.EditValueChanged += new System.EventHandler(this.nudLineWidth_ValueChanged);
            // 
            // pnlAspect
            // 
            resources.ApplyResources(this.pnlAspect, "pnlAspect");
            this.pnlAspect.Controls.Add(this.cbFixAspect);
            this.pnlAspect.Name = "pnlAspect";
            // 
            // pnlFill
            // 
            resources.ApplyResources(this.pnlFill, "pnlFill");
            this.pnlFill.Controls.Add(this.cbFill);
            this.pnlFill.Controls.Add(this.btnFill);
            this.pnlFill.Name = "pnlFill";
            // 
            // pnlArrow
            // 
            resources.ApplyResources(this.pnlArrow, "pnlArrow");
            this.pnlArrow.Controls.Add(this.cbArrowStart);
            this.pnlArrow.Controls.Add(this.cbArrowEnd);
            this.pnlArrow.Name = "pnlArrow";
            // 
            // pnlTransp
            // 
            resources.ApplyResources(this.pnlTransp, "pnlTransp");
            this.pnlTransp.Controls.Add(this.nudFillTransp);
            this.pnlTransp.Controls.Add(this.lblFillTransp);
            this.pnlTransp.Controls.Add(this.trkFillTransp);
            this.pnlTransp.Name = "pnlTransp";
            // 
            // nudFillTransp
            //
            resources.ApplyResources(this.nudFillTransp, "nudFillTransp");
            nudFillTransp.Name = "nudFillTransp";
            this.nudFillTransp.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudFillTransp.Properties.Appearance.Font")));
            this.nudFillTransp.Properties.Appearance.Options.UseFont = true;
            this.nudFillTransp.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudFillTransp.Properties.Buttons"))), resources.GetString("nudFillTransp.Properties.Buttons1"), ((int)(resources.GetObject("nudFillTransp.Properties.Buttons2"))), ((bool)(resources.GetObject("nudFillTransp.Properties.Buttons3"))), ((bool)(resources.GetObject("nudFillTransp.Properties.Buttons4"))), ((bool)(resources.GetObject("nudFillTransp.Properties.Buttons5"))), editorButtonImageOptions3, keyShortcut1, serializableAppearanceObject9, serializableAppearanceObject10, serializableAppearanceObject11, serializableAppearanceObject12, resources.GetString("nudFillTransp.Properties.Buttons6"), resources.GetObject("nudFillTransp.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudFillTransp.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudFillTransp.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudFillTransp.Properties.Buttons10"))), resources.GetString("nudFillTransp.Properties.Buttons11"), ((int)(resources.GetObject("nudFillTransp.Properties.Buttons12"))), ((bool)(resources.GetObject("nudFillTransp.Properties.Buttons13"))), ((bool)(resources.GetObject("nudFillTransp.Properties.Buttons14"))), ((bool)(resources.GetObject("nudFillTransp.Properties.Buttons15"))), editorButtonImageOptions4, keyShortcut1, serializableAppearanceObject13, serializableAppearanceObject14, serializableAppearanceObject15, serializableAppearanceObject16, resources.GetString("nudFillTransp.Properties.Buttons16"), resources.GetObject("nudFillTransp.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudFillTransp.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudFillTransp.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudFillTransp.Properties.Buttons20"))))});
            this.nudFillTransp.Properties.IsFloatValue = false;
            this.nudFillTransp.Properties.Mask.EditMask = resources.GetString("nudFillTransp.Properties.Mask.EditMask");
            this.nudFillTransp.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudFillTransp.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudFillTransp.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudFillTransp.EditValueChanged += new System.EventHandler(this.nudFillTransp_ValueChanged);
            // 
            // pnlFont
            // 
            resources.ApplyResources(this.pnlFont, "pnlFont");
            this.pnlFont.Controls.Add(this.btnFont);
            this.pnlFont.Controls.Add(this.txtFontValue);
            this.pnlFont.Controls.Add(this.lblFont);
            this.pnlFont.Name = "pnlFont";
            // 
            // txtFontValue
            // 
            txtFontValue.BackColor = System.Drawing.SystemColors.ControlLightLight;
            txtFontValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtFontValue, "txtFontValue");
            txtFontValue.Name = "txtFontValue";
            txtFontValue.ReadOnly = true;
            // 
            // lblFont
            // 
            resources.ApplyResources(this.lblFont, "lblFont");
            this.lblFont.Name = "lblFont";
            // 
            // pnlImage
            // 
            resources.ApplyResources(this.pnlImage, "pnlImage");
            this.pnlImage.Controls.Add(this.label1);
            this.pnlImage.Controls.Add(this.lblImageVal);
            this.pnlImage.Controls.Add(this.lblImage);
            this.pnlImage.Controls.Add(this.btnImage);
            this.pnlImage.Name = "pnlImage";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblImageVal
            // 
            resources.ApplyResources(this.lblImageVal, "lblImageVal");
            this.lblImageVal.Name = "lblImageVal";
            // 
            // lblImage
            // 
            resources.ApplyResources(this.lblImage, "lblImage");
            this.lblImage.Name = "lblImage";
            // 
            // cbShowHighlight
            // 
            resources.ApplyResources(this.cbShowHighlight, "cbShowHighlight");
            this.cbShowHighlight.Name = "cbShowHighlight";
            this.cbShowHighlight.UseVisualStyleBackColor = true;
            this.cbShowHighlight.CheckedChanged += new System.EventHandler(this.cbShowHighlight_CheckedChanged);
            // 
            // btnHighlightColor
            // 
            resources.ApplyResources(this.btnHighlightColor, "btnHighlightColor");
            this.btnHighlightColor.Name = "btnHighlightColor";
            this.btnHighlightColor.Click += new System.EventHandler(this.btnHighlightColor_Click);
            // 
            // lblHighlightOffset
            // 
            resources.ApplyResources(this.lblHighlightOffset, "lblHighlightOffset");
            this.lblHighlightOffset.Name = "lblHighlightOffset";
            //
            // nudHighlightOffset
            //
            this.nudHighlightOffset.DecimalPlaces = 1;
            this.nudHighlightOffset.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            resources.ApplyResources(this.nudHighlightOffset, "nudHighlightOffset");
            this.nudHighlightOffset.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.nudHighlightOffset.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.nudHighlightOffset.Name = "nudHighlightOffset";
            this.nudHighlightOffset.ValueChanged += new System.EventHandler(this.nudHighlightOffset_ValueChanged);
            this.nudShadowOffset.DecimalPlaces = 1;
            this.nudShadowOffset.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            resources.ApplyResources(this.nudShadowOffset, "nudShadowOffset");
            this.nudShadowOffset.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.nudShadowOffset.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.nudShadowOffset.Name = "nudShadowOffset";
            this.nudShadowOffset.ValueChanged += new System.EventHandler(this.nudShadowOffset_ValueChanged);
            // 
            // lblShadowOffset
            // 
            resources.ApplyResources(this.lblShadowOffset, "lblShadowOffset");
            this.lblShadowOffset.Name = "lblShadowOffset";
            // 
            // btnShadowColor
            // 
            resources.ApplyResources(this.btnShadowColor, "btnShadowColor");
            this.btnShadowColor.Name = "btnShadowColor";
            this.btnShadowColor.Click += new System.EventHandler(this.btnShadowColor_Click);
            // 
            // cbShowShadow
            // 
            resources.ApplyResources(this.cbShowShadow, "cbShowShadow");
            this.cbShowShadow.Name = "cbShowShadow";
            this.cbShowShadow.UseVisualStyleBackColor = true;
            this.cbShowShadow.CheckedChanged += new System.EventHandler(this.cbShowShadow_CheckedChanged);
            // 
            // pnlFuture
            // 
            resources.ApplyResources(this.pnlFuture, "pnlFuture");
            this.pnlFuture.Controls.Add(this.nudHighlightOffset);
            this.pnlFuture.Controls.Add(this.cbShowShadow);
            this.pnlFuture.Controls.Add(this.btnShadowColor);
            this.pnlFuture.Controls.Add(this.lblHighlightOffset);
            this.pnlFuture.Controls.Add(this.lblShadowOffset);
            this.pnlFuture.Controls.Add(this.nudShadowOffset);
            this.pnlFuture.Controls.Add(this.cbLockAnchor);
            this.pnlFuture.Controls.Add(this.btnHighlightColor);
            this.pnlFuture.Controls.Add(this.cbLockPoints);
            this.pnlFuture.Controls.Add(this.cbShowHighlight);
            this.pnlFuture.Name = "pnlFuture";
            // 
            // pnlRoiPlot
            // 
            resources.ApplyResources(this.pnlRoiPlot, "pnlRoiPlot");
            this.pnlRoiPlot.Controls.Add(this.cbShowLegend);
            this.pnlRoiPlot.Controls.Add(this.cbShowOvlys);
            this.pnlRoiPlot.Controls.Add(this.cbShowConnector);
            this.pnlRoiPlot.Controls.Add(this.cbTrackPlayback);
            this.pnlRoiPlot.Controls.Add(this.lblDirection);
            this.pnlRoiPlot.Controls.Add(this.cmbDirection);
            this.pnlRoiPlot.Controls.Add(this.lblPlotType);
            this.pnlRoiPlot.Controls.Add(this.cmbPlotType);
            this.pnlRoiPlot.Controls.Add(this.lblRoi);
            this.pnlRoiPlot.Controls.Add(this.cmbRois);
            this.pnlRoiPlot.Name = "pnlRoiPlot";
            // 
            // cbShowLegend
            // 
            resources.ApplyResources(this.cbShowLegend, "cbShowLegend");
            this.cbShowLegend.Name = "cbShowLegend";
            this.cbShowLegend.CheckedChanged += new System.EventHandler(this.cbShowLegend_CheckedChanged);
            // 
            // cbShowOvlys
            // 
            resources.ApplyResources(this.cbShowOvlys, "cbShowOvlys");
            this.cbShowOvlys.Name = "cbShowOvlys";
            this.cbShowOvlys.CheckedChanged += new System.EventHandler(this.cbShowOvlys_CheckedChanged);
            // 
            // cbShowConnector
            // 
            resources.ApplyResources(this.cbShowConnector, "cbShowConnector");
            this.cbShowConnector.Name = "cbShowConnector";
            this.cbShowConnector.CheckedChanged += new System.EventHandler(this.cbShowConnector_CheckedChanged);
            // 
            // cbTrackPlayback
            // 
            resources.ApplyResources(this.cbTrackPlayback, "cbTrackPlayback");
            this.cbTrackPlayback.Name = "cbTrackPlayback";
            this.cbTrackPlayback.CheckedChanged += new System.EventHandler(this.cbTrackPlayback_CheckedChanged);
            // 
            // lblDirection
            // 
            resources.ApplyResources(this.lblDirection, "lblDirection");
            this.lblDirection.Name = "lblDirection";
            // 
            // cmbDirection
            // 
            this.cmbDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDirection.FormattingEnabled = true;
            this.cmbDirection.Items.AddRange(new object[] {
            resources.GetString("cmbDirection.Items"),
            resources.GetString("cmbDirection.Items1")});
            resources.ApplyResources(this.cmbDirection, "cmbDirection");
            this.cmbDirection.Name = "cmbDirection";
            this.cmbDirection.SelectedIndexChanged += new System.EventHandler(this.cmbDirection_SelectedIndexChanged);
            this.cmbDirection.KeyDown += new KeyEventHandler(this.combo_KeyDown);
            this.cmbDirection.KeyPress += new KeyPressEventHandler(this.combo_KeyPress);
            // 
            // lblPlotType
            // 
            resources.ApplyResources(this.lblPlotType, "lblPlotType");
            this.lblPlotType.Name = "lblPlotType";
            // 
            // cmbPlotType
            // 
            this.cmbPlotType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPlotType.FormattingEnabled = true;
            this.cmbPlotType.Items.AddRange(new object[] {
            resources.GetString("cmbPlotType.Items"),
            resources.GetString("cmbPlotType.Items1"),
            resources.GetString("cmbPlotType.Items2")});
            resources.ApplyResources(this.cmbPlotType, "cmbPlotType");
            this.cmbPlotType.Name = "cmbPlotType";
            this.cmbPlotType.SelectedIndexChanged += new System.EventHandler(this.cmbPlotType_SelectedIndexChanged);
            this.cmbPlotType.KeyDown += new KeyEventHandler(this.combo_KeyDown);
            this.cmbPlotType.KeyPress += new KeyPressEventHandler(this.combo_KeyPress);
            // 
            // lblRoi
            // 
            resources.ApplyResources(this.lblRoi, "lblRoi");
            this.lblRoi.Name = "lblRoi";
            // 
            // cmbRois
            // 
            this.cmbRois.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbRois.FormattingEnabled = true;
            resources.ApplyResources(this.cmbRois, "cmbRois");
            this.cmbRois.Name = "cmbRois";
            this.cmbRois.SelectedIndexChanged += new System.EventHandler(this.cmbRois_SelectedIndexChanged);
            this.cmbRois.KeyDown += new KeyEventHandler(this.combo_KeyDown);
            this.cmbRois.KeyPress += new KeyPressEventHandler(this.combo_KeyPress);
            // 
            // chkHidden
            // 
            resources.ApplyResources(this.chkHidden, "chkHidden");
            this.chkHidden.Name = "chkHidden";
            this.chkHidden.CheckedChanged += new System.EventHandler(this.chkHidden_CheckedChanged);
            // 
            // pnlHideManLock
            // 
            resources.ApplyResources(this.pnlHideManLock, "pnlHideManLock");
            this.pnlHideManLock.Controls.Add(this.chkManual);
            this.pnlHideManLock.Controls.Add(this.chkLocked);
            this.pnlHideManLock.Controls.Add(this.chkHidden);
            this.pnlHideManLock.Name = "pnlHideManLock";
            // 
            // chkManual
            // 
            resources.ApplyResources(this.chkManual, "chkManual");
            this.chkManual.Name = "chkManual";
            // 
            // chkLocked
            // 
            resources.ApplyResources(this.chkLocked, "chkLocked");
            this.chkLocked.Name = "chkLocked";
            this.chkLocked.CheckedChanged += new System.EventHandler(this.chkLocked_CheckedChanged);
            // 
            // pnlAngle
            // 
            resources.ApplyResources(this.pnlAngle, "pnlAngle");
            this.pnlAngle.Controls.Add(this.rbObtuse);
            this.pnlAngle.Controls.Add(this.rbAcute);
            this.pnlAngle.Name = "pnlAngle";
            // 
            // rbObtuse
            // 
            resources.ApplyResources(this.rbObtuse, "rbObtuse");
            this.rbObtuse.Name = "rbObtuse";
            this.rbObtuse.TabStop = true;
            this.rbObtuse.UseVisualStyleBackColor = true;
            this.rbObtuse.Click += new System.EventHandler(this.rbAcuteObtuse_Click);
            // 
            // rbAcute
            // 
            resources.ApplyResources(this.rbAcute, "rbAcute");
            this.rbAcute.Name = "rbAcute";
            this.rbAcute.TabStop = true;
            this.rbAcute.UseVisualStyleBackColor = true;
            this.rbAcute.Click += new System.EventHandler(this.rbAcuteObtuse_Click);
            // 
            // pnlMeasUnit
            // 
            resources.ApplyResources(this.pnlMeasUnit, "pnlMeasUnit");
            this.pnlMeasUnit.Controls.Add(this.lblMeasUnit);
            this.pnlMeasUnit.Controls.Add(this.cmbMeasUnit);
            this.pnlMeasUnit.Name = "pnlMeasUnit";
            // 
            // lblMeasUnit
            // 
            resources.ApplyResources(this.lblMeasUnit, "lblMeasUnit");
            this.lblMeasUnit.Name = "lblMeasUnit";
            // 
            // cmbMeasUnit
            // 
            this.cmbMeasUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMeasUnit.FormattingEnabled = true;
            this.cmbMeasUnit.Items.AddRange(new object[] {
            resources.GetString("cmbMeasUnit.Items"),
            resources.GetString("cmbMeasUnit.Items1"),
            resources.GetString("cmbMeasUnit.Items2")});
            resources.ApplyResources(this.cmbMeasUnit, "cmbMeasUnit");
            this.cmbMeasUnit.Name = "cmbMeasUnit";
            this.cmbMeasUnit.SelectedValueChanged += new System.EventHandler(this.cmbMeasUnit_SelectedValueChanged);
            // 
            // pnlZoom
            // 
            resources.ApplyResources(this.pnlZoom, "pnlZoom");
            this.pnlZoom.Controls.Add(this.cbZoomConnect);
            this.pnlZoom.Controls.Add(this.nudZoomPct);
            this.pnlZoom.Controls.Add(this.lblZoomPct);
            this.pnlZoom.Controls.Add(this.trkZoomPct);
            this.pnlZoom.Name = "pnlZoom";
            // 
            // cbZoomConnect
            // 
            resources.ApplyResources(this.cbZoomConnect, "cbZoomConnect");
            this.cbZoomConnect.Name = "cbZoomConnect";
            this.cbZoomConnect.CheckedChanged += new System.EventHandler(this.cbZoomConnect_CheckedChanged);
            // 
            // nudZoomPct
            //
            resources.ApplyResources(this.nudZoomPct, "nudZoomPct");
            nudZoomPct.Name = "nudFillTransp";
            this.nudZoomPct.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudZoomPct.Properties.Appearance.Font")));
            this.nudZoomPct.Properties.Appearance.Options.UseFont = true;
            this.nudZoomPct.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudZoomPct.Properties.Buttons"))), resources.GetString("nudZoomPct.Properties.Buttons1"), ((int)(resources.GetObject("nudZoomPct.Properties.Buttons2"))), ((bool)(resources.GetObject("nudZoomPct.Properties.Buttons3"))), ((bool)(resources.GetObject("nudZoomPct.Properties.Buttons4"))), ((bool)(resources.GetObject("nudZoomPct.Properties.Buttons5"))), editorButtonImageOptions5, keyShortcut2, serializableAppearanceObject17, serializableAppearanceObject18, serializableAppearanceObject19, serializableAppearanceObject20, resources.GetString("nudZoomPct.Properties.Buttons6"), resources.GetObject("nudZoomPct.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudZoomPct.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudZoomPct.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudZoomPct.Properties.Buttons10"))), resources.GetString("nudZoomPct.Properties.Buttons11"), ((int)(resources.GetObject("nudZoomPct.Properties.Buttons12"))), ((bool)(resources.GetObject("nudZoomPct.Properties.Buttons13"))), ((bool)(resources.GetObject("nudZoomPct.Properties.Buttons14"))), ((bool)(resources.GetObject("nudZoomPct.Properties.Buttons15"))), editorButtonImageOptions6, keyShortcut2, serializableAppearanceObject21, serializableAppearanceObject22, serializableAppearanceObject23, serializableAppearanceObject24, resources.GetString("nudZoomPct.Properties.Buttons16"), resources.GetObject("nudZoomPct.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudZoomPct.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudZoomPct.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudZoomPct.Properties.Buttons20"))))});
            this.nudZoomPct.Properties.Mask.EditMask = resources.GetString("nudZoomPct.Properties.Mask.EditMask");
            this.nudZoomPct.Properties.MaxValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudZoomPct.Properties.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudZoomPct.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudZoomPct.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudZoomPct.EditValueChanged += new System.EventHandler(this.nudZoomPct_ValueChanged);
            // 
            // lblZoomPct
            // 
            resources.ApplyResources(this.lblZoomPct, "lblZoomPct");
            this.lblZoomPct.Name = "lblZoomPct";
            resources.ApplyResources(this.trkZoomPct, "trkZoomPct");
            this.trkZoomPct.Maximum = 1000;
            this.trkZoomPct.Minimum = 100;
            this.trkZoomPct.Name = "trkZoomPct";
            this.trkZoomPct.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trkZoomPct.Value = 200;
            this.trkZoomPct.ValueChanged += new System.EventHandler(this.trkZoomPct_ValueChanged);
            // 
            // pnlGrid
            // 
            resources.ApplyResources(this.pnlGrid, "pnlGrid");
            this.pnlGrid.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlGrid.Controls.Add(this.lblYUnits);
            this.pnlGrid.Controls.Add(this.lblXUnits);
            this.pnlGrid.Controls.Add(this.lblCols);
            this.pnlGrid.Controls.Add(this.lblRows);
            this.pnlGrid.Controls.Add(this.lblDispUnit);
            this.pnlGrid.Controls.Add(this.cmbGridUnit);
            this.pnlGrid.Controls.Add(this.nudRows);
            this.pnlGrid.Controls.Add(this.nudCols);
            this.pnlGrid.Controls.Add(this.nudXUnits);
            this.pnlGrid.Controls.Add(this.nudYUnits);
            this.pnlGrid.Name = "pnlGrid";
            // 
            // lblYUnits
            // 
            resources.ApplyResources(this.lblYUnits, "lblYUnits");
            this.lblYUnits.Name = "lblYUnits";
            // 
            // lblXUnits
            // 
            resources.ApplyResources(this.lblXUnits, "lblXUnits");
            this.lblXUnits.Name = "lblXUnits";
            // 
            // lblCols
            // 
            resources.ApplyResources(this.lblCols, "lblCols");
            this.lblCols.Name = "lblCols";
            // 
            // lblRows
            // 
            resources.ApplyResources(this.lblRows, "lblRows");
            this.lblRows.Name = "lblRows";
            // 
            // lblDispUnit
            // 
            resources.ApplyResources(this.lblDispUnit, "lblDispUnit");
            this.lblDispUnit.Name = "lblDispUnit";
            // 
            // cmbGridUnit
            // 
            this.cmbGridUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbGridUnit.FormattingEnabled = true;
            this.cmbGridUnit.Items.AddRange(new object[] {
            resources.GetString("cmbGridUnit.Items"),
            resources.GetString("cmbGridUnit.Items1"),
            resources.GetString("cmbGridUnit.Items2")});
            resources.ApplyResources(this.cmbGridUnit, "cmbGridUnit");
            this.cmbGridUnit.Name = "cmbGridUnit";
            this.cmbGridUnit.SelectedIndexChanged += new System.EventHandler(this.cmbGridUnit_SelectedIndexChanged);
            // 
            // nudRows
            //
            resources.ApplyResources(this.nudRows, "nudRows");
            nudRows.Name = "nudFillTransp";
            this.nudRows.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudRows.Properties.Appearance.Font")));
            this.nudRows.Properties.Appearance.Options.UseFont = true;
            this.nudRows.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudRows.Properties.Buttons"))), resources.GetString("nudRows.Properties.Buttons1"), ((int)(resources.GetObject("nudRows.Properties.Buttons2"))), ((bool)(resources.GetObject("nudRows.Properties.Buttons3"))), ((bool)(resources.GetObject("nudRows.Properties.Buttons4"))), ((bool)(resources.GetObject("nudRows.Properties.Buttons5"))), editorButtonImageOptions7, keyShortcut3, serializableAppearanceObject25, serializableAppearanceObject26, serializableAppearanceObject27, serializableAppearanceObject28, resources.GetString("nudRows.Properties.Buttons6"), resources.GetObject("nudRows.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudRows.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudRows.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudRows.Properties.Buttons10"))), resources.GetString("nudRows.Properties.Buttons11"), ((int)(resources.GetObject("nudRows.Properties.Buttons12"))), ((bool)(resources.GetObject("nudRows.Properties.Buttons13"))), ((bool)(resources.GetObject("nudRows.Properties.Buttons14"))), ((bool)(resources.GetObject("nudRows.Properties.Buttons15"))), editorButtonImageOptions8, keyShortcut3, serializableAppearanceObject29, serializableAppearanceObject30, serializableAppearanceObject31, serializableAppearanceObject32, resources.GetString("nudRows.Properties.Buttons16"), resources.GetObject("nudRows.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudRows.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudRows.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudRows.Properties.Buttons20"))))});
            this.nudRows.Properties.Mask.EditMask = resources.GetString("nudRows.Properties.Mask.EditMask");
            this.nudRows.Properties.MaxValue = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.nudRows.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudRows.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudRows.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudRows.ValueChanged += new System.EventHandler(this.nudRows_ValueChanged);
            // 
            // nudCols
            //
            resources.ApplyResources(this.nudCols, "nudCols");
            nudCols.Name = "nudFillTransp";
            this.nudCols.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudCols.Properties.Appearance.Font")));
            this.nudCols.Properties.Appearance.Options.UseFont = true;
            this.nudCols.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudCols.Properties.Buttons"))), resources.GetString("nudCols.Properties.Buttons1"), ((int)(resources.GetObject("nudCols.Properties.Buttons2"))), ((bool)(resources.GetObject("nudCols.Properties.Buttons3"))), ((bool)(resources.GetObject("nudCols.Properties.Buttons4"))), ((bool)(resources.GetObject("nudCols.Properties.Buttons5"))), editorButtonImageOptions9, keyShortcut4, serializableAppearanceObject33, serializableAppearanceObject34, serializableAppearanceObject35, serializableAppearanceObject36, resources.GetString("nudCols.Properties.Buttons6"), resources.GetObject("nudCols.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudCols.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudCols.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudCols.Properties.Buttons10"))), resources.GetString("nudCols.Properties.Buttons11"), ((int)(resources.GetObject("nudCols.Properties.Buttons12"))), ((bool)(resources.GetObject("nudCols.Properties.Buttons13"))), ((bool)(resources.GetObject("nudCols.Properties.Buttons14"))), ((bool)(resources.GetObject("nudCols.Properties.Buttons15"))), editorButtonImageOptions10, keyShortcut4, serializableAppearanceObject37, serializableAppearanceObject38, serializableAppearanceObject39, serializableAppearanceObject40, resources.GetString("nudCols.Properties.Buttons16"), resources.GetObject("nudCols.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudCols.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudCols.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudCols.Properties.Buttons20"))))});
            this.nudCols.Properties.Mask.EditMask = resources.GetString("nudCols.Properties.Mask.EditMask");
            this.nudCols.Properties.MaxValue = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.nudCols.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudCols.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudCols.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudCols.ValueChanged += new System.EventHandler(this.nudCols_ValueChanged);
            // 
            // nudXUnits
            //
            resources.ApplyResources(this.nudXUnits, "nudXUnits");
            nudXUnits.Name = "nudFillTransp";
            this.nudXUnits.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudXUnits.Properties.Appearance.Font")));
            this.nudXUnits.Properties.Appearance.Options.UseFont = true;
            this.nudXUnits.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudXUnits.Properties.Buttons"))), resources.GetString("nudXUnits.Properties.Buttons1"), ((int)(resources.GetObject("nudXUnits.Properties.Buttons2"))), ((bool)(resources.GetObject("nudXUnits.Properties.Buttons3"))), ((bool)(resources.GetObject("nudXUnits.Properties.Buttons4"))), ((bool)(resources.GetObject("nudXUnits.Properties.Buttons5"))), editorButtonImageOptions11, keyShortcut5, serializableAppearanceObject41, serializableAppearanceObject42, serializableAppearanceObject43, serializableAppearanceObject44, resources.GetString("nudXUnits.Properties.Buttons6"), resources.GetObject("nudXUnits.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudXUnits.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudXUnits.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudXUnits.Properties.Buttons10"))), resources.GetString("nudXUnits.Properties.Buttons11"), ((int)(resources.GetObject("nudXUnits.Properties.Buttons12"))), ((bool)(resources.GetObject("nudXUnits.Properties.Buttons13"))), ((bool)(resources.GetObject("nudXUnits.Properties.Buttons14"))), ((bool)(resources.GetObject("nudXUnits.Properties.Buttons15"))), editorButtonImageOptions12, keyShortcut5, serializableAppearanceObject45, serializableAppearanceObject46, serializableAppearanceObject47, serializableAppearanceObject48, resources.GetString("nudXUnits.Properties.Buttons16"), resources.GetObject("nudXUnits.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudXUnits.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudXUnits.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudXUnits.Properties.Buttons20"))))});
            this.nudXUnits.Properties.Mask.EditMask = resources.GetString("nudXUnits.Properties.Mask.EditMask");
            this.nudXUnits.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudXUnits.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudXUnits.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudXUnits.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudXUnits.ValueChanged += new System.EventHandler(this.nudXUnits_ValueChanged);
            // 
            // nudYUnits
            //
            resources.ApplyResources(this.nudYUnits, "nudYUnits");
            nudYUnits.Name = "nudFillTransp";
            this.nudYUnits.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("nudYUnits.Properties.Appearance.Font")));
            this.nudYUnits.Properties.Appearance.Options.UseFont = true;
            this.nudYUnits.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudYUnits.Properties.Buttons"))), resources.GetString("nudYUnits.Properties.Buttons1"), ((int)(resources.GetObject("nudYUnits.Properties.Buttons2"))), ((bool)(resources.GetObject("nudYUnits.Properties.Buttons3"))), ((bool)(resources.GetObject("nudYUnits.Properties.Buttons4"))), ((bool)(resources.GetObject("nudYUnits.Properties.Buttons5"))), editorButtonImageOptions13, keyShortcut6, serializableAppearanceObject49, serializableAppearanceObject50, serializableAppearanceObject51, serializableAppearanceObject52, resources.GetString("nudYUnits.Properties.Buttons6"), resources.GetObject("nudYUnits.Properties.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudYUnits.Properties.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudYUnits.Properties.Buttons9")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudYUnits.Properties.Buttons10"))), resources.GetString("nudYUnits.Properties.Buttons11"), ((int)(resources.GetObject("nudYUnits.Properties.Buttons12"))), ((bool)(resources.GetObject("nudYUnits.Properties.Buttons13"))), ((bool)(resources.GetObject("nudYUnits.Properties.Buttons14"))), ((bool)(resources.GetObject("nudYUnits.Properties.Buttons15"))), editorButtonImageOptions14, keyShortcut6, serializableAppearanceObject53, serializableAppearanceObject54, serializableAppearanceObject55, serializableAppearanceObject56, resources.GetString("nudYUnits.Properties.Buttons16"), resources.GetObject("nudYUnits.Properties.Buttons17"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("nudYUnits.Properties.Buttons18"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("nudYUnits.Properties.Buttons19")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("nudYUnits.Properties.Buttons20"))))});
            this.nudYUnits.Properties.Mask.EditMask = resources.GetString("nudYUnits.Properties.Mask.EditMask");
            this.nudYUnits.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudYUnits.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudYUnits.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.nudYUnits.Properties.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.spinEdit_Properties_ButtonPressed);
            this.nudYUnits.ValueChanged += new System.EventHandler(this.nudYUnits_ValueChanged);
            // 
            // pnlDistance
            // 
            resources.ApplyResources(this.pnlDistance, "pnlDistance");
            this.pnlDistance.Controls.Add(this.lblRoiDist);
            this.pnlDistance.Controls.Add(this.cmbDistance);
            this.pnlDistance.Name = "pnlDistance";
            // 
            // lblRoiDist
            // 
            resources.ApplyResources(this.lblRoiDist, "lblRoiDist");
            this.lblRoiDist.Name = "lblRoiDist";
            // 
            // cmbDistance
            // 
            this.cmbDistance.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDistance.FormattingEnabled = true;
            this.cmbDistance.Items.AddRange(new object[] {
            resources.GetString("cmbDistance.Items"),
            resources.GetString("cmbDistance.Items1"),
            resources.GetString("cmbDistance.Items2")});
            resources.ApplyResources(this.cmbDistance, "cmbDistance");
            this.cmbDistance.Name = "cmbDistance";
            this.cmbDistance.SelectedIndexChanged += new System.EventHandler(this.cmbDistance_SelectedIndexChanged);
            // 
            // pnlDTFormat
            // 
            resources.ApplyResources(this.pnlDTFormat, "pnlDTFormat");
            this.pnlDTFormat.Controls.Add(this.cmbDTFormat);
            this.pnlDTFormat.Controls.Add(this.lblFormat);
            this.pnlDTFormat.Name = "pnlDTFormat";
            // 
            // cmbDTFormat
            //
            this.cmbDTFormat.FormattingEnabled = true;
            this.cmbDTFormat.Items.AddRange(new object[] {
            resources.GetString("cmbDTFormat.Items"),
            resources.GetString("cmbDTFormat.Items1"),
            resources.GetString("cmbDTFormat.Items2")});
            resources.ApplyResources(this.cmbDTFormat, "cmbDTFormat");
            this.cmbDTFormat.Name = "cmbDTFormat";
            this.cmbDTFormat.SelectedValueChanged += new System.EventHandler(this.cmbDTFormat_SelectedValueChanged);
            // 
            // lblFormat
            // 
            resources.ApplyResources(this.lblFormat, "lblFormat");
            this.lblFormat.Name = "lblFormat";
            // 
            // pnlAlignment
            // 
            resources.ApplyResources(this.pnlAlignment, "pnlAlignment");
            this.pnlAlignment.Controls.Add(this.gbTxtAlign);
            this.pnlAlignment.Name = "pnlAlignment";
            // 
            // gbTxtAlign
            // 
            this.gbTxtAlign.Controls.Add(this.rbTxtRight);
            this.gbTxtAlign.Controls.Add(this.rbTxtMiddle);
            this.gbTxtAlign.Controls.Add(this.rbTxtLeft);
            resources.ApplyResources(this.gbTxtAlign, "gbTxtAlign");
            this.gbTxtAlign.Name = "gbTxtAlign";
            this.gbTxtAlign.TabStop = false;
            // 
            // rbTxtRight
            // 
            resources.ApplyResources(this.rbTxtRight, "rbTxtRight");
            this.rbTxtRight.Name = "rbTxtRight";
            this.rbTxtRight.TabStop = true;
            this.rbTxtRight.UseVisualStyleBackColor = true;
            this.rbTxtRight.CheckedChanged += new System.EventHandler(this.rbTxtAlign_CheckedChanged);
            // 
            // rbTxtMiddle
            // 
            resources.ApplyResources(this.rbTxtMiddle, "rbTxtMiddle");
            this.rbTxtMiddle.Name = "rbTxtMiddle";
            this.rbTxtMiddle.TabStop = true;
            this.rbTxtMiddle.UseVisualStyleBackColor = true;
            this.rbTxtMiddle.CheckedChanged += new System.EventHandler(this.rbTxtAlign_CheckedChanged);
            // 
            // rbTxtLeft
            // 
            resources.ApplyResources(this.rbTxtLeft, "rbTxtLeft");
            this.rbTxtLeft.Name = "rbTxtLeft";
            this.rbTxtLeft.TabStop = true;
            this.rbTxtLeft.UseVisualStyleBackColor = true;
            this.rbTxtLeft.CheckedChanged += new System.EventHandler(this.rbTxtAlign_CheckedChanged);
            // 
            // pnlText
            // 
            resources.ApplyResources(this.pnlText, "pnlText");
            this.pnlText.Controls.Add(this.rtbText);
            this.pnlText.Controls.Add(this.labelTextString);
            this.pnlText.Name = "pnlText";
            // 
            // rtbText
            // 
            resources.ApplyResources(this.rtbText, "rtbText");
            this.rtbText.Name = "rtbText";
            this.rtbText.TextChanged += new System.EventHandler(this.rtbText_TextChanged);
            // 
            // labelTextString
            // 
            resources.ApplyResources(this.labelTextString, "labelTextString");
            this.labelTextString.Name = "labelTextString";
            // 
            // AnnotationPropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.pnlDTFormat);
            this.Controls.Add(this.pnlAlignment);
            this.Controls.Add(this.pnlText);
            this.Controls.Add(this.pnlDistance);
            this.Controls.Add(this.pnlGrid);
            this.Controls.Add(this.pnlZoom);
            this.Controls.Add(this.pnlMeasUnit);
            this.Controls.Add(this.pnlAngle);
            this.Controls.Add(this.pnlHideManLock);
            this.Controls.Add(this.pnlRoiPlot);
            this.Controls.Add(this.pnlFuture);
            this.Controls.Add(this.pnlTransp);
            this.Controls.Add(this.pnlFont);
            this.Controls.Add(this.pnlImage);
            this.Controls.Add(this.pnlArrow);
            this.Controls.Add(this.pnlFill);
            this.Controls.Add(this.pnlAspect);
            this.Controls.Add(this.pnlLineWidth);
            this.Controls.Add(this.pnlLineText);
            this.Controls.Add(this.btnHidden);
            this.Controls.Add(this.pnlAdvTools);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AnnotationPropertiesDialog";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AnnotationPropertiesDialog_FormClosing);
            this.Load += new System.EventHandler(this.AnnotationPropertiesDialog_Load);
            this.LocationChanged += new System.EventHandler(this.AnnotationPropertiesDialog_LocationChanged);
            this.VisibleChanged += new System.EventHandler(this.AnnotationPropertiesDialog_VisibleChanged);
            this.KeyDown += new KeyEventHandler(this.AnnotationPropertiesDialog_KeyDown);
            this.Move += new System.EventHandler(this.AnnotationPropertiesDialog_Move);
            ((System.ComponentModel.ISupportInitialize)nudWidth).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudHeight).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudAngle).EndInit();
            pnlAdvTools.ResumeLayout(false);
            pnlAdvTools.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudLocX).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudLocY).EndInit();
            ((System.ComponentModel.ISupportInitialize)trkFillTransp).EndInit();
            pnlLineText.ResumeLayout(false);
            pnlLineText.PerformLayout();
            pnlLineWidth.ResumeLayout(false);
            pnlLineWidth.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudLineWidth.Properties).EndInit();
            pnlAspect.ResumeLayout(false);
            pnlFill.ResumeLayout(false);
            pnlFill.PerformLayout();
            pnlArrow.ResumeLayout(false);
            pnlArrow.PerformLayout();
            pnlTransp.ResumeLayout(false);
            pnlTransp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudFillTransp.Properties).EndInit();
            pnlFont.ResumeLayout(false);
            pnlFont.PerformLayout();
            pnlImage.ResumeLayout(false);
            pnlImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudHighlightOffset).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudShadowOffset).EndInit();
            pnlFuture.ResumeLayout(false);
            pnlFuture.PerformLayout();
            pnlRoiPlot.ResumeLayout(false);
            pnlRoiPlot.PerformLayout();
            pnlHideManLock.ResumeLayout(false);
            pnlAngle.ResumeLayout(false);
            pnlAngle.PerformLayout();
            pnlMeasUnit.ResumeLayout(false);
            pnlMeasUnit.PerformLayout();
            pnlZoom.ResumeLayout(false);
            pnlZoom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudZoomPct.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)trkZoomPct).EndInit();
            pnlGrid.ResumeLayout(false);
            pnlGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudRows.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudCols.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudXUnits.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudYUnits.Properties).EndInit();
            pnlDistance.ResumeLayout(false);
            pnlDistance.PerformLayout();
            pnlDTFormat.ResumeLayout(false);
            pnlDTFormat.PerformLayout();
            pnlAlignment.ResumeLayout(false);
            gbTxtAlign.ResumeLayout(false);
            gbTxtAlign.PerformLayout();
            pnlText.ResumeLayout(false);
            pnlText.PerformLayout();
            ResumeLayout(false);
        }
    }
}
