/*
 * Shows sixteen colored selector buttons as wedge-shaped segments in a ring, with a small refresh
 * picture at the center, and keeps a parallel bool array of which colors are active. A click on a
 * segment or on the center picture changes the active set and raises ActiveChanged with that
 * array, and UpdateControls then decides whether the center picture is visible. Every resize
 * rebuilds the wedge geometry in LayoutButtons from the current client size and hands each
 * RegionButton its regions and paths. TouchUiMode switches the selection rules: touch mode toggles
 * colors freely, while mouse mode selects a single color unless Ctrl is held.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace QUAVIREX.Shared.Controls
{
    public class ColorWheel : Panel
    {
        #region PrivateVars
        /// <summary>
        /// One color per segment; its length sets the size of the button, active-flag and geometry
        /// arrays, and the 22.5-degree step in LayoutButtons fits exactly 16 of them.
        /// </summary>
        private Color[] _btnColors;
        private RegionButton[] _buttons; 
        /// <summary>
        /// Per-segment geometry in panel coordinates: the _btn arrays hold the visible wedge and
        /// the _bnd arrays a slightly larger wedge around it; only LayoutButtons fills them.
        /// </summary>
        private Region[] _btnRegions;       
        private GraphicsPath[] _btnPaths; 
        private Region[] _bndRegions; 
        private GraphicsPath[] _bndPaths;
        private System.Windows.Forms.PictureBox pbxRefresh;
        /// <summary>
        /// Mirror of each button's Active state, indexed like _buttons; NumActiveButtons counts
        /// from this array, and ActiveChanged handlers receive this same array instance rather than
        /// a copy.
        /// </summary>
        private bool[] _btnsActive;
        /// <summary>
        /// Selects the click rules in Button_Click and pbxRefresh_MouseClick, and the visibility
        /// rule for the refresh picture.
        /// </summary>
        private bool _touchUI;
        
        // Size / location
        private int _width;
        private int _height;
        private PointF _centerPt;
        private PointF _tdc; // Top dead center
        private float _iRadO; // Inner band - outer ring - radius
        private float _iRadI; // Inner band - inner ring - radius
        private float _iRadM; // Inner band - middle ring - radius
        private RectangleF _iRecO; // Inner band - outer ring - rectangle
        private RectangleF _iRecI; // Inner band - inner ring - rectangle
        private RectangleF _iRecM; // Inner band - middle ring - rectangle
        private float _oRadO; // Outer band - outer ring - radius
        private float _oRadI; // Outer band - inner ring - radius
        private float _oRadM; // Outer band - middle ring - radius
        private RectangleF _oRecO; // Outer band - outer ring - rectangle
        private RectangleF _oRecI; // Outer band - inner ring - rectangle
        private RectangleF _oRecM; // Outer band - middle ring - rectangle
        #endregion
        #region Public Events
        public event ActiveChangedHandler ActiveChanged;
        /// <summary>
        /// The array argument is indexed by button position, so entry i is true when segment i is
        /// active.
        /// </summary>
        public delegate void ActiveChangedHandler(object sender, bool[] activeItems);
        #endregion
        #region Constructor
        public ColorWheel()
        {
            InitializeComponent();
            // InitializeComponent creates pbxRefresh but does not add it to the panel, so it is
            // added here, before the buttons.
            this.Controls.Add(pbxRefresh);
            #region btnColors
            if (_btnColors==null)
            {
                _btnColors = new Color[16];                
                _btnColors[0] = Color.FromArgb(255, 255,0);
                _btnColors[1] = Color.FromArgb(254, 206,51);
                _btnColors[2] = Color.FromArgb(254, 154,2);
                _btnColors[3] = Color.FromArgb(254, 50,2);
                _btnColors[4] = Color.FromArgb(204, 0,0);
                _btnColors[5] = Color.FromArgb(204, 2, 102);
                _btnColors[6] = Color.FromArgb(154, 51,154);
                _btnColors[7] = Color.FromArgb(102, 51,154);
                _btnColors[8] = Color.FromArgb(51, 51,153);
                _btnColors[9] = Color.FromArgb(50, 102,153);
                _btnColors[10] = Color.FromArgb(50, 154,154);
                _btnColors[11] = Color.FromArgb(2, 154,102);
                _btnColors[12] = Color.FromArgb(51, 153,0);
                _btnColors[13] = Color.FromArgb(103, 154,51);
                _btnColors[14] = Color.FromArgb(154, 206,51);
                _btnColors[15] = Color.FromArgb(205, 254,2);
            }
            #endregion
            // Buttons start hidden and without text, and become visible only after LayoutButtons
            // gives them geometry; _btnsActive starts from whatever Active value each new
            // RegionButton reports.
            _buttons = new RegionButton[_btnColors.Length];
            _btnsActive = new bool[_buttons.Length];
            for (int i=0;i<_buttons.Length;i++)
            {
                _buttons[i] = new RegionButton(i, _btnColors[i]);                
                _buttons[i].BackColor = this.BackColor;
                _buttons[i].Click+=new EventHandler(Button_Click);
                _buttons[i].Text = null;
                _buttons[i].Visible = false;
                this.Controls.Add(_buttons[i]);
                _btnsActive[i] = _buttons[i].Active;
            }
            // The geometry arrays are only allocated here; their entries stay null until the first
            // resize runs LayoutButtons.
            _btnPaths = new GraphicsPath[_btnColors.Length];
            _btnRegions = new Region[_btnColors.Length];
            _bndPaths = new GraphicsPath[_btnColors.Length];
            _bndRegions = new Region[_btnColors.Length];

            UpdateControls();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Counts the true entries in _btnsActive, so it is accurate only while that array is kept
        /// in step with the buttons.
        /// </summary>
        private int NumActiveButtons
        {
            get
            {
                int act = 0;
                for (int i = 0; i < _btnsActive.Length; i++)
                {
                    if (_btnsActive[i])
                        act++;
                }
                return act;
            }
        }
        public bool TouchUiMode
        {
            get
            {
                return _touchUI;
            }
            set
            {
                // Changing the mode refreshes only the center picture's visibility; the current
                // active set is kept as it is.
                _touchUI = value;
                UpdateControls();
            }
        }
        #endregion
        #region Event Handling
        /// <summary>
        /// In mouse mode the picture resets to all colors active, and SetAll already raises the
        /// event and updates the picture, hence the early return. In touch mode it toggles: with 16
        /// buttons, 8 or fewer active selects all, and 9 or more clears all.
        /// </summary>
        private void pbxRefresh_MouseClick(object sender, MouseEventArgs e)
        {
            if (!_touchUI)
            {
                SetAll(true);
                return;
            }
            if (this.NumActiveButtons <= _buttons.Length / 2)
            {
                SetAll(true);
            }
            else
            {
                SetAll(false);
            }
            if (ActiveChanged != null) ActiveChanged(this, _btnsActive);
            UpdateControls();
        }

        private void Button_Click(object sender, EventArgs e)
        {
            RegionButton sndr = sender as RegionButton;
            if (sndr == null) return;
            if (_touchUI)
            {
                // At least one must always be active
                if (sndr.Active && this.NumActiveButtons <= 1)
                {
                    // When the clicked button is the only active one, everything is cleared
                    // silently so that the toggle below turns it back on: Active true, cleared to
                    // false, toggled to true, which leaves exactly one active.
                    SetAll(false, false);
                }
                sndr.Active = !sndr.Active;
                _btnsActive[sndr.Index] = sndr.Active;
                if (ActiveChanged != null) ActiveChanged(this, _btnsActive);
                UpdateControls();
                return;
            }
            // Without Ctrl the click is exclusive: all buttons are cleared silently, then the
            // clicked one is toggled from false to true, so it always ends as the sole active
            // button. With Ctrl it toggles on its own, except that turning off the last active
            // button is ignored and raises no event.
            bool ctrl = ModifierKeys.HasFlag(Keys.Control);
            if (ctrl && sndr.Active && this.NumActiveButtons <= 1)
                return;
            if (!ctrl)
            {
                SetAll(false, false);
            }
            sndr.Active = !sndr.Active;
            _btnsActive[sndr.Index] = sndr.Active;
            if (ActiveChanged != null) ActiveChanged(this, _btnsActive);
            UpdateControls();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Sets every button and the mirror array to one state; pass notify false when the caller
        /// raises ActiveChanged itself after further changes, as Button_Click does.
        /// </summary>
        public void SetAll(bool active, bool notify = true)
        {
            for (int i = 0; i < _buttons.Length; i++)
            {
                _buttons[i].Active = active;
                _btnsActive[i] = active;
            }
            if (notify)
            {
                if (ActiveChanged != null) ActiveChanged(this, _btnsActive);
            }
            UpdateControls();
        }

        /// <summary>
        /// In mouse mode the picture shows only while some color is inactive, so it acts as a
        /// reset; in touch mode it toggles both ways and is always shown.
        /// </summary>
        private void UpdateControls()
        {
            if (!_touchUI)
            {
                pbxRefresh.Visible = (this.NumActiveButtons < _buttons.Length);
                return;
            }
            pbxRefresh.Visible = true;
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // Buttons are laid out first because the centering below reads the _centerPt that
            // LayoutButtons computes.
            LayoutButtons();
            // Layout the refresh button
            Point pt = System.Drawing.Point.Round(_centerPt);
            pbxRefresh.Location = new Point(pt.X - pbxRefresh.Width / 2, pt.Y - pbxRefresh.Height / 2);

        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorWheel));
            this.pbxRefresh = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbxRefresh)).BeginInit();
            this.SuspendLayout();
            // 
            // pbxRefresh
            // 
            this.pbxRefresh.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbxRefresh.BackgroundImage")));
            this.pbxRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbxRefresh.Location = new System.Drawing.Point(0, 0);
            this.pbxRefresh.Name = "pbxRefresh";
            this.pbxRefresh.Size = new System.Drawing.Size(18, 18);
            this.pbxRefresh.TabIndex = 0;
            this.pbxRefresh.TabStop = false;
            this.pbxRefresh.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pbxRefresh_MouseClick);
            ((System.ComponentModel.ISupportInitialize)(this.pbxRefresh)).EndInit();
            this.ResumeLayout(false);

        }

        #region Layout functions
        /// <summary>
        /// Lays out the buttons in a ring around the center of the panel.
        /// </summary>
        protected void LayoutButtons()
        {
            _width = this.ClientRectangle.Right - this.ClientRectangle.Left;
            _height = this.ClientRectangle.Bottom - this.ClientRectangle.Top;
            // The division is done on integers before conversion, so an odd size rounds the center
            // down, e.g. width 201 gives X 100.
            _centerPt = new PointF(_width / 2, _height / 2);
            #region Init
            // Worked radii for a 200x100 client: min 100 gives a band outer radius of 49 and a
            // button outer radius of 45, a 4-pixel border band; the button inner rings are 22.5
            // and 33.75 and the band inner rings are those minus 4, 18.5 and 29.75, so each band
            // wedge encloses its button wedge on both sides.
            _oRadO = 0.98f * Math.Min(_width, _height) / 2;
            _iRadO = 0.9f * Math.Min(_width, _height) / 2;
            float _fBorderBand = _oRadO - _iRadO;
            _tdc = new PointF(_centerPt.X, _centerPt.Y - _iRadO);
            _iRadI = _iRadO / 2;
            _iRadM = _iRadO * 3 / 4;
            _oRadI = _iRadI - _fBorderBand;
            _oRadM = _iRadM - _fBorderBand;
            _oRecO = new RectangleF(_centerPt.X - _oRadO, _centerPt.Y - _oRadO, 2 * _oRadO, 2 * _oRadO);
            _oRecI = new RectangleF(_centerPt.X - _oRadI, _centerPt.Y - _oRadI, 2 * _oRadI, 2 * _oRadI);
            _oRecM = new RectangleF(_centerPt.X - _oRadM, _centerPt.Y - _oRadM, 2 * _oRadM, 2 * _oRadM);
            _iRecO = new RectangleF(_centerPt.X - _iRadO, _centerPt.Y - _iRadO, 2 * _iRadO, 2 * _iRadO);
            _iRecI = new RectangleF(_centerPt.X - _iRadI, _centerPt.Y - _iRadI, 2 * _iRadI, 2 * _iRadI);
            _iRecM = new RectangleF(_centerPt.X - _iRadM, _centerPt.Y - _iRadM, 2 * _iRadM, 2 * _iRadM);
            #endregion
            Graphics gr = this.CreateGraphics();
            float fStart = 0;
            Rectangle bndRect;
            for (int i = 0; i < _buttons.Length; i++)
            {
                // GDI+ angles run clockwise from 3 o'clock, so -90 is 12 o'clock, and 16 steps of
                // 22.5 degrees cover the full circle; segment 4 sits at 0 degrees, at 3 o'clock.
                fStart = (float)(i * 22.5) - 90; // Start at 90 degrees above 3 o'clock position
                #region _btn
                // Every fourth segment (0, 4, 8, 12, at 12, 3, 6 and 9 o'clock) reaches in to the
                // half-radius ring; the others stop at the three-quarter ring.
                RectangleF inner = (i % 4 == 0 ? _iRecI : _iRecM);
                _btnPaths[i] = new GraphicsPath();
                _btnPaths[i].StartFigure();
                // The outer arc sweeps 20 degrees clockwise centered on fStart, the inner arc
                // sweeps back, and CloseFigure joins the ends into an annular wedge; the 2.5
                // degrees left between neighbors form the gaps.
                _btnPaths[i].AddArc(_iRecO, (float)fStart - 10, 20);
                _btnPaths[i].AddArc(inner, (float)fStart + 10, -20);
                _btnPaths[i].CloseFigure();
                _btnRegions[i] = new Region(_btnPaths[i]);
                #endregion
                #region _bnd
                RectangleF innerBnd = (i % 4 == 0 ? _oRecI : _oRecM);
                _bndPaths[i] = new GraphicsPath();
                _bndPaths[i].StartFigure();
                // The band wedge widens to 22 degrees, so neighboring bands leave only a
                // 0.5-degree gap.
                _bndPaths[i].AddArc(_oRecO, (float)fStart - 11, 22);
                _bndPaths[i].AddArc(innerBnd, (float)fStart + 11, -22);
                _bndPaths[i].CloseFigure();
                _bndRegions[i] = new Region(_bndPaths[i]);
                #endregion
                #region Size/locate
                // Each button is placed over its band's bounding box, grown by one pixel on every
                // side.
                bndRect = Rectangle.Round(_bndRegions[i].GetBounds(gr));
                bndRect.Inflate(1, 1);
                _buttons[i].Location = bndRect.Location;
                _buttons[i].Size = bndRect.Size;
                #endregion
                if (_btnPaths[i] == null) System.Diagnostics.Trace.WriteLine("huh?");
                _buttons[i].SetRegions(_bndRegions[i], _bndPaths[i], _btnRegions[i], _btnPaths[i]);
                _buttons[i].Visible = true;
            }
            gr.Dispose();
        }

      
        /// <summary>
        /// Disposes the paths and regions created by LayoutButtons; the null checks cover entries
        /// that were never laid out.
        /// </summary>
        protected void ReleaseResources()
        {
            if (_buttons == null) return;
            for (int i = 0; i < _buttons.Length; i++)
            {
                if (_btnPaths[i] != null) _btnPaths[i].Dispose();
                if (_btnRegions[i] != null) _btnRegions[i].Dispose();
                if (_bndPaths[i] != null) _bndPaths[i].Dispose();
                if (_bndRegions[i] != null) _bndRegions[i].Dispose();
            }
        }
        #endregion
        #endregion
    }
}
