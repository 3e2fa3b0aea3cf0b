namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Asked when the region editor is cancelled after the region changed: Yes keeps the changes,
    /// No reverts the region set to what is stored.
    /// </summary>
    public class RegionEditClosePopup : QuestionPopup
    {
        public RegionEditClosePopup(enRegionSetType regSetType, bool touchUIMode)
            : base("Region changed", "The " + regSetType.ToString() + " region was changed. Keep the changes?", touchUIMode)
        {
        }
    }
}
