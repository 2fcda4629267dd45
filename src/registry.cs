using System;
using System.Linq;
using Microsoft.Win32;

namespace PostInstaller
{
    public static class registry
    {
        /// <summary>
        /// Writes a Value to the Registry
        /// </summary>
        /// <param name="key">Path to where inside the Registry should be written i.e.: SYSTEM\CurrentControlSet\Services\XE_USBMON_SS\Status</param>
        /// <param name="name">Key of 'Key'</param>
        /// <param name="value">Value to be set</param>
        /// <param name="type">Type of value</param>
        public static void Write<T>(string key, string name, T value, RegistryValueKind type = RegistryValueKind.String)
        {
            // An empty key or name writes nothing, so a key's default value cannot be set here.
            // The key must begin with a root name such as HKEY_LOCAL_MACHINE, and missing keys are
            // created.
            if (String.IsNullOrEmpty(key))
                return;

            if (String.IsNullOrEmpty(name))
                return;

            Registry.SetValue(key, name, value, type);
        }

        /// <summary>
        /// Reads a Value from the Registry
        /// </summary>
        /// <param name="key">Path to where inside the Registry should be read :> i.e.: SYSTEM\CurrentControlSet\Services\XE_USBMON_SS\Status</param>
        /// <param name="name">Key of 'key'</param>
        public static object Read(string key, string name)
        {
            if (String.IsNullOrEmpty(key))
                return String.Empty;

            if (String.IsNullOrEmpty(name))
                return String.Empty;

            // A missing value gives the empty string, but a missing key gives null.
            return Registry.GetValue(key, name, String.Empty);
        }
    }
}
