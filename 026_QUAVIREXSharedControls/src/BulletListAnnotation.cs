/*
 * Defines a bullet-list text annotation that adds a bullet style, a bullet spacing and a line
 * spacing to the text annotation it extends. Every constructor except the copy constructor calls
 * InitializeDefaults, then fills the lines and sets left alignment, a dot bullet and the two
 * spacing defaults. GetSizeForText turns the lines and both spacings into an auto-size box.
 * Replicate and IsReplica build and check field-by-field copies. CoreToXml and CoreFromXml write
 * and read the three list settings after the base text fields, in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using GDIPlus = System.Drawing.Drawing2D;

namespace QUAVIREX.Shared.Controls
{
    [Serializable, System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class BulletListAnnotation : TextAnnotation
    {
        #region Class data

        /// <summary>
        /// Style of bullet drawn for the list; it starts as BulletType.Dot in every constructor
        /// except the copy constructor, which takes the source's value.
        /// </summary>
        protected BulletType _bulletType;
        /// <summary>
        /// Gap after the bullet, counted in widths of an "x" in the display font: GetSizeForText
        /// adds (1 + this value) such widths to the widest line.
        /// </summary>
        protected float _bulletSpacing;
        /// <summary>
        /// Multiplier on the tallest measured line height for each row in GetSizeForText; at 1,
        /// rows are packed at the measured height.
        /// </summary>
        protected float _lineSpacing;

		/// <summary>
		/// Defaults copied into the two spacing fields by each non-copy constructor.
		/// </summary>
		protected readonly float DEF_BULLET_SPACING = 2.0F;
		protected readonly float DEF_LINE_SPACING = 1.0F;

		#endregion Class data

		#region Class properties

		public BulletType BulletStyle
		{
            get { return _bulletType; }
            set { _bulletType = value; } 
		}

		public float BulletSpacing
		{
			get { return _bulletSpacing; }
			set { _bulletSpacing = value; }
		}

		public float LineSpacing
		{
			get { return _lineSpacing; }
			set { _lineSpacing = value; }
		}

		public override string BaseName
        {
            get { return Properties.Resources.AnnotationSafeName_BulletList; }
        }

		/// <summary>
		/// The getter reports Left whatever _align holds; the non-copy constructors also store Left
		/// in _align.
		/// </summary>
		public override TextAlign Align
		{
			get { return TextAlign.Left; }
		}


		#endregion Class properties

		#region Class methods

		public override void GetSizeForText(Graphics grf, out float width, out float height)
		{
			float maxLineHeight = 0;
			string[] linesFixed = null;

			width = 0;
            height = 0;
            SizeF size = SizeF.Empty;

			if (AutoSize)
			{
				// A trailing empty line is left out of the measurement, so {"a", "b", ""} is sized
				// as two rows. With no lines at all the loop is skipped: height ends at 0, while
				// width still holds the bullet allowance.
				if (Lines.Length == 0 || (Lines.Length != 0 && Lines[Lines.Length - 1].Length > 0))
					linesFixed = Lines;
				else
				{
					linesFixed = new string[Lines.Length - 1];
					for (int i = 0; i < (Lines.Length - 1); i++)
						linesFixed[i] = Lines[i];
				}


                foreach (string str in linesFixed)
                {
                    // Uses the caller's Graphics when one is given, and otherwise falls back to
                    // TextRenderer, so sizing works without a drawing surface.
                    if (grf != null)
                        size = grf.MeasureString(str, this.TextDisplayFont);
                    else
                        size = TextRenderer.MeasureText(str, this.TextDisplayFont);

					if (size.Width > width)
						width = size.Width;
					if (size.Height > maxLineHeight)
						maxLineHeight = size.Height;
				}

				// The "x" width is always measured with TextRenderer, even when a Graphics was
				// passed in.
				float denSpaceWidth = TextRenderer.MeasureText("x", TextDisplayFont).Width;
				width = width + denSpaceWidth * (1 + BulletSpacing);
				height = maxLineHeight * LineSpacing * linesFixed.Length;
			}
		}

		/// <summary>
		/// The default list gets two blank items taken from resources.
		/// </summary>
		public BulletListAnnotation() : base()
        {
            InitializeDefaults();

            _lines = new string[2];
			_lines[0] = Properties.Resources.Annotation_BlankItem;
			_lines[1] = Properties.Resources.Annotation_BlankItem;

            _align = TextAlign.Left;
            _bulletType = BulletType.Dot;

            _bulletSpacing = DEF_BULLET_SPACING;
            _lineSpacing = DEF_LINE_SPACING;
        }

        /// <summary>
        /// Same defaults as the parameterless constructor. It then enters creation mode with the
        /// start and end points both at the clicked point.
        /// </summary>
        public BulletListAnnotation(Point pt) : base()
        {
            InitializeDefaults();

            _lines = new string[2];
            _lines[0] = Properties.Resources.Annotation_BlankItem;
            _lines[1] = Properties.Resources.Annotation_BlankItem;

            _align = TextAlign.Left;
            _bulletType = BulletType.Dot;

            _bulletSpacing = DEF_BULLET_SPACING;
            _lineSpacing = DEF_LINE_SPACING;

            // Annotation starts creating with push pin at click location.
            _creating = true;
            _createPtStart = pt;
            _createPtEnd = pt;
        }

        /// <summary>
        /// Builds a single-line list that holds sText, under the name sId.
        /// </summary>
        internal BulletListAnnotation(string sId, string sText) : base()
        {
            InitializeDefaults();

            _name = sId;
            _lines = new string[1];
            _lines[0] = sText;
            _align = TextAlign.Left;
            _bulletType = BulletType.Dot;

            _bulletSpacing = DEF_BULLET_SPACING;
            _lineSpacing = DEF_LINE_SPACING;
        }

        /// <summary>
        /// Named list with two blank items, placed at ptLocation. If imageCoord is true, the point
        /// becomes the image anchor, the screen anchor is emptied and the image size is cleared.
        /// Otherwise it becomes the screen anchor and the image anchor is cleared. Screen width and
        /// height are -1 in both cases.
        /// </summary>
        internal BulletListAnnotation(string sId, PointF ptLocation, bool imageCoord) : base()
        {
            InitializeDefaults();

            _name = sId;
            _lines = new string[2];
            _lines[0] = Properties.Resources.Annotation_BlankItem;
            _lines[1] = Properties.Resources.Annotation_BlankItem;
            _align = TextAlign.Left;
            _bulletType = BulletType.Dot;

            _bulletSpacing = DEF_BULLET_SPACING;
            _lineSpacing = DEF_LINE_SPACING;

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
            }
        }

        /// <summary>
        /// Same as the named location constructor, but it does not assign a name.
        /// </summary>
        public BulletListAnnotation(PointF ptLocation, bool imageCoord) : base()
        {
            InitializeDefaults();

            _lines = new string[2];
            _lines[0] = Properties.Resources.Annotation_BlankItem;
            _lines[1] = Properties.Resources.Annotation_BlankItem;
            _align = TextAlign.Left;
            _bulletType = BulletType.Dot;

            _bulletSpacing = DEF_BULLET_SPACING;
            _lineSpacing = DEF_LINE_SPACING;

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
            }
        }

        /// <summary>
        /// Copy constructor used by Replicate. It does not call InitializeDefaults. It copies the
        /// persisted look and content and leaves the copy detached: no container or parent, fresh
        /// empty handle and line lists, no active handle or line, and screen anchor and size
        /// emptied.
        /// </summary>
        public BulletListAnnotation(BulletListAnnotation src)
		{
			this._name = src._name;
			this._prevName = src._prevName;
			this._anchorImage = src._anchorImage;
			this._anchorScreen = PointF.Empty;

			// Create transferable values that may have been updated.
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

			// The lines go into a new array, so changing the copy's line array leaves the source's
			// array untouched.
			this._lines = new string[src._lines.Length];
			for (int i = 0; i < src._lines.Length; i++)
				this._lines[i] = src._lines[i];
			this._align = src._align;

			this._fontFamily = src._fontFamily;
			this._fontStyle = src._fontStyle;
			this._fontImageSize = src._fontImageSize;

			this._bulletType = src._bulletType;

			this._bulletSpacing = src._bulletSpacing;
			this._lineSpacing = src._lineSpacing;
		}

		public override Annotation Replicate()
		{
			return (new BulletListAnnotation(this));
		}

        /// <summary>
        /// Field-by-field equality of the persisted state. The FullName check means an instance of
        /// a derived type is never a replica of this one. Fields that the copy constructor resets,
        /// such as the container, handles and screen anchor, are not compared, so a Replicate
        /// result matches its source.
        /// </summary>
        public override bool IsReplica(Annotation other)
        {
            if (other == null)
                return false;
            if (other.GetType().FullName != this.GetType().FullName)
                return false;
            BulletListAnnotation bl = other as BulletListAnnotation;
            if (bl == null)
                return false;

            if (this._name != bl._name) return (false);
            if (this._prevName != bl._prevName) return (false);

            if (!(DrawingTools.ArePointFNullsEqual(this._anchorImage, bl._anchorImage))) return (false);      // PointF?
            if (!(DrawingTools.ArePointFNullsEqual(this._sizeImage, bl._sizeImage))) return (false);       // PointF?

            if (this._shadowColor != bl._shadowColor) return (false);
            if (this._shadowOffset != bl._shadowOffset) return (false);

            if (this._highlightColor != bl._highlightColor) return (false);
            if (this._highlightOffset != bl._highlightOffset) return (false);

            if (this._showShadow != bl._showShadow) return (false);
            if (this._showHighlight != bl._showHighlight) return (false);

            if (this._lineColor != bl._lineColor) return (false);
            if (this._lineWidthImage != bl._lineWidthImage) return (false);   // float?
            if (this._showLine != bl._showLine) return (false);

            if (this._widthScreen != bl._widthScreen) return (false);
            if (this._heightScreen != bl._heightScreen) return (false);

            if (this._showFill != bl._showFill) return (false);
            if (this._fillColor != bl._fillColor) return (false);

            if (this._angle != bl._angle) return (false);

            // The lines must match in count and in each string, in order.
            if (this._lines.Length != bl._lines.Length) return (false);
            for (int i = 0; i < this._lines.Length; i++)
                if (this._lines[i] != bl._lines[i])
                    return (false);
            if (this._align != bl._align) return (false);

            if (this._fontFamily != bl._fontFamily) return (false);
            if (this._fontStyle != bl._fontStyle) return (false);
            if (this._fontImageSize != bl._fontImageSize) return (false);  // float?

            if (this._bulletType != bl._bulletType) return (false);
            if (this._bulletSpacing != bl._bulletSpacing) return (false);
            if (this._lineSpacing != bl._lineSpacing) return (false);

            return (true);
        }

        //===================================================================
        // Methods used to persist object to and retrieve object from xml.
        protected override void CoreToXml(System.Xml.XmlTextWriter xw)
        {
            // Base fields are written first. CoreFromXml must read them in this same order,
            // because each ReadElementString consumes the next element.
            base.CoreToXml(xw);

			// The bullet style is stored as its integer value.
			xw.WriteElementString("bulletType", ((int)this._bulletType).ToString());
			xw.WriteElementString("bulletSpacing", this._bulletSpacing.ToString());
			xw.WriteElementString("lineSpacing", this._lineSpacing.ToString());
		}

		protected override void CoreFromXml(System.Xml.XmlTextReader xr, System.Globalization.CultureInfo ci)
        {
            base.CoreFromXml(xr, ci);

			// Elements are read in the order CoreToXml wrote them. The integer is cast back to
			// BulletType, and the floats are parsed with the culture passed in.
			this._bulletType = (BulletType)Int32.Parse(xr.ReadElementString("bulletType"));
			this._bulletSpacing = Single.Parse(xr.ReadElementString("bulletSpacing"), System.Globalization.NumberStyles.Any, ci);
			this._lineSpacing = Single.Parse(xr.ReadElementString("lineSpacing"), System.Globalization.NumberStyles.Any, ci);
		}

		#endregion Class methods
	}
}
