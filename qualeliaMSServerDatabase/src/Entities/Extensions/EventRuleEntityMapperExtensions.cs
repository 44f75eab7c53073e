using qualelia.MS.Utilities.Internal.Monitoring.Rules;

namespace qualelia.MS.Server.Database.Entities.Extensions
{
    /// <summary>
    /// EventRuleEntityMapperExtensions to map from database entity to event rule
    /// </summary>
    public static class EventRuleEntityMapperExtensions
    {
        /// <summary>
        /// Maps an <see cref="EventRuleEntity"/> to an <see cref="EventRule"/>
        /// </summary>
        /// <param name="source">the source EventRuleEntity</param>
        /// <returns>A mapped IEventRule</returns>
        public static EventRule ToEventRule(this EventRuleEntity source)
        {
            // Copies only Category and RuleSettings; Id, AgentId, Enabled, the notification flags
            // and the severity are not carried over.
            return new EventRule
            {
                Category = source.Category,
                RuleSettings = source.GetRuleSettings(),
            };
        }
        
        /// <summary>
        /// Maps an <see cref="EventRuleEntity"/> to an existing <see cref="EventRule"/>
        /// </summary>
        /// <param name="source">the source EventRuleEntity</param>
        /// <param name="target">the target IEventRule</param>
        /// <returns>The updated target IEventRule</returns>
        public static EventRule ToEventRule(
            this EventRuleEntity source, EventRule target)
        {
            // Overwrites both fields, setting RuleSettings to null when the JSON is blank, and
            // returns the same target instance.
            target.Category = source.Category;
            target.RuleSettings = source.GetRuleSettings();
            return target;
        }
    }
}
