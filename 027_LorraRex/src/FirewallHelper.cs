/*
 * Reads the Windows Firewall policy through the HNetCfg.FwPolicy2 COM object to find inbound block
 * rules for one program on the private or public profile. CheckAppInboundRules walks every rule,
 * gathers the protocols of the matching ones and returns true when none match; otherwise it
 * returns false with a warning that counts and lists them.
 */
using System;

namespace LorraRex
{
    public class FirewallHelper
    {
        const int NET_FW_RULE_DIR_IN       = 1;
        const int NET_FW_ACTION_BLOCK      = 0;
        const int NET_FW_PROFILE2_PRIVATE  = 2;
        const int NET_FW_PROFILE2_PUBLIC   = 4;
        const int NET_FW_IP_PROTOCOL_TCP   = 6;
        const int NET_FW_IP_PROTOCOL_UDP   = 17;
        const int NET_FW_IP_PROTOCOL_ANY   = 256;

        QUAVIREX_log           _logger;

        public FirewallHelper(QUAVIREX_log logger)
        {
            _logger = logger;
        }


        public bool    CheckAppInboundRules(string exeName, string exePath, out string warning)
        {
            warning = string.Empty;
            int blockingRules = 0;
            string protocols = string.Empty;

            // Linux has no Windows Firewall rule set, so no inbound rule blocks the program.
            if (PlatformHelper.IsLinux())
            {
                return true;
            }

            // The COM object is late bound through dynamic, so each rule property is resolved at
            // run time.
            dynamic firewallPolicy = Activator.CreateInstance(
                                            Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

            foreach (dynamic rule in firewallPolicy.Rules)
            {
                if (string.Compare(rule.Name, exeName, true) == 0 &&
                    string.Compare(rule.ApplicationName, exePath, true) == 0 &&
                    rule.Direction == NET_FW_RULE_DIR_IN &&
                   (rule.Profiles & (NET_FW_PROFILE2_PRIVATE | NET_FW_PROFILE2_PUBLIC)) != 0 &&
                    rule.Action == NET_FW_ACTION_BLOCK)
                {
                    // Matching rules with any other protocol number fall through all three
                    // branches and are neither counted nor listed.
                    if (rule.Protocol == NET_FW_IP_PROTOCOL_TCP)
                    {
                        // The separator goes in only after a first entry, so TCP then UDP build
                        // "TCP, UDP"; repeated protocols appear again.
                        if (protocols.Length > 0) 
                            protocols += ", ";
                        
                        protocols += "TCP";
                        blockingRules++;
                    }
                    else if (rule.Protocol == NET_FW_IP_PROTOCOL_UDP)
                    {
                        if (protocols.Length > 0) 
                            protocols += ", ";

                        protocols += "UDP";
                        blockingRules++;
                    }
                    else if (rule.Protocol == NET_FW_IP_PROTOCOL_ANY)
                    {
                        if (protocols.Length > 0) 
                            protocols += ", ";

                        protocols += "Any";
                        blockingRules++;
                    }
                }
            }

            if (blockingRules == 0)
            {
                return true;
            }

            if (blockingRules == 1)
            {
                warning = "Found inbound firewall rule blocking protocol: ";
            }
            else
            {
                warning = $"Found {blockingRules} inbound firewall rules blocking protocals: ";
            }

            // For two rules the warning ends "TCP, UDP for app.exe" when exeName is app.exe.
            warning += protocols;
            warning += " for " + exeName;
            return false;
        }
    }
}
