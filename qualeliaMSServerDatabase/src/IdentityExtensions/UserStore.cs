/*
 * Specializes the Entity Framework Identity user store for int keys and the project's user, role,
 * claim and join types, with the default login and token types. The Sid, name and email lookups
 * all run one query that eager loads each user's role links, those roles with their claims, and
 * the user's own claims, so callers get a fully loaded user or null.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System.Security.Claims;

namespace qualelia.MS.Server.Database.IdentityExtensions;

#region class UserStore
public class UserStore :
    UserStore<
        User,               // TUser
        Role,               // TRole
        ValmeDorDbContext,     // TContext
        int,                // TKey
        UserClaim,          // TUserClaim
        UserRole,           // TUserRole
        IdentityUserLogin<int>,  // TUserLogin
        IdentityUserToken<int>,  // TUserToken
        RoleClaim           // TRoleClaim
    >
{
    // Construtors
    #region constructors

    public UserStore(ValmeDorDbContext context) : base(context)
    {
    }
    #endregion // constructors

    // Public properties
    #region public properties
    public IQueryable<User> UsersIncludingRolesClaims =>
        Users
        .Include(y => (y.UserRoles))
            .ThenInclude(y => y.Role.Claims)
        .Include(y => y.Claims);
    #endregion // public properties


    // FindBySidAsync
    #region FindBySidAsync
    public Task<User?> FindBySidAsync(string sid, CancellationToken cancellationToken = default(CancellationToken))
    {
        // All three lookups check cancellation before disposal, and each query also receives the
        // token.
        cancellationToken.ThrowIfCancellationRequested();
        ThrowIfDisposed();

        // The query applies no ordering, so if several users share a Sid, which one comes back is
        // undefined.
        return UsersIncludingRolesClaims.FirstOrDefaultAsync(y => y.Sid == sid, cancellationToken);
    }
    #endregion // FindBySidAsync
    // FindByNameAsync
    #region FindByNameAsync
    public override Task<User?> FindByNameAsync(string normalizedUserName, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ThrowIfDisposed();

        // These overrides only add the includes to the base lookups; the argument is compared as
        // given, so it must already be normalized.
        return UsersIncludingRolesClaims.FirstOrDefaultAsync(u => u.NormalizedUserName == normalizedUserName, cancellationToken);
    }
    #endregion // FindByNameAsync
    // FindByEmailAsync
    #region FindByEmailAsync
    public override Task<User?> FindByEmailAsync(string normalizedEmail, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ThrowIfDisposed();

        return UsersIncludingRolesClaims.FirstOrDefaultAsync(u => u.NormalizedEmail == normalizedEmail, cancellationToken);
    }

    #endregion // FindByEmailAsync
}
#endregion // class UserStore
