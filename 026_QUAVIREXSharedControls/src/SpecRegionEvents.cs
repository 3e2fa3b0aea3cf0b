/*
 * Relays spectrum region changes through one shared, lazily created instance. Each of the five
 * Notify methods raises its own event with the same arguments and does nothing when that event has
 * no subscribers. The updated and sync channels carry the same start, end and ROI values but are
 * separate events, so a handler on one never sees calls to the other. Lock and reset carry no
 * data, and the span update carries a single value.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This class provides an event system for communication between the spectrum region panels and the rest of the applicaiton.
    /// </summary>
    public class SpecRegionEvents
    {
        // Singleton setup . . . . . . . . . . . . . . . . . . . . . . . . . . . .
        private static SpecRegionEvents _instance;
        
        // arguments - do not convert to events as the delegates are used externally.
        #region delegates
        public delegate void SpecRegionUpdatedDelegate(double start, double end, Roi roi);
        public delegate void SpecRegionSyncDelegate(double start, double end, Roi roi);
        public delegate void SpecRegionLockDelegate();
        public delegate void SpecRegionResetDelegate();
		public delegate void SpecRegionUpdateSpanDelegate(double span);
        #endregion delegates

        /// <summary>
        /// Every caller gets the same object, so handlers attached anywhere receive notifications
        /// raised from anywhere.
        /// </summary>
        public static SpecRegionEvents Instance
        {
            get { return _instance ?? (_instance = new SpecRegionEvents()); }
        }

        // Event . . . . . . . . . . . . . . . . . . . . . . .
        public event SpecRegionUpdatedDelegate SpecRegionUpdatedEvent;
        public void NotifySpecRegionUpdated(double start, double end, Roi roi)
        {
            if (SpecRegionUpdatedEvent != null) SpecRegionUpdatedEvent(start, end, roi);
        }

        public event SpecRegionSyncDelegate SpecRegionSyncEvent;
        public void NotifySpecRegionSync(double start, double end, Roi roi)
        {
            if (SpecRegionSyncEvent != null) SpecRegionSyncEvent(start, end, roi);
        }

        public event SpecRegionLockDelegate SpecRegionLockEvent;
        public void NotifySpecRegionLock()
        {
            if (SpecRegionLockEvent != null) SpecRegionLockEvent();
        }

        public event SpecRegionResetDelegate SpecRegionResetEvent;
        public void NotifySpecRegionReset()
        {
            if (SpecRegionResetEvent != null) SpecRegionResetEvent();
        }

		public event SpecRegionUpdateSpanDelegate SpecRegionUpdateSpanEvent;
		public void NotifySpecRegionUpdateSpan(double span)
		{
			if (SpecRegionUpdateSpanEvent != null) SpecRegionUpdateSpanEvent(span);
		}
    }
}
