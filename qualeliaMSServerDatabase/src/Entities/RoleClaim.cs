/*
 * Identity role claim with an int key, adding no members.
 */
using Microsoft.AspNetCore.Identity;

namespace qualelia.MS.Server.Database.Entities
{
    public class RoleClaim : IdentityRoleClaim<int>
    {
    }
}
