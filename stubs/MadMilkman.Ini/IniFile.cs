// Stand-in for the MadMilkman.Ini package (not served): only the members the project calls -
// loading an INI stream and reading sections and keys by name.
using System;
using System.Collections.Generic;
using System.IO;

namespace MadMilkman.Ini
{
    public class IniFile
    {
        public IniSectionCollection Sections { get; } = new IniSectionCollection();

        /// <summary>
        /// Reads "[section]" and "key=value" lines; blank lines and lines starting with ';' or
        /// '#' are skipped. Keys before the first section are dropped.
        /// </summary>
        public void Load(Stream stream)
        {
            IniSection section = null;
            using (var reader = new StreamReader(stream, leaveOpen: true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
                    if (line[0] == '[' && line.EndsWith("]"))
                    {
                        section = Sections.Add(line.Substring(1, line.Length - 2).Trim());
                        continue;
                    }
                    var eq = line.IndexOf('=');
                    if (section != null && eq > 0)
                        section.Keys.Add(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                }
            }
        }
    }

    public class IniSection
    {
        public IniKeyCollection Keys { get; } = new IniKeyCollection();
    }

    public class IniKey
    {
        internal IniKey(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    /// <summary>
    /// Sections by name, ignoring case; the indexer gives null for a missing section.
    /// </summary>
    public class IniSectionCollection
    {
        private readonly Dictionary<string, IniSection> _sections = new Dictionary<string, IniSection>(StringComparer.OrdinalIgnoreCase);

        public int Count => _sections.Count;

        public IniSection this[string name] => _sections.TryGetValue(name, out var s) ? s : null;

        internal IniSection Add(string name)
        {
            if (!_sections.TryGetValue(name, out var s)) _sections[name] = s = new IniSection();
            return s;
        }
    }

    /// <summary>
    /// Keys by name, ignoring case; the indexer gives null for a missing key.
    /// </summary>
    public class IniKeyCollection
    {
        private readonly Dictionary<string, IniKey> _keys = new Dictionary<string, IniKey>(StringComparer.OrdinalIgnoreCase);

        public int Count => _keys.Count;

        public bool Contains(string name) => _keys.ContainsKey(name);

        public IniKey this[string name] => _keys.TryGetValue(name, out var k) ? k : null;

        internal void Add(string name, string value)
        {
            _keys[name] = new IniKey(value);
        }
    }
}
