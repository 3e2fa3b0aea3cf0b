using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
    public class GridHelper
    {
        /// <summary>
        /// Draws the grid over the Graphic image
        /// </summary>
        /// <param name="g"></param>
        /// <param name="gridColor"></param>
        /// <param name="gridAnchor">Closest point on the Grid</param>
        /// <param name="gridSize">Distance between the Grid points</param>
        /// <param name="imgWidth"></param>
        /// <param name="imgHeight"></param>
        public static void DrawGrid(Graphics g, Color gridColor, PointF gridAnchor, SizeF gridSize, int imgWidth, int imgHeight)
        {
            // Lines are 2 pixels wide.
            Pen p = new Pen(gridColor, 2);

            // Vertical lines
            float x = gridAnchor.X;
            // Steps the anchor back by whole grid cells to the first line at or left of a cell
            // width, for example anchor 25 with width 10 stops at 5. A width of 0 or less never
            // ends this loop.
            for (; (x - gridSize.Width) > 0; x -= gridSize.Width)
            {
                //just moving pointer to anchorPoint
            }
            // Draws from that first line to the right edge, so lines lie at anchor plus any whole
            // multiple of the width.
            for (; x < imgWidth; x += gridSize.Width)
            {
                g.DrawLine(p, new PointF(x, 0), new PointF(x, imgHeight));
            }

            //Horizontal lines 
            float y = gridAnchor.Y;
            // Same walk back as for X, using the cell height; a height of 0 or less never ends
            // this loop.
            for (; (y - gridSize.Height) > 0; y -= gridSize.Height)
            {
                //just moving pointer to anchorPoint
            }
            for (; y < imgHeight; y += gridSize.Height)
            {
                g.DrawLine(p, new PointF(0, y), new PointF(imgWidth, y));
            }
        }

        /// <summary>
        /// Draw grid offset to the edges of the overlap zone
        /// </summary>
        public static void DrawGrid(Graphics g, Color gridColor, PointF gridAnchor, SizeF gridSize, int imgWidth, int imgHeight, Rectangle overlapRegion)
        {
            Pen p = new Pen(gridColor, 2);

            // The overlap region's corner shifts every line right and down, while line spacing
            // still comes from the anchor.
            float xOffset = overlapRegion.X;
            float yOffset = overlapRegion.Y;

            // Vertical lines
            float x = gridAnchor.X;
            for (; (x - gridSize.Width) > 0; x -= gridSize.Width)
            {
                //just moving pointer to anchorPoint
            }
            for (; x < imgWidth; x += gridSize.Width)
            {
                // Vertical lines run from 0 to imgHeight and are not shifted down by yOffset.
                g.DrawLine(p, new PointF(x + xOffset, 0), new PointF(x + xOffset, imgHeight));//offset right from edge
            }

            //Horizontal lines 
            float y = gridAnchor.Y;
            for (; (y - gridSize.Height) > 0; y -= gridSize.Height)
            {
                //just moving pointer to anchorPoint
            }
            for (; y < imgHeight; y += gridSize.Height)
            {
                // Horizontal lines start at xOffset and reach imgWidth plus xOffset, so they keep
                // the full image width.
                g.DrawLine(p, new PointF(xOffset, y + yOffset), new PointF(imgWidth + xOffset, y + yOffset));//offset down from edge
            }
        }
    }
}
