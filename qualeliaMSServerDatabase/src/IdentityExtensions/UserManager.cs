/*
 * Extends the Identity user manager with a lookup by Sid and a user query that eager loads roles,
 * role claims and user claims, both served by the concrete UserStore it holds. The constructor
 * passes every dependency to the base class unchanged.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using qualelia.MS.Server.Database.Entities;
using System.Security.Claims;

namespace qualelia.MS.Server.Database.IdentityExtensions;


public class UserManager : UserManager<User>
{
    #region static methods
    #endregion // static methods

    // Private vars
    #region private vars
    private readonly UserStore _store;
    #endregion // private vars

    // Ctor
    #region ctor
    public UserManager(
        UserStore store, 
        IOptions<IdentityOptions> optionsAccessor, 
        IPasswordHasher<User> passwordHasher, 
        IEnumerable<IUserValidator<User>> userValidators, 
        IEnumerable<IPasswordValidator<User>> passwordValidators, 
        ILookupNormalizer keyNormalizer, 
        IdentityErrorDescriber errors, 
        IServiceProvider services, 
        ILogger<UserManager<User>> logger)
        : base(store, optionsAccessor, passwordHasher, userValidators, passwordValidators, keyNormalizer, errors, services, logger)
    {
        // The concrete UserStore is kept because the base Store property is typed as the store
        // interface and lacks these extra members.
        _store = store;
    }
    #endregion // ctor

    // Public properties
    #region public properties
    public IQueryable<User> UsersIncludingRolesClaims => _store.UsersIncludingRolesClaims;
    #endregion // public properties

    #region public methods
    #endregion // public methods

    #region FindBySidAsync
    public Task<User?> FindBySidAsync(string sid)
    {
        ThrowIfDisposed();
        // Disposal is checked first and a null sid then throws; otherwise the store returns the
        // matching user, or null.
        if (sid == null)
        {
            throw new ArgumentNullException(nameof(sid));
        }

        return _store.FindBySidAsync(sid);
    }
    #endregion // FindBySidAsync
}
