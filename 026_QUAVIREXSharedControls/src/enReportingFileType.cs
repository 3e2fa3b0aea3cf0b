/*
 * Two reporting file kinds: Image, the zero default, and Mp4 1.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enReportingFileType
    {
        Image,
        Mp4,
    }
}
