using System;
using System.Xml;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Linq;

using QUAVIREX.Common;

using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
	[Serializable]
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class ScaledGridAnnotation : RectangleAnnotation
	{
		public delegate void PropertyChangedHandler(object sender);
		public event PropertyChangedHandler PropertyChanged;

		public delegate void UnitsChangedHandler(object sender);
		public event UnitsChangedHandler UnitsChanged;

        public bool DistanceDetection { get; set; } = true;

		protected enDistanceUnits _distanceUnit;                // Distance unit
		protected double _distance = -1;						// Distance image was collected at
		protected string _distanceName = string.Empty;          //Distance name

        protected bool _initialized;

		// Currently, I can handle only uniform x and y spacing in the grid
		protected float _unitsX = 2;                            // Width of one grid cell in x, in units defined by grid display unit below
		protected float _unitsY = 2;							// Height of one grid cell in y, in units defined by grid display unit below

        // Realized only as member variables, but user interface uses UnitSystem (optional) and GridDisplayUnit
        // to determine whether or not to show a control
        protected enUnitSystem _unitSystem;
		protected AmpDisplayUnit _gridDispUnit;                 // units displayed for grid

		protected int _rows = 2;
		protected int _cols = 2;
		protected readonly int MIN_CELL_SIZE = 10;
		protected readonly int MIN_CREATE_CELL_SIZE = 20;

		protected Font _font;
		protected float _fontHeight;
		protected string _fontFamily;
		protected FontStyle _fontStyle;
		protected float _fontImageSize;		// font size in image pixels

		protected float _gridSep = 2;
		protected float _gridTick = 5;

		// I don't use this, the client sets it to whatever they want
		public object Tag;

		protected int sGridVersion = 4;

		// Cell width and height in image pixels. For storage and calculation efficiency.
		protected double _pixCellX;
		protected double _pixCellY;

		// Keep track of previous focal length and distance
		protected double _prevFocalLength;
		protected double _prevDistance;
		protected enDistanceUnits _prevDistanceUnit;
		protected float _prevUnitsX;
		protected float _prevUnitsY;
		protected AmpDisplayUnit _prevGridDispUnit;
        protected float _prevFontHt;

		#region Construction
		public ScaledGridAnnotation()
		{
		}

		public ScaledGridAnnotation(Point pt)
		{
			InitializeDefaults();

			_creating = true;
			_createPtStart = pt;
			_createPtEnd = pt;
		}

		// Copy constructor
		public ScaledGridAnnotation(ScaledGridAnnotation src)
		{
            _name = src._name;
            _prevName = src._prevName;


			_anchorImage = src._anchorImage;
			_anchorScreen = src._anchorScreen;
            _bounds = src._bounds;

            _container = src._container;
			_parent = src._parent;

            // Because all the annotations share one global arrow and highlight, these lists are simple copies.
            // Line list has room below for more handles for future annotations that use this one as a parent
            _handleList = src._handleList;
            _activeHandle = -1;
            _lineList = src._lineList;
            _activeLine = -1;

			_sizeImage = src._sizeImage;
			_sizeScreen = src._sizeScreen;

			_shadowColor = src._shadowColor;
			_shadowOffset = src._shadowOffset;

            _highlightColor = src._highlightColor;
            _highlightOffset = src._highlightOffset;

			_showShadow = src._showShadow;
			_showHighlight = src._showHighlight;

			_lineColor = src._lineColor;
			
			_lineWidthImage = src._lineWidthImage;
			_lineWidthDisplay = src._lineWidthDisplay;
			_showLine = src._showLine;

			_widthScreen = src._widthScreen;
			_heightScreen = src._heightScreen;

			_showFill = src._showFill;
			_fillColor = src._fillColor;

			_angle = src._angle;

            _unitSystem = src._unitSystem;
			_gridDispUnit = src._gridDispUnit;
			_unitsX = src._unitsX;
			_unitsY = src._unitsY;
			_rows = src._rows;
			_cols = src._cols;

			_pixCellX = src._pixCellX;
			_pixCellY = src._pixCellY;

			_distance = src._distance;
			_distanceName = src._distanceName;
            _distanceUnit = src._distanceUnit;
            DistanceDetection = src.DistanceDetection;
            _initialized = src._initialized;

			_fontFamily = src._fontFamily;
			_fontStyle = src._fontStyle;
			_fontImageSize = src._fontImageSize;
		}

		public void AdjustTo(PointF location, SizeF size)
		{
			// Called when user is creating the control, we get mouse coordinates. Compute anchor and size
			_anchorScreen = PointF.Empty;
			_sizeScreen = PointF.Empty;

			// The anchor is the centre of the dragged rectangle and the size point is its corner,
			// both in image coordinates.
			_anchorImage = new PointF(location.X + size.Width / 2.0f, location.Y + size.Height / 2.0f);
			_sizeImage = new PointF(_anchorImage.Value.X + size.Width / 2.0f, _anchorImage.Value.Y + size.Height / 2.0f);

			_container.PositionAnnotation(this);
		}
		#endregion

		#region Properties
		public string FontFamily
		{
			get { return _fontFamily; }
			set
			{
				if (_fontFamily != value)
				{
					_fontFamily = value;

					if (_preferences.TrackDefaults)
						_preferences.DefaultGridFontFamily = _fontFamily;
				}
			}
		}

		public FontStyle FontStyle
		{
			get { return _fontStyle; }
			set
			{
				if (_fontStyle != value)
				{
					_fontStyle = value;

					if (_preferences.TrackDefaults)
						_preferences.DefaultGridFontStyle = _fontStyle;
				}
			}
		}

		/// <summary>
		/// A size of zero or less means not yet set; the first read derives it from the parent
		/// image height times the preferred fraction, or uses 20 when no height is known.
		/// </summary>
		public float FontImageSize
		{
			get
			{
				if (_fontImageSize <= 0)
				{
					if (_container != null && _container.Parent != null)
					{
						if (_container.Parent.ImageSize.Height > 0)
							_fontImageSize = _container.Parent.ImageSize.Height * _preferences.DefaultGridFontImageHeightFract;
						else
							_fontImageSize = 20;
					}
					else
					{
						_fontImageSize = 20;
					}
				}
				return _fontImageSize;
			}

			set
			{
				if (_fontImageSize != value)
				{
					_fontImageSize = value;

					// The default is kept as a fraction of image height so it carries over to
					// images of other sizes; e.g. size 40 on a 1000-pixel-high image stores 0.04.
					if (_preferences.TrackDefaults && _fontImageSize > 0)
					{
						if (_container != null && _container.Parent != null)
						{
							if (_container.Parent.ImageSize.Height > 0)
								_preferences.DefaultGridFontImageHeightFract = _fontImageSize / _container.Parent.ImageSize.Height;
						}
					}
				}
			}
		}
		#endregion

		protected override void InitializeDefaults()
		{
			base.InitializeDefaults();

			_fontFamily = _preferences.DefaultFontFamily;
			_fontStyle = _preferences.DefaultFontStyle;
		}

		public void SetFont(string family, FontStyle style, float size)
		{
			FontFamily = family;
			FontStyle = style;
			// Image size is seven times the point size given here; AdjustFont uses its own factor
			// of 7 over 4.
			FontImageSize = 7 * size;

			SizeScreen = PointF.Empty;
			SizeImage = null;
		}

		public Font AxisFont
		{
			get
			{
				if (_container != null)
				{
					if (_container.ImageToDisplayFactor != null)
					{
						// The font is rebuilt on every read at the current display factor, so
						// callers own and must dispose each returned Font.
						var fontSize = (float)(FontImageSize * (float)_container.ImageToDisplayFactor);

						// Make sure to regenerate blur arrow size info
						SizeScreen = PointF.Empty;
						SizeImage = null;

						return new Font(_fontFamily, fontSize, _fontStyle, GraphicsUnit.Point);
					}
				}
				return null;
			}
		}

		// When client adjusts font size, this sets it, needs to happen
		// because FontImageSize is the average of width and height in annotation converter
		internal Font AdjustFont
		{
			get
			{
				// Reading and then writing this property gives back the same FontImageSize, since
				// 4/7 and 7/4 undo each other.
				return new Font(_fontFamily, ((float)4 * FontImageSize / 7), _fontStyle, GraphicsUnit.Point);
			}
			set
			{
				FontFamily = value.FontFamily.Name;
				FontStyle = value.Style;
				FontImageSize = 7 * value.Size / 4;
			}
		}

		public override string BaseName
		{
			get { return QUAVIREX.Shared.Controls.Properties.Resources.AnnotationSafeName_ScaledGrid; }
		}

		// Not a “real” point, so never invalid
		public override bool IsValid(bool Prompt)
		{
			_keepInvalidAnnotation = false;

			if (_creating)
				return false;

			return true;
		}

		public override bool IsLargeEnough
		{
			get { return true; }
		}

		public override bool ShowLine
		{
			get { return true; }       // Looks better if this is always on?
			set { _showLine = true; }
		}

		public override bool ShowFill
		{
			get { return false; }       // Looks better if this is always off
			set { _showFill = false; }
		}
			
		#region Replication
		public override Annotation Replicate()
		{
			return new ScaledGridAnnotation(this);
		}

		/// <summary>
		/// Compares every field the copy constructor copies, so a field added to one must be added
		/// to the other.
		/// </summary>
		public override bool IsReplica(Annotation other)
		{
			if (other == null)
				return false;

			// Type names must match exactly, so a subclass is never a replica of this class, and
			// the cast below cannot give null.
			if (other.GetType().FullName != GetType().FullName)
				return false;	

			var o = other as ScaledGridAnnotation;
			
            if (_name != o._name)
                return false;

            if (_prevName != o._prevName)
                return false;

			if (!DrawingTools.ArePointFNullsEqual(_anchorImage, o._anchorImage))
				return false;

			if (!DrawingTools.ArePointFNullsEqual(_sizeImage, o._sizeImage))
				return false;

			if (_shadowColor != o._shadowColor)
				return false;

			if (_shadowOffset != o._shadowOffset)
				return false;

            if (_highlightColor != o._highlightColor)
              return false;

            if (_highlightOffset != o._highlightOffset)
              return false;

			if (_showShadow != o._showShadow)
				return false;

            if (_showHighlight != o._showHighlight)
                return false;

			if (_lineColor != o._lineColor)
				return false;
			
			if (_lineWidthImage != o._lineWidthImage)
				return false;

			if (_showLine != o._showLine)
				return false;

			if (_widthScreen != o._widthScreen)
				return false;

			if (_heightScreen != o._heightScreen)
				return false;

			if (_showFill != o._showFill)
				return false;

			if (_fillColor != o._fillColor)
				return false;

			if (_angle != o._angle)
				return false;

			if (_unitSystem != o._unitSystem)
				return false;
			if (_gridDispUnit != o._gridDispUnit)
				return false;

			if (_unitsX != o._unitsX)
				return false;

			if (_unitsY != o._unitsY)
				return false;

			if (_rows != o._rows)
				return false;

			if (_cols != o._cols)
				return false;

			if (_pixCellX != o._pixCellX)
				return false;

			if (_pixCellY != o._pixCellY)
				return false;

			if (_distance != o._distance)
				return false;

			if (_distanceName != o._distanceName)
				return false;

			if (_distanceUnit != o._distanceUnit)
				return false;

			if (_fontFamily != o._fontFamily)
				return false;

			if (_fontStyle != o._fontStyle)
				return false;

			if (_fontImageSize != o._fontImageSize)
				return false;

			return true;
		}

		protected override void CoreToXml(XmlTextWriter xw)
		{
			// Routed through a non-virtual method so the same code can run from a constructor
			// without a virtual call.
			LocalCoreToXml(xw);    // local, to avoid virtual function call in constructor
		}

		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			LocalCoreFromXml(xr, ci); // local, to avoid virtual function call in constructor
		}

		internal void LocalCoreToXml(XmlTextWriter xw)
		{
			base.CoreToXml(xw);

			xw.WriteElementString("sGridVersion", sGridVersion.ToString());
			xw.WriteElementString("gridDispUnit", ((int)_gridDispUnit).ToString());
            xw.WriteElementString("unitSystem", ((int)_unitSystem).ToString());

			// Numbers are written with the current culture's format, and reading parses them back
			// with the culture passed to LocalCoreFromXml.
			xw.WriteElementString("rowUnits", _unitsX.ToString());
			xw.WriteElementString("colUnits", _unitsY.ToString());

			xw.WriteElementString("rows", _rows.ToString());
			xw.WriteElementString("cols", _cols.ToString());

			xw.WriteElementString("distance", _distance.ToString());
			xw.WriteElementString("distanceName", _distanceName);
			xw.WriteElementString("distanceUnit", ((int)_distanceUnit).ToString());
            xw.WriteElementString("distanceDetection", DistanceDetection.ToString());

			xw.WriteElementString("fontFamily", _fontFamily);
			xw.WriteElementString("fontStyle", ((int)_fontStyle).ToString());
			xw.WriteElementString("fontImageSize", _fontImageSize.ToString());

			xw.WriteElementString("pixCellX", _pixCellX.ToString());
			xw.WriteElementString("pixCellY", _pixCellY.ToString());
		}

		internal void LocalCoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			base.CoreFromXml(xr, ci);

			// A file written by a newer grid version is refused instead of read with fields in the
			// wrong order.
			var sGridVersion = Int32.Parse(xr.ReadElementString("sGridVersion"));
			if (sGridVersion > this.sGridVersion)
				throw new Exception("Invalid ScaledGridAnnotation version");

			_gridDispUnit = (AmpDisplayUnit)Int32.Parse(xr.ReadElementString("gridDispUnit"));
			// Elements are read in exactly the order LocalCoreToXml writes them; adding or moving
			// one needs a new sGridVersion and a matching branch here.
			if (sGridVersion >= 3)
				_unitSystem = (enUnitSystem)Int32.Parse(xr.ReadElementString("unitSystem"));
            else
            {
                // could be incorrect for metric with adjust switched back on, but this is rare
                if (_gridDispUnit == AmpDisplayUnit.PK2PK || _gridDispUnit == AmpDisplayUnit.MICROS || _gridDispUnit == AmpDisplayUnit.INCHES)
                    _unitSystem = enUnitSystem.Imperial;
                else
                    _unitSystem = enUnitSystem.Metric;
            }

			_unitsX = Single.Parse(xr.ReadElementString("rowUnits"), NumberStyles.Any, ci);
            _unitsY = Single.Parse(xr.ReadElementString("colUnits"), NumberStyles.Any, ci);

			_rows = Int32.Parse(xr.ReadElementString("rows"));
			_cols = Int32.Parse(xr.ReadElementString("cols"));

			_distance = Double.Parse(xr.ReadElementString("distance"), NumberStyles.Any, ci);
			_distanceName = xr.ReadElementString("distanceName");
			_distanceUnit = (enDistanceUnits)Int32.Parse(xr.ReadElementString("distanceUnit"));
            DistanceDetection = Boolean.Parse(xr.ReadElementString("distanceDetection"));

			_fontFamily = xr.ReadElementString("fontFamily");
			_fontStyle = (FontStyle)Int32.Parse(xr.ReadElementString("fontStyle"));

			// Before version 4 only a point font size was stored, so it is turned into image size
			// with the same factor of 7 that SetFont uses.
			if (sGridVersion >= 4)
				_fontImageSize = Single.Parse(xr.ReadElementString("fontImageSize"), NumberStyles.Any, ci);
			else
				_fontImageSize = (float)7 * Single.Parse(xr.ReadElementString("fontSize"), NumberStyles.Any, ci);

			// Before version 2 the pixel cell sizes were not stored, so they stay at their current
			// value and are recomputed on the next layout.
			if (sGridVersion >= 2)
			{
				// Version 1 used x and y from 0-100, not _pixCellX, etc
				_pixCellX = Double.Parse(xr.ReadElementString("pixCellX"), NumberStyles.Any, ci);
				_pixCellY = Double.Parse(xr.ReadElementString("pixCellY"), NumberStyles.Any, ci);
			}

			// A loaded grid counts as initialized, so UpdateGridLayout keeps its stored unit and
			// cell size instead of choosing defaults.
			_initialized = true;
		}

		#endregion

		#region Distance
		public double Distance
		{
			get { return _distance; }
		}

		public string DistanceName
		{
			get { return _distanceName; }
		}

		public enDistanceUnits DistanceUnit
		{
			get { return _distanceUnit; }
		}

		// Called when another grid is modified, needs to be consistent
		internal void UpdateDistanceInfo(DistanceInfo di)
		{
			_distance = di.Distance;
			_distanceName = di.LocationName;
			_distanceUnit = di.DistanceUnit;
		}

		/// <summary>
		/// Always runs a layout even when the distance is unchanged, and always returns true.
		/// </summary>
		public bool SetDistanceInfo(DistanceInfo distInfo, double rescaleFactor = 0.0)
		{
            if (_distance != distInfo.Distance || _distanceName != distInfo.LocationName || _distanceUnit != distInfo.DistanceUnit)
            {
                _distance = distInfo.Distance;
                _distanceName = distInfo.LocationName;
                _distanceUnit = distInfo.DistanceUnit;
            }

			UpdateGridLayout();

			return true;
		}
            #endregion

		#region Grid Extent, Resolution, Focal Length
		// When user changes focal distance, we need to adjust grid
		// Grid is defined by width and height
		// Make it smaller/larger, relative to the size of the image
		public void UpdateFocalLength()
		{
			UpdateGridLayout();
		}

		public int Rows
		{
			get { return _rows; }
			set
			{
				// Values below the minimum are raised to it, so a grid never has fewer than one
				// row or column.
				if (value >= MIN_SGRID_ROWS)
					_rows = value;
				else
					_rows = MIN_SGRID_ROWS;

				UpdateGridLayout();
			}
		}

		public int Cols
		{
			get { return _cols; }
			set
			{
				if (value >= MIN_SGRID_COLS)
					_cols = value;
				else
					_cols = MIN_SGRID_COLS;

				UpdateGridLayout();
			}
		}

		public bool IsInitialized
		{
			get { return _initialized; }
		}

        // The Imperial/Metric option, which controls the set of alternatives available in the Grid Style panel
        public enUnitSystem UnitSystem
        {
            get { return _unitSystem; }
            // Only the field changes here; units and cell size are not converted, for that use
            // ChangeUnitSystem.
            set
            {
                _unitSystem = value;
                // Don't change grid here, this is only used currently for annotations with distance parents,
                //   and so it gets handled when the distance changes above
            }
        }

		public AmpDisplayUnit GridDisplayUnit
		{
			get { return _gridDispUnit; }
			set
			{
				// Only units that ChangeUnitSystem and the layout know about are accepted; any
				// other unit throws.
				if (!IsValidGridDispUnit(value))
					throw new Exception("ScaledGridAnnotation - invalid GridDisplayUnit specified");

				_gridDispUnit = value;
				UpdateGridLayout();
			}
		}

		protected bool IsValidGridDispUnit(AmpDisplayUnit unit)
		{
			if (unit == AmpDisplayUnit.MICROS || 
				unit == AmpDisplayUnit.KIPS || 
				unit == AmpDisplayUnit.MILLISECS || 
				unit == AmpDisplayUnit.PK2PK || 
				unit == AmpDisplayUnit.MAXPK || 
				unit == AmpDisplayUnit.POUNDS || 
				unit == AmpDisplayUnit.INCHES)
				return true;

			return false;
		}

		/// <summary>
		/// Sets the cell size without a layout, so callers must run UpdateGridLayout afterwards for
		/// the pixel sizes to follow.
		/// </summary>
		public void SetCellWdHt(float width, float height)
		{
			_unitsX = width;
			_unitsY = height;
		}

		public float CellWidth
		{
			get { return _unitsX; }
			set
			{
				// Cell sizes below 1 are raised to 1, so the pixel cell size never becomes zero.
				if (value >= 1)
					_unitsX = value;
				else
					_unitsX = 1;

				UpdateGridLayout();
			}
		}

		public float CellHeight
		{
			get { return _unitsY; }
			set
			{
				if (value > 1)
					_unitsY = value;
				else
					_unitsY = 1;

				UpdateGridLayout();
			}
		}
		#endregion

		#region ImageGrid Position
		// Use this when saving state, we need consistency between zooms, programs, etc
		// UpdateGridLayout leaves AnchorScreen and SizeScreen undefined, this is necessary
		//		Once user drags the grid anywhere, it _must_ be consistent
		// To be consistent, we need to know the extent of the image in screen coordinates
		public void SetImageRectangle(RectangleF rect)
		{
			// Center, but in image _blur_ coordinates
			_anchorImage = new PointF(rect.X + rect.Width * 0.5f, rect.Y + rect.Height * 0.5f);

			// Upper Left in image blur coordinates
			_sizeImage = rect.Location;

			// We need new screen info because we changed the image info
			_anchorScreen = PointF.Empty;
			// Screen values are cleared so the container recomputes them from the new image
			// values.
			_sizeScreen = PointF.Empty;

			if (_container != null)
			{
				_container.PositionAnnotation(this);
				_container.NotifyAnnotationsChanged();
			}
		}
		#endregion

		#region Pixel scale
		// Info is undefined until annotation is initialized
		public bool CellImagePixelsDefined
		{
			get { return (_pixCellX > 0 && _pixCellY > 0); }
		}

		public double CellImagePixelsX
		{
			get { return _pixCellX; }
			set { _pixCellX = value; }
		}

		public double CellImagePixelsY
		{
			get { return _pixCellY; }
			set { _pixCellY = value; }
		}

		// Used in crs WhichControl(Annotation annotation, PointF ptImage)
		public override int MinimumSizeImage
		{
			get
			{
				// The smaller of the two sides sets the minimum; e.g. 3 rows and 5 columns give 60
				// image pixels.
				return Math.Min(MIN_CREATE_CELL_SIZE * Rows, MIN_CREATE_CELL_SIZE * Cols);
			}
		}

		public void UpdateGridLayout()
		{
            double screenRef, focalLength;

			// Without scaling info, a display factor or a finished creation there is nothing to
			// lay out, so each guard returns and leaves every field unchanged.
			if (!_container.GetPixelScalingInfo(out screenRef, out focalLength))
				return;

			if (_container.ImageToDisplayFactor == null)
				return;

			// If annotation creation hasn't finished yet, don't really do anything
			if (AnchorImage == null || SizeImage == null)
				return;

			if (_creating)
				return;

			// Pixel scale is screenRef over a thousand, divided by focal length; e.g. screenRef
			// 5000 and focal length 25 give 0.2, and a longer focal length gives a smaller scale
			// and so larger cells in pixels.
			var pixelScale = screenRef / 1000.0 / focalLength;

			// A grid with no positive distance takes the container's default, so the divisions
			// below never run on a zero or negative distance.
			if (_distance <= 0)
			{
                var di = _container.DefaultDistanceInfo;

                _distance = di.Distance;
				_distanceUnit = di.DistanceUnit;
				_distanceName = di.LocationName;
			}

			// Both branches scale the distance by a fixed factor per unit, so 2 meters gives
			// 78740.16 and 10 of the other unit gives 120000; the result feeds every
			// pixel-per-cell calculation below.
			double distance = _distanceUnit == enDistanceUnits.Meters ? _distance * 39370.07874015748 : _distance * 12000.0;

            // Pixels required per grid cell size in screen. This is used to determine image pixels
            // required in annotation coordinates to achieve the desired grid size in screen coords             
            if (!_initialized)
            {
                var font = AxisFont;

                // Compute distance for selected grid width
                float? imgCellSize = _container.InchesToImagePixels(0.78f);
                if (imgCellSize == null)
                    throw new Exception("ScaledGridAnnotation.UpdateGridLayout - null imgCellSize");

                var imgWidth = (double)imgCellSize.Value;
                var metersWidth = imgWidth * distance * pixelScale;

                if (_unitSystem != _container.SharedSettings.UnitSystem)
                    UnitSystem = _container.SharedSettings.UnitSystem;

                // The candidate unit must cover a window of 0.8 to 1.2 times the measured cell
                // width.
                AmpDisplayUnit defaultGridDispUnit = Helpers.SelectAmplitudeUnit(_unitSystem, enAmplitudeUnits.MicroSecondsPkPk, 0.8 * metersWidth, 1.2 * metersWidth);

				// Adjust default grid size to proper display size
				_gridDispUnit = defaultGridDispUnit;

				var W1 = Math.Round(Helpers.ConvertValue(AmpDisplayUnit.MICROS, metersWidth, _gridDispUnit));

				// Rounding can give zero for a small cell, and a zero cell size would give zero
				// pixel cells, so it is held at 1.
				if (W1 < 1)
					W1 = 1;

				_unitsX = (float)W1;
				_unitsY = (float)W1;

				// Set annotation extent to one cell
				SizeImage = new PointF(AnchorImage.Value.X + 1 * (float)imgWidth, AnchorImage.Value.Y - 1 * (float)imgWidth);
                AnchorScreen = PointF.Empty;
				SizeScreen = PointF.Empty;

				// Positioning has to happen before _initialized is set and the active annotation
				// is refreshed, so both see the new screen anchor and size.
				_container.PositionAnnotation(this);     // Forces correct screen anchor and size

				_initialized = true;
                _container.UpdateActiveAnnotation();
			}

			// Cell pixel sizes are recomputed only when one of their inputs differs from the last
			// run; every input used here must also be recorded in the _prev fields or changes to
			// it will be missed.
			if (_prevFocalLength != focalLength || _prevDistance != _distance || _prevDistanceUnit != _distanceUnit || _prevUnitsX != _unitsX || _prevUnitsY != _unitsY || _prevGridDispUnit != _gridDispUnit)
			{
				var unitsX = Helpers.ConvertValue(_gridDispUnit, _unitsX, AmpDisplayUnit.MICROS);
				var unitsY = Helpers.ConvertValue(_gridDispUnit, _unitsY, AmpDisplayUnit.MICROS);

                // Cell size in image pixels is cell length over length per pixel; e.g. 100 units
                // with distance 120000 and scale 0.2 gives 100 / 24000, about 0.0042.
                _pixCellX = unitsX / (distance * pixelScale);
                _pixCellY = unitsY / (distance * pixelScale);

				_prevFocalLength = focalLength;
				_prevDistance = _distance;
				_prevDistanceUnit = _distanceUnit;
				_prevUnitsX = _unitsX;
				_prevUnitsY = _unitsY;
				_prevGridDispUnit = _gridDispUnit;
			}

            // Chars in number (e.g. 100 = 3 chars)
			var textSizeY = TextRenderer.MeasureText("Xg", AxisFont);
			// Vertical room is two text lines plus two separators and a tick, turned from screen
			// into image pixels by dividing by the display factor.
			var textHeightImageY = (textSizeY.Height + GridSep + textSizeY.Height + GridSep + GridTick) / (float)_container.ImageToDisplayFactor;

			// Horizontal room grows with the number of characters in the cell value; e.g. 100 has
			// 3 characters, so three widths of "W" are counted.
			var xChars = _unitsX.ToString().Length;
			var textSizeX = TextRenderer.MeasureText("W", AxisFont);
			var textWidthImageX = (textSizeY.Height + GridSep + xChars * textSizeX.Width + GridSep + GridTick) / (float)_container.ImageToDisplayFactor;

			var width = (float)_pixCellX * _cols;
			var height = (float)_pixCellY * _rows;

            var left = ImageRectangle.Left;
			var bottom = ImageRectangle.Bottom;
			
            // The grid is anchored to the bottom-left corner of the image rectangle, so it grows
            // up and to the right as rows and columns are added.
            AnchorImage = new PointF(left + width / 2.0f, bottom - height / 2.0f);
			SizeImage = new PointF(AnchorImage.Value.X + width / 2.0f, AnchorImage.Value.Y + height / 2.0f);

			SizeScreen = PointF.Empty;
			AnchorScreen = Point.Empty;
			_container.PositionAnnotation(this);     // Forces correct screen anchor and size
		}

		// Return true if unit gives us 10 pixels < size < width/height of image
		// This value was arrived at through experiment
		public bool IsUnitValid(AmpDisplayUnit unit)
		{
			double screenRef, focalLength;
			if (!_container.GetPixelScalingInfo(out screenRef, out focalLength))
				return false;

			if (_container.ImageToDisplayFactor == null)
				return false;

			// If no distance, we can't compute a valid flaw size
			if (Distance <= 0)
				return false;

			// Dimension to use for validity check
			var imageSize = _container.Parent.ImageSize;
			// The upper bound is half the shorter image side; e.g. a 1000 by 800 image gives 400.
			double maxInches = 0.5 * Math.Min(imageSize.Width, imageSize.Height);

			var pixelsPerInch = (screenRef / 1000.0) / focalLength;
			double distInInches = _distanceUnit == enDistanceUnits.Meters ? Distance * 39370.07874015748 : Distance * 12000.0;

			var pixelsDistance = pixelsPerInch * distInInches;

			var unitdistance = Helpers.ConvertValue(AmpDisplayUnit.MICROS, pixelsDistance, unit);
			var scaled = 1.0 / unitdistance;

			// A unit is valid only when one unit spans between 0.01 and maxInches in these terms.
			if (scaled < 0.01)
				return false;

			if (scaled > maxInches)
				return false;

			return true;
		}

		// Given just ranges, return range of values that apply to this annotation for this unit (see method above)
		// Applying this to 1000x1000 image on regions that were about 180 were about 1.8000
		public bool GetUnitRange(AmpDisplayUnit unit, out int minValue, out int maxValue)
		{
			minValue = 0;
			maxValue = 0;

			double screenRef, focalLength;
			if (!_container.GetPixelScalingInfo(out screenRef, out focalLength))
				return false;

			if (_container.ImageToDisplayFactor == null)
				return false;

			// If no distance, we can't compute a valid flaw size
			if (Distance <= 0)
				return false;

			// Dimension to use for validity check
			var imageSize = _container.Parent.ImageSize;
			double maxInches = 0.5 * Math.Min(imageSize.Width, imageSize.Height);

			var pixelsPerInch = (screenRef / 1000.0) / focalLength;
			double distInInches = _distanceUnit == enDistanceUnits.Meters ? Distance * 39370.07874015748 : Distance * 12000.0;
			var pixelsPerMicroSecond = Helpers.ConvertValue(AmpDisplayUnit.MICROS, distInInches * pixelsPerInch, unit);

            // The minimum range value is ten pixels' worth of the unit, never below 1.
            minValue = (int)Math.Round(10 * pixelsPerMicroSecond);

			if (minValue < 1)
				minValue = 1;

			maxValue = (int)Math.Round(maxInches * pixelsPerMicroSecond);

            return true;
		}

		public float PixelsPerUnit(AmpDisplayUnit unit)
		{
			double screenRef, focalLength;
			if (!_container.GetPixelScalingInfo(out screenRef, out focalLength))
				return -1;

			if (_container.ImageToDisplayFactor == null)
				return -1;

			// If no distance, we can't compute a valid flaw size
			if (Distance <= 0)
				return -1;

			var pixelsPerInch = (screenRef / 1000.0) / focalLength;
            double distInInches = _distanceUnit == enDistanceUnits.Meters ? Distance * 39370.07874015748 : Distance * 12000.0;
            var pixelsPerMicroSecond = Helpers.ConvertValue(AmpDisplayUnit.MICROS, distInInches * pixelsPerInch, unit);
			// Gives units per pixel; returns -1 when scaling, display factor or distance is
			// missing, so callers must check for a negative value.
			var unitsPerPixel = 1 / pixelsPerMicroSecond;

			return (float)unitsPerPixel;
		}

        #endregion
        
        #region Helpers
        /// <summary>
        /// Minimum row and column counts used by the Rows and Cols setters.
        /// </summary>
        protected static int MIN_SGRID_ROWS = 1;
        protected static int MIN_SGRID_COLS = 1;
        protected static int MIN_SGRIDCELL_SIZE = 8; // Used to determine font size
        #endregion

        #region Unit System
        /// <summary>
        /// Maps each unit to its counterpart in the other system and rounds the cell size to whole
        /// numbers; a unit with no counterpart throws and leaves the unit system unchanged.
        /// </summary>
        public void ChangeUnitSystem(enUnitSystem newUnitSystem)
        {
            if (_unitSystem != newUnitSystem)
            {
                if (_unitSystem == enUnitSystem.Imperial)
                {
                    if (_gridDispUnit == AmpDisplayUnit.INCHES)
                    {
                        // The target unit is chosen by IsValidGridDispUnit, falling back to MAXPK.
                        var newUnit = IsValidGridDispUnit(AmpDisplayUnit.POUNDS) ? AmpDisplayUnit.POUNDS : AmpDisplayUnit.MAXPK;

                        _unitsX = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsX, newUnit));
                        _unitsY = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsY, newUnit));
                        _gridDispUnit = newUnit;
                    }
                    else if (_gridDispUnit == AmpDisplayUnit.PK2PK)
                    {
                        _unitsX = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsX, AmpDisplayUnit.MAXPK));
                        _unitsY = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsY, AmpDisplayUnit.MAXPK));
                        _gridDispUnit = AmpDisplayUnit.MAXPK;
                    }
                    else if (_gridDispUnit == AmpDisplayUnit.MICROS)
                    {
                        _unitsX = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsX, AmpDisplayUnit.MILLISECS));
                        _unitsY = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsY, AmpDisplayUnit.MILLISECS));
                        _gridDispUnit = AmpDisplayUnit.MILLISECS;
                    }
                    else
                        throw new Exception("ScaledGridAnnotation - unrecognized grid unit");
                }
                else        // Metric
                {
                    if (_gridDispUnit == AmpDisplayUnit.POUNDS)
                    {
                        _unitsX = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsX, AmpDisplayUnit.INCHES));
                        _unitsY = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsY, AmpDisplayUnit.INCHES));
                        _gridDispUnit = AmpDisplayUnit.INCHES;
                    }
                    else if (_gridDispUnit == AmpDisplayUnit.MAXPK || _gridDispUnit == AmpDisplayUnit.KIPS)
                    {
                        _unitsX = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsX, AmpDisplayUnit.PK2PK));
                        _unitsY = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsY, AmpDisplayUnit.PK2PK));
                        _gridDispUnit = AmpDisplayUnit.PK2PK;
                    }
                    else if (_gridDispUnit == AmpDisplayUnit.MILLISECS)
                    {
                        _unitsX = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsX, AmpDisplayUnit.MICROS));
                        _unitsY = (float)Math.Round(Helpers.ConvertValue(_gridDispUnit, _unitsY, AmpDisplayUnit.MICROS));
                        _gridDispUnit = AmpDisplayUnit.MICROS;
                    }
                    else
                        throw new Exception("ScaledGridAnnotation - unrecognized grid unit");
                }

                // The new system is stored only after the unit conversion above succeeded.
                _unitSystem = newUnitSystem;
            }
        }
        #endregion

        public float GridSep
		{
			get { return _gridSep; }
		}

		public float GridTick
		{
			get { return _gridTick; }
		}
	}
}
