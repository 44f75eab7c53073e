/*
 * Registers the database services as singletons, so every consumer shares one context factory and
 * therefore one read/write lock for the database path.
 */
using qualelia.MS.Server.Database.IdentityExtensions;
using Microsoft.Extensions.DependencyInjection;

namespace qualelia.MS.Server.Database;

public static class ServiceExtensions
{
    public static void AddDbServices(this IServiceCollection services, string databasePath)
    {
        // A factory lambda is needed because the constructor takes a plain string that the
        // container cannot resolve.
        services.AddSingleton<IApplicationDbContextFactory, ApplicationDbContextFactory>(_ => new ApplicationDbContextFactory(databasePath));
        services.AddSingleton<UserManagerFactory>();
        services.AddSingleton<RoleManagerFactory>();
        services.AddSingleton<UserClaimsPrincipalFactoryFactory>();
        services.AddSingleton<SignInManagerFactory>();
    }
}
