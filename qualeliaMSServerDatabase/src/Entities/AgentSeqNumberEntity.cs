/*
 * Places an agent in a folder with a sequence number; Folder and Agent are NotMapped, so EF
 * ignores those two references.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;

namespace qualelia.MS.Server.Database.Entities
{
    public class AgentSeqNumberEntity
    {
        public int FolderId { get; set; }
        public int AgentId { get; set; }
        public int SequenceNumber { get; set; }
        
        [NotMapped]
        public virtual FolderEntity? Folder { get; set; }
        [NotMapped]
        public virtual AgentEntity? Agent { get; set; }

        /// <summary>
        /// Key for one folder and agent pair, e.g. (3, 7) gives "EntityAgentSeqNumber_3_7".
        /// </summary>
        public static string GetCacheId(int folderId, int agentId)
        {
            return $"EntityAgentSeqNumber_{folderId}_{agentId}";
        }
    }
}
