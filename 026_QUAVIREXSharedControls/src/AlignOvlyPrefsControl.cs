/*
 * A small user control for overlay display preferences: an opacity slider, an Image/Edges pair of
 * radio buttons, a Color check box and a button that opens a color picker. The ShowEdges,
 * RecolorOverlay and OverlayColor setters update their field and widgets and then raise
 * ModeChanged or ColorChanged. While they change the widgets they set _inUpdate, so the widget
 * handlers return early and do not re-enter. User clicks take the other way, from the handlers
 * back into those same setters. Slider moves raise ValueChanged. While the control is visible, an
 * application message filter watches left and right button presses and raises CloseRequest when
 * one lands outside it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LorraRex;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    public class AlignOvlyPrefsControl : UserControl
    {
        /// <summary>
        /// Raised from the slider's ValueChanged handler; read Opacity to get the new value.
        /// </summary>
        public event EventHandler ValueChanged;
        public event EventHandler ModeChanged;
        public event EventHandler ColorChanged;
        /// <summary>
        /// Raised with null event args, not EventArgs.Empty, so handlers must not use the args.
        /// </summary>
        public event EventHandler CloseRequest;

        // destructible data
        private QUAVIREX_log _logger = null;

        // nondestructible data
        private ColorSlider _slider = null;
        /// <summary>
        /// Each instance owns its own filter, so the hide branch removes the filter that this
        /// instance added.
        /// </summary>
        private MouseDownFilter _mdf = null;
        /// <summary>
        /// True only between the show and hide branches of the VisibleChanged handler. The hide
        /// branch uses it so it unhooks and unregisters the filter only if the show branch
        /// registered it.
        /// </summary>
        private bool _mdfActive = false;

        /// <summary>
        /// Shown as btnColor's back color, and reset to the same yellow in the constructor.
        /// </summary>
        private Color _overlayColor = Color.Yellow;

        // control data
        bool _inUpdate = false;
        /// <summary>
        /// True means edges mode. rbEdges always mirrors this field, and rbImage shows its
        /// opposite.
        /// </summary>
        bool _showEdges = false;
        /// <summary>
        /// Mirrors chkColor.Checked. Only ColorChanged reports a change to it.
        /// </summary>
        bool _recolorOverlay = false;

        private IContainer components = null;
        private Panel pnl;
        private Panel pnlSlider;
        private PictureBox pbxOpaque;
        private PictureBox pbxTransparent;
        private ToolTip toolTip;
        private RadioButton rbEdges;
        private RadioButton rbImage;
        private Button btnColor;
        private CheckBox chkColor;


        /// <summary>
        /// touchUIMode picks the larger layout and thumb size. It also sets DevExpress
        /// WindowsFormsSettings, which are static, so touch scrolling and touch UI apply to every
        /// DevExpress editor in the application, not just this control.
        /// </summary>
        public AlignOvlyPrefsControl(QUAVIREX_log logger, ImageProvider imageProvider, bool touchUIMode = false)
        {
            if (touchUIMode)
            {
                InitializeComponentTouchUI();
                DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
                DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
            }
            else
                InitializeComponent();

            _logger = logger;
            // The filter is created once here and is registered with Application only while the
            // control is visible.
            _mdf = new MouseDownFilter();
            _mdfActive = false;

            // assign image to the image boxes
            pbxOpaque.Image = imageProvider.GetImageList(enButtonSize.Small, touchUIMode).Images[(int)enImageIndexSmall.Ovly_Opaque];
            pbxTransparent.Image = imageProvider.GetImageList(enButtonSize.Small, touchUIMode).Images[(int)enImageIndexSmall.Ovly_Transparent];

            _slider = new ColorSlider(false);
            _slider.Dock = DockStyle.Fill;
            _slider.Orientation = System.Windows.Forms.Orientation.Horizontal;
            _slider.BarInnerColor = Color.LightGray;
            _slider.BarOuterColor = Color.DarkGray;
            _slider.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _slider.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _slider.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _slider.ThumbSize = (touchUIMode)? 20 : 10;
            // A range of 5..95 means Opacity reads from 0.95 (slider at 5) down to 0.05 (slider at
            // 95). A user dragging the slider can never reach fully opaque or fully transparent.
            _slider.Minimum = 5;
            _slider.Maximum = 95;
            _slider.SmallChange = 1;
            _slider.LargeChange = 1;
            toolTip.SetToolTip(_slider, Resources.ID_OvlyTransp);
            // Subscribed before the initial mode and color setup; any slider move from then on
            // goes through _slider_ValueChanged.
            _slider.ValueChanged += _slider_ValueChanged;
            _slider.Visible = true;

            this.pnlSlider.Controls.Add(_slider);

            // Guards the initial radio and check box settings, so rbMode_CheckedChanged returns
            // early and no ModeChanged is raised while the control is being built.
            _inUpdate = true;

            _showEdges = false;
            rbImage.Checked = !_showEdges;
            rbEdges.Checked = _showEdges;

            _recolorOverlay = false;
            _overlayColor = Color.Yellow;
            btnColor.BackColor = _overlayColor;

            _inUpdate = false;
        }

        /// <summary>
        /// Opacity is the inverse of the slider percentage. A slider value of 30 reads as 1 -
        /// 30/100 = 0.7, and setting 0.7 gives 70, which puts the slider back at 30.
        /// </summary>
        public float Opacity
        {
            get
            {
                float opacity = 1 - (float)_slider.Value / 100;

                return opacity;
            }
            set
            {
                // Math.Round rounds halves to even by default, so an opacity of 0.125 becomes 12.5
                // and then 12, and the slider is set to 88.
                int sliderValue = (int)Math.Round(100 * value);

                // The clamp only bounds the value to 0..100, not to the slider's 5..95. An opacity
                // of 1.0 passes 0 on to _slider.Value as it is.
                if (sliderValue < 0)
                    sliderValue = 0;
                if (sliderValue > 100)
                    sliderValue = 100;

                _slider.Value = 100 - sliderValue;
            }
        }

        public bool ShowEdges
        {
            get { return _showEdges; }

            set
            {
                // Nothing happens when the value is unchanged. That makes the second
                // CheckedChanged call of a radio pair a no-op, and ModeChanged fires once per real
                // change.
                if (ShowEdges != value)
                {
                    // Set before touching the radio buttons because each Checked assignment fires
                    // rbMode_CheckedChanged. It is cleared before ModeChanged is raised, so
                    // handlers see the control in its normal state.
                    _inUpdate = true;
                    _showEdges = value;
                    rbImage.Checked = !_showEdges;
                    rbEdges.Checked = _showEdges;
                    _inUpdate = false;

                    if (ModeChanged != null)
                        ModeChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool RecolorOverlay
        {
            get { return _recolorOverlay; }

            set
            {
                // Same pattern as ShowEdges: _inUpdate keeps chkColor_CheckedChanged from
                // re-entering while the check box is synced, and ColorChanged fires only on a real
                // change.
                if (_recolorOverlay != value)
                {
                    _inUpdate = true;
                    _recolorOverlay = value;
                    chkColor.Checked = _recolorOverlay;
                    _inUpdate = false;

                    if (ColorChanged != null)
                        ColorChanged(this, EventArgs.Empty);
                }
            }
        }

        public Color OverlayColor
        {
            get { return _overlayColor; }

            set
            {
                // No _inUpdate guard is needed here, because setting btnColor.BackColor fires no
                // handler in this control. Color equality also compares name and kind, so a dialog
                // color with the same ARGB as a named color like Color.Yellow still counts as a
                // change.
                if (_overlayColor != value)
                {
                    _overlayColor = value;
                    btnColor.BackColor = _overlayColor;

                    if (ColorChanged != null)
                        ColorChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Passes through the slider's own mouse-down state.
        /// </summary>
        public bool IsMouseDown
        {
            get
            {
                return _slider.IsMouseDown;
            }
        }

        private void _slider_ValueChanged(object sender, EventArgs e)
        {
            // Slider changes made while _inUpdate is set are not reported.
            if (_inUpdate)
                return;

            if (ValueChanged != null)
                ValueChanged(this, new EventArgs());
        }

        /// <summary>
        /// Showing the control registers the filter and attaches _mdf_MouseDown. Hiding it reverses
        /// both, but only when _mdfActive says they were done.
        /// </summary>
        private void AlignOvlyPrefsControl_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                Application.AddMessageFilter(_mdf);
                _mdf.MouseDown += _mdf_MouseDown;
                _mdfActive = true;
            }
            else
            {
                if (_mdfActive)
                {
                    _mdf.MouseDown -= _mdf_MouseDown;
                    Application.RemoveMessageFilter(_mdf);
                    _mdfActive = false;
                }
            }
        }

        /// <summary>
        /// The filter's screen point is converted to client coordinates and compared with this
        /// control's client rectangle; pressing a button
        /// anywhere outside it raises CloseRequest with null event args.
        /// </summary>
        private void _mdf_MouseDown(Point p)
        {
            // The point arrives in screen coordinates, so it is mapped into this control's client
            // space before the bounds test. Presses on child controls such as the slider fall
            // inside ClientRectangle and do not close.
            if (this.ClientRectangle.Contains(this.PointToClient(p)) == false)
            {
                if (CloseRequest != null)
                    CloseRequest(this, null);
            }
        }

        /// <summary>
        /// Both radio buttons share this handler. A user pick fires it twice, once for the button
        /// being unchecked and once for the one being checked. Both routes give the same ShowEdges
        /// value: clicking Edges gives !false = true from rbImage and true from rbEdges. So the
        /// setter raises ModeChanged only on the first call.
        /// </summary>
        private void rbMode_CheckedChanged(object sender, EventArgs e)
        {
            if (_inUpdate)
                return;

            var rb = sender as RadioButton;

            if (rb != null)
            {
                if (rb.Name == "rbImage")
                {
                    this.ShowEdges = !rbImage.Checked;
                }
                else if (rb.Name == "rbEdges")
                {
                    this.ShowEdges = rbEdges.Checked;
                }
                else
                    throw new Exception("AlignOvlyPrefsControl.rbMode_CheckedChanged - unrecognized radio button");
            }
        }

        private void chkColor_CheckedChanged(object sender, EventArgs e)
        {
            if (_inUpdate)
                return;

            // Goes through the property so that ColorChanged is raised and the field stays in step
            // with the check box.
            this.RecolorOverlay = chkColor.Checked;
        }

        private void btnColor_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current overlay color. Only an OK result is applied, through
            // OverlayColor, which also recolors btnColor and raises ColorChanged.
            var dlg = new ColorDialog();
            dlg.ShowHelp = true;
            dlg.Color = _overlayColor;

            if (dlg.ShowDialog(this) == DialogResult.OK)
                this.OverlayColor = dlg.Color;
        }

        protected override void Dispose(bool disposing)
        {
            // components only holds the tooltip. The slider and panels are disposed as child
            // controls by the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Desktop layout, 255x69: the two picture boxes sit at the ends of the top row with the
        /// slider panel between them, and the radios, check box and color button sit on the row
        /// below. It wires the same handlers as the touch layout, including VisibleChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.pnl = new Panel();
            this.pbxOpaque = new PictureBox();
            this.pbxTransparent = new PictureBox();
            this.pnlSlider = new Panel();
            this.toolTip = new ToolTip(this.components);
            this.btnColor = new Button();
            this.rbImage = new RadioButton();
            this.rbEdges = new RadioButton();
            this.chkColor = new CheckBox();
            this.pnl.SuspendLayout();
            ((ISupportInitialize)(this.pbxOpaque)).BeginInit();
            ((ISupportInitialize)(this.pbxTransparent)).BeginInit();
            this.SuspendLayout();
            // 
            // pnl
            // 
            this.pnl.BorderStyle = BorderStyle.FixedSingle;
            this.pnl.Controls.Add(this.chkColor);
            this.pnl.Controls.Add(this.rbEdges);
            this.pnl.Controls.Add(this.rbImage);
            this.pnl.Controls.Add(this.btnColor);
            this.pnl.Controls.Add(this.pbxOpaque);
            this.pnl.Controls.Add(this.pbxTransparent);
            this.pnl.Controls.Add(this.pnlSlider);
            this.pnl.Dock = DockStyle.Fill;
            this.pnl.Font = new Font("Segoe UI", 8.25F);
            this.pnl.Location = new Point(0, 0);
            this.pnl.Name = "pnl";
            this.pnl.Size = new Size(255, 69);
            this.pnl.TabIndex = 0;
            this.pnl.TabStop = true;
            // 
            // pbxOpaque
            // 
            this.pbxOpaque.Location = new Point(3, 5);
            this.pbxOpaque.Name = "pbxOpaque";
            this.pbxOpaque.Size = new Size(26, 26);
            this.pbxOpaque.TabIndex = 8;
            this.pbxOpaque.TabStop = false;
            // 
            // pbxTransparent
            // 
            this.pbxTransparent.Location = new Point(224, 5);
            this.pbxTransparent.Name = "pbxTransparent";
            this.pbxTransparent.Size = new Size(26, 26);
            this.pbxTransparent.TabIndex = 7;
            this.pbxTransparent.TabStop = false;
            // 
            // pnlSlider
            // 
            this.pnlSlider.Location = new Point(35, 7);
            this.pnlSlider.Name = "pnlSlider";
            this.pnlSlider.Size = new Size(183, 22);
            this.pnlSlider.TabIndex = 6;
            // 
            // btnColor
            // 
            this.btnColor.Location = new Point(209, 35);
            this.btnColor.Name = "btnColor";
            this.btnColor.Size = new Size(26, 26);
            this.btnColor.TabIndex = 9;
            this.btnColor.UseVisualStyleBackColor = true;
            this.btnColor.Click += new EventHandler(this.btnColor_Click);
            // 
            // rbImage
            // 
            this.rbImage.AutoSize = true;
            this.rbImage.Location = new Point(16, 40);
            this.rbImage.Name = "rbImage";
            this.rbImage.Size = new Size(56, 17);
            this.rbImage.TabIndex = 10;
            this.rbImage.TabStop = true;
            this.rbImage.Text = "Image";
            this.rbImage.UseVisualStyleBackColor = true;
            this.rbImage.CheckedChanged += new EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbEdges
            // 
            this.rbEdges.AutoSize = true;
            this.rbEdges.Location = new Point(81, 40);
            this.rbEdges.Name = "rbEdges";
            this.rbEdges.Size = new Size(56, 17);
            this.rbEdges.TabIndex = 11;
            this.rbEdges.TabStop = true;
            this.rbEdges.Text = "Edges";
            this.rbEdges.UseVisualStyleBackColor = true;
            this.rbEdges.CheckedChanged += new EventHandler(this.rbMode_CheckedChanged);
            // 
            // chkColor
            // 
            this.chkColor.AutoSize = true;
            this.chkColor.Location = new Point(155, 40);
            this.chkColor.Name = "chkColor";
            this.chkColor.Size = new Size(54, 17);
            this.chkColor.TabIndex = 12;
            this.chkColor.Text = "Color";
            this.chkColor.UseVisualStyleBackColor = true;
            this.chkColor.CheckedChanged += new EventHandler(this.chkColor_CheckedChanged);
            // 
            // AlignOvlyPrefsControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = SystemColors.ControlLightLight;
            this.Controls.Add(this.pnl);
            this.Name = "AlignOvlyPrefsControl";
            this.Size = new Size(255, 69);
            this.VisibleChanged += new EventHandler(this.AlignOvlyPrefsControl_VisibleChanged);
            this.pnl.ResumeLayout(false);
            this.pnl.PerformLayout();
            ((ISupportInitialize)(this.pbxOpaque)).EndInit();
            ((ISupportInitialize)(this.pbxTransparent)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Touch layout, 413x114, with 14.25 pt fonts and 48-pixel picture boxes and button. The
        /// control names and handlers match InitializeComponent, so all code outside the two layout
        /// methods behaves the same in both modes.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.components = new Container();
            this.pnl = new Panel();
            this.chkColor = new CheckBox();
            this.rbEdges = new RadioButton();
            this.rbImage = new RadioButton();
            this.btnColor = new Button();
            this.pbxOpaque = new PictureBox();
            this.pbxTransparent = new PictureBox();
            this.pnlSlider = new Panel();
            this.toolTip = new ToolTip(this.components);
            this.pnl.SuspendLayout();
            ((ISupportInitialize)(this.pbxOpaque)).BeginInit();
            ((ISupportInitialize)(this.pbxTransparent)).BeginInit();
            this.SuspendLayout();
            // 
            // pnl
            // 
            this.pnl.BorderStyle = BorderStyle.FixedSingle;
            this.pnl.Controls.Add(this.chkColor);
            this.pnl.Controls.Add(this.rbEdges);
            this.pnl.Controls.Add(this.rbImage);
            this.pnl.Controls.Add(this.btnColor);
            this.pnl.Controls.Add(this.pbxOpaque);
            this.pnl.Controls.Add(this.pbxTransparent);
            this.pnl.Controls.Add(this.pnlSlider);
            this.pnl.Dock = DockStyle.Fill;
            this.pnl.Font = new Font("Segoe UI", 8.25F);
            this.pnl.Location = new Point(0, 0);
            this.pnl.Name = "pnl";
            this.pnl.Size = new Size(413, 114);
            this.pnl.TabIndex = 0;
            this.pnl.TabStop = true;
            // 
            // chkColor
            // 
            this.chkColor.AutoSize = true;
            this.chkColor.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkColor.Location = new Point(254, 69);
            this.chkColor.Name = "chkColor";
            this.chkColor.Size = new Size(77, 29);
            this.chkColor.TabIndex = 12;
            this.chkColor.Text = "Color";
            this.chkColor.UseVisualStyleBackColor = true;
            this.chkColor.CheckedChanged += new EventHandler(this.chkColor_CheckedChanged);
            // 
            // rbEdges
            // 
            this.rbEdges.AutoSize = true;
            this.rbEdges.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.rbEdges.Location = new Point(121, 69);
            this.rbEdges.Name = "rbEdges";
            this.rbEdges.Size = new Size(80, 29);
            this.rbEdges.TabIndex = 11;
            this.rbEdges.TabStop = true;
            this.rbEdges.Text = "Edges";
            this.rbEdges.UseVisualStyleBackColor = true;
            this.rbEdges.CheckedChanged += new EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbImage
            // 
            this.rbImage.AutoSize = true;
            this.rbImage.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.rbImage.Location = new Point(25, 69);
            this.rbImage.Name = "rbImage";
            this.rbImage.Size = new Size(82, 29);
            this.rbImage.TabIndex = 10;
            this.rbImage.TabStop = true;
            this.rbImage.Text = "Image";
            this.rbImage.UseVisualStyleBackColor = true;
            this.rbImage.CheckedChanged += new EventHandler(this.rbMode_CheckedChanged);
            // 
            // btnColor
            // 
            this.btnColor.Font = new Font("Segoe UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnColor.Location = new Point(359, 59);
            this.btnColor.Name = "btnColor";
            this.btnColor.Size = new Size(48, 48);
            this.btnColor.TabIndex = 9;
            this.btnColor.UseVisualStyleBackColor = true;
            this.btnColor.Click += new EventHandler(this.btnColor_Click);
            // 
            // pbxOpaque
            // 
            this.pbxOpaque.Location = new Point(3, 6);
            this.pbxOpaque.Name = "pbxOpaque";
            this.pbxOpaque.Size = new Size(48, 48);
            this.pbxOpaque.TabIndex = 8;
            this.pbxOpaque.TabStop = false;
            // 
            // pbxTransparent
            // 
            this.pbxTransparent.Location = new Point(359, 6);
            this.pbxTransparent.Name = "pbxTransparent";
            this.pbxTransparent.Size = new Size(48, 48);
            this.pbxTransparent.TabIndex = 7;
            this.pbxTransparent.TabStop = false;
            // 
            // pnlSlider
            // 
            this.pnlSlider.Location = new Point(57, 9);
            this.pnlSlider.Name = "pnlSlider";
            this.pnlSlider.Size = new Size(296, 42);
            this.pnlSlider.TabIndex = 6;
            // 
            // AlignOvlyPrefsControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = SystemColors.ControlLightLight;
            this.Controls.Add(this.pnl);
            this.Name = "AlignOvlyPrefsControl";
            this.Size = new Size(413, 114);
            this.VisibleChanged += new EventHandler(this.AlignOvlyPrefsControl_VisibleChanged);
            this.pnl.ResumeLayout(false);
            this.pnl.PerformLayout();
            ((ISupportInitialize)(this.pbxOpaque)).EndInit();
            ((ISupportInitialize)(this.pbxTransparent)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Sees every message that the thread's message loop sends through Application while the
        /// filter is registered, not just messages for this control.
        /// </summary>
        private class MouseDownFilter : IMessageFilter
        {
            /// <summary>
            /// Only left and right presses are watched; middle and extra buttons never raise
            /// MouseDown.
            /// </summary>
            private const int WM_LBUTTONDOWN = 0x0201;
            private const int WM_RBUTTONDOWN = 0x0204;


            public delegate void MouseButtonDown(Point p);   // declare the delegate

            public event MouseButtonDown MouseDown;


            // imessagefilter members
            bool IMessageFilter.PreFilterMessage(ref Message m)
            {
                int msg = m.Msg;

                if ((msg == WM_LBUTTONDOWN) || (msg == WM_RBUTTONDOWN))
                {
                    Control target = Control.FromHandle(m.HWnd);
                    // For button-down messages, LParam packs the x and y client coordinates of the
                    // target window in its low and high 16 bits. Point(int) splits them the same
                    // way.
                    Point p = new Point(m.LParam.ToInt32());
                    // If the handle belongs to a native window with no WinForms Control, the
                    // current cursor position stands in as the screen point.
                    MouseDown?.Invoke(target != null ? target.PointToScreen(p) : Control.MousePosition);
                }

                // Returning false lets every message reach its window as normal; the filter only
                // observes.
                return false;
            }
        }
    }
}
