/*
 * Identity user claim with an int key, adding no members.
 */
using Microsoft.AspNetCore.Identity;
using System.ComponentModel.DataAnnotations.Schema;

namespace qualelia.MS.Server.Database.Entities
{
    public class UserClaim : IdentityUserClaim<int>
    {
    }
}
