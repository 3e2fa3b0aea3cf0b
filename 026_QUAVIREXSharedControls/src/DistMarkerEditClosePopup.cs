namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asked when the distance editor is cancelled with valid changes: Yes keeps them, No restores
    /// the distance markers as they were when the editor opened.
    /// </summary>
    public class DistMarkerEditClosePopup : QuestionPopup
    {
        public DistMarkerEditClosePopup(bool touchUIMode)
            : base("Distances changed", "The distance markers were changed. Keep the changes?", touchUIMode)
        {
        }
    }
}
