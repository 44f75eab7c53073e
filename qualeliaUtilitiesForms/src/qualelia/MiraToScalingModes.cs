namespace qualelia
{
    /// <summary>
    /// How an embedded image is brought to the asked size.
    /// </summary>
    public enum MiraToScalingModes
    {
        /// <summary>
        /// The image is scaled to the asked size.
        /// </summary>
        NearestAvailableSize,
        /// <summary>
        /// The image keeps its own size and is centred on a transparent square of the asked size.
        /// </summary>
        NoScaling,
    }
}
