namespace qualelia.MS.Server.Database;

/// <summary>
/// A factory to create the dbcontexts.
/// </summary>
public interface IApplicationDbContextFactory
{
    /// <summary>
    /// creates a db context
    /// </summary>
    /// <param name="writable">if true the context is opened for writing</param>
    ValmeDorDbContext CreateDbContext(bool writable);
}
