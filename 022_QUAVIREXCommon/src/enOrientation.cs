namespace QUAVIREX.Common
{
    /// <summary>
    /// Values are implicit, so a new member belongs at the end.
    /// </summary>
    public enum enOrientation
    {
        Horizontal,
        Vertical,
        // names that callers use: an alias shares its member's value, the others have their own
        Portrait = 2,
        X = 3,
    }
}
