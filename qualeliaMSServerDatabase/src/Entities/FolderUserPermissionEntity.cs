/*
 * Pairs a folder id with a user id and that user's AccessLevel.
 */
namespace qualelia.MS.Server.Database.Entities
{
    public class FolderUserPermissionEntity
    {
        public int FolderId { get; set; }
        public int UserId { get; set; }
        public AccessLevel Access { get; set; }
    }
}
