using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace csv2excel
{
    /// <summary>
    /// Reads and writes key=value entries in the [section]s of an .ini file, in Shift_JIS like the
    /// program's log. Section and key names match without regard to case.
    /// </summary>
    public class InifileUtils
    {
        string fileName;
        Encoding enc = Encoding.GetEncoding("Shift_JIS");

        public InifileUtils(string fileName)
        {
            this.fileName = fileName;
        }

        // Returns "" when the file, the section or the key is missing.
        public string getValueString(string section, string key)
        {
            if (!File.Exists(fileName)) return "";
            string[] lines = File.ReadAllLines(fileName, enc);
            int end;
            int i = FindKey(lines, section, key, out end);
            if (i < 0) return "";
            return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        // Writes or replaces key=value in [section], creating the file or section as needed and
        // keeping every other line.
        public void setValue(string section, string key, string value)
        {
            List<string> lines = new List<string>();
            if (File.Exists(fileName)) lines.AddRange(File.ReadAllLines(fileName, enc));
            int end;
            int i = FindKey(lines, section, key, out end);
            if (i >= 0) lines[i] = key + "=" + value;
            else if (end >= 0) lines.Insert(end, key + "=" + value);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            File.WriteAllLines(fileName, lines.ToArray(), enc);
        }

        // Returns the index of the key's line, or -1. end is the index just past the section's last
        // entry, or -1 when the section is missing.
        static int FindKey(IList<string> lines, string section, string key, out int end)
        {
            end = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = String.Equals(line.TrimEnd(']').Substring(1).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection) end = i + 1;
                    continue;
                }
                if (!inSection) continue;
                int eq = line.IndexOf('=');
                if (eq >= 0 && String.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) return i;
                if (line != "") end = i + 1;
            }
            return -1;
        }
    }
}
