/*
 * Defines an annotation that shows a bitmap inside the shape box, with an optional fixed aspect
 * ratio and a remembered source file path. Assigning Image converts the bitmap to 32-bit ARGB,
 * resizes the box to the image's proportions when the ratio is fixed, and then notifies the
 * container. Toggling AspectRatioFixed also notifies the container and may update the stored
 * preference default. IsValid rejects an annotation with no image, and IsReplica compares images
 * by their PNG encoding through ImagesEqual. CoreToXml and CoreFromXml add the image, the
 * fixed-ratio flag and the file path after the base shape fields.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	[Serializable, System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ImageAnnotation : ShapeAnnotation
    {
        #region Class data

        // Image held by this annotation.
        protected Bitmap _image = null;
        // File path of image from which image was loaded, if any.
        protected string _filePath = "";
        // Flag indicating we want to maintain aspect ratio.
        protected bool _aspectFixed = false;
        #endregion Class data

        #region Class properties

        public override string BaseName
        {
            get { return Properties.Resources.AnnotationSafeName_Image; }
        }

        /// <summary>
        /// Runs the base checks first, then fails validation when there is no image. With prompt
        /// set, the answer to the warning is stored in _keepInvalidAnnotation, but the result is
        /// still false.
        /// </summary>
        public override bool IsValid(bool prompt)
        {
            if (!base.IsValid(prompt))
                return false;

            if (_image == null)
            {
                if (prompt)
                    _keepInvalidAnnotation = _container.Parent.DisplayWarning(Properties.Resources.BadAnnot_Image,
                                                                              Properties.Resources.BadAnnot, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The setter needs _container to be set, since it always ends by calling
        /// NotifyImageOrFixAspectChanged.
        /// </summary>
        public virtual Bitmap Image
        {
            get { return _image; }
            set
            {
                _image = value;

				// If image is not 32-bit ARGB, make it so (typically to prevent failures later like with GIF to BMP to PNG).
                if (_image != null && _image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                {
                    // Drawing the source into a new 32bpp ARGB bitmap of the same size gives a
                    // converted copy, which then replaces the assigned bitmap in _image.
                    Bitmap converted = new Bitmap(_image.Width, _image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(converted))
                    {
                        g.DrawImage(_image, new Rectangle(0, 0, converted.Width, converted.Height));
                    }
                    _image = converted;
                }

                // With the ratio fixed, the side that needs the smaller scale keeps its length and
                // the other side is recomputed from AspectRatio. Example: a 200x200 box and a
                // 400x200 image give ratios 0.5 and 1.0, so Height becomes round(200 / 2.0) = 100.
                if (_aspectFixed && _image != null)
                {
					float wRatioImg = (float)Width / _image.Width;
					float hRatioImg = (float)Height / _image.Height;
					if (wRatioImg < hRatioImg)
						Height = (int)Math.Round((float)Width / AspectRatio.Value);
					else
						Width = (int)Math.Round(AspectRatio.Value * Height);
				}

                _container.NotifyImageOrFixAspectChanged(this);
            }
        }

        public string FilePath
        {
            get { return (_filePath); }
            set { _filePath = value; }
        }

        /// <summary>
        /// Only a real change does anything. It stores the flag, copies it into the preference
        /// default when TrackDefaults is on, and notifies the container. This setter does not
        /// resize the box itself; the Image setter does that.
        /// </summary>
        public virtual bool AspectRatioFixed
        {
            get { return _aspectFixed; }
            set
            {
                if (_aspectFixed != value)
                {
                    _aspectFixed = value;

                    if (_preferences.TrackDefaults)
                        _preferences.DefaultFixAspectRatio = _aspectFixed;

                    _container.NotifyImageOrFixAspectChanged(this);
                }
            }
        }

        /// <summary>
        /// Width over height of the current image, or null when there is no image; a 400x200 image
        /// gives 2.0.
        /// </summary>
        public float? AspectRatio
        {
            get
            {
                if (_image != null)
                    return (float)_image.Width / (float)_image.Height;
                else
                    return null;
            }
        }
        #endregion Class properties

        #region Constructors

        public ImageAnnotation() : base()
        {
        }

        /// <summary>
        /// The fixed-ratio flag starts from the stored preference, after the base defaults have
        /// been set.
        /// </summary>
        protected override void InitializeDefaults()
        {
            // Let base initialize member variables.
            base.InitializeDefaults();

            _aspectFixed = _preferences.DefaultFixAspectRatio;
        }

        /// <summary>
        /// Enters creation mode with the start and end points both at the clicked point.
        /// </summary>
        public ImageAnnotation(Point pt) : base()
        {
            InitializeDefaults();

			// Annotation starts creating with push pin at click location.
			_creating = true;
			_createPtStart = pt;
			_createPtEnd = pt;
		}

        /// <summary>
        /// Stores bmp directly, bypassing the Image setter, so no ARGB conversion, aspect fit or
        /// container notification takes place.
        /// </summary>
        internal ImageAnnotation(string sId, Bitmap bmp) : base()
        {
            InitializeDefaults();
            _name = sId;
            _image = bmp;
        }

        /// <summary>
        /// Stores the bitmap directly like the constructor above, then places the annotation at
        /// ptLocation. If imageCoord is true it becomes the image anchor, otherwise the screen
        /// anchor. The image size is cleared, and screen width and height are -1 in both cases.
        /// </summary>
        internal ImageAnnotation(string sId, Bitmap bmp, PointF ptLocation, bool imageCoord) : base()
        {
            InitializeDefaults();
            _name = sId;
            _image = bmp;
            if (imageCoord)
            {
                _anchorScreen = PointF.Empty;
                _widthScreen = -1;
                _heightScreen = -1;
                _anchorImage = ptLocation;
                _sizeImage = null;
            }
            else
            {
                _anchorScreen = ptLocation;
                _widthScreen = -1;
                _heightScreen = -1;
                _anchorImage = null;
                _sizeImage = null;
            }
        }

		/// <summary>
		/// Copy constructor used by Replicate. It skips InitializeDefaults, detaches the copy from
		/// any container or parent, and resets handles and screen geometry before copying the
		/// persisted fields. The copy refers to the same Bitmap object as the source.
		/// </summary>
		public ImageAnnotation(ImageAnnotation src)
		{
			this._name = src._name;
			this._prevName = src._prevName;
			this._anchorImage = src._anchorImage;

			// Create transferable values that may have been updated.
			this._anchorScreen = PointF.Empty;
			this._bounds = null;
			this._container = null;
			this._parent = null;
			this._handleList = new List<DragHandle>();
			this._activeHandle = -1;
			this._lineList = new List<DragLine>();
			this._activeLine = -1;
			this._sizeImage = src._sizeImage;
			this._sizeScreen = PointF.Empty;

			this._shadowColor = src._shadowColor;
			this._shadowOffset = src._shadowOffset;

			this._highlightColor = src._highlightColor;
			this._highlightOffset = src._highlightOffset;

			this._showShadow = src._showShadow;
			this._showHighlight = src._showHighlight;

			this._lineColor = src._lineColor;
			this._lineWidthImage = src._lineWidthImage;
			this._lineWidthDisplay = src._lineWidthDisplay;
			this._showLine = src._showLine;
			this._widthScreen = src._widthScreen;
			this._heightScreen = src._heightScreen;

			this._showFill = src._showFill;
			this._fillColor = src._fillColor;

			this._angle = src._angle;

			// We want the image, so carry it over.
			this._image = src._image;
			this._filePath = src._filePath;
			this._aspectFixed = src._aspectFixed;
		}

		public override Annotation Replicate()
		{
			return (new ImageAnnotation(this));
		}

        #endregion Constructors

        #region Class methods

        /// <summary>
        /// Compares by PNG encoding, so two bitmaps with the same pixels match even if they are
        /// different objects. Without an image, they match only when neither holds one.
        /// </summary>
        public static bool ImagesEqual(Bitmap firstImage, Bitmap secondImage)
        {
            if (firstImage == null || secondImage == null)
                return firstImage == secondImage;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            firstImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            string base64firstImage = Convert.ToBase64String(ms.ToArray());

            ms.Position = 0;
            secondImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            string base64secondImage = Convert.ToBase64String(ms.ToArray());

            return base64firstImage.Equals(base64secondImage);
        }

        /// <summary>
        /// Same field-by-field check as the other annotation types, with images compared through
        /// ImagesEqual; FilePath is not compared. The FullName check ensures the cast below yields
        /// the same type.
        /// </summary>
        public override bool IsReplica(Annotation other)
        {
            if (other == null)
                return false;
            if (other.GetType().FullName != this.GetType().FullName)
                return false;
            ImageAnnotation ia = other as ImageAnnotation;

            if (_name != ia._name) return (false);
            if (_prevName != ia._prevName) return (false);

            if (!(DrawingTools.ArePointFNullsEqual(_anchorImage, ia._anchorImage))) return (false);     // PointF?
            if (!(DrawingTools.ArePointFNullsEqual(_sizeImage, ia._sizeImage))) return (false);     // PointF?

            if (_shadowColor != ia._shadowColor) return (false);
            if (_shadowOffset != ia._shadowOffset) return (false);

            if (_highlightColor != ia._highlightColor) return (false);
            if (_highlightOffset != ia._highlightOffset) return (false);

            if (_showShadow != ia._showShadow) return (false);
            if (_showHighlight != ia._showHighlight) return (false);

            if (_lineColor != ia._lineColor) return (false);
            if (_lineWidthImage != ia._lineWidthImage) return (false);  // float?
            if (_showLine != ia._showLine) return (false);

            if (_widthScreen != ia._widthScreen) return (false);
            if (_heightScreen != ia._heightScreen) return (false);

            if (_showFill != ia._showFill) return (false);
            if (_fillColor != ia._fillColor) return (false);

            if (_angle != ia._angle) return (false);

            if (!(ImagesEqual(_image, ia._image)))
                return (false);
            if (_aspectFixed != ia._aspectFixed) return (false);

            return (true);
        }

        //===================================================================
        // Methods used to persist object to and retrieve object from xml.:
        protected override void CoreToXml(System.Xml.XmlTextWriter xw)
        {
            base.CoreToXml(xw);

            // The bitmap is written through XmlHelpers under the element name image, followed by
            // the flag and the path; CoreFromXml reads them back in this order.
            XmlHelpers.BitmapToXml(this._image, "image", xw);
            xw.WriteElementString("aspectFixed", this._aspectFixed.ToString());
            xw.WriteElementString("filePath", this._filePath);
        }

        protected override void CoreFromXml(System.Xml.XmlTextReader xr, System.Globalization.CultureInfo ci)
        {
            base.CoreFromXml(xr, ci);

            // The image is loaded straight into _image, which bypasses the Image setter along with
            // its conversion and notification.
            _image = XmlHelpers.BitmapFromXml("image", xr);
            _aspectFixed = Boolean.Parse(xr.ReadElementString("aspectFixed"));
            // filePath is read only when _fromXmlVer is above 5, so the reader stays aligned with
            // the elements actually stored.
            if (_fromXmlVer > 5)
                _filePath = xr.ReadElementString("filePath");

            // When _fromXmlVer is below 2, a frameMargin element follows; it is read and discarded
            // only to move past it.
            if (_fromXmlVer < 2)
            {
                xr.ReadElementString("frameMargin");
            }
        }
        #endregion Class methods
    }
}
