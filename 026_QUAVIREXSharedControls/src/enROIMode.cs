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
    }
}
