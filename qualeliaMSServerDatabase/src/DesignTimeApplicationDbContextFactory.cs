/*
 * Supplies the EF Core design-time tools with a context on a fixed SQLite file in the machine-wide
 * application data folder, using default query behaviour.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace qualelia.MS.Server.Database;

public class DesignTimeApplicationDbContextFactory : IDesignTimeDbContextFactory<ValmeDorDbContext>
{
    public ValmeDorDbContext CreateDbContext(string[] args)
    {
        // The relative part uses backslash separators, so it forms a valid nested path only on
        // Windows.
        var dbPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "qualelia\\qualeliaManagementStudio\\Server\\db\\msServer.db"
            );

        var connBuilder = new SqliteConnectionStringBuilder
        {
            DataSource = dbPath
        };

        DbContextOptionsBuilder<ValmeDorDbContext> optionsBuilder = new();
        optionsBuilder.UseSqlite(connBuilder.ConnectionString);

        DbContextOptions<ValmeDorDbContext> options = optionsBuilder.Options;

        // No lock resource is passed, so disposing this context releases nothing.
        return new ValmeDorDbContext(
            options,
            null);
    }
}
