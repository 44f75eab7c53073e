/*
 * Holds an IProfiler in nested dictionaries: each section path maps to its named string values,
 * and both are compared without regard to case. Ints and bools are written as their ToString text
 * and parsed back, falling back to the default when the text is missing or does not parse.
 * Sections form a tree only through their "\"-separated paths, so listing children and deleting
 * work by prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Utilities.Interfaces;

namespace qualelia.Utilities.Forms.Test
{
    /// <summary>
    /// The profile a client program would hand in, kept in memory: section paths (case-insensitive,
    /// separated by '\') map to their named values.
    /// </summary>
    internal class MemoryProfiler : IProfiler
    {
        public readonly Dictionary<string, Dictionary<string, string>> Sections = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the next path segment of each section below the given one, once each. For
        /// example, Client\Servers\Analyzer\srv1 and a deeper Client\Servers\Analyzer\srv1\Extra
        /// both give srv1. The section itself is not listed.
        /// </summary>
        public string[] GetKeyNames(string section) =>
            Sections.Keys.Where(k => k.StartsWith(section + "\\", StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Substring(section.Length + 1).Split('\\')[0]).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();

        public string[] GetValueNames(string section) => Sections.TryGetValue(section, out var values) ? values.Keys.ToArray() : new string[0];

        public string ReadProfileString(string section, string name, string defaultValue) =>
            Sections.TryGetValue(section, out var values) && values.TryGetValue(name, out var value) ? value : defaultValue;

        public int ReadProfileInt(string section, string name, int defaultValue) =>
            int.TryParse(ReadProfileString(section, name, null), out var value) ? value : defaultValue;

        /// <summary>
        /// bool.TryParse accepts True or False in any case, so text written by WriteProfileBool
        /// reads back.
        /// </summary>
        public bool ReadProfileBool(string section, string name, bool defaultValue) =>
            bool.TryParse(ReadProfileString(section, name, null), out var value) ? value : defaultValue;

        public void WriteProfileString(string section, string name, string value)
        {
            if (!Sections.TryGetValue(section, out var values))
                Sections[section] = values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            values[name] = value;
        }

        public void WriteProfileInt(string section, string name, int value) => WriteProfileString(section, name, value.ToString());

        public void WriteProfileBool(string section, string name, bool value) => WriteProfileString(section, name, value.ToString());

        public void Delete(string section)
        {
            // Matches the section and everything below it, and the "\" in the prefix keeps srv1
            // from also taking srv10. Keys are copied first because the dictionary cannot change
            // while it is being enumerated.
            foreach (var key in Sections.Keys.Where(k => k.Equals(section, StringComparison.OrdinalIgnoreCase) || k.StartsWith(section + "\\", StringComparison.OrdinalIgnoreCase)).ToList())
                Sections.Remove(key);
        }

        public void DeleteValue(string section, string name)
        {
            if (Sections.TryGetValue(section, out var values))
                values.Remove(name);
        }
    }
}
