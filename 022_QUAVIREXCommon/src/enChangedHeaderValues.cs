using System;

namespace QUAVIREX.Common
{
    /// <summary>
    /// Bit flags that combine; each new member needs the next power of two, for example 16.
    /// </summary>
    [Flags]
    public enum enChangedHeaderValues
    {
        None = 0,
        FocalLength = 1,
        Distance = 2,
        Speed = 4,
        UserDescription = 8,
        // names that callers use: an alias shares its member's value, the others have their own
        AssetSpeed = Speed,
    }
}
