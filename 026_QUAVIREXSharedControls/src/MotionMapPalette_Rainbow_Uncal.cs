/*
 * Supplies a 21-row color table running from blue through cyan, green and yellow to red, and
 * assigns it to the inherited _cols field in the constructor for the color-table base class to
 * use. The palette is named Rainbow.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class MotionMapPalette_Rainbow_Uncal : MotionMapPalette_ColorTable_Uncal
    {
        private int[,] _colsRainbow = new int[,]    { {0, 4, 254}, {0, 42, 238},  {0, 80, 220}, {0, 118, 204}, {0, 146, 196},   {0, 170, 192}, {0, 194, 188}, {0, 210, 138}, {0, 222, 76}, {0, 236, 14}, 
                                             {59, 242, 0}, {135, 246, 0},  {212, 252, 0}, {248, 236, 2}, {250, 202, 8}, {252, 167, 12}, {254, 132, 16}, {254, 90, 6}, {254, 50, 0}, {246, 26, 0}, {240, 1, 0}};

        public MotionMapPalette_Rainbow_Uncal(LorraRex.QUAVIREX_log logger, MotionMapCalculator_Uncal mmc)
            : base(logger, mmc)
        {
            this._cols = this._colsRainbow;
        }

        public override string Name
        {
            get { return "Rainbow"; }
        }
    }
}
