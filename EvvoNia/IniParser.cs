using System;
using System.Collections.Generic;
using System.IO;

namespace EvvoNia
{
    /// <summary>
    /// Reads a Windows INI file ([Section], key=value, ';' comments). Section and key names match
    /// ignoring case.
    /// </summary>
    public class IniParser
    {
        private Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Throws FileNotFoundException when the file is missing.
        /// </summary>
        public IniParser(string iniPath)
        {
            Dictionary<string, string> section = null;

            foreach (string rawLine in File.ReadAllLines(iniPath))
            {
                string line = rawLine.Trim();

                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sections.Add(name, section);
                    }
                }
                else if (section != null && line.IndexOf('=') > 0)
                {
                    int split = line.IndexOf('=');
                    string key = line.Substring(0, split).Trim();
                    // The first occurrence of a key wins, as GetPrivateProfileString returns it.
                    if (!section.ContainsKey(key))
                    {
                        section.Add(key, line.Substring(split + 1).Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Returns string.Empty when the section or key is absent.
        /// </summary>
        public string GetSetting(string sectionName, string settingName)
        {
            Dictionary<string, string> section;
            string value;

            if (sections.TryGetValue(sectionName, out section) && section.TryGetValue(settingName, out value))
            {
                return value;
            }
            return string.Empty;
        }
    }
}
