using System;

namespace PostInstaller
{
    public static class Exts
    {
        /// <summary>
        /// Art des Setups, nach der die stillen Parameter gewählt werden
        /// </summary>
        public enum Installer
        {
            Unknown, WindowsInstaller, Nullsoft, InstallAware, InstallshieldEXE, InstallshieldMSI,
            Innosetup, Innosetup2, Innosetup3, MicrosoftSFX, WinrarSFX, WinZIPSFX
        }

        /// <summary>
        /// Formatiert einen String mit String.Format
        /// </summary>
        /// <param name="format">Format, i.e.: "Kopiere: {0}"</param>
        /// <param name="args">Werte für die Platzhalter</param>
        public static string F(this string format, params object[] args)
        {
            return String.Format(format, args);
        }
    }
}
