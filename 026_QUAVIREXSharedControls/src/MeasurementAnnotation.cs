using System;
using System.Xml;
using System.Drawing;
using System.Globalization;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Base class of the annotations that measure something between user-selected points
    /// (MeasDistAnnotation, MeasAngleAnnotation). The points are held as a polyline; each point
    /// may carry its own distance from the camera, and the measured value is shown as text
    /// either at an automatic position or where the user dragged it.
    /// </summary>
    public abstract class MeasurementAnnotation : PolylineAnnotation
    {
        #region Data

        protected float _valRaw;                    // measured value in base units (mm for distances)
        protected string _valDisp = string.Empty;   // measured value formatted for display
        protected PointF _valDispScreen;            // where the value text is drawn (screen coords)
        protected PointF? _valDispImage;            // where the user put the value text (image coords), null = not placed
        protected bool _autoDisplayPosition = true;
        protected enUnitSystem _dispUnitSystem;
        protected DistanceInfo[] _ptDistances;      // per-point distance; null entry = container default

        protected string _fontFamily;
        protected FontStyle _fontStyle;
        protected float _fontImageSize;

        #endregion Data

        #region Properties

        public virtual enUnitSystem DisplayUnitSystem
        {
            get { return _dispUnitSystem; }
            set { _dispUnitSystem = value; }
        }

        /// <summary> The measured value as shown on the image. </summary>
        public virtual string ValueDisplay
        {
            get { return _valDisp; }
        }

        public PointF ValueDispScreen
        {
            get { return _valDispScreen; }
            set { _valDispScreen = value; }
        }

        public PointF? ValueDispImage
        {
            get { return _valDispImage; }
            set { _valDispImage = value; }
        }

        /// <summary> True while the value text follows the points; false once the user dragged it. </summary>
        public bool AutoDisplayPosition
        {
            get { return _autoDisplayPosition; }
            set
            {
                _autoDisplayPosition = value;
                if (_autoDisplayPosition && _ptsScreen != null)
                    AdjustDisplayPosition();
            }
        }

        /// <summary> One entry per point (grown with the points); a null entry uses the container's default distance. </summary>
        public DistanceInfo[] PointDistances
        {
            get
            {
                int n = Math.Max(_numPts, MaxPoints);
                if (_ptDistances == null || _ptDistances.Length < n)
                    Array.Resize(ref _ptDistances, n);
                return _ptDistances;
            }
        }

        public float FontImageSize
        {
            get
            {
                // Not set yet: a fraction of the image height, as for text annotations.
                if (_fontImageSize <= 0)
                {
                    if (this._container != null && this._container.Parent != null && this._container.Parent.ImageSize.Height > 0)
                        _fontImageSize = this._container.Parent.ImageSize.Height * Annotation._preferences.DefaultFontImageHeightFract;
                    else
                        _fontImageSize = 40;
                }
                return _fontImageSize;
            }
            set { _fontImageSize = value; }
        }

        /// <summary> The font the value is drawn with, scaled by the image-to-display factor; null without a container. </summary>
        public Font TextDisplayFont
        {
            get
            {
                if (_container == null || _container.ImageToDisplayFactor == null)
                    return null;
                return new Font(_fontFamily, FontImageSize * _container.ImageToDisplayFactor.Value, _fontStyle, GraphicsUnit.Point);
            }
        }

        /// <summary> The font as the font dialog shows it (same 4/7 ratio as TextAnnotation.AdjustFont). </summary>
        internal Font AdjustFont
        {
            get { return new Font(_fontFamily, 4 * FontImageSize / 7, _fontStyle, GraphicsUnit.Point); }
            set
            {
                _fontFamily = value.FontFamily.Name;
                _fontStyle = value.Style;
                FontImageSize = 7 * value.Size / 4;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary> Works out the measured value from the points and fills _valDisp. </summary>
        public abstract void CalculateValue();

        /// <summary> Automatic value position: the centre of the points. </summary>
        public virtual void AdjustDisplayPosition()
        {
            _valDispImage = null;
            _valDispScreen = AveragePointScreen;
        }

        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();
            _fontFamily = _preferences.DefaultFontFamily;
            _fontStyle = _preferences.DefaultFontStyle;
            _dispUnitSystem = _preferences.SharedSettings.UnitSystem;
        }

        #endregion Methods

        #region Construction, etc.

        protected MeasurementAnnotation() : base()
        {
            InitializeDefaults();
        }

        protected MeasurementAnnotation(Point pt) : base(pt)
        {
            InitializeDefaults();
        }

        protected MeasurementAnnotation(MeasurementAnnotation src) : base((PolylineAnnotation)src)
        {
            _valRaw = src._valRaw;
            _valDisp = src._valDisp;
            _valDispScreen = src._valDispScreen;
            _valDispImage = src._valDispImage;
            _autoDisplayPosition = src._autoDisplayPosition;
            _dispUnitSystem = src._dispUnitSystem;
            _fontFamily = src._fontFamily;
            _fontStyle = src._fontStyle;
            _fontImageSize = src._fontImageSize;
            if (src._ptDistances != null)
            {
                _ptDistances = new DistanceInfo[src._ptDistances.Length];
                for (int i = 0; i < _ptDistances.Length; i++)
                    if (src._ptDistances[i] != null)
                        _ptDistances[i] = new DistanceInfo(src._ptDistances[i]);
            }
        }

        #endregion Construction, etc.

        #region Import / Export

        protected override void CoreToXml(XmlTextWriter xw)
        {
            base.CoreToXml(xw);
            xw.WriteElementString("dispUnitSystem", ((int)_dispUnitSystem).ToString());
            xw.WriteElementString("autoDispPos", _autoDisplayPosition.ToString());
            DrawingTools.PointFNullToXml(_valDispImage, "valDispImage", xw);
            xw.WriteElementString("fontFamily", _fontFamily);
            xw.WriteElementString("fontStyle", ((int)_fontStyle).ToString());
            xw.WriteElementString("fontImageSize", _fontImageSize.ToString(CultureInfo.InvariantCulture));
            // Point distances: "distance;unit;name", empty for the container default.
            DistanceInfo[] dists = PointDistances;
            for (int i = 0; i < _numPts; i++)
            {
                DistanceInfo d = dists[i];
                xw.WriteElementString("ptDist" + i.ToString(), d == null ? string.Empty :
                    d.Distance.ToString("R", CultureInfo.InvariantCulture) + ";" + ((int)d.DistanceUnit).ToString() + ";" + d.LocationName);
            }
        }

        protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
            base.CoreFromXml(xr, ci);
            _dispUnitSystem = (enUnitSystem)int.Parse(xr.ReadElementString("dispUnitSystem"));
            _autoDisplayPosition = bool.Parse(xr.ReadElementString("autoDispPos"));
            _valDispImage = DrawingTools.PointFNullFromXml("valDispImage", xr, ci);
            _fontFamily = xr.ReadElementString("fontFamily");
            _fontStyle = (FontStyle)int.Parse(xr.ReadElementString("fontStyle"));
            _fontImageSize = float.Parse(xr.ReadElementString("fontImageSize"), CultureInfo.InvariantCulture);
            _ptDistances = new DistanceInfo[Math.Max(_numPts, MaxPoints)];
            for (int i = 0; i < _numPts; i++)
            {
                string s = xr.ReadElementString("ptDist" + i.ToString());
                if (s.Length == 0)
                    continue;
                string[] f = s.Split(new char[] { ';' }, 3);
                _ptDistances[i] = new DistanceInfo(f[2], double.Parse(f[0], CultureInfo.InvariantCulture), (enDistanceUnits)int.Parse(f[1]));
            }
        }

        #endregion Import / Export
    }
}
