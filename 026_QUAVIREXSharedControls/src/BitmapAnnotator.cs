/*
 * Renders annotations and ROIs onto bitmaps without an on-screen viewer, by acting as the
 * IAnnotatable host of its own AnnotationContainer. Each render call first records the frame
 * index, the source rectangle and the output size. The IAnnotatable members ImageSize,
 * FullImageScreenRectangle, FrameCenter, DisplayToImage and ImageToDisplay derive their answers
 * from those fields, so they are set before drawing is handed to the container. AnnotateBitmap
 * draws in place, while AnnotatedBitmap crops and scales into a new bitmap; user-interface
 * callbacks answer with fixed values instead of showing anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.CvEnum;
using LorraRex;
using ImageAccess;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

namespace QUAVIREX.Shared.Controls
{
    public class BitmapAnnotator : IAnnotatable
    {
        #region -- Members -----------------------------------------------------------------------------------

        private QUAVIREX_log _logger;
        private AnnotationContainer _annotationContainer;

        /// <summary>
        /// Frame index of the last render, reported by CurrentFrameIndex.
        /// </summary>
        private uint _frameIdx;
        /// <summary>
        /// Last bitmap passed to a render call. GetCurrentFrameImage copies regions from it.
        /// </summary>
        private Bitmap _activeBitmap;

        private Size _originalSize = Size.Empty;
        /// <summary>
        /// Source rectangle in image pixels and output size in display pixels. Their ratio is the
        /// scale used by DisplayToImage and ImageToDisplay.
        /// </summary>
        private Rectangle _sourceRect = Rectangle.Empty;
        private Size _outputSize = Size.Empty;

        #endregion

        #region -- Construction ------------------------------------------------------------------------------

        public BitmapAnnotator(string appID, AppSettingsShared appSettingsShared, QUAVIREX_log logger)
        {
            // The container is created with this instance as its IAnnotatable host.
            _logger = logger;

            // create annotation module ...
            _annotationContainer = new AnnotationContainer(_logger, this, 
                                                           appID, appSettingsShared, 
                                                           null, false);
        }

        #endregion

        #region -- IAnnotatable Implementation ---------------------------------------------------------------

        public AnnotationContainer AnnotationContainer
        {
            get { return _annotationContainer; }
        }

        public string AnnotationBlob
        {
            // Round-trips all annotations as XML through the container. ROIBlob does the same for
            // ROIs.
            get { return _annotationContainer.GetAnnotationsXml(); }
            set { _annotationContainer.SetAnnotationsXml(value, false); }
        }

        public string ROIBlob
        {
            get { return _annotationContainer.GetROIsXml(); }
            set { _annotationContainer.SetROIsXml(value, 0d, false); }
        }

        public void AnnotateBitmap(Bitmap bmp)
        {
            _activeBitmap = bmp;

            AnnotateBitmap(bmp, 0, null);
        }

        /// <summary>
        /// Draws straight onto the caller's bitmap with a one-to-one mapping: the source rectangle
        /// is the whole image and the output size equals the bitmap size. Annotations are drawn
        /// first, then ROIs.
        /// </summary>
        public void AnnotateBitmap(Bitmap bmp, uint idx, DateTime? date)
        {
            _activeBitmap = bmp;

            _frameIdx = idx;

            _originalSize = bmp.Size;
            _outputSize = bmp.Size;
            _sourceRect = new Rectangle(0, 0, bmp.Width, bmp.Height);

            using (Graphics gDst = Graphics.FromImage(bmp))
            {   
                _annotationContainer.RenderAnnotations(gDst, idx, date);
                _annotationContainer.RenderROIs(gDst, idx, false);
            }

        }

        /// <summary>
        /// Returns a new 32-bit ARGB bitmap of size scaleTo, or of the bitmap's own size when
        /// scaleTo is empty. It shows sourceRect, or the whole image when that is empty, stretched
        /// to fit, with annotations on top and then only the given ROIs. Positions are recomputed
        /// first because the mapping may have changed. The caller owns the returned bitmap, and the
        /// input bitmap is not drawn on.
        /// </summary>
        public Bitmap AnnotatedBitmap(Bitmap bmp, uint idx, DateTime? date, Rectangle sourceRect, Size scaleTo, List<Roi> activeROIs)
        {
            // copy the active rois
            List<Roi> cacheActive = new List<Roi>();
            // Works from a copy taken on entry, so later changes to the caller's list do not
            // affect this render.
            if (activeROIs != null && activeROIs.Count > 0)
            {
                 cacheActive.AddRange(activeROIs);
            }

            _activeBitmap = bmp;

            _frameIdx = idx;

            Bitmap bmpNew = null;
            _originalSize = bmp.Size;
            _sourceRect = sourceRect.IsEmpty ? new Rectangle(0, 0, bmp.Width, bmp.Height) : sourceRect;
            _outputSize = scaleTo.IsEmpty ? bmp.Size : scaleTo;

            // update position of all the annotations and ROIs
            _annotationContainer.PositionAnnotations();

            // create an output image
            bmpNew = new Bitmap(_outputSize.Width, _outputSize.Height, PixelFormat.Format32bppArgb);

            using (Graphics gDst = Graphics.FromImage(bmpNew))
            {                
                // The image is drawn first so that annotations land on top of it.
                gDst.DrawImage(bmp, new Rectangle(0, 0, _outputSize.Width, _outputSize.Height), _sourceRect, GraphicsUnit.Pixel);
                _annotationContainer.RenderAnnotations(gDst, idx, date);

                if (cacheActive.Count > 0)
                {
                    _annotationContainer.RenderROIList(gDst, idx, cacheActive);
                }
            }

            return bmpNew;
        }

        #endregion

        #region -- IAnnotatable Properties & Events ------------------------------------------------

        public Form ParentForm
        {
            // Uses the first entry in the application's open forms collection.
            get { return Application.OpenForms[0]; }
        }

        public Point TargetTopRight
        {
            get
            {
                Rectangle rect = ParentForm.Bounds;
                return new Point(rect.Right, rect.Top);
            }
        }

        public Size ImageSize 
        { 
            get { return _originalSize; } 
        }

        public Rectangle FullImageScreenRectangle
        {
            get { return new Rectangle(new Point(0, 0), _outputSize); }
        }

        public PointF FrameCenter
        {
            get { return new PointF((float)_outputSize.Width / 2f, (float)_outputSize.Height / 2f); }
        }

        public uint? CurrentFrameIndex
        {
            // Always has a value here: 0 until a frame index has been given.
            get { return _frameIdx; }
        }

        /// <summary>
        /// imgRect is in pixels of the last bitmap rendered. Returns null before any render.
        /// </summary>
        public Bitmap GetCurrentFrameImage(Rectangle imgRect)
        {
           if (_activeBitmap != null)
           {
                return _activeBitmap.Clone(imgRect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }
          
            return null;
        }

        #endregion

        #region -- IAnnotatable Events ---------------------------------------------------------------

        public event DisplayCoordinatesChangedHandler DisplayCoordinatesChanged;

        /// <summary>
        /// Maps output pixels back to image pixels. Example: source rectangle (100,50,400,300)
        /// drawn at 800x600 gives factor 0.5, so display (400,300) maps to (300,200).
        /// </summary>
        public PointF? DisplayToImage(PointF dispPt)
        {
            float fx = ((float)_sourceRect.Width / (float)_outputSize.Width);
            float fy = ((float)_sourceRect.Height / (float)_outputSize.Height);
            return new PointF((float)dispPt.X * fx + (float)_sourceRect.X, (float)dispPt.Y * fy + (float)_sourceRect.Y);
        }

        /// <summary>
        /// Inverse of DisplayToImage: with the same sizes, image (300,200) maps back to display
        /// (400,300).
        /// </summary>
        public PointF? ImageToDisplay(PointF imgPt)
        {
            float fx = ((float)_outputSize.Width / (float)_sourceRect.Width);
            float fy = ((float)_outputSize.Height / (float)_sourceRect.Height);
            return new PointF(((float)imgPt.X - (float)_sourceRect.X) * fx, ((float)imgPt.Y - (float)_sourceRect.Y) * fy);
        }

        /// <summary>
        /// No UI is shown: messages are answered with OK and warnings with true. An IsValid prompt
        /// routed here would therefore keep the incomplete annotation.
        /// </summary>
        public DialogResult DisplayMessage(string message, string title, MessageBoxButtons buttons)
        {
            return DialogResult.OK;
        }
    
        public bool DisplayWarning(string message, string title, bool showCancel)
        {
            return true;            
        }

        /// <summary>
        /// Ignores property-change notifications.
        /// </summary>
        public virtual void AnnotationPropertiesChanged(object sender, ObjectAction.ObjectActionType type, Annotation annot, Annotation origAnnot)
        {
        }

        #endregion
    }
}
