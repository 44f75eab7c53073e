/*
 * Builds a UserManager bound to a database context the caller supplies. It wraps the context in a
 * new UserStore and takes the options, password hasher, validators, normalizer, error describer
 * and logger from the service provider.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.IdentityExtensions;

namespace qualelia.MS.Server.Database.IdentityExtensions;


public class UserManagerFactory
{
    #region static methods
    #endregion // static methods

    // Private vars
    #region private vars
    private readonly IServiceProvider services;
    #endregion // private vars

    // Ctor
    #region ctor
    public UserManagerFactory(IServiceProvider services) 
        => this.services = services;
    #endregion // ctor

    // Public properties
    #region public properties
    #endregion // public properties

    #region private methods
    #endregion // private methods

    #region public methods
    public UserManager CreateUserManager(ValmeDorDbContext context)
    {
        using var scope = services.CreateScope();

        // The provider itself is passed as the manager's services argument, which the base class
        // uses for later lookups such as token providers; GetService yields null for anything not
        // registered, and that null is passed on.
        return new UserManager(new UserStore(context),
                               services.GetService<IOptions<IdentityOptions>>(),
                               services.GetService<IPasswordHasher<User>>(),
                               services.GetService<IEnumerable<IUserValidator<User>>>(),
                               services.GetService<IEnumerable<IPasswordValidator<User>>>(),
                               services.GetService<ILookupNormalizer>(),
                               services.GetService<IdentityErrorDescriber>(),
                               services,
                               services.GetService<ILogger<UserManager<User>>>()
        );

    }
    #endregion // public methods

}
