/*
 * Builds a RoleManager bound to a database context the caller supplies, and takes the validators,
 * normalizer, error describer and logger from the service provider given at construction.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.IdentityExtensions;

namespace qualelia.MS.Server.Database.IdentityExtensions;


public class RoleManagerFactory
{
    #region static methods
    #endregion // static methods

    // Private vars
    #region private vars
    private readonly IServiceProvider services;
    #endregion // private vars

    // Ctor
    #region ctor
    public RoleManagerFactory(IServiceProvider services) 
        => this.services = services;
    #endregion // ctor

    // Public properties
    #region public properties
    #endregion // public properties

    #region public methods
    public RoleManager CreateRoleManager(ValmeDorDbContext context)
    {
        using var scope = services.CreateScope();

        // A new RoleStore over the given context makes role reads and writes go through that
        // context; GetService returns null for any service that is not registered, and that null
        // is passed on.
        return new RoleManager(new RoleStore(context),
                               services.GetService<IEnumerable<IRoleValidator<Role>>>(),
                               services.GetService<ILookupNormalizer>(),
                               services.GetService<IdentityErrorDescriber>(),
                               services.GetService<ILogger<RoleManager<Role>>>()
        );
    }
    #endregion // public methods

}
