/*
 * Pairs a folder id with a role id and that role's AccessLevel.
 */
namespace qualelia.MS.Server.Database.Entities
{
    public class FolderRolePermissionEntity
    {
        public int FolderId { get; set; }
        public int RoleId { get; set; }
        public AccessLevel Access { get; set; }
    }
}
