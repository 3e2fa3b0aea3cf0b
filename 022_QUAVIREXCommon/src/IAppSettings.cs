namespace QUAVIREX.Common
{
    /// <summary>
    /// Common type of every application's settings class (AppSettingsShared, AppSettingsStCal,
    /// AppSettingsModal), so that one settings reader/writer can load and save any of them.
    /// Callers use no member through it.
    /// </summary>
    public interface IAppSettings
    {
    }
}
