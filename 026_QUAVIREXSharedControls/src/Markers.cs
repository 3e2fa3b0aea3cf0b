/*
 * Defines plot overlays that keep their own coordinates and drawing settings and ask their parent
 * plot to redraw them. ActiveOverlay supplies the shared name, data-set index and parent plot.
 * MarkerOverlay and CrosshairOverlay add coordinates stored as an object array, plus appearance
 * settings. Every coordinate setter and most property setters call the parent's
 * RefreshActiveOverlays when a parent is attached, so changes made before the overlay is placed on
 * a plot are stored without a redraw. MarkerOverlay.AdjustCoordinate is the path for interactive
 * edits: it rewrites one coordinate according to the coordinate type, raises Adjusting and, on
 * release, Adjusted, then refreshes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;



namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Base for both overlay kinds, constructible only by subclasses; Name has no public setter, so
    /// the subclass constructors are what give it a value.
    /// </summary>
    public abstract class ActiveOverlay
    {
        #region public properties
        public String Name
        {
            get { return _name; }
        }

        public int DataSetIndex
        {
            get { return _dataSetIndex; }
            set { _dataSetIndex = value; }
        }

        /// <summary>
        /// The plot that owns the overlay; while it is null, setters store values but no redraw
        /// happens, and assigning it here does not itself trigger a refresh.
        /// </summary>
        public QuavirexPlot Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
        #endregion properties

        #region protected methods
        protected ActiveOverlay()
        {   
        }
        #endregion methods

        #region protected data
        protected String _name = String.Empty;

        /// <summary>
        /// Stays 0 when a constructor without a set index is used.
        /// </summary>
        protected int _dataSetIndex;

        protected QuavirexPlot _parent = null;
         #endregion data
    }

    public class MarkerOverlay : ActiveOverlay
    {
        #region public enumerations
        /// <summary>
        /// Selects how AdjustCoordinate interprets _coord; only Absolute, Periodic, Differential
        /// and Mirror have cases there, so General and LogicalUnits reach its default branch and
        /// throw.
        /// </summary>
        public enum CoordinateType
        {
            Absolute,
            Periodic,
            Differential,
            Mirror,
            // names that callers use: an alias shares its member's value, the others have their own
            General = 4,
            LogicalUnits = 5,
        }

        public enum LabelType
        {
            None,
            Tip,
            Center,
            // names that callers use: an alias shares its member's value, the others have their own
            Number = 3,
            Right = 4,
        }
        #endregion enumerations

        #region public events
        /// <summary>
        /// Adjusting fires on every AdjustCoordinate call; Adjusted fires only when the call passes
        /// bReleasing, and always after Adjusting.
        /// </summary>
        public delegate void AdjustingDelegate(object oSender);

        public event AdjustingDelegate Adjusting;

        public delegate void AdjustedDelegate(object oSender);

        public event AdjustedDelegate Adjusted;
        #endregion events

        #region public methods

        /// <summary>
        /// Stores the caller's array itself, not a copy, so later writes to that array alter the
        /// marker without a redraw; the coordinate type set at construction is kept.
        /// </summary>
        public void SetMarkerCoordinates(object[] oCoord)
        {
            _coord = oCoord;
            if (_parent != null)
            {
                _parent.RefreshActiveOverlays();
            }
        }

        /// <summary>
        /// Boxes each float into a new object array, so the caller's array is not kept; the double
        /// overload does the same with boxed doubles.
        /// </summary>
        public void SetMarkerCoordinates(float[] fCoord)
        {
            object[] oCoord = new object[fCoord.GetLength(0)];
            for (int i = 0; i < fCoord.GetLength(0); i++)
            {
                oCoord[i] = (object)fCoord[i];
            }
            _coord = oCoord;
            if (_parent != null)
            {
                _parent.RefreshActiveOverlays();
            }
        }

        public void SetMarkerCoordinates(double[] fCoord)
        {
            object[] oCoord = new object[fCoord.GetLength(0)];
            for (int i = 0; i < fCoord.GetLength(0); i++)
            {
                oCoord[i] = (object)fCoord[i];
            }
            _coord = oCoord;
            if (_parent != null)
            {
                _parent.RefreshActiveOverlays();
            }
        }

        /// <summary>
        /// Returns the internal array, so writes through oCoord change the marker directly and
        /// bypass both the events and the refresh.
        /// </summary>
        public void GetMarkerCoordinates(out CoordinateType type, out object[] oCoord)
        {
            type = _coordType;
            oCoord = _coord;
        }

        // Adjust track coordinate based on the CoordinateType
        public void AdjustCoordinate(int index, object oVal, bool bReleasing)
        {
            // Negative indexes are rejected for every type; the upper bound is checked per case
            // because Mirror accepts indexes up to twice the coordinate count.
            if (index < 0)
            {
                throw new System.ArgumentException("Invalid coordinate index specified.", "index");
            }

            switch (_coordType)
            {
                // Absolute: each index is its own coordinate and is replaced by oVal as given,
                // keeping its boxed type.
                case MarkerOverlay.CoordinateType.Absolute:
                    if (index >= _coord.GetLength(0))
                    {
                        throw new System.ArgumentException("Invalid coordinate index specified.", "index");
                    }
                    _coord[index] = oVal;
                    break;

                // Differential: element 0 is an absolute position and each later element is an
                // offset from the previous point, so the absolute value oVal is turned into an
                // offset by subtracting the sum of elements 0 to index-1. Example: _coord {10, 5,
                // 3}, index 2, oVal 20 gives tPrev 15 and stores a boxed float 5. Later elements
                // are untouched, so the points after index move by the same amount.
                case MarkerOverlay.CoordinateType.Differential:
                    if (index >= _coord.GetLength(0))
                    {
                        throw new System.ArgumentException("Invalid coordinate index specified.", "index");
                    }
                    if (index == 0)
                    {
                        _coord[index] = oVal;
                    }
                    else
                    {
                        float tPrev = DrawingMath.ToFloat(_coord[0]);
                        for (int i = 1; i < index; i++)
                        {
                            tPrev += DrawingMath.ToFloat(_coord[i]);
                        }
                        _coord[index] = DrawingMath.ToFloat(oVal) - tPrev;
                    }
                    break;

                // Periodic: element 0 is the start and element 1 the period, and index counts
                // repetitions from the start. Index 0 moves the start, shifting every repetition;
                // any other index keeps the start and sets the period so that repetition lands on
                // oVal. Example: start 2, index 4, oVal 10 gives period (10-2)/4 = 2.
                case MarkerOverlay.CoordinateType.Periodic:
                    if (index == 0)
                    {
                        _coord[index] = oVal;
                    }
                    else
                    {
                        float fPeriod = (DrawingMath.ToFloat(oVal) - DrawingMath.ToFloat(_coord[0])) / index;
                        // A negative period is also below 1, so without a parent it becomes +1.
                        if (_parent == null)
                        {
                            // if no axis to base it on, make sure it's at least 1 unit period
                            if (fPeriod < 1)
                            {
                                fPeriod = 1;
                            }
                        }
                        else
                        {
                            // With a parent, the period's magnitude is held to at least 1/50 of
                            // the marker axis range, keeping its sign; a period of exactly 0 has
                            // sign 0 and takes the negative minimum. Example: range 100 gives a
                            // minimum of 2, so 0.5 becomes 2, -0.5 becomes -2 and 0 becomes -2.
                            float fAxisRange = (float)_parent.GetAxis(_plotAxis).Range;
                            if (System.Math.Abs(fPeriod) < fAxisRange / 50.0f)
                            {
                                if (System.Math.Sign(fPeriod) > 0)
                                {
                                    fPeriod = fAxisRange / 50.0f;
                                }
                                else
                                {
                                    fPeriod = -fAxisRange / 50.0f;
                                }
                            }
                        }
                        _coord[1] = fPeriod;
                    }
                    break;

                // Mirror: two handles map to each stored coordinate, so indexes 2k and 2k+1 both
                // write element k, and the bound is twice the array length. Example: index 3
                // writes _coord[1].
                case MarkerOverlay.CoordinateType.Mirror:
                    if (index >= 2 * _coord.GetLength(0))
                    {
                        throw new System.ArgumentException("Invalid coordinate index specified.", "index");
                    }
                    _coord[index / 2] = oVal;
                    break;

                default:
                    throw new System.Exception("Invalid coordinate type for adjustment");
            }

            // Events run after the coordinate is stored and before the refresh, so handlers can
            // read the new value through GetMarkerCoordinates.
            if (Adjusting != null)
            {
                Adjusting(this);
            }

            if (bReleasing && (Adjusted != null))
            {
                Adjusted(this);
            }

            if (_parent != null)
            {
                _parent.RefreshActiveOverlays();
            }
        }
        #endregion methods

        #region public properties
        public PlotAxis Axis
        {
            get { return _plotAxis; }
        }

        public CoordinateType CoordType
        {
            get { return _coordType; }
        }

        public Color MarkerColor
        {
            get { return _colorMarker; }
            set
            {
                _colorMarker = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public int DashLength
        {
            get { return _dashLength; }
            set
            {
                _dashLength = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        /// <summary>
        /// Requests a redraw only when the value changes; assigning the same value again does
        /// nothing.
        /// </summary>
        public bool NoLine
        {
            get { return _noLine; }
            set
            {
                if (_noLine != value)
                {
                    _noLine = value;
                    if (_parent != null)
                    {
                        _parent.RefreshActiveOverlays();
                    }
                }
            }
        }

        /// <summary>
        /// Negative widths are clamped to 0, and unlike most setters no refresh is requested here.
        /// </summary>
        public int LineWidth
        {
            get { return _lineWidth; }
            set
            {
                if (value < 0)
                {
                    _lineWidth = 0;
                }
                else
                {
                    _lineWidth = value;
                }
            }
        }

        /// <summary>
        /// Line width as a float, the form System.Drawing pens take for width.
        /// </summary>
        public float PenWidth
        {
            get { return (float)_lineWidth; }
        }

        public Bitmap Glyph
        {
            get { return _glyph; }
            set
            {
                _glyph = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public PlotCursorFlagType FlagType
        {
            get { return _flagType; }
            set
            {
                _flagType = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        /// <summary>
        /// Values below 6 are ignored and the previous size is kept, yet a refresh is still
        /// requested; because 6 is also the default, the size never drops below it.
        /// </summary>
        public float FlagSize
        {
            get { return _flagSize; }
            set
            {
                if (value >= 6.0f)
                {
                    _flagSize = value;
                }
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public String Label
        {
            get { return _label; }
            set
            {
                _label = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public LabelType LabelStyle
        {
            get { return _labelStyle; }
            set
            {
                _labelStyle = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public Font LabelFont
        {
            get { return _fontLabel; }
            set
            {
                _fontLabel = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public bool LabelFill
        {
            get { return _fillLabel; }
            set
            {
                _fillLabel = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public bool Adjustable
        {
            get { return _canAdjust; }
            set
            {
                _canAdjust = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        /// <summary>
        /// Exposes the live list, not a copy; regions added to it are disposed by
        /// ClearAdjustRegionList.
        /// </summary>
        public List<Region> AdjustRegionList
        {
            get { return _adjustRegionList; }
        }
        #endregion properties

        #region public methods

        /// <summary>
        /// Disposes and removes entries from the front until the list is empty, and removes null
        /// entries without disposal. The list object itself stays in place, so references obtained
        /// from AdjustRegionList remain usable.
        /// </summary>
        public void ClearAdjustRegionList()
        {
            while (_adjustRegionList.Count > 0)
            {
                Region r = _adjustRegionList[0];
                if (r != null)
                {
                    r.Dispose();
                }
                _adjustRegionList.RemoveAt(0);
            }
        }
        
        /// <summary>
        /// The data-set index keeps its default of 0, and the coordinates stay null until a
        /// SetMarkerCoordinates overload is called.
        /// </summary>
        public MarkerOverlay(String id, PlotAxis axis, CoordinateType type)
        {
            _name = id;
            _plotAxis = axis;
            _coordType = type;
        }

        public MarkerOverlay(String id, PlotAxis axis, int iSet, CoordinateType type)
        {
            _name = id;
            _plotAxis = axis;
            _dataSetIndex = iSet;
            _coordType = type;
        }
        #endregion methods

        #region protected data
        protected PlotAxis _plotAxis;

        protected CoordinateType _coordType;

        /// <summary>
        /// Boxed values whose meaning depends on _coordType; null until set.
        /// </summary>
        protected Object[] _coord;

        protected Color _colorMarker = Color.Black;

        protected int _dashLength;

        protected bool _noLine;

        protected int _lineWidth;

        protected Bitmap _glyph;

        protected PlotCursorFlagType _flagType;

        protected float _flagSize = 6.0f;

        protected String _label = String.Empty;

        protected LabelType _labelStyle = LabelType.None;

        protected Font _fontLabel = null;

        protected bool _fillLabel = false;

        protected bool _canAdjust = false;

        protected List<Region> _adjustRegionList = new List<Region>();
        #endregion data
    }


    /// <summary>
    /// Follows the same coordinate storage and refresh pattern as MarkerOverlay, but has no
    /// coordinate type, no adjustment method and no events.
    /// </summary>
    public class CrosshairOverlay : ActiveOverlay
    {
        #region public methods

        /// <summary>
        /// Keeps the caller's array itself, while the float and double overloads box the values
        /// into a new array.
        /// </summary>
        public void SetCrosshairCoordinate(object[] oCoord)
        {
            _coord = oCoord;
            if (_parent != null)
            {
                _parent.RefreshActiveOverlays();
            }
        }

        public void SetCrosshairCoordinate(float[] fCoord)
        {
            object[] oCoord = new object[fCoord.GetLength(0)];
            for (int i = 0; i < fCoord.GetLength(0); i++)
            {
                oCoord[i] = (object)fCoord[i];
            }
            _coord = oCoord;
            if (_parent != null)
            {
                _parent.RefreshActiveOverlays();
            }
        }

        public void SetCrosshairCoordinate(double[] fCoord)
        {
            object[] oCoord = new object[fCoord.GetLength(0)];
            for (int i = 0; i < fCoord.GetLength(0); i++)
            {
                oCoord[i] = (object)fCoord[i];
            }
            _coord = oCoord;
            if (_parent != null)
            {
                _parent.RefreshActiveOverlays();
            }
        }

        public void GetCrosshairCoordinates(out Object[] oCoord)
        {
            oCoord = _coord;
        }
        #endregion methods

        #region public properties

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public PlotCursorFlagType FlagType
        {
            get { return _flagType; }
            set
            {
                _flagType = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        /// <summary>
        /// Same rule as MarkerOverlay.FlagSize: sizes below 6 are ignored, but a refresh still
        /// happens.
        /// </summary>
        public float FlagSize
        {
            get { return _flagSize; }
            set
            {
                if (value >= 6.0f)
                {
                    _flagSize = value;
                }
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        public Color CrosshairColor
        {
            get { return _colorCrosshair; }
            set
            {
                _colorCrosshair = value;
                if (_parent != null)
                {
                    _parent.RefreshActiveOverlays();
                }
            }
        }

        /// <summary>
        /// Like the two line-length setters below, clamps negatives to 0 and requests no refresh.
        /// </summary>
        public int LineWidth
        {
            get { return _lineWidth; }
            set
            {
                if (value < 0)
                {
                    _lineWidth = 0;
                }
                else
                {
                    _lineWidth = value;
                }
            }
        }

        public float PenWidth
        {
            get { return (float)_lineWidth; }
        }

        public int HorizontalLineLength
        {
            get { return _horzLineLength; }
            set
            {
                if (value < 0)
                {
                    _horzLineLength = 0;
                }
                else
                {
                    _horzLineLength = value;
                }
            }
        }

        public int VerticalLineLength
        {
            get { return _vertLineLength; }
            set
            {
                if (value < 0)
                {
                    _vertLineLength = 0;
                }
                else
                {
                    _vertLineLength = value;
                }
            }
        }
        #endregion properties

        #region public methods

        /// <summary>
        /// The data-set index stays 0 and the coordinates stay null until a SetCrosshairCoordinate
        /// overload is called.
        /// </summary>
        public CrosshairOverlay(String id)
        {
            _name = id;
        }

        public CrosshairOverlay(String id, int iSet)
        {
            _name = id;
            _dataSetIndex = iSet;
        }
        #endregion methods

        #region protected data
        /// <summary>
        /// Crosshairs start visible; changing Visible requests a redraw.
        /// </summary>
        protected bool _visible = true;

        protected Object[] _coord;

        protected Color _colorCrosshair = Color.Black;

        protected PlotCursorFlagType _flagType;

        protected float _flagSize = 6.0f;

        protected int _lineWidth;

        protected int _horzLineLength;

        protected int _vertLineLength;
        #endregion data        
    }

}
