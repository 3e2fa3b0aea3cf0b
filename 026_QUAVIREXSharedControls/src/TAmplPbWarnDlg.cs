namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Warns, once per session, that transient amplification at a high playback speed shows
    /// fewer processed frames; the live-camera applications get the wording for a live feed.
    /// </summary>
    public class TAmplPbWarnDlg : InfoMessageDlg
    {
        public TAmplPbWarnDlg(bool liveCamera)
            : base("Transient amplification",
                  liveCamera
                  ? "Transient amplification is on. At this playback speed the live display cannot process every frame, so short transient motion may be missed. Lower the playback speed to see every frame amplified."
                  : "Transient amplification is on. At this playback speed not every frame is processed, so short transient motion may be missed. Lower the playback speed to see every frame amplified.")
        {
        }
    }
}
