/*
 * Holds one line that can be dragged: its start and end points, the region that starts a drag and
 * the cursor to show. The class is marked serializable. The class takes ownership of its region:
 * assigning ActiveRegion disposes the region held before.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace QUAVIREX.Shared.Controls {
    [Serializable]
    public class DragLine {
        protected PointF startPoint;
        protected PointF endPoint;
        protected Region activeRegion;
        protected System.Windows.Forms.Cursor dragCursor;
        public PointF StartPoint {
            get { return startPoint; }
            set { startPoint = value; }
        }
        public PointF EndPoint {
            get { return endPoint; }
            set { endPoint = value; }
        }
        public Region ActiveRegion {
            get { return activeRegion; }
            set {
                // The constructor stores its region without disposing anything; only this setter
                // releases the previous region.
                if (activeRegion != null) activeRegion.Dispose();
                activeRegion = value;
            }
        }
        public System.Windows.Forms.Cursor DragCursor {
            get { return dragCursor; }
            set { dragCursor = value; }
        }
        public DragLine(PointF pt1, PointF pt2, Region rg, System.Windows.Forms.Cursor cur) {
            startPoint = pt1;
            endPoint = pt2;
            activeRegion = rg;
            dragCursor = cur;
        }
    }
}
