/*
 * Registers Windows Firewall rules by writing a pipe-delimited rule string as a value under the
 * firewall policy rules key in the local machine registry. The value is named by a new GUID in
 * braces. Callers pick direction and action through the enums, and AddRule turns them into the
 * rule text before handing the write to registry.Write.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace PostInstaller
{
    public static class Firewall
    {
        public enum Action
        {
            Allow, Block, Secure
        }

        public enum Direction
        {
            Inbound, Outbound, Both
        }

        public enum Protocol
        {
            All, ICMPv4, IGMP, TCP = 6, UDP = 17, IPV6 = 41, GRE = 47, ICMPv6 = 58
        }

        public enum Profile
        {
            All, Private, Public, Domain
        }

        public static void AddRule(string name, string app, Direction dir = Direction.Both,
                                    Action action = Action.Allow, Protocol protocol = Protocol.All, Profile profile = Profile.All)
        {
            // Each call makes a new GUID, including the recursive inbound call for Both, so
            // repeated calls with the same name add separate rules rather than replacing one.
            string id = Guid.NewGuid().ToString();
            string _dir = String.Empty;
            string _action = String.Empty;

            // A null or empty name or app writes nothing and returns without any signal.
            if (String.IsNullOrEmpty(name))
                return;

            if (String.IsNullOrEmpty(app))
                return;

            // Any action other than Allow or Block, which here means Secure, falls to the default
            // and is written as Allow.
            switch (action)
            {
                case Action.Allow:
                    _action = "Allow";
                    break;
                case Action.Block:
                    _action = "Block";
                    break;
                default:
                    _action = "Allow";
                    break;
            }

            switch (dir)
            {
                case Direction.Inbound:
                    _dir = "In";
                    break;
                case Direction.Outbound:
                    _dir = "Out";
                    break;
                // Both becomes two rules: the recursive Inbound call writes the In rule under its
                // own GUID, then this call goes on as Out.
                case Direction.Both:
                    AddRule(name, app, Direction.Inbound, action, protocol, profile);
                    _dir = "Out";
                    break;
                default:
                    _dir = "Out";
                    break;
            }

            // Example: name "App", app "C:\a.exe", Block and Inbound give
            // "v2.25|Action=Block|Active=TRUE|Dir=In|App=C:\a.exe|Name=App|".
            string rule = Exts.F("v2.25|Action={0}|Active=TRUE|Dir={1}|App={2}|Name={3}|", _action, _dir, app, name);

            registry.Write(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\FirewallRules", "{" + id + "}", rule);
        }
    }
}
