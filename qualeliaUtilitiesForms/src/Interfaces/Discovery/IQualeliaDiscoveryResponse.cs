using System.Net;

namespace qualelia.Utilities.Interfaces.Discovery
{
    /// <summary>
    /// One server's answer to a discovery request.
    /// </summary>
    public interface IQualeliaDiscoveryResponse
    {
        QualeliaDiscoveryResponseData QualeliaDiscoveryResponseData { get; }

        /// <summary>
        /// The address that the answer came from.
        /// </summary>
        IPAddress IPAddress { get; }

        /// <summary>
        /// Reads a value of the answer, such as MinimumClientVersion; false when it is missing or
        /// not of type T.
        /// </summary>
        bool TryGetValue<T>(string key, out T value);
    }
}
