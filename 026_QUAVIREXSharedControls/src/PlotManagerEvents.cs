/*
 * Keeps one shared instance that relays plot-state requests. NotifySetPlotState raises
 * SetPlotStateEvent with the given plot type for all subscribers and does nothing when none are
 * attached. Instance creates the object on first use.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class PlotManagerEvents
    {
        // Singleton setup . . . . . . . . . . . . . . . . . . . . . . . . . . . .
        private static PlotManagerEvents _instance;

        // arguments - do not convert to events as the delegates are used externally.
        #region delegates
        public delegate void SetPlotStateDelegate(PlotType plotType);
        #endregion delegates

        public static PlotManagerEvents Instance
        {
            get { return _instance ?? (_instance = new PlotManagerEvents()); }
        }

        // Event . . . . . . . . . . . . . . . . . . . . . . .
        public event SetPlotStateDelegate SetPlotStateEvent;
        public void NotifySetPlotState(PlotType plotType)
        {
            if (SetPlotStateEvent != null)
                SetPlotStateEvent(plotType);
        }
    }
}
