namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The application's state and the requests any part of it makes of the main window: show the
    /// busy spinner, release the recordings that views hold open.
    /// </summary>
    public class AppControl
    {
        public delegate void AppStateChanged(AppState state);
        public delegate void EnableSpinner(bool enabled, string caller);
        public delegate void ReleaseImageFiles();

        public event AppStateChanged AppStateChangedEvent;
        public event EnableSpinner EnableSpinnerEvent;
        public event ReleaseImageFiles ReleaseImageFilesEvent;

        private static readonly AppControl _instance = new AppControl();

        private AppControl()
        {
            CurrentAppState = AppState.CloseProject;
        }

        public static AppControl Instance
        {
            get { return _instance; }
        }

        public AppState CurrentAppState { get; private set; }

        public void NotifyStateChanged(AppState state)
        {
            CurrentAppState = state;
            AppStateChangedEvent?.Invoke(state);
        }

        /// <summary>
        /// caller names the request, so that the spinner stays up until each caller that asked for
        /// it has let it go.
        /// </summary>
        public void NotifyEnableSpinner(bool enabled, string caller)
        {
            EnableSpinnerEvent?.Invoke(enabled, caller);
        }

        public void NotifyReleaseImageFiles()
        {
            ReleaseImageFilesEvent?.Invoke();
        }
    }
}
