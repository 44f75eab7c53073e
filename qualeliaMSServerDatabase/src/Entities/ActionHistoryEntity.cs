using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace qualelia.MS.Server.Database.Entities
{
    /// <summary>
    /// An action on an agent that was initiated from the frontend
    /// </summary>
    public class ActionHistoryEntity
    {
        /// <summary>
        /// These sentinels are stored in UserId or AgentId when the action has no user or no agent.
        /// </summary>
        public const int NoUser = -1;
        public const int NoAgent = -1;
        [Key] public int Id { get; set; }

        public ActionHistoryActionType ActionType { get; set; }
        /// <summary>
        /// Serialized state object of action
        /// </summary>
        public string? ActionStateObject { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public int UserId { get; set; }

        /// <summary>
        /// Not mapped, so EF neither loads nor saves it; UserId is the stored link and may hold
        /// NoUser.
        /// </summary>
        [NotMapped]
        public User User { get; set; } = null!;

        public int AgentId { get; set; }

        [NotMapped]
        public AgentEntity Agent { get; set; } = null!;
    }
}
