namespace qualelia.Utilities.Discovery
{
    /// <summary>
    /// How the discovery request reaches the servers.
    /// </summary>
    public enum DiscoveryMode
    {
        /// <summary>
        /// One UDP datagram to the broadcast address, or to the address that the setting names.
        /// </summary>
        Broadcast,
    }
}
