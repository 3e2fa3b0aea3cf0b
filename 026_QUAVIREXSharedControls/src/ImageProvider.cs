/*
 * Loads icon strips from PNG resources embedded in the assembly and hands them out as WinForms
 * ImageLists, so buttons built here index into one shared set of images. The constructor fills
 * every list up front. GetImageList maps a button size and touch flag to the strip whose tile size
 * equals what PictureButton.GetImageSize gives for the same pair. Each Build method passes that
 * strip, with the caller's tile indices, into the button's constructor. AnnotationImage and
 * FilterImage turn a menu action into a single tile.
 */
using DevExpress.XtraCharts;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using LorraRex;
using ScottPlot;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public class ImageProvider
    {
        /// <summary>
        /// Each field holds one strip cut into equal tiles. The number in the name is not always
        /// the tile size: _images_24 holds 26x26 tiles and _images_7 holds 7x26 tiles.
        /// </summary>
        private ImageList _images_7;
        private ImageList _images_7_touch;
        private ImageList _images_16;
        private ImageList _images_hierarchy_16;
        private ImageList _images_24;
        private ImageList _images_24_touch;
        private ImageList _images_32;
        private ImageList _images_32_touch;
        private ImageList _images_48;
        private ImageList _images_64;
        private ImageList _images_annotations_16;
        private ImageList _images_rois_16;
        private ImageList _images_edit_16;
        private ImageList _images_modalRois_16;
        private ImageList _images_modalTraceImages_16;
        private ImageList _images_modalDerivedTraceImages_16;
        private ImageList _images_filtering_16;

        public ImageProvider()
        {
            // Every list here is built the same way: set the tile size, read the named manifest
            // resource into a Bitmap, and let AddStrip cut it from left to right. AddStrip needs
            // the bitmap height to equal ImageSize.Height and its width to be a multiple of
            // ImageSize.Width. For example, a 112x16 strip with 16x16 tiles yields 7 images
            // indexed 0 to 6. A mismatched strip or a missing resource makes the constructor
            // throw.
            _images_7 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(7, 26) };
            Bitmap bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_7.png"));
            _images_7.Images.AddStrip(bmp);

            // Touch strips use larger tiles: the separator becomes 22x48, and the small and medium
            // button strips below become 48x48, matching PictureButton.GetImageSize in touch mode.
            _images_7_touch = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(22, 48) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_7_touch.png"));
            _images_7_touch.Images.AddStrip(bmp);

            _images_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(16, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_16.png"));
            _images_16.Images.AddStrip(bmp);

            // Same 16x16 tile as _images_16. GetHierarchyImageList returns this strip for the
            // small size instead of the 26-pixel button strip.
            _images_hierarchy_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(16, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.hierarchyImages_16.png"));
            _images_hierarchy_16.Images.AddStrip(bmp);

            // The 26x26 tile equals the size PictureButton gives a small button, so the image
            // fills the control.
            _images_24 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(26, 26) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_24.png"));
            _images_24.Images.AddStrip(bmp);

            _images_24_touch = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(48, 48) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_24_touch.png"));
            _images_24_touch.Images.AddStrip(bmp);

            _images_32 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(32, 32) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_32.png"));
            _images_32.Images.AddStrip(bmp);

            _images_32_touch = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(48, 48) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_32_touch.png"));
            _images_32_touch.Images.AddStrip(bmp);

            _images_48 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(48, 48) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_48.png"));
            _images_48.Images.AddStrip(bmp);

            _images_64 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(64, 64) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.images_64.png"));
            _images_64.Images.AddStrip(bmp);

            // The annotation, ROI, edit and filtering strips use 17x16 tiles, one pixel wider than
            // the modal strips.
            _images_annotations_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(17, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.annotationImages_16.png"));
            _images_annotations_16.Images.AddStrip(bmp);

            _images_rois_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(17, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.roiImages_16.png"));
            _images_rois_16.Images.AddStrip(bmp);

            _images_edit_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(17, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.editImages_16.png"));
            _images_edit_16.Images.AddStrip(bmp);

            _images_modalRois_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(16, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.modalRoiImages_16.png"));
            _images_modalRois_16.Images.AddStrip(bmp);

            _images_modalTraceImages_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(16, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.modalTraceImages_16.png"));
            _images_modalTraceImages_16.Images.AddStrip(bmp);

            _images_modalDerivedTraceImages_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(16, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.modalTraceImagesDerived_16.png"));
            _images_modalDerivedTraceImages_16.Images.AddStrip(bmp);

            _images_filtering_16 = new ImageList() { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(17, 16) };
            bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.filteringImages_16.png"));
            _images_filtering_16.Images.AddStrip(bmp);
        }

        /// <summary>
        /// Returns the same list that AnnotationImage picks single tiles from.
        /// </summary>
        public ImageList AnnotationImageList { get { return _images_annotations_16; } }

        /// <summary>
        /// Tile indices do not follow enum order. DateTime and Plot use 7 and 8, Logo through
        /// MeasAngle use 11 to 13, and no action here uses 9 or 10. ScaledGrid reads index 16, so
        /// the strip must hold at least 17 tiles (289 pixels wide at 17 pixels each), or that
        /// lookup throws ArgumentOutOfRangeException. Actions not listed return null.
        /// </summary>
        public Image AnnotationImage(AnnotationMenuAction act)
        {
            switch (act)
            {
                case AnnotationMenuAction.Text:
                    return _images_annotations_16.Images[0];
                case AnnotationMenuAction.Line:
                    return _images_annotations_16.Images[1];
                case AnnotationMenuAction.Rectangle:
                    return _images_annotations_16.Images[2];
                case AnnotationMenuAction.Ellipse:
                    return _images_annotations_16.Images[3];
                case AnnotationMenuAction.Polyline:
                    return _images_annotations_16.Images[4];
                case AnnotationMenuAction.Polygon:
                    return _images_annotations_16.Images[5];
                case AnnotationMenuAction.Image:
                    return _images_annotations_16.Images[6];
                case AnnotationMenuAction.Logo:
                    return _images_annotations_16.Images[11];
                case AnnotationMenuAction.MeasDistance:
                    return _images_annotations_16.Images[12];
                case AnnotationMenuAction.MeasAngle:
                    return _images_annotations_16.Images[13];
                case AnnotationMenuAction.DateTime:
                    return _images_annotations_16.Images[7];
                case AnnotationMenuAction.Plot:
                    return _images_annotations_16.Images[8];
                case AnnotationMenuAction.BulletList:
                    return _images_annotations_16.Images[14];
                case AnnotationMenuAction.ZoomBox:
                    return _images_annotations_16.Images[15];
                case AnnotationMenuAction.ScaledGrid:
                    return _images_annotations_16.Images[16];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only ROI, MotionMap and Options have tiles, at indices 0 to 2 of the 17x16 filtering
        /// strip. Any other action yields null, so callers must allow for a missing image.
        /// </summary>
        public Image FilterImage(enFilterMenuAction act)
        {
            switch (act)
            {
                case enFilterMenuAction.ROI:
                    return _images_filtering_16.Images[0];
                case enFilterMenuAction.MotionMap:
                    return _images_filtering_16.Images[1];
                case enFilterMenuAction.Options:
                    return _images_filtering_16.Images[2];
                default:
                    return null;
            }
        }

        /// <summary>
        /// These properties return references to the loaded lists for controls that index into
        /// them.
        /// </summary>
        public ImageList RoiImageList { get { return _images_rois_16; } }

        public ImageList EditRecordingImageList { get { return _images_edit_16; } }

        public ImageList ModalRoiImageList { get { return _images_modalRois_16; } }

        public ImageList ModalMeasurementTraceImagesList { get { return _images_modalTraceImages_16; } }

        public ImageList ModalDerivedMeasurementTraceImagesList { get { return _images_modalDerivedTraceImages_16; } }

        /// <summary>
        /// Touch mode changes the result only for Separator, Small and Medium. Large always gives
        /// the 48x48 strip, and every other value, ExtraLarge included, falls through to the 64x64
        /// strip. The 16x16 strip is never returned here. Example: (Medium, true) returns
        /// _images_32_touch with 48x48 tiles.
        /// </summary>
        public ImageList GetImageList(enButtonSize size, bool touchUIMode = false)
        {
            if (size == enButtonSize.Separator)
            {
                if (touchUIMode)
                    return _images_7_touch;
                else
                    return _images_7;
            }
            else if (size == enButtonSize.Small)
            {
                if (touchUIMode)
                    return _images_24_touch;
                else
                    return _images_24;
            }
            else if (size == enButtonSize.Medium)
            {
                if (touchUIMode)
                    return _images_32_touch;
                else
                    return _images_32;
            }
            else if (size == enButtonSize.Large)
                return _images_48;
            else
                return _images_64;
        }

        /// <summary>
        /// Small is swapped for the 16x16 hierarchy strip. Other sizes defer to GetImageList with
        /// touch mode off, so Medium gives the 32x32 strip.
        /// </summary>
        public ImageList GetHierarchyImageList(enButtonSize size)
        {
            if (size == enButtonSize.Small)
                return _images_hierarchy_16;

            return GetImageList(size);
        }

        /// <summary>
        /// The three indices address tiles in the strip GetImageList picks for the same size and
        /// touch flag, so they must be valid for that strip. PictureButton sizes itself from the
        /// same pair of arguments.
        /// </summary>
        public PictureButton BuildButton(int active, int disabled, int hover, enButtonSize buttonSize, bool touchUIMode = false, bool allowDisabledClicks = false)
        {
            return new PictureButton(active, disabled, hover, buttonSize, this.GetImageList(buttonSize, touchUIMode), touchUIMode, allowDisabledClicks);
        }

        public EnableDisableButton BuildEnableDisableButton(int enable, int disable, int enableHover, int disableHover, enButtonSize buttonSize, bool touchUIMode = false)
        {
            // This overload passes -1 as the inactive index; the next overload takes it from the
            // caller.
            return new EnableDisableButton(enable, disable, enableHover, disableHover, -1, buttonSize, this.GetImageList(buttonSize, touchUIMode), touchUIMode);
        }

        public EnableDisableButton BuildEnableDisableButton(int enable, int disable, int enableHover, int disableHover, int inactive, enButtonSize buttonSize, bool touchUIMode = false)
        {
            return new EnableDisableButton(enable, disable, enableHover, disableHover, inactive, buttonSize, this.GetImageList(buttonSize, touchUIMode), touchUIMode);
        }

        public EnableDisableExtButton BuildEnableDisableExtButton(int enable, int disable, int enableHover, int disableHover, int inactive, int inactiveEnabled, int inactiveEnabledHover, enButtonSize buttonSize, bool touchUIMode = false, QUAVIREX_log logger = null)
        {
            return new EnableDisableExtButton(enable, disable, enableHover, disableHover, inactive, inactiveEnabled, inactiveEnabledHover, buttonSize, this.GetImageList(buttonSize, touchUIMode), touchUIMode, logger);
        }

        public DropDownButton BuildDropDownButton(List<enImageIndexSmall> listIndex, List<enImageIndexSmall> listIndexHover, List<string> descriptions, List<enImageIndexExtraSmall> listRoiModeDropDown,
                                                  int defaultValue, DropDownStateChanged ddsc, bool touchUIMode = false)
        {
            // Touch mode swaps the 26x26 strip and the 7x26 strip for their 48x48 and 22x48 touch
            // forms. The 16x16 strip for the extra-small indices is used in both modes. The 26x26
            // strip goes in the separatorList position and the 7x26 strip in dropDownSmallList.
            ImageList separatorList;
            ImageList dropDownSmallList;
            ImageList dropDownExtraSmallList = _images_16;

            if (touchUIMode)
            {
                separatorList = _images_24_touch;
                dropDownSmallList = _images_7_touch;
            }
            else
            {
                separatorList = _images_24;
                dropDownSmallList = _images_7;
            }

            return new DropDownButton(listIndex, listIndexHover, descriptions, listRoiModeDropDown, defaultValue, separatorList, dropDownExtraSmallList, dropDownSmallList, ddsc, touchUIMode);
        }

        public EnableDisableDropDownButton BuildEnableDisableDropDownButton(List<enImageIndexSmall> listIndex, List<enImageIndexSmall> listIndexHover, List<enImageIndexSmall> listIndexDisable, List<enImageIndexSmall> listIndexDisableHover,
                                                                      List<string> descriptions, List<enImageIndexExtraSmall> listRoiModeDropDown, int defaultValue,
                                                                      DropDownStateChanged ddsc, MainButtonClickedDelegate mbcd, bool touchUIMode = false)
        {
            // Picks the same three strips as BuildDropDownButton. It also passes the disabled
            // index lists and the main-button click delegate.
            ImageList separatorList;
            ImageList dropDownSmallList;
            ImageList dropDownExtraSmallList = _images_16;

            if (touchUIMode)
            {
                separatorList = _images_24_touch;
                dropDownSmallList = _images_7_touch;
            }
            else
            {
                separatorList = _images_24;
                dropDownSmallList = _images_7;
            }

            return new EnableDisableDropDownButton(listIndex, listIndexHover, listIndexDisable, listIndexDisableHover, descriptions, listRoiModeDropDown, defaultValue,
                separatorList, dropDownExtraSmallList, dropDownSmallList, ddsc, mbcd, touchUIMode);
        }

        public EnableDisableOptionButton BuildEnableDisableOptionButton(int enable, int disable, int enableHover, int disableHover, int inactive, MainButtonClickedDelegate mbcd, OptionsRequestedDelegate ord, bool touchUIMode = false, QUAVIREX_log logger = null)
        {
            // Picks the same two strips as the drop-down builders, with no extra-small strip. null
            // goes to the constructor in place of the inactive-enabled and inactive-enabled-hover
            // indices.
            ImageList separatorList;
            ImageList dropDownSmallList;

            if (touchUIMode)
            {
                separatorList = _images_24_touch;
                dropDownSmallList = _images_7_touch;
            }
            else
            {
                separatorList = _images_24;
                dropDownSmallList = _images_7;
            }

            return new EnableDisableOptionButton(enable, disable, enableHover, disableHover, inactive, null, null, separatorList, dropDownSmallList, mbcd, ord, touchUIMode, logger);
        }

        public EnableDisableOptionButton BuildEnableDisableOptionButton(int enable, int disable, int enableHover, int disableHover, int inactive, int inactiveEnabled, int inactiveEnabledHover, MainButtonClickedDelegate mbcd, OptionsRequestedDelegate ord, bool touchUIMode = false, QUAVIREX_log logger = null)
        {
            // Same strip choice as the overload above, but it passes the caller's inactive-enabled
            // and inactive-enabled-hover indices.
            ImageList separatorList;
            ImageList dropDownSmallList;

            if (touchUIMode)
            {
                separatorList = _images_24_touch;
                dropDownSmallList = _images_7_touch;
            }
            else
            {
                separatorList = _images_24;
                dropDownSmallList = _images_7;
            }

            return new EnableDisableOptionButton(enable, disable, enableHover, disableHover, inactive, inactiveEnabled, inactiveEnabledHover, separatorList, dropDownSmallList, mbcd, ord, touchUIMode, logger);
        }

        /// <summary>
        /// Index 0 is used for all three states, so a separator always shows the first tile of the
        /// 7x26 strip, or of the 22x48 strip in touch mode. With allowDisabledClicks false, it
        /// ignores clicks while disabled.
        /// </summary>
        public PictureButton BuildSeparator(bool touchUIMode = false)
        {
            ImageList separatorList;
            if (touchUIMode)
                separatorList = _images_7_touch;
            else
                separatorList = _images_7;

            return new PictureButton(0, 0, 0, enButtonSize.Separator, separatorList, touchUIMode, false);
        }
    }
}
