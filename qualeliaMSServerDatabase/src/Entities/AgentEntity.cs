/*
 * Describes an agent: its display names, how it is reached (LAN or WAN mode, host and port), its
 * password and whether remote actions are allowed. Identity is the numeric Id alone, used for both
 * equality and hashing, and GetCacheId builds a string cache key from that same Id. Four
 * collections link the agent to its folder placements, remote credentials, and user and role
 * permissions.
 */
using System.ComponentModel.DataAnnotations;

namespace qualelia.MS.Server.Database.Entities
{
    public class AgentEntity : IEquatable<AgentEntity>
    {
        public enum ConnectionMode
        {
            LAN,
            WAN
        }

        [Key]
        public int Id { get; set; }
            
        public string Name { get; set; } = null!;

        public string? Alias { get; set; }

        public ConnectionMode Mode { get; set; }

        public string Host { get; set; } = null!;

        public int Port { get; set; }

        public string? AgentId { get; set; }

        public string Password { get; set; } = null!;
            
        public string? Description { get; set; }

        public bool RemoteActionsEnabled { get; set; } = false;
            
        /// <summary>
        /// The hash uses only Id, matching Equals; changing Id while the instance sits in a HashSet
        /// or dictionary makes it unfindable there.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as AgentEntity);
        }

        /// <summary>
        /// Equality is by Id alone: two instances with Id 5 but different Name or Host are equal,
        /// and null is never equal.
        /// </summary>
        public bool Equals(AgentEntity? other)
        {
            if (other == null)
            {
                return false;
            }

            return (Id == other.Id);
        }

        /// <summary>
        /// Static, so it needs no instance; agentId 7 gives "EntityAgent_7".
        /// </summary>
        public static string GetCacheId(int agentId)
        {
            return $"EntityAgent_{agentId}";
        }
            
        /// <summary>
        /// These collections are get-only and start as empty lists, so they are never null.
        /// </summary>
        public virtual IList<AgentSeqNumberEntity> Parents { get; } = new List<AgentSeqNumberEntity>();
            
        public virtual IList<RemoteSystemCredentialEntity> RemoteSystemCredentials { get; } = new List<RemoteSystemCredentialEntity>();

        public virtual IList<AgentUserPermissionEntity> UserPermissions { get; } = new List<AgentUserPermissionEntity>();

        public virtual IList<AgentRolePermissionEntity> RolePermissions { get; } = new List<AgentRolePermissionEntity>();
    }
}
