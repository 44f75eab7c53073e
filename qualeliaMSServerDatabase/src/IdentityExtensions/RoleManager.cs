/*
 * Extends the Identity role manager with a lookup by Sid and a role query that eager loads user
 * links and claims; both go straight to the concrete RoleStore it holds.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;

using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.IdentityExtensions;

namespace qualelia.MS.Server.Database.IdentityExtensions;


public class RoleManager : RoleManager<Role>
{
    #region static methods
    #endregion // static methods

    // Private vars
    #region private vars
    private readonly RoleStore _store;
    #endregion // private vars

    // Ctor
    #region ctor
    public RoleManager(
        RoleStore store, 
        IEnumerable<IRoleValidator<Role>> roleValidators, 
        ILookupNormalizer keyNormalizer, 
        IdentityErrorDescriber errors, 
        ILogger<RoleManager<Role>> logger) 
        : base(store, roleValidators, keyNormalizer, errors, logger)
    {
        // The concrete RoleStore is kept because the base Store property is typed as the store
        // interface and does not expose these extra members.
        _store = store;
    }
    #endregion // ctor

    // Public properties
    #region public properties
    public IQueryable<Role> RolesIncludingUserIdsAndClaims => _store.RolesIncludingUserIdsAndClaims;
    #endregion // public properties

    #region FindBySidAsync
    public Task<Role?> FindBySidAsync(string sid)
    {
        ThrowIfDisposed();
        // A null sid throws before any query runs; otherwise the value reaches the store
        // unchanged, with no normalizing.
        if (sid == null)
        {
            throw new ArgumentNullException(nameof(sid));
        }

        return _store.FindBySidAsync(sid);
    }
    #endregion // FindBySidAsync
}
