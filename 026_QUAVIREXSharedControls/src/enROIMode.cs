using System;

namespace QUAVIREX.Shared.Controls
{
    public enum enROIMode
    {
        Single,
        Multiple,
        Click,
        /// <summary>
        /// None is 3 rather than 0, so a field of this type that is never set holds Single, not
        /// None.
        /// </summary>
        None,
        // names that callers use: an alias shares its member's value, the others have their own
        Create = 4,
        DRAW = Draw,
        Draw = 5,
        EDIT = 6,
        Hide = 7,
        MultiROI = Multiple,
        Points = 8,
        ROI = 9,
        Rectangle = 10,
        SpecifyFixedSize = 11,
        eNone = None,
    }
}
