/*
 * Describes one folder of the agent repository as a tree node. ParentId links a folder to its
 * parent; Parent and Children are NotMapped, so EF neither loads nor saves them, and the tree
 * exists in memory only when code fills them. Agents holds the folder's agent placements as
 * AgentSeqNumberEntity rows, and the two permission lists hold per-user and per-role access. As
 * with AgentEntity, Id alone drives equality, hashing and the cache key.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace qualelia.MS.Server.Database.Entities
{
    /// <summary>
    /// Represents the subfolder in the agent repository.
    /// </summary>
    public class FolderEntity : IEquatable<FolderEntity>
    {
        /// <summary>
        /// The built-in root folder has this fixed name and Id 1.
        /// </summary>
        public const string BuiltinRootFolder = "*ROOT_FOLDER*";
        public const int BuiltinRootFolderId = 1;

        [Key]
        public int Id { get; set; }

        public int? ParentId { get; set; }
        
        /// <summary>
        /// Kept for convenience, static content
        /// </summary>
        [NotMapped]
        public virtual FolderEntity? Parent { get; set; }

        public int ParentSeqNumber { get; set; }

        public string Name { get; set; } = null!;

        /// <summary>
        /// Get-only and initialized empty, so it is never null even though EF leaves it untouched.
        /// </summary>
        [NotMapped]
        public virtual IList<FolderEntity> Children { get; } = new List<FolderEntity>();

        public virtual IList<AgentSeqNumberEntity> Agents { get; } = new List<AgentSeqNumberEntity>();

        public virtual IList<FolderUserPermissionEntity> UserPermissions { get; } = new List<FolderUserPermissionEntity>();

        public virtual IList<FolderRolePermissionEntity> RolePermissions { get; } = new List<FolderRolePermissionEntity>();

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as FolderEntity);
        }

        /// <summary>
        /// Folders with Id 4 compare equal whatever their Name or parent; null is never equal.
        /// </summary>
        public bool Equals(FolderEntity? other)
        {
            if (other == null)
            {
                return false;
            }

            return (Id == other.Id);
        }

        /// <summary>
        /// folderId 4 gives "EntityFolder_4".
        /// </summary>
        public static string GetCacheId(int folderId)
        {
            return $"EntityFolder_{folderId}";
        }
    }
}
