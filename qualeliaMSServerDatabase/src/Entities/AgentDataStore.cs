namespace qualelia.MS.Server.Database.Entities
{
    /// <summary>
    /// Data belonging to an agent. Can be anything and does not have to be relational.
    /// </summary>
    public class AgentDataStore
    {
        public int AgentId { get; set; }
        public AgentDataStoreType Type { get; set; }
        public string? Data { get; set; }
        /// <summary>
        /// timestamp for data retrieval, not necessarily changes
        /// </summary>
        public DateTime? TimeStamp { get; set; }
    }

    /// <summary>
    /// distinct types of data belonging to one agent.
    /// Example: each agent has one WibuLicenseInfo, one MarxLicenseInfo, etc. 
    /// </summary>
    public enum AgentDataStoreType
    {
        /// <summary>
        /// The members after General take the implicit values 1, 2 and 3 in order, so inserting a
        /// member between them shifts the later values.
        /// </summary>
        General = 0, // place holder
        WibuLicenseInfo,
        MarxLicenseInfo,
        InstalledApplicationInfo,
    }
}
