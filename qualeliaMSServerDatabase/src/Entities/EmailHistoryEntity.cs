using qualelia.MS.Utilities.Internal.Monitoring.Events;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace qualelia.MS.Server.Database.Entities
{
    /// <summary>
    /// Represents an email sent related to Event Rules
    /// </summary>
    public class EmailHistoryEntity
    {
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// When the email was sent
        /// </summary>
        public DateTime TimestampSent { get; set; }
        /// <summary>
        /// Which category of the email rule is in fault for the email being sent
        /// </summary>
        public EventCategory Category { get; set; }
        /// <summary>
        /// Contains the relevant rule information for agents in email to be sent
        /// </summary>
        public List<AgentRuleState> AgentRuleStates { get; set; }
        /// <summary>
        /// The account an email was sent from
        /// Account does not have to exist during creation of the entity and is nullable to assist with this OCP compliance approach
        /// Account can be deleted after an email is sent and would cause integrity issues if a pointer reference was implemented against an account
        /// It is the responsibility of the consuming code to manage/maintain the lifetime of this account
        /// </summary>
        public string? Account { get; set; }
        /// <summary>
        /// Who the email was (attemted to) be sent to.
        /// Addresses are not checked on if they are real or not. Assume address is valid if it is input here.
        /// </summary>
        public List<string> Recipients { get; set; }
        /// <summary>
        /// Is true if the email was succesfully sent
        /// </summary>
        public bool EmailSent { get; set; }
    }

    /// <summary>
    /// The unique index allows each agent to appear at most once per email history row. A second
    /// state for the same agent in one email fails on save.
    /// </summary>
    [Index(nameof(EmailHistoryEntityId), nameof(AgentId), IsUnique = true)]
    public class AgentRuleState
    {
        /// <summary>
        /// EF binds constructor parameters to properties by name, so agentId and ruleState are
        /// filled from their columns when rows are loaded.
        /// </summary>
        public AgentRuleState(int agentId, RuleState ruleState)
        {
            AgentId = agentId;
            RuleState = ruleState;
        }
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// By naming convention this is the foreign key to EmailHistoryEntity. EF fills it when
        /// states are saved through AgentRuleStates.
        /// </summary>
        public int EmailHistoryEntityId {  get; set; }
        public int AgentId { get; set; }
        public RuleState RuleState { get; set; }
    }
}
