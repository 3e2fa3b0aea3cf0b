/*
 * Provides a top-level plot window that hides instead of closing, except when the application
 * itself is exiting. It reports each hide through a PlotWindowClosedDelegate carrying its
 * PlotType. On load it adds a "Dock Window" entry to the system menu, and WndProc swallows that
 * command. A separate PopupButton window can float over the title bar. Moving, resizing,
 * visibility changes and button size changes all route into AdjustTitleBarButton, which places or
 * hides that button. One timer restores the button's standard size after a change, and another
 * hides the tool tip after five seconds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.Properties;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    public class PlotWindowShell : Form
    {
        public const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// This Win32 flag tells InsertMenu that its position argument is a zero-based index, not a
        /// command id.
        /// </summary>
        public const int MF_BYPOSITION = 0x400;
        /// <summary>
        /// Command id of the inserted system-menu item, matched in WndProc.
        /// </summary>
        public const int MYMENU1 = 1000;

        private IContainer components;
        private Timer timerDelay;

        private QUAVIREX_log _logger;
        private PlotWindowClosedDelegate _pwcd;
        private PlotType _plotType;

        private PopupButton _titleBarButton;
        private bool _showTitleBarButton;

        private ToolTip toolTip;
        private Timer timerTip;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool InsertMenu(IntPtr hMenu, int wPosition, int wFlags, int wIDNewItem, string lpNewItem);

        #region Constructor and Overrides
        public PlotWindowShell(string strText, PlotType plotType, 
            PlotWindowClosedDelegate pwcd)
        {
            InitializeComponent();
            _pwcd = pwcd;
            _plotType = plotType;
            this.Text = strText;
        }

        /// <summary>
        /// A system command carrying MYMENU1 returns without reaching base.WndProc, so the default
        /// system-command handling never sees it. Every other message passes through.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {

            if (msg.Msg == WM_SYSCOMMAND)
            {
                if (msg.WParam.ToInt32() == MYMENU1)
                {
                    return;
                }
            }
            base.WndProc(ref msg);
        }
        #endregion

        #region Event Handlers

        private void PlotWindowShell_Load(object sender, EventArgs e)
        {
            // Inserts at index 5 of the menu returned by GetSystemMenu with bRevert false, which
            // is the window's own copy of the system menu.
            InsertMenu(GetSystemMenu(this.Handle, false),
                    5, MF_BYPOSITION, MYMENU1, "Dock Window");
        }

        private void PlotWindowShell_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close requested through Application.Exit goes ahead. Any other close is cancelled
            // and the form is only hidden, so it can be shown again. The owner is then told which
            // plot type went away.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

            e.Cancel = true;
            this.Hide();

            if (_pwcd != null)
                _pwcd(_plotType);

        }
#endregion

        #region Public Properties
        public PopupButton TitleBarButton
        {
            get
            {
                return _titleBarButton;
            }
            set
            {
                // The previous button is unhooked and hidden but not disposed. The new one is
                // hooked to SizeChanged and placed at once.
                if (_titleBarButton != null && !_titleBarButton.IsDisposed)
                {
                    _titleBarButton.SizeChanged -= new EventHandler(_titleBarButton_SizeChanged); ;
                    if (_titleBarButton.Visible)
                        _titleBarButton.Hide();
                    _titleBarButton = null;
                }
                _titleBarButton = value;
                if (_titleBarButton != null)
                {
                    _titleBarButton.SizeChanged += new EventHandler(_titleBarButton_SizeChanged);
                }
                AdjustTitleBarButton();
            }
        }

        public bool ShowTitleBarButton
        {
            get
            {
                return _showTitleBarButton;
            }
            set
            {
                _showTitleBarButton = value;
                AdjustTitleBarButton();
            }
        }

        public void ShowTitleBarButtonTip(string tip)
        {
            // The title bar depth is taken as outer height minus client height. The button's
            // horizontal center is read as a screen point and converted to client coordinates, and
            // the tip is shown at that X just below the title bar. _titleBarButton must be set.
            // timerTip hides the tip after its 5000 ms interval.
            int titleBarHeight = this.Height - this.ClientRectangle.Height;
            Point tempPoint = new Point((_titleBarButton.Left + _titleBarButton.Right) / 2, 0);
            Point tipPoint = this.PointToClient(tempPoint);

            toolTip.Show(Resources.ShowStackedSpectra, this, new Point(tipPoint.X, titleBarHeight)); 
            timerTip.Enabled = true;
        }

        public void HideTitleBarButtonTip()
        {
            timerTip.Enabled = false;
            toolTip.Hide(this);
        }

        private void PlotWindowShell_Move(object sender, EventArgs e)
        {
            AdjustTitleBarButton();
        }

        private void PlotWindowShell_Resize(object sender, EventArgs e)
        {
            AdjustTitleBarButton();
        }

        private void AdjustTitleBarButton()
        {
            if (_titleBarButton != null && !_titleBarButton.IsDisposed)
            {
                // A top-level form's Right and Top are screen coordinates, so the button floats
                // over the frame. Example: Right 1000, Top 100 and StandardSize.Width 20 give the
                // location (898, 105). Forms 20 pixels wide or less hide the button.
                if (_showTitleBarButton && this.Visible &&
                    (this.Width > 20))
                {
                    Point buttonLocation = new Point(this.Right - 5 * _titleBarButton.StandardSize.Width - 2, this.Top + 5);
                    _titleBarButton.Location = buttonLocation;
                    if (!_titleBarButton.Visible)
                        _titleBarButton.Show(this);
                }
                else
                {
                    if (_titleBarButton.Visible)
                        _titleBarButton.Hide();
                }

            }
        }

        private void PlotWindowShell_VisibleChanged(object sender, EventArgs e)
        {
            AdjustTitleBarButton();
        }
        #endregion

        #region Public Properties
        public QUAVIREX_log Logger
        {
            get
            {
                return _logger;
            }
            set
            {
                _logger = value;
            }
        }
        #endregion

        private void _titleBarButton_SizeChanged(object sender, EventArgs e)
        {
            // A size other than StandardSize is not corrected here. timerDelay defers the reset to
            // its tick.
            if (_titleBarButton.Size != _titleBarButton.StandardSize)
            {
                timerDelay.Enabled = true;
            }
            else
            {
                AdjustTitleBarButton();
            }
        }

        private void timerDelay_Tick(object sender, EventArgs e)
        {
            // Setting Size back raises SizeChanged again, which then matches StandardSize and
            // repositions the button.
            timerDelay.Enabled = false;
            if (_titleBarButton.Size != _titleBarButton.StandardSize)
            {
                _titleBarButton.Size = _titleBarButton.StandardSize;
            }
            else
            {
                AdjustTitleBarButton();
            }
        }

        private void timerTip_Tick(object sender, EventArgs e)
        {
            timerTip.Enabled = false;
            toolTip.Hide(this);

        }

        /// <summary>
        /// components owns both timers and the tool tip, so disposing it releases them.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Shared.Controls.BasePlotDlg));
            this.components = new System.ComponentModel.Container();
            this.timerDelay = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.timerTip = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerDelay
            // 
            this.timerDelay.Tick += new System.EventHandler(this.timerDelay_Tick);
            // 
            // timerTip
            // 
            this.timerTip.Interval = 5000;
            this.timerTip.Tick += new System.EventHandler(this.timerTip_Tick);
            // 
            // PlotWindowShell
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PlotWindowShell";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "PlotWindowShell";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlotWindowShell_FormClosing);
            this.VisibleChanged += new System.EventHandler(this.PlotWindowShell_VisibleChanged);
            this.Move += new System.EventHandler(this.PlotWindowShell_Move);
            this.Resize += new System.EventHandler(this.PlotWindowShell_Resize);
            this.ResumeLayout(false);

        }
    }

}
