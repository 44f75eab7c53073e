/*
 * Pairs an agent id with a role id and that role's AccessLevel.
 */
namespace qualelia.MS.Server.Database.Entities
{
    public class AgentRolePermissionEntity
    {
        public int AgentId { get; set; }
        public int RoleId { get; set; }
        public AccessLevel Access { get; set; }
    }
}
