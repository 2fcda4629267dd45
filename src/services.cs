using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PostInstaller
{
    public static class Services
    {
        private static string GetDisplayName(string svcName)
        {
            if (svcName == String.Empty) return String.Empty;

            // The name becomes the last segment of the key path under Services. The cast expects
            // the DisplayName value to be a string or null.
            string displayName = (string)registry.Read(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\{0}".F(svcName), "DisplayName");

            return displayName;
        }
        private static string GetDescriptionName(string svcName)
        {
            if (svcName == String.Empty) return String.Empty;

            string description = (string)registry.Read(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\{0}".F(svcName), "Description");
            return description;
        }




        private static string GetImagePath(string svcName)
        {
            if (svcName == String.Empty) return String.Empty;

            // Returns the stored value as it stands, without parsing or unquoting the path.
            string imagePath = (string)registry.Read(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\{0}".F(svcName), "ImagePath");
            return imagePath;
        }

        public static bool HaveService(string service)
        {
            // An empty name gives String.Empty, and so does a missing entry under Mono, whose
            // Registry.GetValue hands back the default where Windows gives null.
            string displayName = GetDisplayName(service);
            if (String.IsNullOrEmpty(displayName))    // Service entry is missing, most definately is not installed
                return false;
            else
                return true;
        }
    }
}
