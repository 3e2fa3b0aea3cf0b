using System;
using Microsoft.Win32;

namespace GigEConfigurator
{
    /// <summary>
    /// Reads the Windows Firewall state from the firewall policy in the registry: enabled when any
    /// profile has EnableFirewall set. Where there is no such policy (not Windows) it reads as off.
    /// </summary>
    internal static class FirewallManager
    {
        private const string m_policyKey = @"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\";
        private static readonly string[] m_profiles = { "DomainProfile", "StandardProfile", "PublicProfile" };

        public static bool IsFirewallEnabled()
        {
            foreach (string profile in m_profiles)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(m_policyKey + profile))
                {
                    if (key != null && Convert.ToInt32(key.GetValue("EnableFirewall", 0)) != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
