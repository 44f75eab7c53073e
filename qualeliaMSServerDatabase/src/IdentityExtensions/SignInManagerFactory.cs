/*
 * Builds a SignInManager for a given user manager and role manager, and pairs it with a claims
 * principal factory made from those same managers. The HTTP context accessor, options, logger,
 * scheme provider and user confirmation come from the service provider. Both managers must exist
 * before this call.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.IdentityExtensions;

namespace qualelia.MS.Server.Database.IdentityExtensions;


public class SignInManagerFactory
{
    #region static methods
    #endregion // static methods

    // Private vars
    #region private vars
    private readonly UserClaimsPrincipalFactoryFactory claimsFactoryFactory;
    private readonly IServiceProvider services;
    #endregion // private vars

    // Ctor
    #region ctor
    public SignInManagerFactory(
        UserClaimsPrincipalFactoryFactory claimsFactoryFactory,
        IServiceProvider services)
    {
        this.claimsFactoryFactory = claimsFactoryFactory;
        this.services = services;
    }
    #endregion // ctor

    // Public properties
    #region public properties
    #endregion // public properties

    #region public methods
    public SignInManager<User> CreateSignInManager(UserManager userManager, RoleManager roleManager)
    {
        using var scope = services.CreateScope();

        // The same userManager goes to both the sign-in manager and the claims factory, which
        // keeps user lookups and principal creation on one store; GetService passes null for any
        // service that is not registered.
        return new SignInManager<User>(userManager,
            services.GetService<IHttpContextAccessor>(),
            claimsFactoryFactory.CreateUserClaimsPrincipalFactoryManager(userManager, roleManager),
            services.GetService<IOptions<IdentityOptions>>(),
            services.GetService<ILogger<SignInManager<User>>>(),
            services.GetService<IAuthenticationSchemeProvider>(),
            services.GetService<IUserConfirmation<User>>());
    }
    #endregion // public methods

}
