using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Checks a stored window position against the displays present now, so a window saved on a
    /// monitor that is gone does not open off screen.
    /// </summary>
    public static class DisplayPosition
    {
        /// <summary>
        /// Returns location when the window's title bar area lies on a screen's working area, otherwise
        /// the top-left corner of the primary screen's working area.
        /// </summary>
        public static Point VerifyPosition(Point location, Size size)
        {
            // The top strip of the window must be reachable so the user can drag it.
            Rectangle titleBar = new Rectangle(location, new Size(size.Width, System.Math.Min(size.Height, SystemInformation.CaptionHeight)));
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(titleBar))
                    return location;
            }
            return Screen.PrimaryScreen.WorkingArea.Location;
        }
    }
}
