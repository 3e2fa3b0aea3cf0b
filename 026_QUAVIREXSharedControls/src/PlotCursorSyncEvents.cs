/*
 * Provides one shared, process-wide relay for plot cursor notifications, so plots can talk to each
 * other without holding direct references. A caller invokes a Notify method, and that method
 * raises the matching event with the same arguments for every subscriber. When no handler is
 * attached, the call does nothing. There are three channels: cursor updated, cursors cleared for a
 * data type, and cursor sync turned on or off.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This class provides an event system for communication between the plots and the rest of the applicaiton.
    /// </summary>
    public class PlotCursorSyncEvents
    {
        // Singleton setup . . . . . . . . . . . . . . . . . . . . . . . . . . . .
        private static PlotCursorSyncEvents _instance;
        
        // arguments - do not convert to events as the delegates are used externally.
        #region delegates
        public delegate void PlotCursorUpdatedDelegate(object sender, bool isReference, PlotCursorDataType dataType, object dataValue);
        public delegate void PlotCursorsClearDelegate(object sender, PlotCursorDataType dataType);
        public delegate void PlotCursorSyncChangedDelegate(bool syncCursors);
        #endregion delegates

        /// <summary>
        /// Created on first access and reused afterwards, so every caller shares the same event
        /// subscriptions.
        /// </summary>
        public static PlotCursorSyncEvents Instance
        {
            get { return _instance ?? (_instance = new PlotCursorSyncEvents()); }
        }

        // Event . . . . . . . . . . . . . . . . . . . . . . .
        public event PlotCursorUpdatedDelegate PlotCursorUpdated;
        public void NotifyPlotCursorUpdated(object sender, bool isReference, PlotCursorDataType dataType, object dataValue)
        {
            if (PlotCursorUpdated != null)
                PlotCursorUpdated(sender, isReference, dataType, dataValue);
        }

        public event PlotCursorsClearDelegate PlotCursorsClear;
        public void NotifyPlotCursorsClear(object sender, PlotCursorDataType dataType)
        {
            if (PlotCursorsClear != null)
                PlotCursorsClear(sender, dataType);
        }

        public event PlotCursorSyncChangedDelegate PlotCursorSyncChanged;
        public void NotifyPlotCursorSyncChanged(bool syncCursors)
        {
            if (PlotCursorSyncChanged != null)
                PlotCursorSyncChanged(syncCursors);
        }
    }
}
