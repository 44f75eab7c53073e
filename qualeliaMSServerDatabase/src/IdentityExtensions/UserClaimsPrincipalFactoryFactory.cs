/*
 * Creates the Identity claims principal factory for User and Role from a given user manager and
 * role manager, with IdentityOptions taken from the service provider.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.IdentityExtensions;

namespace qualelia.MS.Server.Database.IdentityExtensions;


public class UserClaimsPrincipalFactoryFactory
{
    #region static methods
    #endregion // static methods

    // Private vars
    #region private vars
    private readonly IServiceProvider services;
    #endregion // private vars

    // Ctor
    #region ctor
    public UserClaimsPrincipalFactoryFactory(IServiceProvider services)
    {
        this.services = services;
    }
    #endregion // ctor

    // Public properties
    #region public properties
    #endregion // public properties

    #region public methods
    public UserClaimsPrincipalFactory<User, Role> CreateUserClaimsPrincipalFactoryManager(
        UserManager userManager, 
        RoleManager roleManager)
    {
        using var scope = services.CreateScope();

        // Because the factory also takes the role type, it uses roleManager to add each user's
        // roles to the principal, and the roles' claims where the store supports them.
        return new UserClaimsPrincipalFactory<User, Role>(userManager, roleManager,
                                                          services.GetService<IOptions<IdentityOptions>>());
    }
    #endregion // public methods
}
