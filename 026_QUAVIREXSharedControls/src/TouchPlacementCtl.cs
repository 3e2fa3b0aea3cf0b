using System;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Touch panel of the property dialogs: arrow buttons that nudge the active annotation by one
    /// step and +/- buttons that change its width and height. Each press raises
    /// PlacementChangeRequest with the action; the dialog does the change.
    /// </summary>
    public class TouchPlacementCtl : UserControl
    {
        public delegate void PlacementChangeRequestHandler(object sender, PlacementAction action);
        public event PlacementChangeRequestHandler PlacementChangeRequest;

        private QUAVIREX_log _logger;
        private Button[] _sizeButtons;

        public TouchPlacementCtl(QUAVIREX_log logger)
        {
            _logger = logger;
            this.Size = new Size(260, 130);
            // Move pad on the left, width and height steps on the right.
            AddButton("\u2191", new Point(50, 5), PlacementAction.MoveUp);
            AddButton("\u2190", new Point(5, 45), PlacementAction.MoveLeft);
            AddButton("\u2192", new Point(95, 45), PlacementAction.MoveRight);
            AddButton("\u2193", new Point(50, 85), PlacementAction.MoveDown);
            _sizeButtons = new Button[]
            {
                AddButton("W+", new Point(150, 20), PlacementAction.WidthPlus),
                AddButton("W-", new Point(205, 20), PlacementAction.WidthMinus),
                AddButton("H+", new Point(150, 70), PlacementAction.HeightPlus),
                AddButton("H-", new Point(205, 70), PlacementAction.HeightMinus),
            };
        }

        /// <summary> False hides the width/height buttons (annotations that can only move). </summary>
        public bool SizingEnabled
        {
            get { return _sizeButtons[0].Visible; }
            set
            {
                foreach (Button b in _sizeButtons)
                    b.Visible = value;
            }
        }

        private Button AddButton(string text, Point loc, PlacementAction action)
        {
            Button b = new Button();
            b.Text = text;
            b.Location = loc;
            b.Size = new Size(45, 40);
            b.Click += (s, e) => PlacementChangeRequest?.Invoke(this, action);
            this.Controls.Add(b);
            return b;
        }
    }
}
