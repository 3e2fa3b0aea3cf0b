namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Called by a map calculator before (true) and after (false) a long basis calculation, so
    /// that the caller can hide its map overlay while the map is rebuilt.
    /// </summary>
    public delegate void HideMapOverlayDelegate(bool hide);
}
