namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Image-list indices (small buttons, ImageProvider) of the reset button in its two pan modes:
    /// centre the pan-tilt head, or reset the image zoom. The "_disabled" index is the button's
    /// second (hover) image.
    /// </summary>
    public static class CameraCommands
    {
        public const int ptz_centre_reset = (int)enImageIndexSmall.Reset;
        public const int ptz_centre_reset_disabled = (int)enImageIndexSmall.Reset_Hover;
        public const int Reset_ZoomIn_out = (int)enImageIndexSmall.ZoomReset;
        public const int Reset_ZoomIn_out_disabled = (int)enImageIndexSmall.ZoomResetHover;
    }
}
