/*
 * Two naming schemes: Number, the zero default, and Letter 1.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enRoiNamingScheme
    {
        Number,
        Letter,
    }
}
