/*
 * Two application modes: Playback (0, the default) and TrimRecording (1).
 */
namespace QUAVIREX.Common
{
    public enum enApplicationMode
    {
        Playback, TrimRecording
    }
}
