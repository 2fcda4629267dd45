using System;
using System.IO;

namespace PostInstaller
{
    /// <summary>
    /// Liest Werte aus einer INI-Datei
    /// </summary>
    public class IniFile
    {
        private string path;

        /// <summary>
        /// Construct an new class
        /// </summary>
        /// <param name="path">Pfad der INI-Datei, sie wird bei jedem Lesen neu gelesen</param>
        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Liest einen Wert. Groß- und Kleinschreibung von Sektion und Schlüssel zählen nicht;
        /// fehlen Datei, Sektion oder Schlüssel, ist das Ergebnis String.Empty
        /// </summary>
        /// <param name="section">Sektion, i.e.: INFO</param>
        /// <param name="key">Schlüssel, i.e.: URL</param>
        public string WertLesen(string section, string key)
        {
            if (!File.Exists(path))
                return String.Empty;

            bool inSection = false;

            foreach (string line in File.ReadAllLines(path))
            {
                string trimmed = line.Trim();

                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    inSection = String.Equals(trimmed.Substring(1, trimmed.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                int pos = trimmed.IndexOf('=');

                if (inSection && pos > 0 && String.Equals(trimmed.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return trimmed.Substring(pos + 1).Trim();
            }

            return String.Empty;
        }
    }
}
