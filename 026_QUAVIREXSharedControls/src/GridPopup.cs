/*
 * Shows a small always-on-top tool window that edits the grid of an ImageZoomPan: a swatch picks
 * the grid colour, a slider sets a square cell size from 20 to 400, and four arrow buttons plus
 * the arrow keys nudge the grid offset one screen unit per step, with a centre button resetting it
 * to zero. Every change is written straight to the ImageZoomPan, while the
 * UpdateGridOptionsDelegate is called with colour and width only when a slider drag ends or a new
 * colour is accepted. UpdateSettings pulls the view's current values back into the controls when
 * the view changes on its own.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Shared;

namespace QUAVIREX.Shared.Controls
{
    public class GridPopup : System.Windows.Forms.Form
    {
        #region Fields 

        private Int32TextBox textGridSize;
        private ColorSlider sizeSlider;
        private ColorDialog _cd;
        AppSettingsShared _ass;
        RepeatButton _rbUp;
        RepeatButton _rbDown;
        RepeatButton _rbLeft;
        RepeatButton _rbRight;
        RepeatButton _rbReset;
        /// <summary>
        /// The view whose grid this form edits; all offset, size and colour changes go straight to
        /// it.
        /// </summary>
        ImageZoomPan _imageZoomPan;
        /// <summary>
        /// May be null; each call site checks before invoking it.
        /// </summary>
        UpdateGridOptionsDelegate _ugod;
        const string GRID_ERROR = "Grid size must be between 20 and 400.";
        /// <summary>
        /// True only while UpdateSettings copies values from the view into the controls, so the
        /// slider handler does not write them back.
        /// </summary>
        private bool _bAutoUpdate;
        private System.ComponentModel.IContainer components;
        private Panel panelUp;
        private Panel panelDown;
        private Panel panelLeft;
        private Panel panelright;
        private Label labelGridColor;
        private Label labelGridSize;
        private Panel panelGridColor;
        private Panel panelSizeSlider;
        private Panel panelReset;

        #endregion

        public GridPopup(ImageZoomPan imageZoomPan, AppSettingsShared ass, UpdateGridOptionsDelegate ugod, bool touchUI = false)
        {
            InitializeComponent();
            _imageZoomPan = imageZoomPan;
            _ass = ass;
            _ugod = ugod;

            sizeSlider = new ColorSlider(false);
            sizeSlider.Location = new Point(0, 3);
            // Panel height 30 minus 6 gives a 24-pixel slider at y 3, leaving 3 pixels above and
            // below.
            sizeSlider.Size = new Size(panelSizeSlider.Width, panelSizeSlider.Height - 6);
            sizeSlider.BarInnerColor = Color.LightGray;
            sizeSlider.BarOuterColor = Color.DarkGray;
            sizeSlider.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            sizeSlider.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            sizeSlider.TabIndex = 9;
            sizeSlider.ThumbPenColor = Color.FromArgb(75, 75, 75);
            // A larger thumb is easier to grab on touch screens.
            sizeSlider.ThumbSize = touchUI ? 24 : 10;
            sizeSlider.ValueChanged += new System.EventHandler(sizeSlider_ValueChanged);
            sizeSlider.MouseUp += new MouseEventHandler(sizeSlider_MouseUp);
            sizeSlider.Minimum = 20;
            sizeSlider.Maximum = 400;
            panelSizeSlider.Controls.Add(sizeSlider);

            panelGridColor.Click += new EventHandler(panelGridColor_Click);


            // Unlike in UpdateSettings, _bAutoUpdate is false here, so any ValueChanged this
            // raises reaches the handler and sets GridSizeScreen to a square of this width.
            sizeSlider.Value = _imageZoomPan.GridSizeScreen.Width;
            panelGridColor.BackColor = _imageZoomPan.GridColor;


            _rbUp = new RepeatButton(QUAVIREX.Shared.Controls.Properties.Resources.plotUp,
                    QUAVIREX.Shared.Controls.Properties.Resources.plotUpDisabled);
            _rbUp.Name = "gridUp";
            _rbUp.BackgroundImageLayout = ImageLayout.Stretch;
            // Every button panel is 48 by 48 in InitializeComponent, so panelUp.Size fits all five
            // buttons.
            _rbUp.Size = panelUp.Size;
            _rbUp.UseVisualStyleBackColor = true;
            _rbUp.RptClick += new System.EventHandler(_rbUp_RptClick);
            panelUp.Controls.Add(_rbUp);

            _rbDown = new RepeatButton(QUAVIREX.Shared.Controls.Properties.Resources.plotDown,
                            QUAVIREX.Shared.Controls.Properties.Resources.plotDownDisabled);
            _rbDown.Name = "gridDown";
            _rbDown.BackgroundImageLayout = ImageLayout.Stretch;
            _rbDown.Size = panelUp.Size;
            _rbDown.UseVisualStyleBackColor = true;
            _rbDown.RptClick += new System.EventHandler(_rbDown_RptClick);
            panelDown.Controls.Add(_rbDown);

            _rbLeft = new RepeatButton(QUAVIREX.Shared.Controls.Properties.Resources.plotLeft,
                          QUAVIREX.Shared.Controls.Properties.Resources.plotLeftDisabled);
            _rbLeft.Name = "gridUp";
            _rbLeft.BackgroundImageLayout = ImageLayout.Stretch;
            _rbLeft.Size = panelUp.Size;
            _rbLeft.UseVisualStyleBackColor = true;
            _rbLeft.RptClick += new System.EventHandler(_rbLeft_RptClick);
            panelLeft.Controls.Add(_rbLeft);

            _rbRight = new RepeatButton(QUAVIREX.Shared.Controls.Properties.Resources.plotRight,
                            QUAVIREX.Shared.Controls.Properties.Resources.plotRightDisabled);
            _rbRight.Name = "gridUp";
            _rbRight.BackgroundImageLayout = ImageLayout.Stretch;
            _rbRight.Size = panelUp.Size;
            _rbRight.UseVisualStyleBackColor = true;
            _rbRight.RptClick += new System.EventHandler(_rbRight_RptClick);
            panelright.Controls.Add(_rbRight);

            _rbReset = new RepeatButton(QUAVIREX.Shared.Controls.Properties.Resources.refresh2,
                             QUAVIREX.Shared.Controls.Properties.Resources.refresh2);
            _rbReset.Name = "gridUp";
            _rbReset.BackgroundImageLayout = ImageLayout.Stretch;
            _rbReset.Size = panelUp.Size;
            _rbReset.UseVisualStyleBackColor = true;
            // Reset is wired to the ordinary Click event rather than RptClick.
            _rbReset.Click += new EventHandler(_rbReset_Click);
            panelReset.Controls.Add(_rbReset);
        }

        /// <summary>
        /// Call after the view's grid changes elsewhere; the flag stops the slider from pushing the
        /// same value straight back to the view.
        /// </summary>
        public void UpdateSettings()
        {
            _bAutoUpdate = true;
            sizeSlider.Value = _imageZoomPan.GridSizeScreen.Width;
            panelGridColor.BackColor = _imageZoomPan.GridColor;
            _bAutoUpdate = false;
        }
        #region Event Handlers 

        private void sizeSlider_ValueChanged(object sender, EventArgs e)
        {
            if (_bAutoUpdate) return;
            // The grid is kept square: a slider value of 75 gives Size(75, 75), whatever the
            // height was before.
            _imageZoomPan.GridSizeScreen = new Size(sizeSlider.Value, sizeSlider.Value);

        }

        /// <summary>
        /// The delegate is called once, when the drag ends, rather than on every ValueChanged while
        /// dragging.
        /// </summary>
        private void sizeSlider_MouseUp(object sender, EventArgs e)
        {
            if (_ugod != null)
            {
                _ugod(_imageZoomPan.GridColor, _imageZoomPan.GridSizeScreen.Width);
            }
        }

        private void _rbUp_RptClick(object sender, EventArgs e)
        {
            // Up moves the grid toward smaller Y, so the offset drops by one for each repeat.
            _imageZoomPan.GridOffsetYScreen--;
        }

        private void _rbDown_RptClick(object sender, EventArgs e)
        {
            _imageZoomPan.GridOffsetYScreen++;
        }

        private void _rbLeft_RptClick(object sender, EventArgs e)
        {
            _imageZoomPan.GridOffsetXScreen--;
        }

        private void _rbRight_RptClick(object sender, EventArgs e)
        {
            _imageZoomPan.GridOffsetXScreen++;
        }

        private void _rbReset_Click(object sender, EventArgs e)
        {
            // Sets both X and Y offsets to zero in one call.
            _imageZoomPan.SetGridOffsetsScreen(0, 0);
        }

        void panelGridColor_Click(object sender, EventArgs e)
        {
            // The dialog is created on first use and reused after that.
            if (_cd == null) _cd = new ColorDialog();
            // Custom colours are reloaded from settings on every open, so colours saved from other
            // dialogs show up too.
            if (_ass != null) _cd.CustomColors = _ass.CustomColors;
            _cd.Color = panelGridColor.BackColor;

            // On Cancel nothing changes: the swatch, settings, view and delegate are left as they
            // were.
            if (_cd.ShowDialog() == DialogResult.OK)
            {
                panelGridColor.BackColor = _cd.Color;
                // Preferences are written only when the custom colour set actually changed.
                if (_ass != null && !_ass.CustomColorsMatch(_cd.CustomColors))
                {
                    _ass.CustomColors = _cd.CustomColors;
                    _ass.WritePreferences();        // so we remember color next time we open the dialog.
                }

                _imageZoomPan.GridColor = _cd.Color;
                if (_ugod != null)
                {
                    // The new colour goes out together with the current cell width.
                    _ugod(_imageZoomPan.GridColor, _imageZoomPan.GridSizeScreen.Width);
                }
            }
        }

        #endregion

        #region Keyboard Processing

        /// <summary>
        /// Processes a command key.
        /// </summary>
        /// <param name="msg">The Windows Message to process.</param>
        /// <param name="keyData">One of the Keys values that represents the key to process.</param>
        /// <returns>true if the keystroke was processed and consumed by the control; otherwise, false to allow further processing.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Each arrow key does what the matching button does; returning true consumes the key
            // so it does not move focus between controls.
            if (keyData == Keys.Up)
            {
                _imageZoomPan.GridOffsetYScreen--;
                return true;
            }
            if (keyData == Keys.Down)
            {
                _imageZoomPan.GridOffsetYScreen++;
                return true;
            }
            if (keyData == Keys.Left)
            {
                _imageZoomPan.GridOffsetXScreen--;
                return true;
            }
            if (keyData == Keys.Right)
            {
                _imageZoomPan.GridOffsetXScreen++;
                return true;
            }

            // Combinations such as Shift+Up are not equal to Keys.Up, so they fall through to the
            // base handling.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes resources used by this form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Controls added to panels are children of the form and are disposed with it by the
            // base class; only the designer container is handled here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The arrow panels form a cross with 6-pixel gaps: up at (96,98), left at (42,152), reset
        /// at (96,152) in the centre, right at (150,152) and down at (96,206).
        /// </summary>
        private void InitializeComponent()
        {
            this.panelUp = new System.Windows.Forms.Panel();
            this.panelDown = new System.Windows.Forms.Panel();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.panelright = new System.Windows.Forms.Panel();
            this.labelGridColor = new System.Windows.Forms.Label();
            this.labelGridSize = new System.Windows.Forms.Label();
            this.panelGridColor = new System.Windows.Forms.Panel();
            this.panelSizeSlider = new System.Windows.Forms.Panel();
            this.panelReset = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelUp
            // 
            this.panelUp.Location = new System.Drawing.Point(96, 98);
            this.panelUp.Name = "panelUp";
            this.panelUp.Size = new System.Drawing.Size(48, 48);
            this.panelUp.TabIndex = 0;
            // 
            // panelDown
            // 
            this.panelDown.Location = new System.Drawing.Point(96, 206);
            this.panelDown.Name = "panelDown";
            this.panelDown.Size = new System.Drawing.Size(48, 48);
            this.panelDown.TabIndex = 1;
            // 
            // panelLeft
            // 
            this.panelLeft.Location = new System.Drawing.Point(42, 152);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(48, 48);
            this.panelLeft.TabIndex = 2;
            // 
            // panelright
            // 
            this.panelright.Location = new System.Drawing.Point(150, 152);
            this.panelright.Name = "panelright";
            this.panelright.Size = new System.Drawing.Size(48, 48);
            this.panelright.TabIndex = 3;
            // 
            // labelGridColor
            // 
            this.labelGridColor.AutoSize = true;
            this.labelGridColor.Font = new System.Drawing.Font("Segoe UI", 9.25F);
            this.labelGridColor.Location = new System.Drawing.Point(12, 9);
            this.labelGridColor.Name = "labelGridColor";
            this.labelGridColor.Size = new System.Drawing.Size(72, 17);
            this.labelGridColor.TabIndex = 4;
            this.labelGridColor.Text = "Grid Color:";
            // 
            // labelGridSize
            // 
            this.labelGridSize.AutoSize = true;
            this.labelGridSize.Font = new System.Drawing.Font("Segoe UI", 9.25F);
            this.labelGridSize.Location = new System.Drawing.Point(10, 55);
            this.labelGridSize.Name = "labelGridSize";
            this.labelGridSize.Size = new System.Drawing.Size(63, 17);
            this.labelGridSize.TabIndex = 5;
            this.labelGridSize.Text = "Grid Size:";
            // 
            // panelGridColor
            // 
            this.panelGridColor.Location = new System.Drawing.Point(90, 12);
            this.panelGridColor.Name = "panelGridColor";
            this.panelGridColor.Size = new System.Drawing.Size(48, 30);
            this.panelGridColor.TabIndex = 6;
            // 
            // panelSizeSlider
            // 
            this.panelSizeSlider.Location = new System.Drawing.Point(90, 48);
            this.panelSizeSlider.Name = "panelSizeSlider";
            this.panelSizeSlider.Size = new System.Drawing.Size(132, 30);
            this.panelSizeSlider.TabIndex = 7;
            // 
            // panelReset
            // 
            this.panelReset.Location = new System.Drawing.Point(96, 152);
            this.panelReset.Name = "panelReset";
            this.panelReset.Size = new System.Drawing.Size(48, 48);
            this.panelReset.TabIndex = 8;
            // 
            // GridPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(241, 275);
            this.Controls.Add(this.panelReset);
            this.Controls.Add(this.panelSizeSlider);
            this.Controls.Add(this.panelGridColor);
            this.Controls.Add(this.labelGridSize);
            this.Controls.Add(this.labelGridColor);
            this.Controls.Add(this.panelright);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelDown);
            this.Controls.Add(this.panelUp);
            this.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GridPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Grid Options";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
