using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using qualelia.MS.Server.Database;
using qualelia.MS.Server.Database.Entities;

namespace qualelia.MS.Server.Test.Database;

/// <summary>
/// Joins the library as a host does: Identity core with roles, what SignInManager takes, and
/// AddDbServices over a new database file whose schema comes from the model.
/// </summary>
internal sealed class DatabaseTestHost : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"msServer-{Guid.NewGuid():N}.db");
    private readonly ServiceProvider _provider;

    public DatabaseTestHost()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddIdentityCore<User>().AddRoles<Role>();
        services.AddHttpContextAccessor();
        services.AddAuthentication();
        services.AddTransient<IUserConfirmation<User>, DefaultUserConfirmation<User>>();
        services.AddDbServices(_path);
        _provider = services.BuildServiceProvider();

        using var db = Factory.CreateDbContext(true);
        db.Database.EnsureCreated();
    }

    public IApplicationDbContextFactory Factory => _provider.GetRequiredService<IApplicationDbContextFactory>();

    public T Get<T>() where T : notnull => _provider.GetRequiredService<T>();

    public void Dispose()
    {
        _provider.Dispose();
        SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }
}
