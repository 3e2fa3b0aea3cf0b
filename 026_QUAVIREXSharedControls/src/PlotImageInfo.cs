/*
 * Carries a rendered plot and its bitmap together with the ROI details shown beside it: color,
 * name, optional hierarchy item and recording id. RoiImageBitmap never returns null. Without its
 * own image it returns one placeholder bitmap, built on first use and shared by every instance.
 */
using System;
using System.Drawing;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class PlotImageInfo
    {
        /// <summary>
        /// Shared placeholder; disposing it through any instance would break every instance that
        /// falls back to it.
        /// </summary>
        private static Bitmap _noImageBmp;

        public BasePlot PlotObject;
        public Bitmap PlotBitmap;
        public Hierarchy.IItem AssociatedIItem; // this object is needed in cases where the plot Id is not unique (parent trend plot)
        public Bitmap _roiImageBitmap;  
        public Color RoiColor;
        public string RoiName;
        public Guid RecordingId;

        public PlotImageInfo(BasePlot poi, Bitmap bmp, Color roiCol, string roiName)
        {
            PlotObject = poi;
            PlotBitmap = bmp;
            RoiColor = roiCol;
            RoiName = roiName;

            AssociatedIItem = null;
            RoiImageBitmap = null;
            RecordingId = Guid.Empty;
        }

        /// <summary>
        /// This constructor leaves RoiName null and RoiColor empty.
        /// </summary>
        public PlotImageInfo(BasePlot poi, Bitmap bmp, Hierarchy.IItem assocItem)
        {
            PlotObject = poi;
            PlotBitmap = bmp;
            AssociatedIItem = assocItem;
            RoiImageBitmap = null;
            RoiColor = Color.Empty;
            RecordingId = Guid.Empty;
        }

        public Bitmap RoiImageBitmap
        {
            // A null backing field makes the getter return the shared placeholder, so null can be
            // set to clear an image.
            get => _roiImageBitmap ?? NoImageBitmap;
            set => _roiImageBitmap = value;
        }

        public static Bitmap NoImageBitmap
        {
            get
            {
                // Implement lazy creation
                if (_noImageBmp == null)
                {
                    // Placeholder is as wide as COMPOSITE_XY_SIZE and half as tall, with 32-bit
                    // ARGB pixels.
                    Bitmap _bmp = new Bitmap(QuavirexPlotSetup.COMPOSITE_XY_SIZE.Width, QuavirexPlotSetup.COMPOSITE_XY_SIZE.Height / 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                    using (Graphics g = Graphics.FromImage(_bmp))
                    {
                        System.Drawing.SolidBrush backBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.Window);
                        g.FillRectangle(backBrush, new Rectangle(0, 0, _bmp.Width, _bmp.Height));

                        String drawString = "No Asset Image Available";
                        var drawFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 12);
                        SizeF stringSize = g.MeasureString(drawString, drawFont);
                        SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.ControlText);
                        // Centers the text, e.g. a 600-pixel width and 200-pixel text width give x
                        // = 200.
                        PointF drawPt = new PointF((_bmp.Width / 2.0f) - (stringSize.Width / 2.0f), (_bmp.Height / 2.0f) - (stringSize.Height / 2.0f));
                        g.DrawString(drawString, drawFont, drawBrush, drawPt);
                    }

                    // Stores a copy of the drawn bitmap as the shared instance.
                    _noImageBmp = new Bitmap(_bmp);
                }

                return _noImageBmp;
            }
        }
    }
    
}
