/*
 * Wraps a vertical ColorSlider in a bordered panel with an icon and min/max labels, and reports
 * user changes through a parameterless callback. The constructor builds the slider after
 * InitializeComponent has created the panel that hosts it, and the slider starts disabled at 0 in
 * the range 0 to MAX_AMP. _latestAnnouncedValue is shared by the Value setter, the ValueChanged
 * handler and SliderEnabled. It keeps the callback from repeating for a known value and lets a
 * re-enabled slider get its position back. Extreme and Plaid modes raise the maximum to 500 or
 * 1000 from a context menu on the icon. EnableExtremeAmplification or EnablePlaidAmplification
 * must run before the matching toggle or reset method, because those use the menu item it creates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Displays a slider control typically for amplification factors,
    /// but not restricted to that use, as this is a generic control.
    /// It outputs an unsigned integer value that represents the selected amplification factor.
    /// </summary>
    public class AmplificationSlider : Panel
    {
        /// <summary>
        /// Normal upper limit; the toggle methods compare the slider's Maximum with it to tell
        /// whether an extended mode is on.
        /// </summary>
        public static readonly int MAX_AMP = 100;
        public static readonly int EXTREME_AMP = 500;
        public static readonly int PLAID_AMP = 1000;

        /// <summary>
        /// Assigned only after InitializeComponent has run, which is why the Resize handler checks
        /// it for null.
        /// </summary>
        private ColorSlider sliderAmpFactor;

        private MenuItem _extremeAmp;
        private MenuItem _plaidAmp;

        private const string ENABLE_EXTREME = "Enable Extreme Amplification";
        private const string DISABLE_EXTREME = "Disable Extreme Amplification";

        private const string ENABLE_PLAID = "Enable Plaid Amplification";
        private const string DISABLE_PLAID = "Disable Plaid Amplification";

        /// <summary>
        /// Last value reported through the callback or set through Value; it suppresses repeat
        /// callbacks and is restored when the slider is re-enabled.
        /// </summary>
        private int _latestAnnouncedValue;
        private ControlValueChangedDelegate _cvcd;

        /// <summary>
        /// Icons swapped by SliderEnabled to show the enabled and disabled states.
        /// </summary>
        Image _activeImage;
        Image _inactiveImage;

        private bool _touchUIMode;

        private IContainer components;
        private Panel panelAmplificationOutline;
        private Panel panelAmplification;
        private Label labelAmpFactorMin;
        private Label labelAmpFactorMax;
        private PictureBox pictureBoxAmplification;
        private ToolTip toolTip;

        /// <summary>
        /// Filled-bar colors for the enabled state; the inactive pair below replaces them when
        /// SliderEnabled disables the slider.
        /// </summary>
        private Color _activeInnerColor = Color.FromArgb(126, 213, 177);
        private Color _activeOuterColor = Color.FromArgb(86, 173, 137);
        private Color _inactiveInnerColor = Color.LightGray;
        private Color _inactiveOuterColor = Color.DarkGray;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="imageProvider">Provides images needed by this control.</param>
        /// <param name="cvcd">Callback function if amplification is changed.</param>
        /// <param name="touchUIMode">Option for making all controls 30-50% larger for use on touch UIs.</param>
        public AmplificationSlider(ImageProvider imageProvider, ControlValueChangedDelegate cvcd, bool touchUIMode = false)
        {
            InitializeComponent();
            _touchUIMode = touchUIMode;

            _cvcd = cvcd;

            _activeImage = imageProvider.GetImageList(enButtonSize.Medium, false).Images[32];
            _inactiveImage = imageProvider.GetImageList(enButtonSize.Medium, false).Images[58];

            pictureBoxAmplification.Image = _activeImage;

            sliderAmpFactor = new ColorSlider(false);
            sliderAmpFactor.Orientation = Orientation.Vertical;
            sliderAmpFactor.Location = new Point(7, 59);
            sliderAmpFactor.Size = new Size(30, 159);
            sliderAmpFactor.ElapsedInnerColor = _activeInnerColor;
            sliderAmpFactor.ElapsedOuterColor = _activeOuterColor;
            // Starts disabled; callers turn it on through SliderEnabled.
            sliderAmpFactor.Enabled = false;
            sliderAmpFactor.BarInnerColor = Color.LightGray;
            sliderAmpFactor.BarOuterColor = Color.DarkGray;
            sliderAmpFactor.DrawTickMarks = true;
            sliderAmpFactor.Minimum = 0;
            sliderAmpFactor.Maximum = MAX_AMP;
            sliderAmpFactor.OnlyAnnounceMouseUp = true;
            sliderAmpFactor.ThumbPenColor = Color.FromArgb(75, 75, 75);
            sliderAmpFactor.ThumbSize = touchUIMode ? 20 : 10;
            sliderAmpFactor.Value = 0;
            sliderAmpFactor.ValueChanged += sliderAmpFactor_ValueChanged;
            // The tooltip text comes from GetToolTipString and its position from UpdateToolTip; a
            // request to type a value opens OnSpecifyAmpFactorRequest.
            sliderAmpFactor.EnableBarTooltip(0.0, GetToolTipString, UpdateToolTip);
            sliderAmpFactor.SetSpecifyValuenEnabled(true, OnSpecifyAmpFactorRequest);

            panelAmplification.Controls.Add(sliderAmpFactor);

            // Labels show the numeric limits; every method that changes Maximum rewrites the max
            // label too.
            labelAmpFactorMin.Text = sliderAmpFactor.Minimum.ToString();
            labelAmpFactorMax.Text = sliderAmpFactor.Maximum.ToString();

            // Owner drawing lets ToolTip_Draw paint with the slider's tooltip background color.
            toolTip.InitialDelay = 500;
            toolTip.OwnerDraw = true;
            toolTip.ReshowDelay = 10;
            toolTip.Draw += ToolTip_Draw;
        }

        /// <summary>
        /// Gets the current value of the slider.
        /// </summary>
        public int Value
        {
            get
            {
                return sliderAmpFactor.Value;
            }

            // Recording the value as announced means a later ValueChanged for this same value does
            // not invoke the callback, and SliderEnabled will restore this value.
            set
            {
                sliderAmpFactor.Value = value;
                _latestAnnouncedValue = value;
            }
        }

        /// <summary>
        /// Allows the slider to be turned on and off.
        /// </summary>
        /// <param name="enable"></param>
        public void SliderEnabled(bool enable)
        {
            // Defaults to also switching value, icon and colors.
            SliderEnabled(enable, true);
        }

        /// <summary>
        /// Allows the slider to be turned on and off.
        /// </summary>
        /// <param name="enable"></param>
        public void SliderEnabled(bool enable, bool updateAppearance)
        {
            // Only a disabled-to-enabled transition restores _latestAnnouncedValue, because
            // disabling with appearance updates zeroes the slider.
            bool recoverValue = sliderAmpFactor.Enabled;
            sliderAmpFactor.Enabled = enable;
            // With updateAppearance false only Enabled changes; value, icon and colors stay as
            // they were.
            if (updateAppearance)
            {
                if (enable)
                {
                    if (recoverValue == false)
                    {
                        // _latestAnnouncedValue already equals this value, so the ValueChanged
                        // handler does not call back.
                        sliderAmpFactor.Value = _latestAnnouncedValue;
                    }
                    pictureBoxAmplification.Image = _activeImage;
                    sliderAmpFactor.ElapsedInnerColor = _activeInnerColor;
                    sliderAmpFactor.ElapsedOuterColor = _activeOuterColor;
                }
                else
                {
                    // Enabled is already false here, so the handler skips the callback and
                    // _latestAnnouncedValue keeps the pre-disable value for the restore above.
                    sliderAmpFactor.Value = 0;
                    pictureBoxAmplification.Image = _inactiveImage;
                    sliderAmpFactor.ElapsedInnerColor = _inactiveInnerColor;
                    sliderAmpFactor.ElapsedOuterColor = _inactiveOuterColor;
                }
            }
        }

        private void sliderAmpFactor_ValueChanged(object sender, EventArgs e)
        {
            // Example: announced 40, user moves to 55, so the callback runs once and 55 is
            // recorded; a further event at 55 does nothing, and changes while disabled are
            // ignored.
            if (sliderAmpFactor.Enabled && _latestAnnouncedValue != sliderAmpFactor.Value)
            {
                _cvcd();
                _latestAnnouncedValue = sliderAmpFactor.Value;
            }
        }

        private string GetToolTipString()
        {
            return sliderAmpFactor.Value.ToString();
        }

        /// <summary>
        /// tipCoord is in screen coordinates; the tip is centred horizontally on it and raised
        /// above the thumb. Example with ToolTipFrame 4, measured text 20x14 (24x18 with frame),
        /// point (22,70), thumb 10: p = (10, 70−10−4−18 = 38). With slider Top 59, 38 &lt; 63, so
        /// the tip moves below the cursor instead.
        /// </summary>
        private void UpdateToolTip(object sender, string tipText, Point tipCoord)
        {
            if (tipText != null && tipCoord.IsEmpty == false)
            {
                Point parentPoint = this.PointToClient(tipCoord);
                Size textSize = TextRenderer.MeasureText(tipText, sliderAmpFactor.ToolTipFont);
                textSize.Width += sliderAmpFactor.ToolTipFrame;
                textSize.Height += sliderAmpFactor.ToolTipFrame;
                Point p = parentPoint;
                p.X -= textSize.Width / 2;
                p.Y -= sliderAmpFactor.ThumbSize + sliderAmpFactor.ToolTipFrame + textSize.Height;
                if (p.Y < sliderAmpFactor.Top + sliderAmpFactor.ToolTipFrame)
                {
                    p.Y = parentPoint.Y + this.Cursor.Size.Height;
                }

                toolTip.Show(tipText, this, p, 500);
            }
        }

        /// <summary>
        /// The dialog is seeded with the current value and limits. On OK it assigns the slider
        /// directly rather than through Value, so _latestAnnouncedValue is not updated and a
        /// ValueChanged raised by the slider reaches the callback.
        /// </summary>
        private void OnSpecifyAmpFactorRequest()
        {
            SpecifyAmpFactorDlg dlg = new SpecifyAmpFactorDlg(_touchUIMode);

            dlg.SetAmpFactor(sliderAmpFactor.Value, sliderAmpFactor.Minimum, sliderAmpFactor.Maximum);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                sliderAmpFactor.Value = dlg.GetAmpFactor();
            }
        }

        /// <summary>
        /// Keeps fixed margins: the inner panel is 4 px shorter than the outline (2 px border), the
        /// slider 81 px shorter than the inner panel, and the min label 20 px above its bottom.
        /// Example: height 316 gives inner 312, slider 231, min label at y 292.
        /// </summary>
        private void AmplificationSlider_Resize(object sender, EventArgs e)
        {
            panelAmplificationOutline.Size = this.ClientSize;
            panelAmplification.Height = panelAmplificationOutline.Height - 4;

            if (sliderAmpFactor != null)
            {
                sliderAmpFactor.Height = panelAmplification.Height - 81;
            }

            labelAmpFactorMin.Location = new Point(labelAmpFactorMin.Location.X, panelAmplification.Height - 20);
        }

        /// <summary>
        /// Builds a new one-item menu each call and always assigns _extremeAmp, so the toggle works
        /// programmatically even when the menu is not attached; attaching replaces any menu set by
        /// EnablePlaidAmplification.
        /// </summary>
        public void EnableExtremeAmplification(bool allowContextMenu)
        {
            ContextMenu contextMenu = new ContextMenu();
            _extremeAmp = new MenuItem(ENABLE_EXTREME, OnExtremeAmp);
            contextMenu.MenuItems.Add(_extremeAmp);
            if (allowContextMenu)
            {
                pictureBoxAmplification.ContextMenu = contextMenu;
            }
        }

        public void EnablePlaidAmplification(bool allowContextMenu)
        {
            ContextMenu contextMenu = new ContextMenu();
            _plaidAmp = new MenuItem(ENABLE_PLAID, OnPlaidAmp);
            contextMenu.MenuItems.Add(_plaidAmp);
            if (allowContextMenu)
            {
                pictureBoxAmplification.ContextMenu = contextMenu;
            }
        }

        /// <summary>
        /// Requires EnableExtremeAmplification to have run, since _extremeAmp is created there.
        /// </summary>
        public void ResetExtremeAmplification()
        {
            _extremeAmp.Text = ENABLE_EXTREME;
            sliderAmpFactor.Maximum = MAX_AMP;
            labelAmpFactorMax.Text = sliderAmpFactor.Maximum.ToString();
        }
        public void ResetPlaidAmplification()
        {
            _plaidAmp.Text = ENABLE_PLAID;
            sliderAmpFactor.Maximum = MAX_AMP;
            labelAmpFactorMax.Text = sliderAmpFactor.Maximum.ToString();
        }

        /// <summary>
        /// The mode is read from Maximum, which Extreme and Plaid share. If Plaid raised it to
        /// 1000, this call takes the else branch and returns to 100. Example: Value 350 at maximum
        /// 500 is clamped to 100 before Maximum drops, keeping Value within the new range.
        /// </summary>
        public void OnExtremeAmp(object sender, System.EventArgs args)
        {
            if (sliderAmpFactor.Maximum == MAX_AMP)
            {
                sliderAmpFactor.Maximum = EXTREME_AMP;
                _extremeAmp.Text = DISABLE_EXTREME;
            }
            else
            {
                if (sliderAmpFactor.Value > MAX_AMP)
                {
                    sliderAmpFactor.Value = MAX_AMP;
                }
                sliderAmpFactor.Maximum = MAX_AMP;
                _extremeAmp.Text = ENABLE_EXTREME;
            }

            labelAmpFactorMax.Text = sliderAmpFactor.Maximum.ToString();
        }

        /// <summary>
        /// Same toggle as OnExtremeAmp, with PLAID_AMP as the raised limit and _plaidAmp as the
        /// menu item.
        /// </summary>
        public void OnPlaidAmp(object sender, System.EventArgs args)
        {
            if (sliderAmpFactor.Maximum == MAX_AMP)
            {
                sliderAmpFactor.Maximum = PLAID_AMP;
                _plaidAmp.Text = DISABLE_PLAID;
            }
            else
            {
                if (sliderAmpFactor.Value > MAX_AMP)
                {
                    sliderAmpFactor.Value = MAX_AMP;
                }
                sliderAmpFactor.Maximum = MAX_AMP;
                _plaidAmp.Text = ENABLE_PLAID;
            }

            labelAmpFactorMax.Text = sliderAmpFactor.Maximum.ToString();
        }

        /// <summary>
        /// Fills the tip bounds with the slider's tooltip color over the default background, then
        /// draws the text; the brush is disposed after each paint.
        /// </summary>
        private void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();

            // Paint background color
            SolidBrush brush = new SolidBrush(sliderAmpFactor.ToolTipBackColor);
            e.Graphics.FillRectangle(brush,e.Bounds);
            brush.Dispose();

            e.DrawText();
        }

        /// <summary>
        /// The components container owns the ToolTip, which was created with it, so disposing it
        /// releases the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 48x316 outline panel holding an inner panel inset 2 px, with the icon at the
        /// top, the max label under it and the min label near the bottom; the slider is added later
        /// by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panelAmplificationOutline = new Panel();
            this.panelAmplification = new Panel();
            this.labelAmpFactorMin = new Label();
            this.labelAmpFactorMax = new Label();
            this.pictureBoxAmplification = new PictureBox();
            this.toolTip = new ToolTip(this.components);
            this.panelAmplificationOutline.SuspendLayout();
            this.panelAmplification.SuspendLayout();
            ((ISupportInitialize)(this.pictureBoxAmplification)).BeginInit();
            this.SuspendLayout();
            // 
            // panelAmplificationOutline
            // 
            this.panelAmplificationOutline.BackColor = Color.LightGray;
            this.panelAmplificationOutline.Controls.Add(this.panelAmplification);
            this.panelAmplificationOutline.Location = new Point(0, 0);
            this.panelAmplificationOutline.Name = "panelAmplificationOutline";
            this.panelAmplificationOutline.Size = new Size(48, 316);
            this.panelAmplificationOutline.TabIndex = 11;
            // 
            // panelAmplification
            // 
            this.panelAmplification.BackColor = SystemColors.ControlLightLight;
            this.panelAmplification.Controls.Add(this.labelAmpFactorMin);
            this.panelAmplification.Controls.Add(this.labelAmpFactorMax);
            this.panelAmplification.Controls.Add(this.pictureBoxAmplification);
            this.panelAmplification.Location = new Point(2, 2);
            this.panelAmplification.Margin = new Padding(4, 5, 4, 5);
            this.panelAmplification.Name = "panelAmplification";
            this.panelAmplification.Size = new Size(44, 312);
            this.panelAmplification.TabIndex = 7;
            // 
            // labelAmpFactorMin
            // 
            this.labelAmpFactorMin.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelAmpFactorMin.ForeColor = SystemColors.ControlDarkDark;
            this.labelAmpFactorMin.Location = new Point(2, 287);
            this.labelAmpFactorMin.Margin = new Padding(4, 0, 4, 0);
            this.labelAmpFactorMin.Name = "labelAmpFactorMin";
            this.labelAmpFactorMin.Size = new Size(41, 18);
            this.labelAmpFactorMin.TabIndex = 7;
            this.labelAmpFactorMin.Text = "Min";
            this.labelAmpFactorMin.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelAmpFactorMax
            // 
            this.labelAmpFactorMax.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelAmpFactorMax.ForeColor = SystemColors.ControlDarkDark;
            this.labelAmpFactorMax.Location = new Point(2, 37);
            this.labelAmpFactorMax.Margin = new Padding(4, 0, 4, 0);
            this.labelAmpFactorMax.Name = "labelAmpFactorMax";
            this.labelAmpFactorMax.Size = new Size(41, 18);
            this.labelAmpFactorMax.TabIndex = 6;
            this.labelAmpFactorMax.Text = "Max";
            this.labelAmpFactorMax.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pictureBoxAmplification
            // 
            this.pictureBoxAmplification.BackColor = SystemColors.ControlLightLight;
            this.pictureBoxAmplification.Location = new Point(5, 2);
            this.pictureBoxAmplification.Margin = new Padding(4, 5, 4, 5);
            this.pictureBoxAmplification.Name = "pictureBoxAmplification";
            this.pictureBoxAmplification.Size = new Size(34, 34);
            this.pictureBoxAmplification.TabIndex = 0;
            this.pictureBoxAmplification.TabStop = false;
            // 
            // AmplificationSlider
            // 
            this.BackColor = SystemColors.ControlLightLight;
            this.Controls.Add(this.panelAmplificationOutline);
            this.Name = "AmplificationSlider";
            this.Size = new Size(48, 316);
            this.Resize += new EventHandler(this.AmplificationSlider_Resize);
            this.panelAmplificationOutline.ResumeLayout(false);
            this.panelAmplification.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBoxAmplification)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
