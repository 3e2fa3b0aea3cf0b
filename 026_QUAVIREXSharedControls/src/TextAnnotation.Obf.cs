/*
 * Implements a text annotation whose content is an array of lines drawn in a chosen font and
 * alignment, plus a date/time variant whose lines are built from a stored timestamp and a display
 * format. Font size is held in image units by FontImageSize and turned into a display font through
 * the container's image-to-display factor; GetSizeForText measures that font to get the
 * annotation's extent. Font changes can feed back into the static shared preferences, which
 * InitializeDefaults reads when later annotations are built. Both classes copy through a copy
 * constructor used by Replicate, compare through IsReplica and round-trip through XML, where
 * CoreFromXml must read elements in the same order CoreToXml writes them, with branches for older
 * stored versions.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;
using System.Collections.Generic;

namespace QUAVIREX.Shared.Controls
{
	[Serializable, Obfuscation(Exclude=true, ApplyToMembers=false)]
	public class TextAnnotation : ShapeAnnotation
	{
		/// <summary>
		/// Stored in XML as its integer value (Left 0, Middle 1, Right 2), so reordering or
		/// inserting members changes how saved annotations load.
		/// </summary>
		public enum TextAlign
		{
			Left,
			Middle,
			Right
		}
		/// <summary>
		/// Starts null here but every constructor of this class replaces it with a one-element
		/// array.
		/// </summary>
		protected string[] _lines = null;
		protected QUAVIREX.Shared.Controls.TextAnnotation.TextAlign _align = QUAVIREX.Shared.Controls.TextAnnotation.TextAlign.Middle;

		public override string BaseName
		{
			get
			{
				return QUAVIREX.Shared.Controls.Properties.Resources.AnnotationSafeName_Text;
			}
		}
		
		/// <summary>
		/// Reports true whatever the current size.
		/// </summary>
		public override bool IsLargeEnough
		{
			//this type of annotation does not get resized by the user, so
			//it is always acceptable
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The outline, size and fill properties are pinned for text: getters return fixed values
		/// and each setter ignores the value passed in and writes a fixed value to the backing
		/// state.
		/// </summary>
		public override bool ShowLine
		{
			get { return false; }
			set { _showLine = false; }
		}

		public override float Width
		{
			get { return 0; }
			set { WidthScreen = 0; }
		}
		public override float Height
		{
			get { return 0; }
			set { HeightScreen = 0; }
		}
		
		public override bool ShowFill
		{
			get { return false; }
			set { _showFill = false; }
		}
		public override Color FillColor
		{
			get { return Color.Empty; }
			set { _fillColor = Color.Empty; }
		}
		public override int FillTransparency 
		{ 
			get { return 0; }
			set { _fillOpacity = 100; }
		}

		/// <summary>
		/// lines of text (array of strings)
		/// </summary>
		public virtual string[] Lines
		{
			get { return _lines; }
			set { _lines = value; }
		}

		/// <summary>
		/// Always true, so GetSizeForText always measures the text.
		/// </summary>
		public bool AutoSize
		{
			get { return true; }
		}

		/// <summary>
		/// Width is the widest measured line and height is the tallest line height times the line
		/// count; both stay 0 when no lines are measured. Lines is read through the virtual
		/// property, so a subclass that builds its lines on demand is measured correctly.
		/// </summary>
		public virtual void GetSizeForText(Graphics grf, out float width, out float height) 
		{
			width = 0;
			height = 0;
			SizeF sz = SizeF.Empty;
			if (this.AutoSize)
			{
				string[] myLines;
				// A single trailing empty line is left out of the measurement; an empty array or
				// one whose last line has text is used as is. For example ["ab", "cde", ""]
				// measures only the first two lines.
				if (this.Lines.Length == 0 || (this.Lines.Length > 0 && this.Lines[this.Lines.Length - 1].Length > 0))
				{
					myLines = this.Lines;
				}
				else
				{
					myLines = new string[this.Lines.Length - 1];
					for (int l = 0; l < this.Lines.Length - 1; l++)
						myLines[l] = this.Lines[l];
				}
				float[] lineWidths = new float[myLines.Length];
				float maxLineHt = 0;
				for (int l = 0; l < myLines.Length; l++)
				{
					// With a Graphics the GDI+ MeasureString is used, otherwise the GDI
					// TextRenderer; the two can give different sizes for the same text, so results
					// depend on whether a Graphics is supplied.
					if (grf != null)
					{
						// TextDisplayFont builds a new Font on every read and also clears
						// SizeScreen and SizeImage as a side effect of each measurement.
						sz = grf.MeasureString( myLines[l], this.TextDisplayFont );
					}
					else
					{
						sz = (SizeF)TextRenderer.MeasureText( myLines[l], this.TextDisplayFont );
					}
					lineWidths[l] = sz.Width;
					if (sz.Width > width)
						width = sz.Width;
					if (sz.Height > maxLineHt)
						maxLineHt = sz.Height;
				}
				// Every line gets the same height; if the tallest of two lines measures 15, height
				// is 30.
				height = maxLineHt * myLines.Length;
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the text annotation
		/// </summary>
		public virtual QUAVIREX.Shared.Controls.TextAnnotation.TextAlign Align
		{
			get { return _align; }
			set { _align = value; }
		}

		protected string _fontFamily;
		/// <summary>
		/// The preference is updated only when the value actually changes, and only while the
		/// shared preferences track defaults, so the last font chosen becomes the default for new
		/// annotations.
		/// </summary>
		public string FontFamily
		{
			get { return _fontFamily; }
			set
			{
				if (_fontFamily != value)
				{
					_fontFamily = value;
					if (Annotation._preferences.TrackDefaults)
						Annotation._preferences.DefaultFontFamily = _fontFamily;
				}
			}
		}
		protected FontStyle _fontStyle;
		public FontStyle FontStyle
		{
			get { return _fontStyle; }
			set
			{
				if (_fontStyle != value)
				{
					_fontStyle = value;
					if (Annotation._preferences.TrackDefaults)
						Annotation._preferences.DefaultFontStyle = _fontStyle;
				}
			}
		}

		/// <summary>
		/// A value of 0 or less means unset; the getter then fills it in lazily.
		/// </summary>
		protected float _fontImageSize;
		/// <summary>
		/// Gets or sets the font size in the image presentation size units
		/// </summary>
		public float FontImageSize
		{
			get
			{
				// The default is stored into the field on first read, so it stays fixed afterwards
				// even if the image size changes. With an image 600 high and a preference fraction
				// of 0.05 the size becomes 30; without a container, parent or positive image
				// height it falls back to 40.
				if (_fontImageSize <= 0)
				{
					if (this._container != null && this._container.Parent != null)
					{
						if (this._container.Parent.ImageSize.Height > 0)
						{
							//use the default fraction of the image height
							_fontImageSize = this._container.Parent.ImageSize.Height * Annotation._preferences.DefaultFontImageHeightFract;
						}
						else
							_fontImageSize = 40;
					}
					else
						_fontImageSize = 40;
				}
				return _fontImageSize;
			}
			set
			{
				// The fraction kept in the preferences is the inverse of the getter's default:
				// setting 30 on an image 600 high stores 30 / 600 = 0.05. Sizes of 0 or less are
				// stored but never copied into the preferences.
				if (_fontImageSize != value)
				{
					_fontImageSize = value;
					//update the preferences
					if (Annotation._preferences.TrackDefaults && _fontImageSize > 0)
					{
						if (this._container != null && this._container.Parent != null)
						{
							//update the preference item
							if (this._container.Parent.ImageSize.Height > 0)
								Annotation._preferences.DefaultFontImageHeightFract = _fontImageSize / this._container.Parent.ImageSize.Height;
						}
					}
				}
			}
		}
		/// <summary>
		/// Uses the regular style.
		/// </summary>
		public void SetFont(string family, float size)
		{
			SetFont(family, FontStyle.Regular, size);
		}
		/// <summary>
		/// The size passed in is multiplied by 7/4 to get image units; AdjustFont divides by that
		/// same ratio. Clearing the screen size and image size makes the bounds get worked out
		/// again for the new font.
		/// </summary>
		public void SetFont(string family, FontStyle style, float size)
		{
			this.FontFamily = family;
			this.FontStyle = style;
			// A size of 12 becomes an image size of 21, and AdjustFont turns 21 back into 12.
			this.FontImageSize = 7 * size / 4;
			this.SizeScreen = PointF.Empty;
			this.SizeImage = null;
		}

		//the TextAnnotations Font used for DISPLAY
		/// <summary>
		/// The Font to be used to display the text; this calculates based on the image-to-display factor and
		/// the FontImageSize (in image presentation units)
		/// </summary>
		public Font TextDisplayFont
		{
			get
			{
				// Returns null unless both the container and its image-to-display factor are set.
				if (_container != null)
				{
					if (_container.ImageToDisplayFactor != null)
					{
						// An image size of 21 with a factor of 0.5 gives a 10.5 point display
						// font.
						float emSize = FontImageSize * (float)_container.ImageToDisplayFactor.Value;
						//clear the anchor and size so that they will be recalculated
						SizeScreen = PointF.Empty;
						SizeImage = null;
						return new Font(_fontFamily, emSize, _fontStyle, GraphicsUnit.Point);
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Exposes the font in the units SetFont takes: the getter divides the image size by 7/4
		/// and the setter multiplies by it, going through the property setters so preference
		/// tracking applies.
		/// </summary>
		internal Font AdjustFont
		{
			get
			{
				return new Font(this._fontFamily, 4 * this.FontImageSize / 7, this._fontStyle, GraphicsUnit.Point);
			}
			set
			{
				this.FontFamily = value.FontFamily.Name;
				this.FontStyle = value.Style;
				this.FontImageSize = 7 * value.Size / 4;
			}
		}

		/// <summary>
		/// InitializeDefaults takes font family and style from the shared preferences; the single
		/// line starts as the blank-text resource and alignment as Middle.
		/// </summary>
		public TextAnnotation()
			: base()
		{
			this.InitializeDefaults();
			_lines = new string[1];
			this._lines[0] = QUAVIREX.Shared.Controls.Properties.Resources.Annotation_BlankText;
			_align = TextAnnotation.TextAlign.Middle;
		}
		/// <summary>
		/// Runs the base defaults first, then takes the font family and style from the preferences;
		/// the font size is left for FontImageSize to derive lazily.
		/// </summary>
		protected override void InitializeDefaults()
		{
			base.InitializeDefaults();

			_fontFamily = _preferences.DefaultFontFamily;
			_fontStyle = _preferences.DefaultFontStyle;
		}
		/// <summary>
		/// Marks the annotation as being created, with start and end at the same point, so the
		/// creating interaction begins from a single location.
		/// </summary>
		public TextAnnotation(System.Drawing.Point pt)
		{
			this.InitializeDefaults();

			this._lines = new string[1];
			this._lines[0] = QUAVIREX.Shared.Controls.Properties.Resources.Annotation_BlankText;
			_align = TextAnnotation.TextAlign.Middle;
			this._creating = true;
			this._createPtStart = (PointF)pt;
			this._createPtEnd = (PointF)pt;
		}
		internal TextAnnotation(string sId, string sText)
		{
			this.InitializeDefaults();
			this._name = sId;
			this._lines = new string[1];
			this._lines[0] = sText;
			this._align = QUAVIREX.Shared.Controls.TextAnnotation.TextAlign.Middle;
		}
		/// <summary>
		/// Only one coordinate system holds the anchor: image coordinates clear the screen anchor
		/// and image size, screen coordinates clear the image anchor; the screen width and height
		/// are set to -1 in both cases.
		/// </summary>
		internal TextAnnotation(string sId, string sText, PointF ptLocation, bool imageCoord)
		{
			this.InitializeDefaults();
			this._name = sId;
			this._lines = new string[1];
			this._lines[0] = sText;
			this._align = QUAVIREX.Shared.Controls.TextAnnotation.TextAlign.Middle;
			if (imageCoord)
			{
				_anchorScreen = System.Drawing.PointF.Empty;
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
		/// Same placement rules as the internal constructor above, without a name.
		/// </summary>
		public TextAnnotation(string sText, PointF ptLocation, bool imageCoord)
		{
			this.InitializeDefaults();
			this._lines = new string[1];
			this._lines[0] = sText;
			this._align = QUAVIREX.Shared.Controls.TextAnnotation.TextAlign.Middle;
			if (imageCoord)
			{
				_anchorScreen = System.Drawing.PointF.Empty;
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

		//copy constructor
		public TextAnnotation( TextAnnotation src )
		{
			this._name = src._name;
			this._prevName = src._prevName;
			this._anchorImage = src._anchorImage;
			this._anchorScreen = System.Drawing.PointF.Empty;
			this._bounds = null;
			this._container = null;
			this._parent = null;
			this._handleList = new System.Collections.Generic.List<DragHandle>();
			this._activeHandle = -1;
			this._lineList = new System.Collections.Generic.List<DragLine>();
			this._activeLine = -1;

			this._sizeImage = src._sizeImage;
			this._sizeScreen = System.Drawing.PointF.Empty;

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

			// The lines array is copied element by element so editing the copy's lines does not
			// change the source.
			this._lines = new string[src._lines.Length];
			for (int l = 0; l < src._lines.Length; l++)
				this._lines[l] = src._lines[l];
			this._align = src._align;

			this._fontFamily = src._fontFamily;
			this._fontStyle = src._fontStyle;
			this._fontImageSize = src._fontImageSize;
		}
		/// <summary>
		/// Replicate returns a copy that IsReplica on the source reports as equal for the fields it
		/// compares.
		/// </summary>
		public override QUAVIREX.Shared.Controls.Annotation Replicate()
		{
			return new TextAnnotation(this);
		}
		public override bool IsReplica(QUAVIREX.Shared.Controls.Annotation other)
		{
			if (other == null) return false;
			// Types are compared by full name, so an instance of a derived class is never a
			// replica of a plain TextAnnotation.
			if (other.GetType().FullName != GetType().FullName) return false;
			TextAnnotation omo = other as TextAnnotation;
			if (this._name != omo._name) return false;
			if (this._prevName != omo._prevName) return false;

			if (!(DrawingTools.ArePointFNullsEqual(this._anchorImage, omo._anchorImage))) return false;
			if (!(DrawingTools.ArePointFNullsEqual(this._sizeImage, omo._sizeImage))) return false;

			if (this._shadowColor != omo._shadowColor) return false;
			if (this._shadowOffset != omo._shadowOffset) return false;
			if (this._highlightColor != omo._highlightColor) return false;
			if (this._highlightOffset != omo._highlightOffset) return false;
			if (this._showShadow != omo._showShadow) return false;
			if (this._showHighlight != omo._showHighlight) return false;

			if (this._lineColor != omo._lineColor) return false;
			// Nullable line widths match when both are null or both hold the same value.
			if (!((this._lineWidthImage == null && omo._lineWidthImage == null) ||
					(this._lineWidthImage == omo._lineWidthImage))) return false;
			if (this._showLine != omo._showLine) return false;

			if (this._widthScreen != omo._widthScreen) return false;
			if (this._heightScreen != omo._heightScreen) return false;

			if (this._showFill != omo._showFill) return false;
			if (this._fillColor != omo._fillColor) return false;

			if (this._angle != omo._angle) return false;

			// Lines must match in count and in each string; both arrays are expected to be
			// non-null here.
			if (this._lines.Length != omo._lines.Length) return false;
			for (int l = 0; l < this._lines.Length; l++)
				if (this._lines[l] != omo._lines[l]) return false;
			if (this._align != omo._align) return false;

			if (this._fontFamily != omo._fontFamily) return false;
			if (this._fontStyle != omo._fontStyle) return false;
			if (this._fontImageSize != omo._fontImageSize) return false;

			return true;
		}

		/// <summary>
		/// Writes numLines, one line_N element per line, align, fontFamily, fontStyle and
		/// fontImageSize in that order; CoreFromXml reads them back in the same sequence. Enum
		/// values are written as integers.
		/// </summary>
		protected override void CoreToXml(XmlTextWriter xw)
		{
			base.CoreToXml(xw);
			// A null lines array is written as zero lines, so it loads back as an empty array
			// rather than null.
			if (this._lines == null)
				xw.WriteElementString("numLines", "0");
			else
			{
				xw.WriteElementString("numLines", this._lines.Length.ToString());
				for (int l = 0; l < this._lines.Length; l++)
					xw.WriteElementString("line_" + l.ToString(), this._lines[l]);
			}
			xw.WriteElementString("align", ((int)this._align).ToString());

			xw.WriteElementString("fontFamily", this.FontFamily);
			xw.WriteElementString("fontStyle", ((int)this._fontStyle).ToString());
			// The raw field is written, so an unset size stays unset after loading and is derived
			// again on first read.
			xw.WriteElementString("fontImageSize", this._fontImageSize.ToString());
		}
		/// <summary>
		/// Each branch must consume exactly the elements present for that stored version, or later
		/// reads fall out of step. Version 10, for example, reads numLines, the lines, align,
		/// autoSize, fontFamily, fontStyle and fontImageSize; version 1 reads text, font, colText,
		/// frameMargin and fontImageFactor.
		/// </summary>
		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			base.CoreFromXml(xr, ci);
			if (this._fromXmlVer < 7)
			{
				// Before version 7 the text was a single element and no alignment was stored, so
				// the constructor's Middle alignment remains.
				this._lines = new string[1];
				this._lines[0] = xr.ReadElementString("text");
			}
			else
			{
				// string[] _lines refactoring
				int numLines = int.Parse(xr.ReadElementString("numLines"));
				this._lines = new string[numLines];
				for (int l = 0; l < this._lines.Length; l++)
					this._lines[l] = xr.ReadElementString("line_" + l.ToString());
				this._align = (QUAVIREX.Shared.Controls.TextAnnotation.TextAlign)(int.Parse(xr.ReadElementString("align")));
			}
			if (this._fromXmlVer == 10)
			{
				// Version 10 stores an autoSize element after align; reading it keeps the reader
				// positioned for the font elements.
				bool _autoSize = bool.Parse(xr.ReadElementString("autoSize"));
			}

			if (this._fromXmlVer < 3)
			{
				// Stores from before version 3 hold legacy font and colour elements; they are read
				// to move past them, and the font then comes from the defaults set at
				// construction.
				DrawingTools.FontFromXml("font", xr, ci);
			}

			if (this._fromXmlVer < 2)
			{
				DrawingTools.ColorFromXml("colText", xr);
				xr.ReadElementString("frameMargin");
			}

			if (this._fromXmlVer < 3)
				xr.ReadElementString("fontImageFactor");

			if (this._fromXmlVer >= 3)
			{
				this._fontFamily = xr.ReadElementString("fontFamily");
				this._fontStyle = (FontStyle)int.Parse(xr.ReadElementString("fontStyle"));
				// The size is parsed with the culture passed in by the caller.
				this._fontImageSize = float.Parse(xr.ReadElementString("fontImageSize"), NumberStyles.Any, ci);
			}
		}
	}

	/// <summary>
	/// A text annotation showing the date and time of the item
	/// </summary>
	[Serializable, Obfuscation(Exclude=true, ApplyToMembers=false)]
	public class DateTimeAnnotation : QUAVIREX.Shared.Controls.TextAnnotation
	{
		/// <summary>
		/// Stored in XML as its integer value (0 to 5 in this order), so reordering members changes
		/// how saved annotations load.
		/// </summary>
		public enum DateTimeFormat
		{
			DateOnly,
			TimeOnly,
			DateTime,
			TimeDate,
			DateTimeStack,
			TimeDateStack
		}
		/// <summary>
		/// The "??" placeholders are shown until a date/time is assigned and again after it is set
		/// to null.
		/// </summary>
		protected string _dateString = "??";
		protected string _timeString = "??";

		public override string BaseName
		{
			get
			{
				return QUAVIREX.Shared.Controls.Properties.Resources.AnnotationSafeName_DateTime;
			}
		}

		/// <summary>
		/// lines of text (array of strings), built from the date/time and format
		/// </summary>
		public override string[] Lines
		{
			// Builds the lines on first read and caches them in _lines; Format and
			// DisplayedDateTime clear the cache, so the next read rebuilds. The two stack formats
			// give two lines, the others one; with no date/time set, DateTime format gives the
			// single line "?? ??".
			get
			{
				if (this._lines == null || this._lines.Length == 0)
				{
					if (this._format == DateTimeAnnotation.DateTimeFormat.DateTimeStack || this._format == DateTimeAnnotation.DateTimeFormat.TimeDateStack)
						this._lines = new string[2];
					else
						this._lines = new string[1];
					switch (this._format)
					{
						case DateTimeAnnotation.DateTimeFormat.DateOnly:
							this._lines[0] = _dateString;
							break;
						case DateTimeAnnotation.DateTimeFormat.TimeOnly:
							this._lines[0] = _timeString;
							break;
						case DateTimeAnnotation.DateTimeFormat.DateTime:
							this._lines[0] = _dateString + " " + _timeString;
							break;
						case DateTimeAnnotation.DateTimeFormat.TimeDate:
							this._lines[0] = _timeString + " " + _dateString;
							break;
						case DateTimeAnnotation.DateTimeFormat.DateTimeStack:
							this._lines[0] = _dateString;
							this._lines[1] = _timeString;
							break;
						case DateTimeAnnotation.DateTimeFormat.TimeDateStack:
							this._lines[0] = _timeString;
							this._lines[1] = _dateString;
							break;
					}
				}
				return this._lines;
			}
			// Lines is derived from the date/time and format only, so any assignment throws.
			set { throw new Exception("Attempt to set Lines of DateTimeAnnotation"); }
		}

		/// <summary>
		/// Maps a format to its resource display string; StringToDTFormat is the inverse and
		/// returns null for a string matching none of them.
		/// </summary>
		public static string DTFormatToString(DateTimeAnnotation.DateTimeFormat fmt)
		{
			switch (fmt)
			{
				case QUAVIREX.Shared.Controls.DateTimeAnnotation.DateTimeFormat.DateOnly:
					return QUAVIREX.Shared.Controls.Properties.Resources.dtf_DateOnly;
				case QUAVIREX.Shared.Controls.DateTimeAnnotation.DateTimeFormat.TimeOnly:
					return QUAVIREX.Shared.Controls.Properties.Resources.dtf_TimeOnly;
				case QUAVIREX.Shared.Controls.DateTimeAnnotation.DateTimeFormat.DateTime:
					return QUAVIREX.Shared.Controls.Properties.Resources.dtf_DateTime;
				case QUAVIREX.Shared.Controls.DateTimeAnnotation.DateTimeFormat.TimeDate:
					return QUAVIREX.Shared.Controls.Properties.Resources.dtf_TimeDate;
				case QUAVIREX.Shared.Controls.DateTimeAnnotation.DateTimeFormat.DateTimeStack:
					return QUAVIREX.Shared.Controls.Properties.Resources.dtf_DateTimeStack;
				case QUAVIREX.Shared.Controls.DateTimeAnnotation.DateTimeFormat.TimeDateStack:
					return QUAVIREX.Shared.Controls.Properties.Resources.dtf_TimeDateStack;
			}
			return null;
		}
		public static DateTimeAnnotation.DateTimeFormat? StringToDTFormat(string str)
		{
			if (str == QUAVIREX.Shared.Controls.Properties.Resources.dtf_DateOnly)
				return DateTimeAnnotation.DateTimeFormat.DateOnly;
			if (str == QUAVIREX.Shared.Controls.Properties.Resources.dtf_TimeOnly)
				return DateTimeAnnotation.DateTimeFormat.TimeOnly;
			if (str == QUAVIREX.Shared.Controls.Properties.Resources.dtf_DateTime)
				return DateTimeAnnotation.DateTimeFormat.DateTime;
			if (str == QUAVIREX.Shared.Controls.Properties.Resources.dtf_TimeDate)
				return DateTimeAnnotation.DateTimeFormat.TimeDate;
			if (str == QUAVIREX.Shared.Controls.Properties.Resources.dtf_DateTimeStack)
				return DateTimeAnnotation.DateTimeFormat.DateTimeStack;
			if (str == QUAVIREX.Shared.Controls.Properties.Resources.dtf_TimeDateStack)
				return DateTimeAnnotation.DateTimeFormat.TimeDateStack;

			return null;
		}

		protected DateTimeAnnotation.DateTimeFormat _format = DateTimeAnnotation.DateTimeFormat.DateTime;
		public DateTimeAnnotation.DateTimeFormat Format
		{
			get { return this._format; }
			set
			{
				this._format = value;
				// Clearing the cache makes the next Lines read use the new format.
				this._lines = null;
			}
		}
		/// <summary>
		/// Static and computed once, from the culture current at the first date/time change, then
		/// reused by every instance.
		/// </summary>
		private static string _msTimePattern = "";

		protected System.Nullable<DateTime> _when = null;
		/// <summary>
		/// Gets or sets the date/time that should be displayed
		/// </summary>
		public System.Nullable<DateTime> DisplayedDateTime
		{
			get { return _when; }
			set
			{
				// Acts only on a real change: a different value, null to a value, or a value to
				// null; assigning the same value leaves the strings and cached lines alone.
				if ((_when != null && value != null && (_when.Value != value.Value)) ||
					((_when == null && value != null) || (_when != null && value == null)))
				{
					if (_msTimePattern == null || _msTimePattern.Length <= 0)
					{
						_msTimePattern = System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;
						// Adds milliseconds after the seconds field: "HH:mm:ss" becomes
						// "HH:mm:ss.fff" and "h:mm:ss tt" becomes "h:mm:ss.fff tt". The
						// alternation tries ":ss" before ":s", so two-digit seconds are not split.
						_msTimePattern = System.Text.RegularExpressions.Regex.Replace(_msTimePattern, @"(:ss|:s)", "$1.fff");
					}
					this._when = value;
					if (this._when == null)
					{
						this._dateString = "??";
						this._timeString = "??";
					}
					else
					{
						// ToLocalTime treats a value of unspecified kind as UTC and leaves a local
						// value unchanged, so the stored value's kind decides the shown time.
						this._dateString = this._when.Value.ToLocalTime().ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern);
						this._timeString = this._when.Value.ToLocalTime().ToString(_msTimePattern);
					}
					this._lines = null;
				}
			}
		}

		/// <summary>
		/// The base constructor fills in a blank line; clearing it lets Lines build from the format
		/// and the placeholders instead.
		/// </summary>
		public DateTimeAnnotation()
			: base()
		{
			this._lines = null;
			this._align = TextAnnotation.TextAlign.Middle;
		}

		public DateTimeAnnotation(Point pt)
			: base()
		{
			this.InitializeDefaults();
			this._lines = null;
			this._when = null;
			this._align = TextAnnotation.TextAlign.Middle;
			this._creating = true;
			this._createPtStart = (PointF)pt;
			this._createPtEnd = (PointF)pt;
		}

		/// <summary>
		/// The text argument is not stored; the lines always come from the date/time and format.
		/// </summary>
		internal DateTimeAnnotation(string sId, string sText)
		{
			this.InitializeDefaults();
			this._name = sId;
			this._lines = null;
			this._when = null;
			this._align = QUAVIREX.Shared.Controls.TextAnnotation.TextAlign.Middle;
		}

		/// <summary>
		/// Placement follows the same rules as the TextAnnotation constructors: one coordinate
		/// system holds the anchor and the other is cleared.
		/// </summary>
		internal DateTimeAnnotation(string sId, PointF ptLocation, bool imageCoord)
		{
			this.InitializeDefaults();
			this._name = sId;
			this._lines = null;
			this._when = null;
			this._align = QUAVIREX.Shared.Controls.TextAnnotation.TextAlign.Middle;
			if (imageCoord)
			{
				_anchorScreen = System.Drawing.PointF.Empty;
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

		public DateTimeAnnotation(PointF ptLocation, bool imageCoord)
		{
			this.InitializeDefaults();
			this._lines = null;
			this._when = null;
			this._align = QUAVIREX.Shared.Controls.TextAnnotation.TextAlign.Middle;
			if (imageCoord)
			{
				_anchorScreen = System.Drawing.PointF.Empty;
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

		//copy constructor
		public DateTimeAnnotation(DateTimeAnnotation src)
		{
			this._name = src._name;
			this._prevName = src._prevName;
			this._anchorImage = src._anchorImage;
			this._anchorScreen = System.Drawing.PointF.Empty;
			this._bounds = null;
			this._container = null;
			this._parent = null;
			this._handleList = new System.Collections.Generic.List<DragHandle>();
			this._activeHandle = -1;
			this._lineList = new System.Collections.Generic.List<DragLine>();
			this._activeLine = -1;

			this._sizeImage = src._sizeImage;
			this._sizeScreen = System.Drawing.PointF.Empty;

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

			this._lines = null;
			this._align = src._align;

			this._fontFamily = src._fontFamily;
			this._fontStyle = src._fontStyle;
			this._fontImageSize = src._fontImageSize;

			this._format = src._format;
		}
		public override QUAVIREX.Shared.Controls.Annotation Replicate()
		{
			return new DateTimeAnnotation(this);
		}
		/// <summary>
		/// Compares the same shared fields as TextAnnotation.IsReplica but replaces the line
		/// comparison with a format comparison, since lines are derived.
		/// </summary>
		public override bool IsReplica(QUAVIREX.Shared.Controls.Annotation other)
		{
			if (other == null) return false;
			if (other.GetType().FullName != GetType().FullName) return false;
			DateTimeAnnotation omo = other as DateTimeAnnotation;
			if (this._name != omo._name) return false;
			if (this._prevName != omo._prevName) return false;

			if (!(DrawingTools.ArePointFNullsEqual(this._anchorImage, omo._anchorImage))) return false;
			if (!(DrawingTools.ArePointFNullsEqual(this._sizeImage, omo._sizeImage))) return false;

			if (this._shadowColor != omo._shadowColor) return false;
			if (this._shadowOffset != omo._shadowOffset) return false;
			if (this._highlightColor != omo._highlightColor) return false;
			if (this._highlightOffset != omo._highlightOffset) return false;
			if (this._showShadow != omo._showShadow) return false;
			if (this._showHighlight != omo._showHighlight) return false;

			if (this._lineColor != omo._lineColor) return false;
			if (!((this._lineWidthImage == null && omo._lineWidthImage == null) ||
					(this._lineWidthImage == omo._lineWidthImage))) return false;
			if (this._showLine != omo._showLine) return false;

			if (this._widthScreen != omo._widthScreen) return false;
			if (this._heightScreen != omo._heightScreen) return false;

			if (this._showFill != omo._showFill) return false;
			if (this._fillColor != omo._fillColor) return false;

			if (this._angle != omo._angle) return false;

			if (this._align != omo._align) return false;

			if (this._fontFamily != omo._fontFamily) return false;
			if (this._fontStyle != omo._fontStyle) return false;
			if (this._fontImageSize != omo._fontImageSize) return false;

			if (this._format != omo._format) return false;

			return true;
		}

		protected override void CoreToXml(XmlTextWriter xw)
		{
			base.CoreToXml(xw);
			// The base writes the lines field as it stands, which is zero lines when the cache has
			// not been built; the format element comes after the base elements.
			xw.WriteElementString("format", ((int)this._format).ToString());
		}
		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			base.CoreFromXml(xr, ci);
			//no lines
			this._lines = null;
			this._format = (DateTimeAnnotation.DateTimeFormat)(int.Parse(xr.ReadElementString("format")));
		}
	}
}
