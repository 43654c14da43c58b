/*
 * Reads and rewrites small ini files line by line in the system default encoding, comparing
 * section and key names case-insensitively and rereading the whole file on every call. Read and
 * Write share getSectionName and isKeyLine, so both see the same boundaries: a line is a key line
 * only after a header of the wanted section, and lines before the first header belong to no
 * section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MLLoginForPC
{
    /// <summary>
    /// 讀寫 ini 文件：[section] 與 key=value
    /// </summary>
    internal static class INITool
    {
        /// <summary>
        /// Returns the trimmed text after the first '=' of the first matching key, searching every
        /// block of that section in file order; a missing file or key gives def.
        /// </summary>
        public static string Read(string section, string key, string def, string path)
        {
            if (!File.Exists(path))
            {
                return def;
            }
            string current = null;
            foreach (string line in File.ReadAllLines(path, Encoding.Default))
            {
                string sectionName = getSectionName(line);
                if (sectionName != null)
                {
                    current = sectionName;
                }
                else if (isKeyLine(line, current, section, key))
                {
                    return line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            return def;
        }

        //寫入成功返回 1，失敗返回 0
        public static int Write(string section, string key, string value, string path)
        {
            try
            {
                // A missing file starts as an empty list, so the first Write creates the file.
                List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.Default)) : new List<string>();
                string current = null;
                int sectionEnd = -1;
                int keyLine = -1;
                // Scans until the key is found, tracking the open section and, in sectionEnd, the
                // index just after the last non-blank line of the wanted section, header included.
                // E.g. ["[A]","x=1","","[B]"] writing A/y gives sectionEnd 2, so y=2 lands before
                // the blank line separating the sections.
                for (int i = 0; i < lines.Count && keyLine < 0; i++)
                {
                    string sectionName = getSectionName(lines[i]);
                    if (sectionName != null)
                    {
                        current = sectionName;
                    }
                    else if (isKeyLine(lines[i], current, section, key))
                    {
                        keyLine = i;
                    }
                    if (isSection(current, section) && lines[i].Trim().Length > 0)
                    {
                        sectionEnd = i + 1;
                    }
                }
                if (keyLine >= 0)
                {
                    // The old line is replaced whole, so its spacing and key casing become exactly
                    // key=value.
                    lines[keyLine] = key + "=" + value;
                }
                else
                {
                    // With no such section, the header is appended at the end of the file and the
                    // key right after it.
                    if (sectionEnd < 0)
                    {
                        lines.Add("[" + section + "]");
                        sectionEnd = lines.Count;
                    }
                    lines.Insert(sectionEnd, key + "=" + value);
                }
                File.WriteAllLines(path, lines, Encoding.Default);
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return 0;
            }
        }

        public static List<string> ReadAllSections(string path)
        {
            List<string> sections = new List<string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.Default))
                {
                    string sectionName = getSectionName(line);
                    if (sectionName != null)
                    {
                        sections.Add(sectionName);
                    }
                }
            }
            return sections;
        }

        /// <summary>
        /// E.g. "[ CONFIG ]" gives "CONFIG"; any line not wrapped in brackets gives null.
        /// </summary>
        private static string getSectionName(string line)
        {
            string trimmed = line.Trim();
            if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
            {
                return trimmed.Substring(1, trimmed.Length - 2).Trim();
            }
            return null;
        }

        private static bool isSection(string current, string section)
        {
            return current != null && current.Equals(section, StringComparison.OrdinalIgnoreCase);
        }

        private static bool isKeyLine(string line, string current, string section, string key)
        {
            // index > 0 rejects lines with no '=' and lines whose key before it is empty.
            int index = line.IndexOf('=');
            return isSection(current, section) && index > 0 && line.Substring(0, index).Trim().Equals(key, StringComparison.OrdinalIgnoreCase);
        }
    }
}
