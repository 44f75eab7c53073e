namespace qualelia.Utilities.Interfaces.Discovery
{
    /// <summary>
    /// Receives the answers of a discovery run, on the discovery's own thread.
    /// </summary>
    public interface IQualeliaDiscoveryResponseHandler
    {
        void QualeliaDiscoveryResponse(IQualeliaDiscoveryResponse response);

        /// <summary>
        /// Called once when the run's time is up.
        /// </summary>
        void QualeliaDiscoveryLocateDone();
    }
}
