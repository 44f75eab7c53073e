namespace qualelia.MS.Server.Database.Entities
{
    /// <summary>
    /// access level of a user or role on a folder or agent
    /// </summary>
    public enum AccessLevel
    {
        /// <summary>
        /// Unknown = 0 is what an unset field holds, which is distinct from an explicit None.
        /// </summary>
        Unknown = 0,
        None = 1,
        See = 2,
        Use = 3,
        Change = 4,
    }
}
