/*
 * A dialog lets the user draw one or more regions on the first frame of a recording, to be used
 * for stabilization. The constructor hosts an ImageControl in multiple-ROI mode inside panelImage,
 * and the Load handler reads frame 0 into it. Each time the control reports its regions,
 * OnROIDefined stores them and enables OK only when at least one region exists; callers read them
 * through GetDefinedRegion.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ImageAccess;
using LorraRex;
using QUAVIREX.Common;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Provides a dialog for user to select a region in an image
    /// </summary>
    public partial class StabilizationRegion : Form
    {
        private QUAVIREX_log _logger;
        private ImageControl imageControl;
        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;

        List<Roi> _definedRegion;

        double _aspectRatio;

        public StabilizationRegion(QUAVIREX_log logger, ImageFileAccess imageFileAccess, RecordingProperties recProps)
        {
            InitializeComponent();
            _logger = logger;

            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _aspectRatio = (double)_recProps.Width / _recProps.Height;

            // OnROIDefined is the callback through which the control reports the current list of
            // drawn regions.
            imageControl = new ImageControl(_logger, OnROIDefined, null, string.Empty, false);
            imageControl.AllowAnnotations = false;
            imageControl.AllowGrid(false);
            imageControl.EnableROI(enROIMode.Multiple, true);
            imageControl.AllowPlots = false;

            imageControl.CenterImageControls = true;
            imageControl.Dock = DockStyle.Fill;
            panelImage.Controls.Add(imageControl);

            panelImage_Resize(null, null);
        }

        private void StabilizationRegion_Resize(object sender, EventArgs e)
        {
            // Fixed offsets keep the panel and buttons anchored to the right and bottom edges;
            // e.g. the designer's 931x674 client area gives a 904x582 panel and OK at (753, 638).
            panelImage.Size = new Size(ClientSize.Width - 27, ClientSize.Height - 92);
            buttonOK.Location = new Point(ClientSize.Width - 178, ClientSize.Height - 36);
            buttonCancel.Location = new Point(ClientSize.Width - 87, ClientSize.Height - 36);
        }
        private void panelImage_Resize(object sender, EventArgs e)
        {
        }

        private enResult OnROIDefined(List<Roi> listROIs)
        {
            if (listROIs.Count > 0)
            {
                // The control's list reference is stored as it is, without copying.
                _definedRegion = listROIs;
                buttonOK.Enabled = true;
            }
            else
            {
                // With no regions, GetDefinedRegion returns null, as it also does before any
                // callback.
                _definedRegion = null;
                buttonOK.Enabled = false;
            }
            return (enResult.Success);
        }

        private void StabilizationRegion_Load(object sender, EventArgs e)
        {
            DateTime dtHardware;
            ushort[] archiveImage;
            byte[] pixels;
            _imageFileAccess.ReadImage(0, _recProps, out dtHardware, out archiveImage, true, out pixels, false, false);

            // Raw16 recordings are passed to the control as 12-bit data, and every other format as
            // 8-bit.
            ushort pixelFormat = _recProps.ImageFormat == enImageFormat.Raw16 ? (ushort)12 : (ushort)8;
            imageControl.SetImage(0, dtHardware, pixels, _recProps.Width, _recProps.Height,
                pixelFormat, archiveImage, enFrameOrientation.Original);
        }

        public List<Roi> GetDefinedRegion()
        {
            return _definedRegion;
        }
    }
}
