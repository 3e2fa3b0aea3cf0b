/*
 * Holds the state and behavior shared by filled shapes: rotation angle, fill switch, fill color
 * and fill opacity. Screen placement stores a center anchor, a corner in _sizeScreen, and full
 * width and height. Fill setters write changed values back to shared preferences when tracking is
 * on. IsValid rejects shapes with neither line nor fill, and the XML methods append shape fields
 * after the base Annotation elements.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace QUAVIREX.Shared.Controls
{
	#region ShapeAnnotation

	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Abstract class for shape annotations, like rectangles and ellipses.
	/// </summary>
	[Serializable]
	public abstract class ShapeAnnotation : Annotation
	{
		#region Protected Member Variables
		/// <summary>
		/// Rotation in degrees, kept within 0 up to but not including 360 by the Angle setter.
		/// </summary>
		protected double _angle;
		protected bool _showFill;
		protected Color _fillColor;
		/// <summary>
		/// Opacity percentage from 0 to 100; FillTransparency and FillAlpha are derived from it.
		/// </summary>
		protected int _fillOpacity;
		#endregion
		#region Public Methods

		/// <summary>
		/// Returns an indicator of whether this annotation has enough input to be created.
		/// </summary>
		public override bool IsValid(bool prompt)
		{
			if (!base.IsValid(prompt))
			{
				return false;
			}

			//If you DON'T have a line, you need a fill!
			if (!(this is PlotAnnotation) && !(this is ImageAnnotation) && !(this is TextAnnotation) && !(this is RegionSegment))
			{
				if (!_showFill && !_showLine)
				{
					if (prompt)
					{
						// When prompting, the user's answer to the warning is stored in
						// _keepInvalidAnnotation. The shape is reported invalid either way.
						_keepInvalidAnnotation =  _container.Parent.DisplayWarning(Shared.Controls.Properties.Resources.BadAnnot_NoLineFill, Shared.Controls.Properties.Resources.BadAnnot, true);
					}
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Replaces any image-space placement with screen values. A rectangle at (10,20) of size 40
		/// by 60 gives anchor (30,50) and _sizeScreen (50,80).
		/// </summary>
		public virtual void SetScreenRectangle(RectangleF tgtRect)
		{
			AnchorImage = null;
			SizeImage = null;
			_anchorScreen = new PointF((tgtRect.Left + tgtRect.Right) / 2, (tgtRect.Top + tgtRect.Bottom) / 2);
			_sizeScreen = new PointF(_anchorScreen.X + tgtRect.Width / 2, _anchorScreen.Y + tgtRect.Height / 2);
			_heightScreen = tgtRect.Height;
			_widthScreen = tgtRect.Width;
		}
		#endregion
		#region Public Properties

		public virtual float Width
		{
			get { return WidthScreen; }
			set
			{
				if (!_lockPoints)
				{
					WidthScreen = value;
				}
			}
		}
		public virtual float Height
		{
			get { return HeightScreen; }
			set
			{
				if (!_lockPoints)
				{
					HeightScreen = value;
				}
			}
		}
		public virtual double Angle
		{
			get { return _angle; }
			set
			{
				if (!_lockPoints)
				{
					// Values wrap into range, so 370 becomes 10 and -30 becomes 330.
					_angle = value;
					while (_angle >= 360) _angle -= 360;
					while (_angle <    0) _angle += 360;
				}
			}
		}
		public virtual bool ShowFill
		{
			get { return _showFill; }
			set {
				if (_showFill!=value)
				{
					_showFill = value;
					if (_preferences.TrackDefaults)
					{
						_preferences.DefaultShowFill = _showFill;
					}
				}
			}
		}
		public virtual Color FillColor
		{
			get { return _fillColor; }
			set {
				if (_fillColor!=value)
				{
					_fillColor = value;
					// A transparent color switches the fill off directly and is never saved as the
					// default fill color.
					if (_fillColor == Color.Transparent)
					{
						_showFill = false;
					}
					if (_fillColor != Color.Transparent && _preferences.TrackDefaults)
					{
						_preferences.DefaultFillColor = _fillColor;
					}
				}
			}
		}
		public virtual int FillTransparency
		{
			get { return 100 - _fillOpacity; }
			set
			{
				// Transparency is the inverse of opacity and is clamped. Setting 30 stores opacity
				// 70, and setting -20 clamps opacity to 100.
				int opacity = 100 - value;
				if (opacity<0)		opacity = 0;
				if (opacity>100)	opacity = 100;

				if (_fillOpacity!=opacity)
				{
					_fillOpacity = opacity;
					if (_preferences.TrackDefaults)
					{
						_preferences.DefaultFillOpacity = _fillOpacity;
					}
				}
			}
		}
		public int FillAlpha
		{
			get
			{
				//	If _fillOpacity = 100, we want a fill alpha of 255 (opaque).
				//	If _fillOpacity =   0, we want a fill alpha of   0 (transparent).
				int alpha = 255 * _fillOpacity / 100;
				// Integer division truncates, so 50 percent gives 255*50/100 = 127.
				if (alpha<0)	alpha = 0;
				if (alpha>255)	alpha = 255;

				return alpha;
			}
		}
		#endregion

		////////////////////////////////////////////////////////////////////////
		#region Constructors

		/// <summary>
		/// Default Constructor. (Abstract)
		/// </summary>
		public ShapeAnnotation()
		{
		}
		protected override void InitializeDefaults()
		{
			// Shape defaults come from preferences after the base defaults are applied.
			base.InitializeDefaults();

			//  Defaults for ShapeAnnotation.
			_showFill = _preferences.DefaultShowFill; 	//Used to default to false.
			_fillColor = _preferences.DefaultFillColor;	//Used to default to Color.Yellow.
			_fillOpacity = _preferences.DefaultFillOpacity;
		}
		#endregion
		#region XML

		/// <summary>
		/// Four shape elements are written after the base elements, in the order CoreFromXml reads
		/// them.
		/// </summary>
		protected override void CoreToXml(XmlTextWriter xw)
	    {
		    base.CoreToXml(xw);

		    xw.WriteElementString("angle", _angle.ToString());
            xw.WriteElementString("showFill", _showFill.ToString());
            DrawingTools.ColorToXml(_fillColor, "fillColor", xw);
            xw.WriteElementString("fillOpacity", _fillOpacity.ToString());
	    }
		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			base.CoreFromXml(xr, ci);
			_angle = Double.Parse( xr.ReadElementString("angle"), NumberStyles.Any, ci);
			_showFill = Boolean.Parse(xr.ReadElementString("showFill"));
            _fillColor = DrawingTools.ColorFromXml("fillColor", xr);

			// fillOpacity is read only when the document version is above 4. Older documents leave
			// _fillOpacity at its current value.
			if (_fromXmlVer>4)
			{
				_fillOpacity = Int32.Parse(xr.ReadElementString("fillOpacity"));
			}
		}
		#endregion
	}
	#endregion
}
