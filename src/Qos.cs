using System;
using System.Linq;
using Microsoft.Win32;

namespace PostInstaller
{
    /// <summary>
    /// Writes QoS policies straight into the registry, one subkey under ...\Windows\QoS per policy
    /// name. Each write reopens the key, and every value is stored as a string.
    /// </summary>
    public static class Qos
    {
        // Add an QoS-Policy

        public static void AddPolicy(string Name, string filename, string DSCP, string protocol = "*", string srcAddr = "*" ,
                                        string srcport = "*", string dstAddr = "*", string dstPort = "*",
                                        string throttleRate = "-1")
        {
            // Upper-cased so that "tcp" and "TCP" store the same value.
            string _protocol = protocol.ToUpperInvariant();

            //HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\Policy
            //   Version    =1.0
            //   Application Name =PATH_TO_EXE
            //   Protocol    = UDP or TCP or * 
            //   Local Port   = Port_on_local_PC  (can be range or wildcard ‘*’)
            //   Local IP    = IP_on_local_PC or * 
            //   Local IP Prefix Length = Subnet_on_local_PC or *
            //   Remote Port   = Port_on_remote_IP   (can be range or wildcard ‘*’) 
            //   Remote IP    = Remote_IP or *
            //   Remote IP Prefix Length = Remote Subnet or *
            //   DSCP Value     = value from 0 to 63 (not sure on this one, maybe range or *?)
            //   Throttle Rate   = value in bytes/second or -1  (i.e. -1 is don’t rate limit the traffic)

            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Version", "1.0");
            // A Name that already exists has its values overwritten rather than a second policy
            // being added. A backslash in Name nests the key deeper.
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Application Name", filename);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Protocol", _protocol);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Local Port", srcport);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Local IP", srcAddr);
            // Both prefix lengths are always '*', whatever addresses are passed.
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Local IP Prefix Length", "*");
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Remote Port", dstPort);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Remote IP", dstAddr);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Remote IP Prefix Length", "*");
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "DSCP Value", DSCP);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Name), "Throttle Rate", throttleRate);
        }
    }
}
