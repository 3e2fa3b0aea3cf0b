using System;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
    /// <summary>
    /// What passes between the modal application and the Explorer: requests to open or create a
    /// project (by hierarchy node), and notices that the hierarchy or a project's filtered
    /// recordings changed.
    /// </summary>
    public class CommEvents
    {
        public delegate void OpenModalProjectDelegate(Guid context);
        public delegate void NewModalProjectDelegate(Guid parentContext, InputMode inputMode);
        public delegate void HierarchyChangedDelegate(Guid context);
        public delegate void FilteredRecordingRemovedDelegate();

        public event OpenModalProjectDelegate OpenModalProjectEvent;
        public event NewModalProjectDelegate NewModalProjectEvent;
        public event HierarchyChangedDelegate HierarchyChangedEvent;
        public event FilteredRecordingRemovedDelegate FilteredRecordingRemovedEvent;

        private static readonly CommEvents _instance = new CommEvents();

        private CommEvents()
        {
        }

        public static CommEvents Instance
        {
            get { return _instance; }
        }

        public void NotifyOpenModalProject(Guid context)
        {
            OpenModalProjectEvent?.Invoke(context);
        }

        public void NotifyNewModalProject(Guid parentContext, InputMode inputMode)
        {
            NewModalProjectEvent?.Invoke(parentContext, inputMode);
        }

        public void NotifyHierarchyChanged(Guid context)
        {
            HierarchyChangedEvent?.Invoke(context);
        }

        public void NotifyFilteredRecordingRemoved()
        {
            FilteredRecordingRemovedEvent?.Invoke();
        }
    }
}
