/*
 * A borderless, non-focusable image combo box that shows ROIs only as colour swatches, since the
 * text editor is hidden and item descriptions are empty. PopulateList replaces all items and
 * rebuilds the image list so that item i shows image i.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace QUAVIREX.Shared.Controls
{
    public class ROISelectionControl : ImageComboBoxEdit
    {
        public ROISelectionControl()
        {
            BorderStyle = BorderStyles.NoBorder;
            Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            Properties.AllowFocused = false;
        }

        #region public methods        
        public void PopulateList(List<Roi> listROIs)
        {
            Properties.Items.Clear();
            for (int index = 0; index < listROIs.Count; index++)
            {
                Roi roi = listROIs[index];
                // The item value is the Roi itself and its image index is its list position,
                // matching the order in which BuildImages adds images.
                Properties.Items.Add(string.Empty, roi, index);
            }
            Properties.SmallImages = BuildImages(listROIs);
        }
        #endregion methods

        private ImageList BuildImages(List<Roi> listROIs)
        {
            ImageList list = new ImageList();
            list.ImageSize = new Size(16, 16);
            // A 12x12 outline inset 2 pixels inside each 16x16 bitmap, drawn with a 2-pixel pen in
            // the ROI's line colour.
            Rectangle rSize = new Rectangle(2, 2, 12, 12);
            foreach (Roi roi in listROIs)
            {
                Bitmap bmp = new Bitmap(16, 16);
                using (Graphics gr = Graphics.FromImage(bmp))
                {
                    gr.DrawRectangle(new Pen(roi.LineColor, 2), rSize);
                }
                    list.Images.Add(bmp);
            }
            return list;
        }
    }
}
