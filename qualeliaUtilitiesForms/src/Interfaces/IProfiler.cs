namespace qualelia.Utilities.Interfaces
{
    /// <summary>
    /// Profile store that the client program hands in: sections are key paths separated by '\',
    /// each holding named values and sub-sections.
    /// </summary>
    public interface IProfiler
    {
        string[] GetKeyNames(string section);
        string[] GetValueNames(string section);
        string ReadProfileString(string section, string name, string defaultValue);
        int ReadProfileInt(string section, string name, int defaultValue);
        bool ReadProfileBool(string section, string name, bool defaultValue);
        void WriteProfileString(string section, string name, string value);
        void WriteProfileInt(string section, string name, int value);
        void WriteProfileBool(string section, string name, bool value);
        /// <summary>
        /// Deletes the section with its values and sub-sections.
        /// </summary>
        void Delete(string section);
        void DeleteValue(string section, string name);
    }
}
