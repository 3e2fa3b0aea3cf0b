// Stand-in for the DevExpress.XtraCharts data model (Series, SeriesPoint, series views, axes, ranges, diagrams,
// legend, palettes): what a ChartControl draws. Every change to points, views, ranges or titles asks the owning chart
// to repaint.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    public enum ViewType { Bar, Point, Line, Area }
    public enum MarkerKind { Square, Diamond, Triangle, InvertedTriangle, Circle, Plus, Cross, Star, Pentagon, Hexagon }
    public enum PaletteScaleMode { Repeat, Extrapolate }

    /// <summary>Something that belongs to a chart and asks it to repaint when it changes.</summary>
    public abstract class ChartElement
    {
        internal ChartControl Chart { get; set; }
        internal ChartElement OwnerElement { get; set; }

        internal ChartControl FindChart()
        {
            for (ChartElement e = this; e != null; e = e.OwnerElement)
                if (e.Chart != null) return e.Chart;
            return null;
        }

        protected void Changed() { FindChart()?.OnModelChanged(); }
    }

    /// <summary>One point: an argument and its value(s).</summary>
    public class SeriesPoint
    {
        private object _argument;
        private double[] _values;

        public SeriesPoint(object argument, params double[] values)
        {
            _argument = argument;
            _values = values ?? new double[0];
        }

        internal Series Owner { get; set; }

        internal object Argument
        {
            get { return _argument; }
            set { _argument = value; Owner?.PointsChanged(); }
        }

        /// <summary>The argument as a number (a date counts its days; text that is no number counts 0).</summary>
        public double NumericalArgument
        {
            get { return ToDouble(_argument); }
            set { Argument = value; }
        }

        public double[] Values
        {
            get { return _values; }
            set { _values = value ?? new double[0]; Owner?.PointsChanged(); }
        }

        internal double Value { get { return _values.Length > 0 ? _values[0] : double.NaN; } }

        internal static double ToDouble(object o)
        {
            if (o == null || o is DBNull) return double.NaN;
            if (o is DateTime dt) return dt.ToOADate();
            if (o is string s)
            {
                double d;
                return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
            try { return Convert.ToDouble(o, CultureInfo.InvariantCulture); }
            catch (InvalidCastException) { return double.NaN; }
        }
    }

    /// <summary>Points of a series.</summary>
    public class SeriesPointCollection : IEnumerable<SeriesPoint>
    {
        private readonly List<SeriesPoint> _points = new List<SeriesPoint>();
        private readonly Series _owner;

        internal SeriesPointCollection(Series owner) { _owner = owner; }

        public int Count { get { return _points.Count; } }
        public SeriesPoint this[int index] { get { return _points[index]; } }

        public int Add(SeriesPoint point)
        {
            point.Owner = _owner;
            _points.Add(point);
            _owner.PointsChanged();
            return _points.Count - 1;
        }

        public void AddRange(SeriesPoint[] points)
        {
            foreach (SeriesPoint p in points) p.Owner = _owner;
            _points.AddRange(points);
            _owner.PointsChanged();
        }

        public void Clear()
        {
            _points.Clear();
            _owner.PointsChanged();
        }

        public IEnumerator<SeriesPoint> GetEnumerator() { return _points.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _points.GetEnumerator(); }
    }

    /// <summary>How a series is drawn.</summary>
    public abstract class SeriesViewBase : ChartElement, ISupportInitialize
    {
        private Color _color = Color.Empty;

        public Color Color
        {
            get { return _color; }
            set { _color = value; Changed(); }
        }

        public void BeginInit() { }
        public void EndInit() { Changed(); }
    }

    public class MarkerOptions : ChartElement
    {
        private MarkerKind _kind = MarkerKind.Circle;
        private int _size = 8;

        public MarkerKind Kind { get { return _kind; } set { _kind = value; Changed(); } }
        public int Size { get { return _size; } set { _size = value; Changed(); } }
    }

    /// <summary>Points drawn as markers.</summary>
    public class PointSeriesView : SeriesViewBase
    {
        public PointSeriesView()
        {
            PointMarkerOptions = new MarkerOptions { OwnerElement = this };
        }

        public MarkerOptions PointMarkerOptions { get; }
    }

    /// <summary>Points joined by a line (markers hidden).</summary>
    public class LineSeriesView : PointSeriesView
    {
    }

    /// <summary>One bar per point, from zero to its value.</summary>
    public class BarSeriesView : SeriesViewBase
    {
    }

    /// <summary>A line whose area down to zero is filled.</summary>
    public class AreaSeriesView : SeriesViewBase
    {
    }

    /// <summary>Names of the data fields a bound series takes its values from.</summary>
    public class ValueDataMemberCollection : List<string>
    {
        private readonly Series _owner;
        internal ValueDataMemberCollection(Series owner) { _owner = owner; }

        public void AddRange(string[] members) { base.AddRange(members); _owner.PointsChanged(); }
    }

    /// <summary>A named set of points and the view that draws them; points come from Points, or from DataSource when
    /// one is bound (ArgumentDataMember and the first of ValueDataMembers name the fields).</summary>
    public class Series : ChartElement, ISupportInitialize
    {
        private string _name = string.Empty;
        private SeriesViewBase _view;
        private bool _showInLegend = true;
        private object _dataSource;
        private string _argumentMember = string.Empty;

        public Series() : this(string.Empty, ViewType.Bar) { }

        public Series(string name, ViewType viewType)
        {
            _name = name;
            Points = new SeriesPointCollection(this);
            ValueDataMembers = new ValueDataMemberCollection(this);
            View = CreateView(viewType);
        }

        internal static SeriesViewBase CreateView(ViewType viewType)
        {
            switch (viewType)
            {
                case ViewType.Line: return new LineSeriesView();
                case ViewType.Point: return new PointSeriesView();
                case ViewType.Area: return new AreaSeriesView();
                default: return new BarSeriesView();
            }
        }

        public string Name { get { return _name; } set { _name = value; Changed(); } }
        public SeriesPointCollection Points { get; }
        public ValueDataMemberCollection ValueDataMembers { get; }

        public SeriesViewBase View
        {
            get { return _view; }
            set
            {
                _view = value;
                if (_view != null) _view.OwnerElement = this;
                Changed();
            }
        }

        public bool ShowInLegend { get { return _showInLegend; } set { _showInLegend = value; Changed(); } }
        public object DataSource { get { return _dataSource; } set { _dataSource = value; Changed(); } }
        public string ArgumentDataMember { get { return _argumentMember; } set { _argumentMember = value; Changed(); } }

        internal void PointsChanged() { Changed(); }

        /// <summary>The points to draw: from the bound data source when one is set, else Points.</summary>
        internal IList<SeriesPoint> GetDrawPoints()
        {
            if (_dataSource == null || string.IsNullOrEmpty(_argumentMember) || ValueDataMembers.Count == 0)
                return new List<SeriesPoint>(Points);
            var result = new List<SeriesPoint>();
            IList list = ListBindingHelper.GetList(_dataSource) as IList;
            if (list == null) return result;
            foreach (object row in list)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(row);
                PropertyDescriptor arg = props.Find(_argumentMember, true);
                PropertyDescriptor val = props.Find(ValueDataMembers[0], true);
                if (arg == null || val == null) continue;
                result.Add(new SeriesPoint(arg.GetValue(row), SeriesPoint.ToDouble(val.GetValue(row))));
            }
            return result;
        }

        public void BeginInit() { }
        public void EndInit() { Changed(); }
    }

    /// <summary>Series of a chart.</summary>
    public class SeriesCollection : IEnumerable<Series>
    {
        private readonly List<Series> _list = new List<Series>();
        private readonly ChartControl _chart;

        internal SeriesCollection(ChartControl chart) { _chart = chart; }

        public int Count { get { return _list.Count; } }
        public Series this[int index] { get { return _list[index]; } }

        public int Add(Series series)
        {
            series.Chart = _chart;
            _list.Add(series);
            _chart.OnModelChanged();
            return _list.Count - 1;
        }

        public void AddRange(Series[] series) { foreach (Series s in series) { s.Chart = _chart; _list.Add(s); } _chart.OnModelChanged(); }
        public void Clear() { foreach (Series s in _list) s.Chart = null; _list.Clear(); _chart.OnModelChanged(); }

        public IEnumerator<Series> GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
    }

    /// <summary>Limits of an axis range; Auto (the default) takes them from the data.</summary>
    public class Range : ChartElement
    {
        private object _min, _max;
        private bool _auto = true;
        private bool _autoSideMargins = true;
        private double _sideMargins;

        public object MinValue { get { return _min; } set { _min = value; _auto = false; Changed(); } }
        public object MaxValue { get { return _max; } set { _max = value; _auto = false; Changed(); } }
        public bool Auto { get { return _auto; } set { _auto = value; Changed(); } }
        public bool AutoSideMargins { get { return _autoSideMargins; } set { _autoSideMargins = value; Changed(); } }
        public double SideMarginsValue { get { return _sideMargins; } set { _sideMargins = value; _autoSideMargins = false; Changed(); } }

        public void SetMinMaxValues(object minValue, object maxValue)
        {
            _min = minValue;
            _max = maxValue;
            _auto = false;
            Changed();
        }

        /// <summary>Fixed limits, when set and not Auto.</summary>
        internal bool TryGet(out double min, out double max)
        {
            min = SeriesPoint.ToDouble(_min);
            max = SeriesPoint.ToDouble(_max);
            return !_auto && !double.IsNaN(min) && !double.IsNaN(max) && max > min;
        }
    }

    public class AxisTitle : ChartElement
    {
        private string _text = string.Empty;
        private DefaultBoolean _visibility = DefaultBoolean.Default;

        public string Text { get { return _text; } set { _text = value; Changed(); } }
        public DefaultBoolean Visibility { get { return _visibility; } set { _visibility = value; Changed(); } }
    }

    /// <summary>An axis: its title, whole range (all data) and visual range (the part shown).</summary>
    public class Axis : ChartElement
    {
        private DefaultBoolean _visibility = DefaultBoolean.Default;

        internal Axis()
        {
            Title = new AxisTitle { OwnerElement = this };
            WholeRange = new Range { OwnerElement = this };
            VisualRange = new Range { OwnerElement = this };
        }

        public AxisTitle Title { get; }
        public Range WholeRange { get; }
        public Range VisualRange { get; }
        public string VisibleInPanesSerializable { get; set; } = "-1";
        public DefaultBoolean Visibility { get { return _visibility; } set { _visibility = value; Changed(); } }
    }

    public class AxisX : Axis { }
    public class AxisY : Axis { }

    /// <summary>A point of the diagram in data units; empty outside the plot area.</summary>
    public class DiagramCoordinates
    {
        internal DiagramCoordinates(bool empty, double argument)
        {
            IsEmpty = empty;
            NumericalArgument = argument;
        }

        public bool IsEmpty { get; }
        public double NumericalArgument { get; }
    }

    public class Diagram : ChartElement, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { Changed(); }
    }

    public class XYDiagram2D : Diagram
    {
        /// <summary>The data coordinates of a control point, as last drawn.</summary>
        public DiagramCoordinates PointToDiagram(Point p)
        {
            ChartControl chart = FindChart();
            if (chart == null) return new DiagramCoordinates(true, 0);
            return chart.PointToDiagram(p);
        }
    }

    /// <summary>Cartesian diagram with an X (argument) and Y (value) axis.</summary>
    public class XYDiagram : XYDiagram2D
    {
        public XYDiagram()
        {
            AxisX = new AxisX { OwnerElement = this };
            AxisY = new AxisY { OwnerElement = this };
        }

        public AxisX AxisX { get; }
        public AxisY AxisY { get; }
        public bool EnableAxisXScrolling { get; set; }
        public bool EnableAxisXZooming { get; set; }
        public bool EnableAxisYScrolling { get; set; }
        public bool EnableAxisYZooming { get; set; }
    }

    public class Legend : ChartElement
    {
        private DefaultBoolean _visibility = DefaultBoolean.Default;
        private bool _textVisible = true;

        public string Name { get; set; } = "Default Legend";
        public DefaultBoolean Visibility { get { return _visibility; } set { _visibility = value; Changed(); } }
        public bool TextVisible { get { return _textVisible; } set { _textVisible = value; Changed(); } }
    }

    /// <summary>A colour of a palette (the second colour, a gradient's end, is not drawn).</summary>
    public class PaletteEntry
    {
        public PaletteEntry(Color color, Color color2) { Color = color; }
        internal Color Color { get; }
    }

    /// <summary>Named list of colours that series take in turn.</summary>
    public class Palette
    {
        /// <summary>Series take the entries in turn, repeating them (the only scale mode callers use).</summary>
        public Palette(string name, PaletteScaleMode scaleMode, PaletteEntry[] entries)
        {
            Entries = new List<PaletteEntry>(entries ?? new PaletteEntry[0]);
        }

        internal List<PaletteEntry> Entries { get; }
    }

    public class PaletteRepository : Dictionary<string, Palette>
    {
        private readonly ChartControl _chart;
        internal PaletteRepository(ChartControl chart) { _chart = chart; }

        public new void Add(string name, Palette palette) { this[name] = palette; _chart.OnModelChanged(); }
    }

    public class CrosshairOptions
    {
        public bool ShowCrosshairLabels { get; set; } = true;
    }
}
