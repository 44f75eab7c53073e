using qualelia.MS.Utilities.Internal.Monitoring.Events;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace qualelia.MS.Server.Database.Entities
{
    public class AlarmHistoryEntity
    {
        /// <summary>
        /// This sentinel is stored in AgentId when the alarm is not tied to an agent.
        /// </summary>
        public const int NoAgent = -1;
        [Key]
        public int Id { get; set; }
        public EventCategory Category { get; set; }
        // timestamp for the first event
        public DateTime StartTime { get; set; }
        // timestamp for end of event
        public DateTime EndTime { get; set; }
        public EventRuleNotificationSeverity Severity { get; set; }              
        public string RuleSettingsJson { get; set; } = null!;
        
        public string EventInformationJson { get; set; } = null!;
        // the agent for which this event was issued
        public int AgentId { get; set; }

        /// <summary>
        /// Not mapped, so EF never fills it, and it starts as null despite its non-nullable type.
        /// </summary>
        [NotMapped]
        public AgentEntity Agent { get; set; } = null!;
    }
}
