/* Stand-in for DirectSoundEnumerateA/W of Windows' dsound.dll, which NAudio's DirectSoundOut.Devices
 * calls for 004's Modal shaker output list. It reports two simulated playback devices through the
 * callback, as Windows does: the primary sound driver (null GUID, empty module) and one named output
 * (the simulated shaker amplifier), which is the simulated waveOut device of stubs/winmm. */
#include <stdint.h>
#include <wchar.h>

typedef int (*EnumA)(const void *guid, const char *description, const char *module, intptr_t context);
typedef int (*EnumW)(const void *guid, const wchar_t *description, const wchar_t *module, intptr_t context);

static const uint8_t s_outputGuid[16] = { 0x5a, 0x1e, 0x7d, 0x3c, 0x42, 0x9b, 0x4e, 0x11, 0x8f, 0x21, 0x00, 0x0c, 0x29, 0x4d, 0x51, 0x01 };

int DirectSoundEnumerateA(EnumA callback, intptr_t context)
{
    if (callback(NULL, "Primary Sound Driver", "", context))
    {
        callback(s_outputGuid, "Speakers (Simulated Shaker Amplifier)", "{0.0.0.00000000}.{sim-shaker}", context);
    }
    return 0;
}
