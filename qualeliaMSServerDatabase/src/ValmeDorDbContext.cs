/*
 * Defines the Identity-based EF Core context with integer keys, custom user, role and user-role
 * types, and sets for the application's own entities. Each instance may carry a lock handle from
 * its factory, which it releases once on disposal. Entity mappings come from configuration classes
 * in this assembly and are applied after Identity's own model setup.
 */
using System.Reflection;
using qualelia.MS.Server.Database.EntityConfigurations;
using qualelia.MS.Server.Database.Entities;

using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace qualelia.MS.Server.Database;

public class ValmeDorDbContext : IdentityDbContext<User, Role, int, IdentityUserClaim<int>,
    UserRole, IdentityUserLogin<int>, IdentityRoleClaim<int>, IdentityUserToken<int>>
{
    /// <summary>
    /// This flag is set under lockDispose, so only the first Dispose call, even across threads,
    /// goes on to release the lock handle.
    /// </summary>
    private bool disposed;
    private readonly object lockDispose;
    /// <summary>
    /// The reader or writer lock handle taken when the factory created this context. It is null for
    /// design-time contexts.
    /// </summary>
    private readonly IDisposable? readWriteLockResource;

    public DbSet<FolderUserPermissionEntity> FolderUserPermission { get; set; } = default!;

    public DbSet<FolderRolePermissionEntity> FolderRolePermission { get; set; } = default!;

    public DbSet<AgentUserPermissionEntity> AgentUserPermission { get; set; } = default!;

    public DbSet<AgentRolePermissionEntity> AgentRolePermission { get; set; } = default!;

    public DbSet<AgentEntity> Agents { get; set; } = default!;

    public DbSet<FolderEntity> Folders { get; set; } = default!;

    public DbSet<AgentDataStore> AgentDataStores { get; set; } = default!;

    public DbSet<ServerConfigItem> ServerConfigurationItems { get; set; } = default!;

    public DbSet<WibuLicenseTicketEntity> WibuLicenseTickets { get; set; } = default!;

    public DbSet<ActionHistoryEntity> ActionHistoryItems { get; set; } = default!;

    public DbSet<RemoteSystemCredentialEntity> RemoteSystemCredentials { get; set; } = default!;

    public DbSet<EventRuleEntity> EventRules { get; set; } = default!;

    public DbSet<AlarmHistoryEntity> AlarmHistoryItems { get; set; } = default!;

    public DbSet<AlarmMailingSnapshotEntity> AlarmMailingSnapShots { get; set; } = default!;

    public DbSet<EmailAccountSettingsEntity> EmailAccountSettings { get; set; } = default!;

    public DbSet<EventRuleEmailSettingsEntity> EventRuleEmailSettings { get; set; } = default!;

    public DbSet<EmailHistoryEntity> EmailHistoryItems { get; set; } = default!;
    
    public DbSet<InstallerDownloadFailureEntity> InstallerDownloadFailures { get; set; } = default!;

    public ValmeDorDbContext(DbContextOptions options, IDisposable? readWriteLockResource) : base(options)
    {
        this.readWriteLockResource = readWriteLockResource;
        lockDispose = new object();
    }

    /// <summary>
    /// A repeated call returns at once, so the lock handle is never released twice.
    /// </summary>
    public override void Dispose()
    {
        lock (lockDispose)
        {
            if (disposed)
                return;

            disposed = true;
        }

        // Errors from the base disposal are swallowed so the finally block always gets to release
        // the lock handle.
        try
        {
            base.Dispose();
        }
        catch
        {
        }
        finally
        {
            readWriteLockResource?.Dispose();
        }
    }

    /// <summary>
    /// This is empty because all provider settings arrive through the options passed to the
    /// constructor.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // This runs first so Identity's mappings exist before this assembly's configurations
        // adjust or extend them.
        base.OnModelCreating(builder);

        // The predicate accepts every type, so every entity type configuration class in this
        // assembly is applied.
        builder.ApplyConfigurationsFromAssembly(GetType().Assembly, _ => true); 
    }
}
