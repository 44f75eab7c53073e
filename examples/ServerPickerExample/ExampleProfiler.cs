/*
 * Implements the profile interface over an in-memory dictionary whose keys are section and name
 * joined by a backslash, compared without regard to case. Sections nest through further
 * backslashes in a key, so a section's subsections and values are found by scanning every key for
 * the section's prefix. Integers and booleans are stored as their text and parsed back on read,
 * and the default is returned when a value is absent or does not parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Utilities.Interfaces;

namespace ServerPickerExample
{
    /// <summary>
    /// The example's profile, kept in memory for the run: each value is stored under its full path
    /// "section\name".
    /// </summary>
    internal class ExampleProfiler : IProfiler
    {
        private readonly Dictionary<string, string> values = new(StringComparer.OrdinalIgnoreCase);

        private static string Path(string section, string name) => section + "\\" + name;

        /// <summary>
        /// Yields each key's remainder after the section and its backslash; for section "A" and key
        /// "A\B\c" it yields "B\c".
        /// </summary>
        private IEnumerable<string> Below(string section) =>
            values.Keys.Where(k => k.StartsWith(section + "\\", StringComparison.OrdinalIgnoreCase)).Select(k => k.Substring(section.Length + 1));

        /// <summary>
        /// A remainder that still holds a backslash names a subsection: "B\c" and "B\d" both give
        /// "B", listed once.
        /// </summary>
        public string[] GetKeyNames(string section) =>
            Below(section).Where(rest => rest.Contains('\\')).Select(rest => rest.Split('\\')[0]).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();

        /// <summary>
        /// Only remainders without a backslash are values stored directly in this section.
        /// </summary>
        public string[] GetValueNames(string section) => Below(section).Where(rest => !rest.Contains('\\')).ToArray();

        public string ReadProfileString(string section, string name, string defaultValue) =>
            values.TryGetValue(Path(section, name), out var value) ? value : defaultValue;

        /// <summary>
        /// Reading with a null default means a missing value fails to parse and falls back to
        /// defaultValue, as text like "abc" does.
        /// </summary>
        public int ReadProfileInt(string section, string name, int defaultValue) =>
            int.TryParse(ReadProfileString(section, name, null), out var value) ? value : defaultValue;

        public bool ReadProfileBool(string section, string name, bool defaultValue) =>
            bool.TryParse(ReadProfileString(section, name, null), out var value) ? value : defaultValue;

        public void WriteProfileString(string section, string name, string value) => values[Path(section, name)] = value;

        public void WriteProfileInt(string section, string name, int value) => WriteProfileString(section, name, value.ToString());

        public void WriteProfileBool(string section, string name, bool value) => WriteProfileString(section, name, value.ToString());

        /// <summary>
        /// Removes every value below the section, nested ones included; the keys are copied first
        /// so the dictionary is not changed while Below still enumerates it.
        /// </summary>
        public void Delete(string section)
        {
            foreach (var rest in Below(section).ToList())
                values.Remove(Path(section, rest));
        }

        public void DeleteValue(string section, string name) => values.Remove(Path(section, name));
    }
}
