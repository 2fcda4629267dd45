using System;
using System.Linq;
using Microsoft.Win32;

namespace PostInstaller
{
    public static class Qos
    {
        // Add an QoS-Policy

        public static void AddPolicy(string Name, string filename, string DSCP, string protocol = "*", string srcAddr = "*" ,
                                        string srcport = "*", string dstAddr = "*", string dstPort = "*",
                                        string trottleRate = "-1")
        {
            string Policy_Name = Name;
            string _protocol = protocol.ToUpperInvariant();
            string Policy_DSCP = DSCP;
            string Policy_AppName = filename;
            string Policy_LocalIP = srcAddr;
            string Policy_LocalPort = srcport;
            string Policy_RemoteIP = dstAddr;
            string Policy_RemotePort = dstPort;
            string Policy_ThrottleRate = trottleRate;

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

            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Version", "1.0");
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Application Name", Policy_AppName);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Protocol", _protocol);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Local Port", Policy_LocalPort);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Local IP", Policy_LocalIP);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Local IP Prefix Length", "*");
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Remote Port", Policy_RemotePort);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Remote IP", Policy_RemoteIP);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Remote IP Prefix Length", "*");
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "DSCP Value", Policy_DSCP);
            registry.Write(Exts.F(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\{0}", Policy_Name), "Throttle Rate", Policy_ThrottleRate);
        }
    }
}
