namespace qualelia.Utilities
{
    /// <summary>
    /// The programs whose servers are kept and discovered.
    /// </summary>
    public enum qualeliaSoftware
    {
        Analyzer,
        PulseXplorer,
    }
}
