/*
 * Identity user-role join with int keys and navigations to both User and Role.
 */
using Microsoft.AspNetCore.Identity;

namespace qualelia.MS.Server.Database.Entities
{
    public class UserRole : IdentityUserRole<int>
    {
        public virtual User? User { get; set; }
        public virtual Role? Role { get; set; }
    }
}
