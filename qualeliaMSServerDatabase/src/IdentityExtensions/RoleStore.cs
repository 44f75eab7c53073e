/*
 * Specializes the Entity Framework Identity role store for int keys and the project's role, user
 * role and role claim types, and makes the Sid and name lookups return roles with their user links
 * and claims already loaded. Both lookups check cancellation, then disposal, and then run one
 * query through the shared include.
 */
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.IdentityExtensions;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

#pragma warning disable 1998

namespace qualelia.MS.Server.Database.IdentityExtensions
{
    #region class RoleStore
    public class RoleStore : RoleStore<
        Role,                   // TRole
        ValmeDorDbContext,         // TContext
        int,                    // TKey
        UserRole,               // TUserRole
        RoleClaim>              // TRoleClaim
    {
        #region ctor
        public RoleStore(
            ValmeDorDbContext context,
            IdentityErrorDescriber? describer = null) :
            base(context, describer)
        {
        }
        #endregion // ctor

        // Public properties
        #region public properties
        public IQueryable<Role> RolesIncludingUserIdsAndClaims => Roles
            .Include(y => y.UserRoles)
            .Include(y => y.Claims);
        #endregion // public properties

        #region public methods
        #endregion // public methods

        // FindBySidAsync
        #region FindBySidAsync
        public Task<Role?> FindBySidAsync(string sid, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Cancellation is checked before disposal, so a cancelled token throws even on a
            // disposed store; the query also receives the token.
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();

            // Returns null when no role has this Sid; the query applies no ordering, so if several
            // roles match, which one comes back is undefined.
            return RolesIncludingUserIdsAndClaims.FirstOrDefaultAsync(y => y.Sid == sid, cancellationToken);
        }
        #endregion // FindBySidAsync
        // FindByNameAsync
        #region FindByNameAsync
        public override Task<Role?> FindByNameAsync(string normalizedName, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();

            // The override only adds the includes to the base lookup; normalizedName is compared
            // as given, so it must already be normalized.
            return RolesIncludingUserIdsAndClaims.FirstOrDefaultAsync(u => u.NormalizedName == normalizedName, cancellationToken);
        }
        #endregion // FindByNameAsync
    }
    #endregion //class RoleStore
}
