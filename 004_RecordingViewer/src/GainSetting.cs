/*
 * Defines two gain levels, Gain1 and Gain10, as an enum.
 */
namespace RecordingViewer
{
    enum GainSetting
    {
        Gain1,
            Gain10
    }
}
