using qualelia.MS.Utilities.Internal.Monitoring.Events;
using qualelia.MS.Utilities.Internal.Monitoring.Rules;
using System.ComponentModel.DataAnnotations;
using qualelia.Utilities.Attributes;

namespace qualelia.MS.Server.Database.Entities
{
    
    /// <summary>
    /// Represents an event rule surrogate class. This is a transformed event rule
    /// that can be persisted by EF
    /// </summary>
    [QualeliaMapper(typeof(EventRule))]
    [QualeliaMapperProperty($"{nameof(EventRuleEntity.GetRuleSettings)}()", Target = "RuleSettings")]
    public class EventRuleEntity
    {
        [Key]
        public int Id { get; set; }

        public EventCategory Category { get; set; }

        /// <summary>
        /// Null if rule applies to all agents
        /// </summary>
        public int? AgentId { get; set; }
        
        /// <summary>
        /// Holds settings as JSON text; read them through GetRuleSettings instead of parsing this
        /// directly.
        /// </summary>
        public string? RuleSettingsJson { get; set; }

        /// <summary>
        /// Determines whether Alarm Rule is active
        /// </summary>
        public bool Enabled { get; set; }
        
        /// <summary>
        /// Determines whether a web client shold receive a UI notification
        /// </summary>
        public bool WebNotificationsEnabled { get; set; }
        
        public EventRuleNotificationSeverity NotificationSeverity { get; set; }
        
        
        /// <summary>
        /// Returns null for null, empty or whitespace JSON without calling FromJson. Any other text
        /// is parsed again on every call, because nothing is cached.
        /// </summary>
        public IRuleSettings? GetRuleSettings()
        {
            if (!string.IsNullOrWhiteSpace(RuleSettingsJson))
            {
                return IRuleSettings.FromJson(RuleSettingsJson);
            }

            return null;
        }
    }
}
