namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asked when the distance editor is cancelled while an entry is invalid: Yes discards the
    /// changes and closes, No returns to the offending entry.
    /// </summary>
    public class DistMarkerEditDiscardPopup : QuestionPopup
    {
        public DistMarkerEditDiscardPopup(bool touchUIMode)
            : base("Invalid distance", "A distance entry is not valid. Discard the changes and close?", touchUIMode)
        {
        }
    }
}
