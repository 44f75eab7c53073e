/*
 * Each factory owns a new directory holding one SQLite file. The constructor applies the EF Core
 * migrations once, so every context from CreateDbContext opens the current schema, and Dispose
 * deletes the directory. The writable flag is ignored: every context opens the same file with the
 * same options.
 */
using qualelia.MS.Server.Database;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace qualelia.MS.Server.Test.Repository;

/// <summary>Creates a migrated SQLite database in a temp directory for repository tests.</summary>
internal sealed class TestDbContextFactory : IApplicationDbContextFactory, IDisposable
{
    private readonly string _directory;

    public TestDbContextFactory()
    {
        _directory = Path.Combine(Path.GetTempPath(), "valmeDor.Server.Test", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_directory);

        using ValmeDorDbContext db = CreateDbContext(true);
        db.Database.Migrate();
    }

    public ValmeDorDbContext CreateDbContext(bool writable)
    {
        // With pooling off, disposing a context closes its connection to the file, which lets the
        // directory delete in Dispose succeed.
        var cs = new SqliteConnectionStringBuilder
        {
            DataSource = Path.Combine(_directory, "msServer.db"),
            Pooling = false
        };

        var optionsBuilder = new DbContextOptionsBuilder();
        optionsBuilder.UseSqlite(cs.ConnectionString, sqliteOptions =>
            sqliteOptions.UseQuerySplittingBehavior(QuerySplittingBehavior.SingleQuery));

        return new ValmeDorDbContext(optionsBuilder.Options, null);
    }

    public void Dispose()
    {
        try
        {
            Directory.Delete(_directory, recursive: true);
        }
        catch
        {
        }
    }
}
