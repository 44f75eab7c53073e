/*
 * Builds SQLite contexts for one database file and pairs each with a lock that is held for the
 * context's lifetime. Many read-only contexts can share the lock, but a writable context waits for
 * exclusive access.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Nito.AsyncEx;
using System.Data.Common;

namespace qualelia.MS.Server.Database;

public class ApplicationDbContextFactory : IApplicationDbContextFactory
{
    private readonly string _databasePath;
    private readonly AsyncReaderWriterLock _readWriteLock = new();

    public ApplicationDbContextFactory(string databasePath)
    {
        _databasePath = databasePath;
    }

    public ValmeDorDbContext CreateDbContext(bool writable = false)
    {
        var connBuilder = new SqliteConnectionStringBuilder
        {
            DataSource = _databasePath
        };

        var dbContextBuilder = new DbContextOptionsBuilder();

        // Single-query splitting loads related collections through joins in one SQL statement
        // rather than several.
        dbContextBuilder.UseSqlite(connBuilder.ConnectionString, o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SingleQuery));

        // This blocks the calling thread until the lock is granted. The context releases it only
        // when disposed, so an undisposed context keeps writers waiting.
        IDisposable lockResource = writable ? _readWriteLock?.WriterLock() : _readWriteLock?.ReaderLock();
        return new ValmeDorDbContext(dbContextBuilder.Options, lockResource);
    }
}
