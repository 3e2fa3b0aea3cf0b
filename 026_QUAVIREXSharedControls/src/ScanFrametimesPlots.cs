/*
 * Shows one or two frame-time plots in a fixed tool window: the left channel always, and the right
 * channel only when stereo data is given. The constructor measures the designer layout to derive
 * the two window heights, then builds and configures a cursor plot for each panel. SetData clears
 * both plots and switches the right-hand row and the window height between stereo and mono. It
 * then writes the average, minimum and maximum to the info labels and hands each array to its
 * plot.
 */
using ScottPlot;
using System.Linq;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public class ScanFrametimesPlots : Form
    {
        private System.ComponentModel.IContainer components;
        private Panel pnlLeft;
        private Label lblLeft;
        private Label lblLeftInfo;
        private Label lblRightInfo;
        private Label lblRight;
        private Panel pnlRight;

        public ScanFrametimesPlots()
        {
            InitializeComponent();

            // The designer height, with both panels laid out, is kept as the stereo height.
            _stereoHt = Height;
            // Mono height drops everything from the left panel's bottom down to the right panel's
            // bottom. With the designer values that is 393 - 194 = 199 pixels, which removes the
            // right label row and panel.
            _monoHt = _stereoHt - (pnlRight.Bottom - pnlLeft.Bottom);

            _plotLeft = new CursorPlot();
            _plotRight = new CursorPlot();
            
            QuavirexPlotSetup.SetupXYPlot(_plotLeft);
            QuavirexPlotSetup.SetupXYPlot(_plotRight);

            _plotLeft.SetAxisCursInfoFormat(PlotAxis.X, "0");
            _plotRight.SetAxisCursInfoFormat(PlotAxis.X, "0");
            _plotLeft.SetAxisCursInfoFormat(PlotAxis.Y, "0.000");
            _plotRight.SetAxisCursInfoFormat(PlotAxis.Y, "0.000");

            _plotLeft.SetCoordinateNames(new string[] { "Frame", "Time" });
            _plotRight.SetCoordinateNames(new string[] { "Frame", "Time" });

            // Each plot rescales its Y axis to the data inside the visible X range, and zooming
            // keeps the Y centre fixed.
            _plotLeft.AutoScaleYAxisToXAxisRange = true;
            _plotRight.AutoScaleYAxisToXAxisRange = true;
            (_plotLeft.YAxis as NumericAxis).ZoomMode = Axis.ZoomMethod.FixedCenter;
            (_plotRight.YAxis as NumericAxis).ZoomMode = Axis.ZoomMethod.FixedCenter;

            _plotLeft.XAxis.LimitZoomPan = true;
            _plotRight.XAxis.LimitZoomPan = true;
            _plotLeft.YAxis.LimitZoomPan = true;
            _plotRight.YAxis.LimitZoomPan = true;

            _plotLeft.CursorMode = PlotCursorMode.Differential;
            _plotRight.CursorMode = PlotCursorMode.Differential;

            _plotLeft.XAxisLabel = string.Empty;
            _plotRight.XAxisLabel = string.Empty;
            _plotLeft.YAxisLabel = "Frame Time (ms)";
            _plotRight.YAxisLabel = "Frame Time (ms)";

            _plotLeft.Dock = DockStyle.Fill;
            _plotRight.Dock = DockStyle.Fill;

            pnlLeft.Controls.Add(_plotLeft);
            pnlRight.Controls.Add(_plotRight);
        }

        public void SetData(uint maxIdx, float[] leftTimes, float[] rightTimes = null)
        {
            // Both plots are cleared before the empty check, so an empty call blanks the plots but
            // leaves labels, visibility and height as the previous call set them.
            _plotLeft.ClearData(true);
            _plotRight.ClearData(true);

            if(leftTimes == null || leftTimes.Length == 0)
            {
                return;
            }

            // A null or empty right array means mono, which hides the left caption as well as the
            // whole right row.
            var isStereo = rightTimes != null && rightTimes.Length != 0;

            lblLeft.Visible = isStereo;
            lblRight.Visible = isStereo;
            lblRightInfo.Visible = isStereo;
            pnlRight.Visible = isStereo;

            if (isStereo)
            {
                Height = _stereoHt; 
            }
            else
            {
                Height = _monoHt;
            }

            //Compute and display the statistics
            var leftMean = leftTimes.Average();
            var leftMin = leftTimes.Min();
            var leftMax = leftTimes.Max();
            // Statistics are shown with three decimals in the plot's Y unit, milliseconds per the
            // axis label.
            lblLeftInfo.Text = $"avg {leftMean.ToString("f3")}  min {leftMin.ToString("f3")}  max {leftMax.ToString("f3")}";
            
            var pdLeft = new Data1Num();   //setup single data plot to display left frame times
            pdLeft.Populate(leftTimes.Length, leftTimes);
            _plotLeft.SetData(pdLeft);

            //Compute and display the statistics
            if (isStereo)
            {
                var rightMean = rightTimes.Average();
                var rightMin = rightTimes.Min();
                var rightMax = rightTimes.Max();
                lblRightInfo.Text = $"avg {rightMean.ToString("f3")}  min {rightMin.ToString("f3")}  max {rightMax.ToString("f3")}";

                var pdRight = new Data1Num();  //setup single data plot to display right frame times
                pdRight.Populate(rightTimes.Length, rightTimes);
                _plotRight.SetData(pdRight);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            pnlLeft = new Panel();
            lblLeft = new Label();
            lblLeftInfo = new Label();
            lblRightInfo = new Label();
            lblRight = new Label();
            pnlRight = new Panel();
            SuspendLayout();
            // 
            // pnlLeft
            // 
            pnlLeft.Location = new System.Drawing.Point(12, 31);
            pnlLeft.Name = "pnlLeft";
            pnlLeft.Size = new System.Drawing.Size(543, 163);
            pnlLeft.TabIndex = 0;
            // 
            // lblLeft
            // 
            lblLeft.Location = new System.Drawing.Point(12, 7);
            lblLeft.Name = "lblLeft";
            lblLeft.Size = new System.Drawing.Size(43, 21);
            lblLeft.TabIndex = 1;
            lblLeft.Text = "Left";
            lblLeft.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLeftInfo
            // 
            lblLeftInfo.Location = new System.Drawing.Point(91, 7);
            lblLeftInfo.Name = "lblLeftInfo";
            lblLeftInfo.Size = new System.Drawing.Size(390, 21);
            lblLeftInfo.TabIndex = 2;
            lblLeftInfo.Text = "Left Info Here...";
            lblLeftInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblRightInfo
            // 
            lblRightInfo.Location = new System.Drawing.Point(94, 206);
            lblRightInfo.Name = "lblRightInfo";
            lblRightInfo.Size = new System.Drawing.Size(390, 21);
            lblRightInfo.TabIndex = 5;
            lblRightInfo.Text = "Right Info Here...";
            lblRightInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblRight
            // 
            lblRight.Location = new System.Drawing.Point(15, 206);
            lblRight.Name = "lblRight";
            lblRight.Size = new System.Drawing.Size(43, 21);
            lblRight.TabIndex = 4;
            lblRight.Text = "Right";
            lblRight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlRight
            // 
            pnlRight.Location = new System.Drawing.Point(15, 230);
            pnlRight.Name = "pnlRight";
            pnlRight.Size = new System.Drawing.Size(543, 163);
            pnlRight.TabIndex = 3;
            // 
            // ScanFrametimesResults
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(572, 407);
            Controls.Add(lblRightInfo);
            Controls.Add(lblRight);
            Controls.Add(pnlRight);
            Controls.Add(lblLeftInfo);
            Controls.Add(lblLeft);
            Controls.Add(pnlLeft);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ScanFrametimesResults";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Frametime Scan Results";
            ResumeLayout(false);
        }

        /// <summary>
        /// Window heights for the two layouts, fixed once in the constructor and applied on each
        /// SetData.
        /// </summary>
        private int _stereoHt;
        private int _monoHt;

        //Plots
        private CursorPlot _plotLeft;
        private CursorPlot _plotRight;
    }
}
