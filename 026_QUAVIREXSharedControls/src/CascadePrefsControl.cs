/*
 * Keeps a small tool window of two sliders in step with the cascade plot passed to the
 * constructor. The sliders start from the plot's current angle and overlap. Moving a slider writes
 * its value straight back into that plot. When the user closes the window it is hidden instead of
 * destroyed, so the same instance can be shown again with its sliders and plot link intact.
 */
namespace QUAVIREX.Shared.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class CascadePrefsControl : Form
    {
        /// <summary>
        /// Both sliders are built in the constructor rather than by the designer, and each is
        /// placed inside its designer panel.
        /// </summary>
        ColorSlider _sliderAngle, _sliderOverlap;
        QuavirexPlotCascade _tgtPlot;
        private System.ComponentModel.IContainer components;
        ContextMenu _mnuRightClick = new ContextMenu();

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first, because the slider sizes are read from pnlAngle and
        /// pnlOverlap, which are null until it creates them.
        /// </summary>
        public CascadePrefsControl(QuavirexPlotCascade plot)
        {
            InitializeComponent();

            _tgtPlot = plot;

            _sliderAngle = new ColorSlider(false);
            _sliderAngle.Location = new System.Drawing.Point(0, 3);
            // The panel is 24 high, so the slider is 18 high at y = 3, leaving a 3-pixel margin
            // above and below.
            _sliderAngle.Size = new System.Drawing.Size(pnlAngle.Width, pnlAngle.Height - 6);
            _sliderAngle.BarInnerColor = System.Drawing.Color.LightGray;
            _sliderAngle.BarOuterColor = System.Drawing.Color.DarkGray;
            _sliderAngle.ElapsedInnerColor = System.Drawing.Color.FromArgb(174, 198, 222);
            _sliderAngle.ElapsedOuterColor = System.Drawing.Color.FromArgb(62, 120, 179);
            _sliderAngle.TabIndex = 11;
            _sliderAngle.ThumbPenColor = System.Drawing.Color.FromArgb(75, 75, 75);
            _sliderAngle.ThumbSize = 10;
            // Minimum and Maximum are set before ValueChanged is hooked, so clamping the slider's
            // default value into -45 to 45 does not push it to the plot.
            _sliderAngle.Minimum = -45;
            _sliderAngle.Maximum = 45;
            _sliderAngle.ValueChanged += new System.EventHandler(_sliderAngle_ValueChanged);
            // Value is assigned after the handler is hooked, but the handler writes to the plot
            // only if the slider ends up holding a value different from the plot's current angle.
            _sliderAngle.Value = _tgtPlot.CascadeAngle;
            this.pnlAngle.Controls.Add(_sliderAngle);

            _sliderOverlap = new ColorSlider(false);
            _sliderOverlap.Location = new System.Drawing.Point(0, 3);
            _sliderOverlap.Size = new System.Drawing.Size(pnlOverlap.Width, pnlOverlap.Height - 6);
            _sliderOverlap.BarInnerColor = System.Drawing.Color.LightGray;
            _sliderOverlap.BarOuterColor = System.Drawing.Color.DarkGray;
            _sliderOverlap.ElapsedInnerColor = System.Drawing.Color.FromArgb(174, 198, 222);
            _sliderOverlap.ElapsedOuterColor = System.Drawing.Color.FromArgb(62, 120, 179);
            _sliderOverlap.TabIndex = 11;
            _sliderOverlap.ThumbPenColor = System.Drawing.Color.FromArgb(75, 75, 75);
            _sliderOverlap.ThumbSize = 10;
            // Unlike the angle slider, this handler is hooked before Minimum and Maximum are set,
            // so a ValueChanged raised by setting those limits reaches the plot before its own
            // overlap is assigned below.
            _sliderOverlap.ValueChanged += new System.EventHandler(_sliderOverlap_ValueChanged);
            _sliderOverlap.Minimum = 0;
            _sliderOverlap.Maximum = 100;
            _sliderOverlap.Value = _tgtPlot.CascadeOverlap;
            this.pnlOverlap.Controls.Add(_sliderOverlap);
        }

        #endregion

        #region Event handlers

        private void _sliderAngle_ValueChanged(object sender, System.EventArgs e)
        {
            // The inequality check skips redundant writes to the plot when the slider is set to
            // the value the plot already has.
            if (_tgtPlot != null && _tgtPlot.CascadeAngle != _sliderAngle.Value)
            {
                _tgtPlot.CascadeAngle = _sliderAngle.Value;
            }
        }
        private void _sliderOverlap_ValueChanged(object sender, System.EventArgs e)
        {
            if (_tgtPlot != null && _tgtPlot.CascadeOverlap != _sliderOverlap.Value)
            {
                _tgtPlot.CascadeOverlap = _sliderOverlap.Value;
            }
        }
        /// <summary>
        /// An ApplicationExitCall close goes ahead, and a user close is cancelled and turned into
        /// Hide. Any other close reason falls through, so the form really closes.
        /// </summary>
        private void CascadePrefsControl_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }
            else if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
        #endregion
        #region Misc Protectedoverrides and support methods

        /// <summary>
        /// The designer container is disposed only on an explicit Dispose, not when called from a
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Component Designer generated code
        private System.Windows.Forms.Label lblAngle;
        private System.Windows.Forms.Panel pnlAngle;
        private System.Windows.Forms.Panel pnlOverlap;
        private System.Windows.Forms.Label lblOverlap;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// </summary>
        private void InitializeComponent()
        {
            this.lblAngle = new System.Windows.Forms.Label();
            this.pnlAngle = new System.Windows.Forms.Panel();
            this.pnlOverlap = new System.Windows.Forms.Panel();
            this.lblOverlap = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblAngle
            // 
            this.lblAngle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAngle.Location = new System.Drawing.Point(15, 10);
            this.lblAngle.Name = "lblAngle";
            this.lblAngle.Size = new System.Drawing.Size(121, 15);
            this.lblAngle.TabIndex = 14;
            this.lblAngle.Text = "Angle";
            this.lblAngle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlAngle
            // 
            this.pnlAngle.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlAngle.Location = new System.Drawing.Point(16, 29);
            this.pnlAngle.Name = "pnlAngle";
            this.pnlAngle.Size = new System.Drawing.Size(118, 24);
            this.pnlAngle.TabIndex = 17;
            // 
            // pnlOverlap
            // 
            this.pnlOverlap.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlOverlap.Location = new System.Drawing.Point(16, 82);
            this.pnlOverlap.Name = "pnlOverlap";
            this.pnlOverlap.Size = new System.Drawing.Size(118, 24);
            this.pnlOverlap.TabIndex = 22;
            // 
            // lblOverlap
            // 
            this.lblOverlap.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOverlap.Location = new System.Drawing.Point(15, 63);
            this.lblOverlap.Name = "lblOverlap";
            this.lblOverlap.Size = new System.Drawing.Size(121, 15);
            this.lblOverlap.TabIndex = 21;
            this.lblOverlap.Text = "Overlap";
            this.lblOverlap.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CascadePrefsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(152, 126);
            this.Controls.Add(this.pnlOverlap);
            this.Controls.Add(this.lblOverlap);
            this.Controls.Add(this.pnlAngle);
            this.Controls.Add(this.lblAngle);
            this.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CascadePrefsControl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Waterfall Plot Options";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CascadePrefsControl_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
