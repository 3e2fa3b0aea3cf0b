/*
 * Builds the list of image and video files under a recording parent that can be offered for
 * selection, each paired with a thumbnail and a type label. GetAvailableFileItems walks the
 * parent's direct children and keeps file links that exist, are not empty, and whose link type is
 * image or video. A thumbnail comes from a static cache keyed by file path, or else from decoding
 * the file. Images are loaded, rotated by their EXIF orientation and scaled by CreateThumb; videos
 * go through GetThumbnailFromVideo, which also fills the cache.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using ImageAccess;
using Hierarchy;

namespace QUAVIREX.Shared.Controls
{
    public class AvailableFileItem
    {
        public AvailableFileItem(FileLink fl, Bitmap thumbnail, string type)
        {
            _fl = fl;
            _thumbnail = thumbnail;
            _type = type;
        }

        public FileLink AvailableFileLink { get => _fl; }
        public string Description { get => _description; }
        public Bitmap Thumbnail { get => _thumbnail; }
        public string Type { get => _type; }

        /// <summary>
        /// Returns an empty list when no child matches, and keeps the order of GetChildren. A
        /// cached thumbnail is handed out as the same Bitmap object on every call, so items from
        /// different calls can share one thumbnail.
        /// </summary>
        public static List<AvailableFileItem> GetAvailableFileItems(IItem currentRecordingParent)
        {
            List<AvailableFileItem> retVal = new List<AvailableFileItem>();

            foreach(IItem item in currentRecordingParent.GetChildren())
            {
                if (item.Type == enItemType.MLOCATION_FILE)
                {
                    FileLink fl = item as FileLink;

                    if (fl.FileExists)
                    {
                        if (fl.LinkType == enFileLinkType.video || fl.LinkType == enFileLinkType.image)
                        {
                            // Get Thumbnail
                            Bitmap thumb = null;
                            // The cache lookup runs before the empty-file check, so a path whose
                            // file has since become empty is still skipped.
                            bool exists = _thumbnailDictionary.TryGetValue(fl.LinkPath, out thumb);

                            // Ignore empty files.
                            FileInfo fi = new FileInfo(fl.LinkPath);
                            // FileInfo.Length throws if the file is gone by now, even though
                            // FileExists passed earlier.
                            if (fi.Length == 0) continue;


                            if (fl.LinkType == enFileLinkType.video)
                            {
                                if (!exists)
                                {
                                    // There is no cache insert in this branch because
                                    // GetThumbnailFromVideo adds the entry itself.
                                    thumb = GetThumbnailFromVideo(fl);
                                }

                                AvailableFileItem afi = new AvailableFileItem(fl, thumb, AvailableFileItem.VIDEO_ITEM);
                                retVal.Add(afi);
                            }
                            else if (fl.LinkType == enFileLinkType.image)
                            {
                                if (!exists)
                                {
                                    // The full image is disposed once scaling is done; only the
                                    // thumbnail, a separate Bitmap built by CreateThumb, is kept.
                                    using (Bitmap fullImage = (Bitmap)Image.FromFile(fl.LinkPath))
                                    {
                                        ImageHelper.RotateImageByExifOrientationData(fullImage);
                                        thumb = CreateThumb(fullImage);
                                    }

                                    _thumbnailDictionary.Add(fl.LinkPath, thumb);
                                }

                                AvailableFileItem afi = new AvailableFileItem(fl, thumb, AvailableFileItem.IMAGE_ITEM);
                                retVal.Add(afi);
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Opens the file with MP4_Import, reads one frame into a 32-bit buffer sized from the
        /// reported width and height, scales it, caches it and then releases the input. The
        /// ContainsKey check stops a second call for the same path from throwing in Dictionary.Add.
        /// </summary>
        public static Bitmap GetThumbnailFromVideo(FileLink fl)
        {
            Bitmap thumb = null;

            MP4_Import importer = new MP4_Import();
            int width, height;
            long frameCount, pixFormat;
            bool progressive;
            importer.InitializeImport(fl.LinkPath, out width, out height, out frameCount, out pixFormat, out progressive);

            // Get the first video frame
            Bitmap frame = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);

            long frameNum = 0;
            // frame is passed by ref, so the importer may replace it.
            importer.ReadFrame(out frameNum, ref frame);

            thumb = CreateThumb(frame);

            if (!_thumbnailDictionary.ContainsKey(fl.LinkPath))
            {
                _thumbnailDictionary.Add(fl.LinkPath, thumb);
            }

            importer.ReleaseVideoInput();

            return thumb;
        }

        /// <summary>
        /// Scales so that the longer side becomes THUMB_SIZE and the shorter side keeps the aspect
        /// ratio, truncated toward zero. For 1920x1080 the height is 1080/1920*256 = 144, giving
        /// 256x144; 1080x1920 gives 144x256; a square goes to the else branch and becomes 256x256.
        /// Frames smaller than 256 are scaled up.
        /// </summary>
        private static Bitmap CreateThumb(Bitmap frame)
        {
            // Aspect smaller dimension down to small size to make aspect correct thumbnail
            Bitmap image = null;

            if (frame.Width > frame.Height)
            {
                int newHeight = (int)((double)frame.Height / (double)frame.Width * (double)THUMB_SIZE);
                image = new Bitmap(frame, new Size(THUMB_SIZE, newHeight));
            }
            else
            {
                int newWidth = (int)((double)frame.Width / (double)frame.Height * (double)THUMB_SIZE);
                image = new Bitmap(frame, new Size(newWidth, THUMB_SIZE));
            }

            return image;
        }

        #region Vars

        /// <summary>
        /// Static and keyed only by LinkPath, so thumbnails last for the life of the process and
        /// are shared by all callers.
        /// </summary>
        private static Dictionary<string, Bitmap> _thumbnailDictionary = new Dictionary<string, Bitmap>();

        private FileLink _fl;
        private string _description;
        private Bitmap _thumbnail;
        private string _type;
        private Guid _id;

        private const int THUMB_SIZE = 256;

        public const string VIDEO_ITEM = "Videos";
        public const string IMAGE_ITEM = "Images";

        #endregion
    }
}
