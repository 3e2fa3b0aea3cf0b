using System;
using FlyCapture2Managed;
using Microsoft.Win32;

namespace GigEConfigurator
{
    /// <summary>
    /// Keeps, per camera interface, whether camera enumeration is switched off on this system. The
    /// setting lives in the user's registry; no entry means enumeration is on.
    /// </summary>
    internal static class EnumerationController
    {
        private const string m_keyName = @"Software\VALVOBEX\GigE Configurator";

        public static bool IsEnumerationDisabled(InterfaceType interfaceType)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_keyName))
            {
                return key != null && Convert.ToInt32(key.GetValue(ValueName(interfaceType), 0)) != 0;
            }
        }

        public static void SetEnumerationDisabled(InterfaceType interfaceType, bool disabled)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_keyName))
            {
                key.SetValue(ValueName(interfaceType), disabled ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        private static string ValueName(InterfaceType interfaceType)
        {
            return interfaceType + "EnumerationDisabled";
        }
    }
}
