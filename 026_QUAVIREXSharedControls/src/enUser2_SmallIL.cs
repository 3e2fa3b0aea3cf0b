namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Trigger icons of the small image list (ImageProvider.GetImageList(enButtonSize.Small)),
    /// under the names TriggerDataDlg gives them: each is the enImageIndexSmall icon of that
    /// trigger kind (numeric sensor triggers show the external-signal icon, an edge trigger the
    /// speed icon, anything else the manual icon).
    /// </summary>
    public enum enUser2_SmallIL
    {
        TriggerTypeNumeric16 = enImageIndexSmall.Trigger_ExternalSignal,
        TriggerTypeROI16 = enImageIndexSmall.Trigger_ROI,
        TriggerTimer16 = enImageIndexSmall.Trigger_Timer,
        TriggerComplex16 = enImageIndexSmall.Trigger_Complex,
        S_INSP_EDGE_DOWN16 = enImageIndexSmall.Tachometer_Speed_Trigger,
        S_INSP_BTN_CAP_NO_CONTACT_16 = enImageIndexSmall.Trigger_Manual
    }
}
