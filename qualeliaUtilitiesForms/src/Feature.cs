namespace qualelia.Utilities
{
    /// <summary>
    /// A feature that a server offers, or that the client checks for, in a given version.
    /// </summary>
    public class Feature
    {
        public string Tag { get; set; }
        public int Version { get; set; }
        public string Text { get; set; }
    }
}
