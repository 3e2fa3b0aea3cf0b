/*
 * Defines the image window presets offered for modal capture on each supported camera type and
 * picks one for a requested frame rate. Each preset pairs a window size and offset with the
 * highest frame rate it allows, and the tables are built on first use and kept in static fields.
 * Every table lists windows from largest to smallest, with the maximum rate rising down the list,
 * and BestModalFrameSize depends on that order. GetAvailableFrameSizes selects a table by the
 * project's camera type, returns a copy, and for stereo projects drops windows narrower than the
 * given width.
 */
using System.Collections.Generic;
using System.Drawing;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis.CameraSupport
{
    /// <summary>
    /// An immutable preset; the constructor sets every field and the properties expose them
    /// read-only.
    /// </summary>
    public class ModalFrameSize
    {
        private enMFrmSzType _type;
        /// <summary>
        /// Position of the preset within its type as written in the tables; the Stereo rows start
        /// at 0 and the MX rows at 1.
        /// </summary>
        private int _iTypeSize;
        private string _label;
        private int _width;
        private int _height;
        private int _top;
        private int _left;
        /// <summary>
        /// Highest frame rate this window allows, compared against the requested rate in
        /// BestModalFrameSize.
        /// </summary>
        private double _maxFramerate;

        /// <summary>
        /// Cached tables, null until the matching property is first read and never rebuilt
        /// afterwards.
        /// </summary>
        private static List<ModalFrameSize> _listFrameSizesStereo = null;
        private static List<ModalFrameSize> _listFrameSizesMX = null;
        private static List<ModalFrameSize> _listFrameSizesHS = null;
        private static List<ModalFrameSize> _listFrameSizesHS_Slow = null;
        private static List<ModalFrameSize> _listFrameSizesStereoWide = null;
        
        /// <summary>
        /// The arguments give width and height before left and top, while Rectangle takes left and
        /// top first. The label joins width and height with an x, e.g. 1920 and 1080 give
        /// "1920x1080".
        /// </summary>
        public ModalFrameSize(
            enMFrmSzType type, 
            int typeSize, 
            int width,
            int height,
            int left,
            int top, 
            double maxFR)
        {
            _type = type;
            _iTypeSize = typeSize;
            _width = width;
            _height = height;
            _top = top;
            _left = left;
            _maxFramerate = maxFR;

            _label = _width.ToString() + "x" + _height.ToString();
        }

        public enMFrmSzType Type
        {
            get { return _type; }
        }

        public int TypeSizeIndex
        {
            get { return _iTypeSize; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public double MaxFrameRate
        {
            get { return _maxFramerate; }
        }

        public int Top
        {
            get { return _top; }
        }

        public int Left
        {
            get { return _left; }
        }

        public string Label
        {
            get { return _label; }
        }

        /// <summary>
        /// Left, top, width and height in the order Rectangle expects, rebuilt on each read.
        /// </summary>
        public Rectangle Rectangle
        {
            get { return new Rectangle(_left, _top, _width, _height); }
        }

        /// <summary>
        /// Builds the table once, then returns a new list holding the same preset objects, so
        /// callers can remove entries without altering the cache. Each window sits centred, to
        /// within a few pixels, in a 1920 by 1200 area; e.g. 1280 plus 2 times 320 is 1920, and 720
        /// plus 2 times 240 is 1200.
        /// </summary>
        private static List<ModalFrameSize> AvailableFrameSizesStereo
        {
            get
            {
                if (_listFrameSizesStereo == null)
                {
                    _listFrameSizesStereo = new List<ModalFrameSize>();
                    _listFrameSizesStereo.Add(new ModalFrameSize(enMFrmSzType.PointGrey16x9, 0, 1920, 1080, 0, 60, 120.0));
                    _listFrameSizesStereo.Add(new ModalFrameSize(enMFrmSzType.PointGrey16x9, 1, 1920, 1060, 0, 70, 125.0));
                    _listFrameSizesStereo.Add(new ModalFrameSize(enMFrmSzType.PointGrey16x9, 2, 1280, 720, 320, 240, 206.0));
                    _listFrameSizesStereo.Add(new ModalFrameSize(enMFrmSzType.PointGrey16x9, 3, 960, 540, 480, 330, 260.0));
                    _listFrameSizesStereo.Add(new ModalFrameSize(enMFrmSzType.PointGrey16x9, 4, 640, 360, 640, 420, 347.0));
                    _listFrameSizesStereo.Add(new ModalFrameSize(enMFrmSzType.PointGrey16x9, 5, 448, 252, 736, 472, 472.0));
                }
                List<ModalFrameSize> listFrameSizes = new List<ModalFrameSize>();
                listFrameSizes.AddRange(_listFrameSizesStereo);
                return listFrameSizes;
            }
        }

        /// <summary>
        /// Same caching and copying as the Stereo table. Windows are centred in a 2560 by 2048
        /// area; e.g. 1920 plus 2 times 320 is 2560, and 1080 plus 2 times 484 is 2048.
        /// </summary>
        private static List<ModalFrameSize> AvailableFrameSizesMX
        {
            get
            {
                if (_listFrameSizesMX == null)
                {
                    _listFrameSizesMX = new List<ModalFrameSize>();
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 1, 2560, 1440, 0, 304, 300.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 2, 2048, 1152, 256, 448, 467.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 3, 1920, 1080, 320, 484, 529.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 4, 1600, 900, 480, 574, 633.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 5, 1280, 720, 640, 664, 1170.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 6, 1024, 576, 768, 736, 1456.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 7, 960, 540, 800, 754, 1551.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 8, 800, 448, 880, 800, 1861.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 9, 640, 360, 960, 844, 2300.0));
                    _listFrameSizesMX.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 10, 448, 252, 1056, 898, 3240.0));
                }
                List<ModalFrameSize> listFrameSizes = new List<ModalFrameSize>();
                listFrameSizes.AddRange(_listFrameSizesMX);
                return listFrameSizes;
            }
        }

        /// <summary>
        /// Same windows and type indices as the MX table, each with a higher maximum frame rate;
        /// e.g. 1920 by 1080 allows 634 here against 529 there.
        /// </summary>
        private static List<ModalFrameSize> AvailableFrameSizesHS
        {
            get
            {
                if (_listFrameSizesHS == null)
                {
                    _listFrameSizesHS = new List<ModalFrameSize>();
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 1, 2560, 1440, 0, 304, 359.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 2, 2048, 1152, 256, 448, 559.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 3, 1920, 1080, 320, 484, 634.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 4, 1600, 900, 480, 574, 758.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 5, 1280, 720, 640, 664, 1403.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 6, 1024, 576, 768, 736, 1746.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 7, 960, 540, 800, 754, 1859.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 8, 800, 448, 880, 800, 2231.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 9, 640, 360, 960, 844, 2757.0));
                    _listFrameSizesHS.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 10, 448, 252, 1056, 898, 3881.0));
                }
                List<ModalFrameSize> listFrameSizes = new List<ModalFrameSize>();
                listFrameSizes.AddRange(_listFrameSizesHS);
                return listFrameSizes;
            }
        }

        /// <summary>
        /// Slower table, which GetAvailableFrameSizes selects for PhantomSlow cameras only when
        /// isSlowMA is set.
        /// </summary>
        private static List<ModalFrameSize> AvailableFrameSizesHS_Slow
        {
            get
            {
                if (_listFrameSizesHS_Slow == null)
                {
                    _listFrameSizesHS_Slow = new List<ModalFrameSize>();
                    // Unlike the other rows, this entry covers the full sensor height of 2048, which
                    // does not match its 16:9 type. The type indices also jump from 0 to 4.
                    _listFrameSizesHS_Slow.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 0, 2560, 2048, 0, 0, 120.5));
                    // These rows match the HS geometry and indices with much lower maximum rates;
                    // e.g. 1280 by 720 allows 211 here against 1403 in the HS table.
                    _listFrameSizesHS_Slow.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 4, 1600, 900, 480, 574, 175.0));
                    _listFrameSizesHS_Slow.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 5, 1280, 720, 640, 664, 211.0));
                    _listFrameSizesHS_Slow.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 6, 1024, 576, 768, 736, 256.0));
                    _listFrameSizesHS_Slow.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 7, 960, 540, 800, 754, 271.0));
                    _listFrameSizesHS_Slow.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 8, 800, 448, 880, 800, 320.0));
                    _listFrameSizesHS_Slow.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 9, 640, 360, 960, 844, 391.0));
                    _listFrameSizesHS_Slow.Add(new ModalFrameSize(enMFrmSzType.Fastec16x9, 10, 448, 252, 1056, 898, 545.0));
                }
                List<ModalFrameSize> listFrameSizes = new List<ModalFrameSize>();
                listFrameSizes.AddRange(_listFrameSizesHS_Slow);
                return listFrameSizes;
            }
        }

        /// <summary>
        /// Every row spans the full 1920 width at left 0 and shares its top offset with the Stereo
        /// row of the same index, so only the height shrinks. From index 2 on, each maximum rate is
        /// lower than that Stereo row's, e.g. 180 against 206.
        /// </summary>
        private static List<ModalFrameSize> AvailableFrameSizesStereoWide
        {
            get
            {
                if (_listFrameSizesStereoWide == null)
                {
                    _listFrameSizesStereoWide = new List<ModalFrameSize>();
                    _listFrameSizesStereoWide.Add(new ModalFrameSize(enMFrmSzType.PointGreyWide, 0, 1920, 1080, 0, 60, 120.0));
                    _listFrameSizesStereoWide.Add(new ModalFrameSize(enMFrmSzType.PointGreyWide, 1, 1920, 1060, 0, 70, 125.0));
                    _listFrameSizesStereoWide.Add(new ModalFrameSize(enMFrmSzType.PointGreyWide, 2, 1920, 720, 0, 240, 180.0));
                    _listFrameSizesStereoWide.Add(new ModalFrameSize(enMFrmSzType.PointGreyWide, 3, 1920, 540, 0, 330, 224.0));
                    _listFrameSizesStereoWide.Add(new ModalFrameSize(enMFrmSzType.PointGreyWide, 4, 1920, 360, 0, 420, 322.0));
                    _listFrameSizesStereoWide.Add(new ModalFrameSize(enMFrmSzType.PointGreyWide, 5, 1920, 252, 0, 472, 447.0));
                }
                List<ModalFrameSize> listFrameSizes = new List<ModalFrameSize>();
                listFrameSizes.AddRange(_listFrameSizesStereoWide);
                return listFrameSizes;
            }
        }

        /// <summary>
        /// Returns a fresh copy of the table for the project's camera type, or null when the type
        /// matches none of the four branches. Fastec uses MX, Phantom uses HS, PhantomSlow uses
        /// HS_Slow only when isSlowMA is true and HS otherwise, and PointGrey picks the wide or
        /// standard table by WideImageFormat.
        /// </summary>
        public static List<ModalFrameSize> GetAvailableFrameSizes(
            ModalProjectStruct project, int minStereoWidth, bool isSlowMA) 
        {
            List<ModalFrameSize> listFrameSizes = null;
            if (project.CameraType == CameraType.Fastec)
            {
                listFrameSizes = AvailableFrameSizesMX;
            }
            else if (project.CameraType == CameraType.Phantom)
            {
                listFrameSizes = AvailableFrameSizesHS;
            }
            else if (project.CameraType == CameraType.PhantomSlow)
            {
                if (isSlowMA)
                {
                    listFrameSizes = AvailableFrameSizesHS_Slow;
                }
                else
                {
                    listFrameSizes = AvailableFrameSizesHS;
                }
            }
            else if (project.CameraType == CameraType.PointGrey)
            {
                if (project.WideImageFormat)
                {
                    listFrameSizes = AvailableFrameSizesStereoWide;
                }
                else
                {
                    listFrameSizes = AvailableFrameSizesStereo;
                }
            }

            // Filtering runs only for stereo projects, and removing entries from the copy leaves
            // the cached table intact.
            if ((listFrameSizes != null) && project.IsStereo)
            {
                for (int i = 0; i < listFrameSizes.Count; i++)
                {
                    if (listFrameSizes[i].Width < minStereoWidth)
                    {
                        listFrameSizes.RemoveAt(i);
                        // Stepping back after RemoveAt makes the loop check the entry that shifted
                        // into slot i; e.g. with minStereoWidth 960 on the Stereo table, the
                        // adjacent 640 and 448 rows are both removed, leaving four rows.
                        i--;
                    }
                }
            }

            return listFrameSizes;
        }

        /// <summary>
        /// Walks the available windows from largest to smallest and returns the first whose maximum
        /// rate reaches the requested rate, so the largest window that can keep up wins. Returns
        /// null when no table fits the camera type.
        /// </summary>
        public static ModalFrameSize BestModalFrameSize(
            LorraRex.QUAVIREX_log logger, double framerate, ModalProjectStruct project, int minStereoWidth, bool isSlowMA)
        {
            List<ModalFrameSize> listFrameSizes = GetAvailableFrameSizes(project, minStereoWidth, isSlowMA);
            if (listFrameSizes == null)
            {
                return null;
            }

            for (int i = 0; i < listFrameSizes.Count; i++)
            {
                ModalFrameSize mfs = listFrameSizes[i];
                // E.g. for a Fastec project asking for 500, the 2560 and 2048 rows allow only 300
                // and 467, so the 1920 by 1080 row at 529 is returned.
                if (mfs.MaxFrameRate >= framerate)
                {
                    return mfs;
                }
            }

            // No window is fast enough, so the smallest and fastest one is returned; e.g. a Fastec
            // request of 5000 gives the 448 by 252 row at 3240.
            return listFrameSizes[listFrameSizes.Count - 1];
        }
    }
}
