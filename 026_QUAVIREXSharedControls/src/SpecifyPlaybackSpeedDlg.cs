namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asks for a playback speed as a whole number (a speed factor, or frames per second for
    /// recordings without a standard rate) within the given limits; OK keeps the dialog open until
    /// the entry lies within those limits.
    /// </summary>
    public class SpecifyPlaybackSpeedDlg : SpecifyAmpFactorDlg
    {
        #region Constructor...
        public SpecifyPlaybackSpeedDlg(bool touchUIMode) : base(touchUIMode, "Specify Playback Speed", "Playback speed")
        {
        }
        #endregion Constructor


        #region PUBLIC_METHODS...
        public void SetPlaybackSpeed(int playbackSpeed, int min, int max)
        {
            SetAmpFactor(playbackSpeed, min, max);
        }

        public int GetPlaybackSpeed()
        {
            return GetAmpFactor();
        }
        #endregion PUBLIC_METHODS
    }
}
