/*
 * Defines a logo annotation: an image annotation with its own base name and warning text. Its
 * aspect ratio is switched on at construction instead of being taken from preferences. Replicate
 * goes through the copy constructor, and IsReplica applies the same field comparison as
 * ImageAnnotation, images included.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    [Serializable, System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class LogoAnnotation : ImageAnnotation
    {
        #region Class properties

        public override string BaseName
        {
            get { return Properties.Resources.AnnotationSafeName_Logo; }
        }

        public override bool IsValid(bool prompt)
        {
            if (!base.IsValid(prompt))
                return false;

            if (_image == null)
            {
                if (prompt)
                    _keepInvalidAnnotation = _container.Parent.DisplayWarning(Properties.Resources.BadAnnot_Logo,
                                                                              Properties.Resources.BadAnnot, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the getter is overridden, and it returns _image directly.
        /// </summary>
        public override Bitmap Image
        {
            get { return _image; }
        }

        #endregion Class properties

        #region Constructors

        /// <summary>
        /// Fixes the aspect ratio from the start, so an image assigned later through the Image
        /// setter resizes the box to its proportions.
        /// </summary>
        public LogoAnnotation()
        {
            // Always fix aspect ratio once it comes in image:
            _aspectFixed = true;
        }

        /// <summary>
        /// Sets the flag after InitializeDefaults, which would otherwise have taken it from the
        /// preference default. It also enters creation mode at the clicked point.
        /// </summary>
        public LogoAnnotation(Point pt) : base()
		{
			InitializeDefaults();

			// Annotation starts creating with push pin at click location.
			_creating = true;
			_createPtStart = pt;
			_createPtEnd = pt;

            // Always fix aspect ratio once it comes in image:
            _aspectFixed = true;
		}

        /// <summary>
        /// Copy constructor used by Replicate. The copy is detached from container and parent, gets
        /// fresh handle and line lists and reset screen geometry, and receives the persisted fields
        /// and the same Bitmap object. The source's fixed-ratio flag is copied as it is, not forced
        /// on.
        /// </summary>
        public LogoAnnotation(LogoAnnotation src)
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
			return (new LogoAnnotation(this));
		}

        #endregion Constructors

        #region Class methods

        /// <summary>
        /// Requires exactly the same type by FullName, so an ImageAnnotation is never a replica of
        /// a logo, or the other way round. FilePath is not compared.
        /// </summary>
        public override bool IsReplica(Annotation other)
        {
            if (other == null)
                return false;
            if (other.GetType().FullName != this.GetType().FullName)
                return false;
            LogoAnnotation ia = other as LogoAnnotation;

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

            // Images are compared by their PNG encoding, so separate Bitmap objects with the same
            // pixels match.
            if (!(ImageAnnotation.ImagesEqual(_image, ia._image)))
                return (false);
            if (_aspectFixed != ia._aspectFixed) return (false);

            return (true);
        }
        #endregion Class methods
    }
}
