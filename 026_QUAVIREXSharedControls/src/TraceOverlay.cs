/*
 * Holds the settings for one trace drawn as an overlay: line visibility, width and colour, point
 * visibility and colour, and the Data object to plot. Each property setter stores its value, and
 * if the overlay is attached to a parent, asks the parent to refresh its active overlays.
 */
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	public class TraceOverlay : ActiveOverlay
    {
        protected bool showLines = true;
        public bool ShowLines
        {
            get { return showLines; }
            set
            {
                showLines = value;
                if (_parent != null) _parent.RefreshActiveOverlays();
            }
        }

        protected int _lineWidth;
        public int LineWidth
        {
            get { return _lineWidth; }
            set
            {
                // A negative width is ignored: the old width stays and no refresh is requested.
                if (value >= 0)
                {
                    _lineWidth = value;
                    if (_parent != null) _parent.RefreshActiveOverlays();
                }
            }
        }

        protected Color lineColor = SystemColors.ControlDark;
        public Color LineColor
        {
            get { return lineColor; }
            set 
            { 
                lineColor = value;
                if (_parent != null) _parent.RefreshActiveOverlays();
            }
        }
            
        protected bool showPoints;
        public bool ShowPoints
        {
            get { return showPoints; }
            set
            {
                showPoints = value;
                if (_parent != null) _parent.RefreshActiveOverlays();
            }
        }

        protected Color pointColor = Color.Black;
        public Color PointColor
        {
            get { return pointColor; }
            set 
            {
                pointColor = value;
                if (_parent != null) _parent.RefreshActiveOverlays();
            }
        }

        protected Data traceData;
        public Data TraceData
        {
            get { return traceData; }
            set
            {
                traceData = value;
                if (_parent != null) _parent.RefreshActiveOverlays();
            }
        }

		/// <summary>
		/// The constructors assign fields directly, so building an overlay never triggers a
		/// refresh.
		/// </summary>
		public TraceOverlay(string id)
        {
            _name = id;
        }

		public TraceOverlay(string id, Data data)
        {
            _name = id;
            traceData = data;
        }

		public TraceOverlay(string id, int iSet, Data data)
        {
            _name = id;
            // _name and _dataSetIndex are not declared here; they come from ActiveOverlay.
            _dataSetIndex = iSet;
            traceData = data;
        }
	}
}
