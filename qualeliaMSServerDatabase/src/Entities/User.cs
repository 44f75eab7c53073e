/*
 * ASP.NET Core Identity user with an int key, adding a domain, SID, display name and a Language
 * that defaults to "auto". Constants fix the built-in admin's name, its Id of 1 and its default
 * email, and give the built-in agent user Id -2.
 */
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace qualelia.MS.Server.Database.Entities
{
    public class User : IdentityUser<int>
    {
        public const string BuiltinAdmin = "admin";
        public const int BuiltinAdminId = 1;

        public const string DefaultAdminEmail = "admin@default.address";

        public const int BuiltinAgentUserId = -2;

        public string? Domain { get; set; }

        public string? Sid { get; set; }

        public string? DisplayName { get; set; }

        public string Language { get; set; } = "auto";

        public virtual ICollection<UserRole>? UserRoles { get; set; }

        public virtual ICollection<UserClaim> Claims { get; } = new List<UserClaim>();
    }
}
