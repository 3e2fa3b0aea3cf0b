using System.Collections.Generic;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// Gathers the changes made to measurement locations until the project's data is brought up
    /// to date (ModalDisplacement.ProcessChangedMeasurementLocations), and tells the panes when
    /// locations, derived measurements or windows have changed.
    /// </summary>
    public class MeasLocChangeManager
    {
        public delegate void MeasLocChangedDelegate();
        public delegate void DerivedMeasChangedDelegate(List<DerivedMeasurement> listDerivedMeasurements, enMeasLocChangeType changeType);
        public delegate void WindowingChangedDelegate();

        public event MeasLocChangedDelegate MeasLocChangedEvent;
        public event DerivedMeasChangedDelegate DerivedMeasChangedEvent;
        public event WindowingChangedDelegate WindowingChangedEvent;

        private static readonly MeasLocChangeManager _instance = new MeasLocChangeManager();
        private readonly List<MeasLocChange> _changes = new List<MeasLocChange>();

        private MeasLocChangeManager()
        {
        }

        public static MeasLocChangeManager Instance
        {
            get { return _instance; }
        }

        public int ChangeCount
        {
            get { lock (_changes) return _changes.Count; }
        }

        /// <summary>
        /// A copy of the pending changes, one per location.
        /// </summary>
        public List<MeasLocChange> MeasLocChanges
        {
            get { lock (_changes) return new List<MeasLocChange>(_changes); }
        }

        /// <summary>
        /// Records a change; a location that already has one gets the new flags added to it.
        /// </summary>
        public void UpdateChangeList(MeasLocChange change)
        {
            lock (_changes)
            {
                foreach (MeasLocChange existing in _changes)
                {
                    if (existing.MeasLoc.Id == change.MeasLoc.Id)
                    {
                        existing.Change |= change.Change;
                        return;
                    }
                }
                _changes.Add(change);
            }
        }

        public void ClearChangeList()
        {
            lock (_changes) _changes.Clear();
        }

        public void NotifyMeasLocChanged()
        {
            MeasLocChangedEvent?.Invoke();
        }

        public void NotifyDerivedMeasChanged(List<DerivedMeasurement> listDerivedMeasurements, enMeasLocChangeType changeType)
        {
            DerivedMeasChangedEvent?.Invoke(listDerivedMeasurements, changeType);
        }

        public void NotifyWindowingChanged()
        {
            WindowingChangedEvent?.Invoke();
        }
    }
}
