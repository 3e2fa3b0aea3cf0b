namespace QUAVIREX.Common.Drawing.Annotations
{
    /// <summary>
    /// Placeholder: callers import QUAVIREX.Common.Drawing and QUAVIREX.Common.Drawing.Annotations
    /// and alias this type's name, but use no member of it.
    /// </summary>
    public class Spline
    {
    }
}
