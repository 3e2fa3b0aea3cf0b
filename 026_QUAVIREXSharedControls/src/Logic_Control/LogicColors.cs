/*
 * Fixed fill and border colours, a green pair and a red pair, built from RGB values for the logic
 * controls to share.
 */
namespace QUAVIREX.Shared.Controls.Logic_Control {
    using System.Drawing;
    public static class LogicColors {
        public static Color Green = Color.FromArgb(92, 184, 92);
        public static Color GreenBorder = Color.FromArgb(76, 174, 76);
        public static Color Red = Color.FromArgb(217, 83, 79);
        public static Color RedBorder = Color.FromArgb(212, 63, 58);
    }
}
