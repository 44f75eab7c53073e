namespace qualelia.MS.Server.Database.Entities
{
    /// <summary>
    /// severity of a notification issued by an event rule
    /// </summary>
    public enum EventRuleNotificationSeverity
    {
        /// <summary>
        /// None is 0, so a severity that is never set reads as None.
        /// </summary>
        None = 0,
        Info = 1,
        Warning = 2,
        Alarm = 3,
    }
}
