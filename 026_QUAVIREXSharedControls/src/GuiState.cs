namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Image indices (small button strip) of the states of a clear/remove button: the normal image
    /// and the greyed one shown while the pointer is over it.
    /// </summary>
    public static class GuiState
    {
        public const int NORMAL_INVERTED = (int)enImageIndexSmall.Remove;
        public const int DISABLED = (int)enImageIndexSmall.Remove_Hover;
    }
}
