/*
 * ASP.NET Core Identity role with an int key, adding a domain, SID, display name and description.
 * The administrators role has the fixed name "Administrators" and Id 1. Claims starts as an empty
 * list.
 */
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;

namespace qualelia.MS.Server.Database.Entities
{
    public class Role : IdentityRole<int>
    {
        public const string AdminRole = "Administrators";
        public const int AdminRoleId = 1;

        public string? Domain { get; set; }
        public string? Sid { get; set; }
        public string? DisplayName { get; set; }
        public string? Description { get; set; }

        public virtual ICollection<UserRole>? UserRoles { get; set; }

        public virtual ICollection<RoleClaim> Claims { get; } = new List<RoleClaim>();
    }
}
