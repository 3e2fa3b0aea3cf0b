/*
 * Wraps a vertical ColorSlider whose values are speed indices. When a frame rate above zero is
 * known, PlaybackSpeedHelper converts between index and speed for the tooltip and the typed-value
 * dialog. SetLimits and SetLimits_MaxLimited store that frame rate and set the range; before
 * either runs, the range is the full Int32 span. _latestAnnouncedValue, shared by Value and the
 * ValueChanged handler, keeps the callback from firing twice for one value. SliderEnabled changes
 * only the enabled state and the label text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Displays a slider control typically for playback speed,
    /// but not restricted to that use, as this is a generic control.
    /// It outputs an integer value that represents the selected playback speed.
    /// </summary>
    public class PlaybackSpeedSlider : Panel
    {
        private ColorSlider sliderPlaybackSpeed;
        /// <summary>
        /// Zero until a SetLimits call. A value above zero selects index-to-speed conversion in the
        /// tooltip and dialog; otherwise raw slider values are shown and entered.
        /// </summary>
        private double _framerate;
        private int _latestAnnouncedValue;
        private ControlValueChangedDelegate _cvcd;
        /// <summary>
        /// Upper limit of the plain range used without a usable frame rate, and the dialog maximum
        /// in that mode.
        /// </summary>
        private const int NONSTANDARD_REC_MAX = 400;
        private bool _touchUIMode;

        private IContainer components;
        private Panel panelPlaybackSpeedOutline;
        private Panel panelPlaybackSpeed;
        private Label labelSpeedMin;
        private Label labelSpeedMax;
        private PictureBox pictureBoxPlaybackSpeed;
        private ToolTip toolTip;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="imageProvider">Provides images needed by this control.</param>
        /// <param name="cvcd">Callback function if playback speed is changed.</param>
        /// <param name="touchUIMode">Option for making all controls 30-50% larger for use on touch UIs.</param>
        public PlaybackSpeedSlider(ImageProvider imageProvider, 
            ControlValueChangedDelegate cvcd,
            bool touchUIMode = false)
        {
            InitializeComponent();
            _touchUIMode = touchUIMode;

            _cvcd = cvcd;

            pictureBoxPlaybackSpeed.Image = imageProvider.GetImageList(enButtonSize.Medium, false).Images[31];

            sliderPlaybackSpeed = new ColorSlider(false);
            // SetLimits turns the centre mark on and SetLimits_MaxLimited turns it off.
            sliderPlaybackSpeed.DrawCenter = true;
            sliderPlaybackSpeed.Orientation = Orientation.Vertical;
            sliderPlaybackSpeed.Location = new Point(7, 59);
            sliderPlaybackSpeed.Size = new Size(30, 159);
            sliderPlaybackSpeed.ElapsedInnerColor = Color.FromArgb(126, 213, 177);
            sliderPlaybackSpeed.ElapsedOuterColor = Color.FromArgb(86, 173, 137);
            sliderPlaybackSpeed.Enabled = false;
            sliderPlaybackSpeed.BarInnerColor = Color.LightGray;
            sliderPlaybackSpeed.BarOuterColor = Color.DarkGray;
            // Full int range until a SetLimits call narrows it.
            sliderPlaybackSpeed.Minimum = Int32.MinValue;
            sliderPlaybackSpeed.Maximum = Int32.MaxValue;
            sliderPlaybackSpeed.OnlyAnnounceMouseUp = true;
            sliderPlaybackSpeed.ThumbPenColor = Color.FromArgb(75, 75, 75);
            sliderPlaybackSpeed.ThumbSize = touchUIMode ? 20 : 10;
            sliderPlaybackSpeed.Value = 0;
            sliderPlaybackSpeed.ValueChanged += sliderPlaybackSpeed_ValueChanged;
            sliderPlaybackSpeed.EnableBarTooltip(0.0, GetToolTipString, UpdateToolTip);
            sliderPlaybackSpeed.SetSpecifyValuenEnabled(true, this.OnSpecifyPlaybackSpeedRequest);
            
            panelPlaybackSpeed.Controls.Add(sliderPlaybackSpeed);

            // The max label has no text until SliderEnabled sets it.
            labelSpeedMin.Text = "1 fps";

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
                return sliderPlaybackSpeed.Value;
            }

            set
            {
                // Recording the value as announced means a later ValueChanged for this same value
                // does not invoke the callback.
                sliderPlaybackSpeed.Value = value;
                _latestAnnouncedValue = value;
            }
        }

        /// <summary>
        /// Allows the slider to be turned on and off.
        /// </summary>
        /// <param name="enable"></param>
        public void SliderEnabled(bool enable, int maxFramerate, bool isMultiplier = true)
        {
            // Limits and value are untouched; maxFramerate only feeds the label, e.g. 30 becomes
            // "30 x".
            sliderPlaybackSpeed.Enabled = enable;
            if (isMultiplier)
            {
                labelSpeedMin.Text = "1 fps";
                labelSpeedMax.Text = maxFramerate.ToString() + " x";
                sliderPlaybackSpeed.DrawCenter = true;
            }
            else
            {
                // if the frame period is nonstandard, don't put labels on the slider
                labelSpeedMin.Text = "Min";
                labelSpeedMax.Text = "Max";
                sliderPlaybackSpeed.DrawCenter = false;
            }
        }

        private void sliderPlaybackSpeed_ValueChanged(object sender, EventArgs e)
        {
            // There is no Enabled check, so any differing value reaches the callback even while
            // the slider is disabled.
            if (_latestAnnouncedValue != sliderPlaybackSpeed.Value)
            {
                _cvcd();
                _latestAnnouncedValue = sliderPlaybackSpeed.Value;
            }
        }

        private string GetToolTipString()
        {
            // Example: with _framerate 25 the tooltip shows the helper's speed for the index; with
            // _framerate 0 an index of 12 shows as "12".
            if (_framerate > 0.0)
            {
                return PlaybackSpeedHelper.GetPlaybackSpeedFromIndex(sliderPlaybackSpeed.Value, _framerate).ToString();
            }
            else
            {
                return sliderPlaybackSpeed.Value.ToString();
            }
        }

        private void UpdateToolTip(object sender, string tipText, Point tipCoord)
        {
            // Same placement as the amplification tooltip: centred on the thumb point and raised
            // above it. If the tip would pass the slider top plus frame, it drops below the
            // cursor.
            if (tipText != null && tipCoord.IsEmpty == false)
            {
                Point parentPoint = this.PointToClient(tipCoord);
                Size textSize = TextRenderer.MeasureText(tipText, sliderPlaybackSpeed.ToolTipFont);
                textSize.Width += sliderPlaybackSpeed.ToolTipFrame;
                textSize.Height += sliderPlaybackSpeed.ToolTipFrame;
                Point p = parentPoint;
                p.X -= textSize.Width / 2;
                p.Y -= sliderPlaybackSpeed.ThumbSize + sliderPlaybackSpeed.ToolTipFrame + textSize.Height;
                if (p.Y < sliderPlaybackSpeed.Top + sliderPlaybackSpeed.ToolTipFrame)
                {
                    p.Y = parentPoint.Y + this.Cursor.Size.Height;
                }

                toolTip.Show(tipText, this, p, 500);
            }
        }

        private void PlaybackSpeedSlider_Resize(object sender, EventArgs e)
        {
            // Inner panel 4 px shorter than the outline, slider 81 px shorter than the inner
            // panel, min label 20 px above its bottom; height 316 gives 312, 231 and y 292.
            panelPlaybackSpeedOutline.Size = this.ClientSize;
            panelPlaybackSpeed.Height = panelPlaybackSpeedOutline.Height - 4;

            if (sliderPlaybackSpeed != null)
            {
                sliderPlaybackSpeed.Height = panelPlaybackSpeed.Height - 81;
            }

            labelSpeedMin.Location = new Point(labelSpeedMin.Location.X, panelPlaybackSpeed.Height - 20);
        }

        /// <summary>
        /// Sets the limits of the slider from the frame rate of the recording.
        /// A frame rate of zero or less switches the slider to a plain 1 to 400 range.
        /// </summary>
        /// <param name="framerate">frame rate, used to determine the lower limit of the slider</param>
        public void SetLimits(double framerate)
        {
            _framerate = framerate;
            if (_framerate <= 0.0)
            {
                // Before Minimum becomes 1, these steps lift Value to at least 1 and Maximum to at
                // least 5, so the current value is not below the new minimum.
                if (sliderPlaybackSpeed.Maximum < 5)
                {
                    sliderPlaybackSpeed.Maximum = 5;
                }

                if (sliderPlaybackSpeed.Value < 1)
                {
                    sliderPlaybackSpeed.Value = 1;
                }

                sliderPlaybackSpeed.Minimum = 1;
                sliderPlaybackSpeed.Maximum = NONSTANDARD_REC_MAX;
            }
            else
            {
                // Passes one minus the truncated frame rate, and 30; e.g. 29.97 gives −28 and 30.
                sliderPlaybackSpeed.SetLimits(-1 * (Int32)_framerate + 1, 30);
            }

            if (sliderPlaybackSpeed.DrawCenter == false)
            {
                sliderPlaybackSpeed.DrawCenter = true;
            }
        }

        /// <summary>
        /// Sets the limits of the slider, when playback speed
        /// is limited by playback factor.
        /// </summary>
        /// <param name="framerate"></param>
        /// <param name="factor"></param>
        public void SetLimits_MaxLimited(double framerate, int factor = 0)
        {
            // Example: frame rate 25 with factor 4 gives Minimum −24 and Maximum 75; a factor of 0
            // or 1 gives Maximum 0. A rate that truncates to 1 or less, e.g. 1.9, disables the
            // slider but still stores _framerate and leaves the limits alone.
            _framerate = framerate;
            if ((Int32)_framerate > 1)
            {
                if (sliderPlaybackSpeed.Enabled == false)
                {
                    sliderPlaybackSpeed.Enabled = true;
                }

                sliderPlaybackSpeed.Minimum = -1 * (Int32)_framerate + 1;
                // Max factor of 1 means no playback is possible
                if (factor <= 1)
                {
                    sliderPlaybackSpeed.Maximum = 0;
                }
                else
                {
                    sliderPlaybackSpeed.Maximum = (factor - 1) * (int)_framerate;
                }
            }
            else
            {
                sliderPlaybackSpeed.Enabled = false;
            }

            // Limited ranges are drawn without the centre mark; SetLimits restores it.
            if (sliderPlaybackSpeed.DrawCenter == true)
            {
                sliderPlaybackSpeed.DrawCenter = false;
            }
        }

        private void OnSpecifyPlaybackSpeedRequest()
        {
            // Speeds are truncated to Int32. In frame-rate mode the dialog gets the speeds for the
            // current index and for Maximum, with 1 as minimum. Otherwise it gets the raw value
            // within 1 to NONSTANDARD_REC_MAX.
            SpecifyPlaybackSpeedDlg dlg = new SpecifyPlaybackSpeedDlg(_touchUIMode);

            if (_framerate > 0.0)
            {
                // 1 x is 1 if we're NOT in fps mode
                Int32 nMin = 1;

                // Get the max factor
                Int32 nMax = (Int32)PlaybackSpeedHelper.GetPlaybackSpeedFromIndex(sliderPlaybackSpeed.Maximum, _framerate);

                // Get the actual playback speed.
                Int32 nSpeed = (Int32)PlaybackSpeedHelper.GetPlaybackSpeedFromIndex(sliderPlaybackSpeed.Value, _framerate);

                dlg.SetPlaybackSpeed(nSpeed, nMin, nMax);
            }
            else
            {
                // 1 fps if we're in fps mode - value is simply the max limit. These CAN'T be changed.
                dlg.SetPlaybackSpeed(sliderPlaybackSpeed.Value, 1, NONSTANDARD_REC_MAX);
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The result is converted back with the stored _framerate in either mode and
                // assigned to the slider directly, so _latestAnnouncedValue is not updated and a
                // differing value can reach the callback.
                int nSpeed = dlg.GetPlaybackSpeed();

                sliderPlaybackSpeed.Value = PlaybackSpeedHelper.GetIndexFromSpeed(nSpeed, _framerate);
            }
        }

        /// <summary>
        /// Fills the tip bounds with the slider's tooltip color, then draws the text; the brush is
        /// disposed after each paint.
        /// </summary>
        private void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();

            // Paint background color
            SolidBrush brush = new SolidBrush(sliderPlaybackSpeed.ToolTipBackColor);
            e.Graphics.FillRectangle(brush, e.Bounds);
            brush.Dispose();

            e.DrawText();
        }

        /// <summary>
        /// The components container owns the ToolTip, so disposing it releases the tooltip too.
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
        /// Same 48x316 layout as the amplification control, except the max label is 45 px wide at x
        /// 0 and starts with no text.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panelPlaybackSpeedOutline = new Panel();
            this.panelPlaybackSpeed = new Panel();
            this.labelSpeedMin = new Label();
            this.labelSpeedMax = new Label();
            this.pictureBoxPlaybackSpeed = new PictureBox();
            this.toolTip = new ToolTip(this.components);
            this.panelPlaybackSpeedOutline.SuspendLayout();
            this.panelPlaybackSpeed.SuspendLayout();
            ((ISupportInitialize)(this.pictureBoxPlaybackSpeed)).BeginInit();
            this.SuspendLayout();
            // 
            // panelPlaybackSpeedOutline
            // 
            this.panelPlaybackSpeedOutline.BackColor = Color.LightGray;
            this.panelPlaybackSpeedOutline.Controls.Add(this.panelPlaybackSpeed);
            this.panelPlaybackSpeedOutline.Location = new Point(0, 0);
            this.panelPlaybackSpeedOutline.Name = "panelPlaybackSpeedOutline";
            this.panelPlaybackSpeedOutline.Size = new Size(48, 316);
            this.panelPlaybackSpeedOutline.TabIndex = 11;
            // 
            // panelPlaybackSpeed
            // 
            this.panelPlaybackSpeed.BackColor = SystemColors.ControlLightLight;
            this.panelPlaybackSpeed.Controls.Add(this.labelSpeedMin);
            this.panelPlaybackSpeed.Controls.Add(this.labelSpeedMax);
            this.panelPlaybackSpeed.Controls.Add(this.pictureBoxPlaybackSpeed);
            this.panelPlaybackSpeed.Location = new Point(2, 2);
            this.panelPlaybackSpeed.Margin = new Padding(4, 5, 4, 5);
            this.panelPlaybackSpeed.Name = "panelPlaybackSpeed";
            this.panelPlaybackSpeed.Size = new Size(44, 312);
            this.panelPlaybackSpeed.TabIndex = 7;
            // 
            // labelSpeedMin
            // 
            this.labelSpeedMin.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelSpeedMin.ForeColor = SystemColors.ControlDarkDark;
            this.labelSpeedMin.Location = new Point(2, 287);
            this.labelSpeedMin.Margin = new Padding(4, 0, 4, 0);
            this.labelSpeedMin.Name = "labelSpeedMin";
            this.labelSpeedMin.Size = new Size(41, 18);
            this.labelSpeedMin.TabIndex = 7;
            this.labelSpeedMin.Text = "Min";
            this.labelSpeedMin.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelSpeedMax
            // 
            this.labelSpeedMax.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelSpeedMax.ForeColor = SystemColors.ControlDarkDark;
            this.labelSpeedMax.Location = new Point(0, 37);
            this.labelSpeedMax.Margin = new Padding(4, 0, 4, 0);
            this.labelSpeedMax.Name = "labelSpeedMax";
            this.labelSpeedMax.Size = new Size(45, 18);
            this.labelSpeedMax.TabIndex = 6;
            this.labelSpeedMax.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pictureBoxPlaybackSpeed
            // 
            this.pictureBoxPlaybackSpeed.BackColor = SystemColors.ControlLightLight;
            this.pictureBoxPlaybackSpeed.Location = new Point(5, 2);
            this.pictureBoxPlaybackSpeed.Margin = new Padding(4, 5, 4, 5);
            this.pictureBoxPlaybackSpeed.Name = "pictureBoxPlaybackSpeed";
            this.pictureBoxPlaybackSpeed.Size = new Size(34, 34);
            this.pictureBoxPlaybackSpeed.TabIndex = 0;
            this.pictureBoxPlaybackSpeed.TabStop = false;
            // 
            // PlaybackSpeedSlider
            // 
            this.BackColor = SystemColors.ControlLightLight;
            this.Controls.Add(this.panelPlaybackSpeedOutline);
            this.Size = new Size(48, 316);
            this.Resize += new EventHandler(this.PlaybackSpeedSlider_Resize);
            this.panelPlaybackSpeedOutline.ResumeLayout(false);
            this.panelPlaybackSpeed.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBoxPlaybackSpeed)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
