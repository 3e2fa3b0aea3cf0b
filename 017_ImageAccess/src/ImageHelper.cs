/*
 * Applies the orientation stored in an image property to the System.Drawing image itself. It maps
 * orientation values 1 to 8 onto a RotateFlipType and returns the type it applied.
 */
using System;
using System.Linq;

using System.Drawing;

namespace ImageAccess
{
    public static class ImageHelper
    {
        // NOTE: According to http://www.exif.org/Exif2-2.PDF Exif data orientation values are as follows:
        //   1        2       3      4         5            6           7          8
        //
        //   888888  888888      88  88      8888888888  88                  88  8888888888
        //   88          88      88  88      88  88      88  88          88  88      88  88
        //   8888      8888    8888  8888    88          8888888888  8888888888          88
        //   88          88      88  88
        //   88          88  888888  888888
        public static RotateFlipType RotateImageByExifOrientationData(Image img)
        {
            const int exifOrntIdx = 0x0112;
            var rfType = RotateFlipType.RotateNoneFlipNone;
            // Images lacking the property are left untouched and report RotateNoneFlipNone. Only
            // the first byte of the property value is read as the orientation.
            if (img.PropertyIdList.Contains(exifOrntIdx))
            {
                rfType = GetRotateFlipTypeByExifOrientationData(img.GetPropertyItem(exifOrntIdx).Value[0]);
                // RotateFlip changes img in place, so the caller's image is already turned when
                // this returns.
                if (rfType != RotateFlipType.RotateNoneFlipNone) img.RotateFlip(rfType);
            }
            return rfType;
        }
        /// <summary>
        /// Pure lookup, for example orientation 6 yields Rotate90FlipNone. Values outside 1 to 8,
        /// such as 0 or 9, fall to the default and mean no change.
        /// </summary>
        public static RotateFlipType GetRotateFlipTypeByExifOrientationData(int orientation)
        {
            switch (orientation)
            {
                case 1: return RotateFlipType.RotateNoneFlipNone;
                case 2: return RotateFlipType.RotateNoneFlipX;
                case 3: return RotateFlipType.Rotate180FlipNone;
                case 4: return RotateFlipType.Rotate180FlipX;
                case 5: return RotateFlipType.Rotate90FlipX;
                case 6: return RotateFlipType.Rotate90FlipNone;
                case 7: return RotateFlipType.Rotate270FlipX;
                case 8: return RotateFlipType.Rotate270FlipNone;
                default: return RotateFlipType.RotateNoneFlipNone;
            }
        }
    }
}
