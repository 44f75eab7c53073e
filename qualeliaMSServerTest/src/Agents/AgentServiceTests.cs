/*
 * Tests the agent management service against a fresh SQLite database in a local folder, which the
 * constructor rebuilds for each test and Dispose deletes. The constructor migrates the schema,
 * seeds one user, builds the service with a no-op backup mock and adds the root folder. Each
 * scenario flattens a folder tree with the helpers, reads the current configuration and passes
 * both to UpdateConfiguration. Valid cases then re-read the stored tree and compare it with the
 * submitted one; invalid cases expect a BadRequestException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using qualelia.MS.Server.Agents;
using qualelia.MS.Server.Configuration.Settings;
using qualelia.MS.Server.Database;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Interfaces.Server;
using qualelia.MS.Server.Models.Agents;
using qualelia.MS.Server.Test.Utilities;
using qualelia.MS.Utilities.Internal;
using qualelia.MS.Server.Web;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace qualelia.MS.Server.Test.Agents;

public class AgentServiceTests : IDisposable
{
    private const string dbDir = @".\db";
    private const string dbFile = "msServer.db";

    #region PROPERTIES

    private AgentManagementService AgentService { get; set; }

    #endregion

    public AgentServiceTests()
    {
        // Deleting any leftover folder first means data from an earlier or aborted run cannot leak
        // into this test.
        if (Directory.Exists(dbDir))
        {
            Directory.Delete(dbDir, true);
        }
        Directory.CreateDirectory(dbDir);
        var dbFactory = new MsDbContextFactory(dbDir, dbFile);
        using (var db = dbFactory.CreateDbContext(true))
        {
            db.Database.Migrate();

            // User 1 is seeded before the service is built, so the service starts against a
            // database that already holds it.
            db.Users.Add(new User() { Id = 1, UserName = "admin" });
            db.SaveChanges();
        }

        AgentService = new AgentManagementService(dbFactory, MockupConfigurationFactory.CreateConfiguration(), new ServerBackupServiceMock(), new SecretProtector(Path.Combine(dbDir, "Security")));
        // Every test starts with the root folder already present; HasRootFolder checks exactly
        // this.
        AgentService.AddRootFolder();
    }

    #region IDISPOSABLE METHODS

    public void Dispose()
    {
        Directory.Delete(dbDir, true);
    }
    #endregion


    [Fact]
    public void HasRootFolder()
    {
        Assert.True(AgentService.RootFolderExists());
    }


    /// <summary>
    /// Walks the tree depth first and replaces each folder and agent id found as a key in the maps.
    /// Ids that are not keys stay unchanged, so empty maps leave the tree as it was. Example: with
    /// newFolderIds {-1: 5}, a child folder with id -1 becomes 5.
    /// </summary>
    private static void UpdateIds(Folder folder, Dictionary<int, int> newFolderIds, Dictionary<int, int> newAgentIds)
    {
        if (newFolderIds.TryGetValue(folder.Id, out var newId))
        {
            folder.Id = newId;
        }

        foreach(var child in folder.Children)
        {
            UpdateIds(child, newFolderIds, newAgentIds);
        }

        foreach(var agent in folder.Agents)
        {
            if (newAgentIds.TryGetValue(agent.Id, out var newAid))
            {
                agent.Id = newAid;
            }
        }
    }

    #region TheoryData
    /// <summary>
    /// Each row holds one Folder, which xUnit passes as the single argument of
    /// CanApplyNewConfiguration.
    /// </summary>
    public static IEnumerable<object[]> GetConfigurations()
    {
        yield return new object[] { AgentConfigurationHelpers.CreateConfiguration2() };
        yield return new object[] { AgentConfigurationHelpers.CreateConfiguration3() };
        yield return new object[] { AgentConfigurationHelpers.CreateConfiguration4() };
    }

    #endregion

    /// <summary>
    /// Applies a tree and checks that it round-trips. The id maps returned by UpdateConfiguration
    /// are written back into the tree before it is compared with the tree read back and rooted at
    /// folder 1. The maps are also returned so that callers can remap later trees.
    /// </summary>
    private (Dictionary<int, int> oldToNewFolderIds, Dictionary<int, int> oldToNewAgentIds) TestApplyingConfiguration(Folder configuration)
    {
        var (folders, agents) = AgentConfigurationHelpers.FlattenConfiguration(configuration);

        var (currFolders, currAgents) = AgentService.GetConfiguration();
        var (oldToNewFolderIds, oldToNewAgentIds) = AgentService.UpdateConfiguration(currFolders, currAgents, folders, agents);
        // Without this remap, the submitted tree would keep its pre-update ids and the equality
        // check against the stored ids would fail.
        UpdateIds(configuration, oldToNewFolderIds, oldToNewAgentIds);

        (currFolders, currAgents) = AgentService.GetConfiguration();
        var rootFolder = currFolders.First(f => f.Id == 1);
        Assert.NotNull(rootFolder);
        AgentConfigurationHelpers.AssertFolderEquality(configuration, rootFolder);
        return (oldToNewFolderIds, oldToNewAgentIds);
    }

    [Theory]
    [MemberData(nameof(GetConfigurations))]
    public void CanApplyNewConfiguration(Folder newConfiguration)
    {
        var initConfiguration = AgentConfigurationHelpers.CreateConfiguration1();
        var (oldToNewFolderIds, oldToNewAgentIds) = TestApplyingConfiguration(initConfiguration);
        // Any references in the second tree to folders or agents of the first one take the ids the
        // service assigned when it stored the first tree.
        UpdateIds(newConfiguration, oldToNewFolderIds, oldToNewAgentIds);
        TestApplyingConfiguration(newConfiguration);
    }

    [Fact]
    public void CannotApplyCorruptConfiguration()
    {
        // Config with invalid new id
        var corruptConfiguration = new Folder { Id = 1, Name = "CorruptName" };
        var (folders, agents) = AgentConfigurationHelpers.FlattenConfiguration(corruptConfiguration);
        var (currFolders, currAgents) = AgentService.GetConfiguration();
        Assert.Throws<BadRequestException>(() => AgentService.UpdateConfiguration(currFolders, currAgents, folders, agents));

        // Config with invalid root folder id
        corruptConfiguration = new Folder { Id = 10, Name = "*ROOT_FOLDER*" };
        (folders, agents) = AgentConfigurationHelpers.FlattenConfiguration(corruptConfiguration);
        Assert.Throws<BadRequestException>(() => AgentService.UpdateConfiguration(currFolders, currAgents, folders, agents));

        // Config with invalid folder cycle (skipping the root folder entirely)
        var rootFolder = new Folder { Id = 1, Name = "*ROOT_FOLDER*" };
        var leafFolder = new Folder { Id = -10, Name = "Aux" };
        leafFolder.Children.Add(rootFolder);
        rootFolder.Parent = leafFolder;
        (folders, agents) = AgentConfigurationHelpers.FlattenConfiguration(leafFolder);
        Assert.Throws<BadRequestException>(() => AgentService.UpdateConfiguration(currFolders, currAgents, folders, agents));
    }

    [Fact]
    public void CannotConfigureAgentWithNullAsHostAddress()
    {
        var cfg = AgentConfigurationHelpers.CreateConfigurationWithHostAddress(null);
        var (folders, agents) = AgentConfigurationHelpers.FlattenConfiguration(cfg);
        var (currFolders, currAgents) = AgentService.GetConfiguration();

        Assert.Throws<BadRequestException>(() => AgentService.UpdateConfiguration(currFolders, currAgents, folders, agents));
    }

    [Fact]
    public void CannotConfigureLocalLanAgentWithForbiddenPort()
    {
        var cfg = AgentConfigurationHelpers.CreateConfigurationLocalForbiddenLanPort();
        var (folders, agents) = AgentConfigurationHelpers.FlattenConfiguration(cfg);
        var (currFolders, currAgents) = AgentService.GetConfiguration();

        Assert.Throws<BadRequestException>(() => AgentService.UpdateConfiguration(currFolders, currAgents, folders, agents));
    }

    /// <summary>
    /// Together with the previous test, this expects the forbidden-port rule to apply only to local
    /// LAN agents and not to remote ones.
    /// </summary>
    [Fact]
    public void CanConfigureRemoteLanAgentWithForbiddenPort()
    {
        var cfg = AgentConfigurationHelpers.CreateConfigurationRemoteForbiddenLanPort();
        this.TestApplyingConfiguration(cfg);
    }

    public static IEnumerable<object[]> GetDuplicateAddresses()
    {
        yield return new object[] { "127.0.0.1", "127.0.0.1" };
        yield return new object[] { "test1", "test1" };
        // This pair differs only in letter case, so the test expects duplicate host addresses to
        // be found without regard to case.
        yield return new object[] { "test1", "tEsT1" };
    }

    [Theory]
    [MemberData(nameof(GetDuplicateAddresses))]
    public void CannotApplyConfigurationWithHostAddressDuplicates(string address1, string address2)
    {
        var cfg = AgentConfigurationHelpers.CreateConfigurationDuplicateHostAddresses(address1, address2);
        var (folders, agents) = AgentConfigurationHelpers.FlattenConfiguration(cfg);
        var (currFolders, currAgents) = AgentService.GetConfiguration();

        Assert.Throws<BadRequestException>(() => AgentService.UpdateConfiguration(currFolders, currAgents, folders, agents));
    }
}

/// <summary>
/// Its backup method does nothing, so the service can run without making real backups.
/// </summary>
internal class ServerBackupServiceMock : IServerBackupServiceInternal
{
    public void CreateDatabaseBackup()
    {
    }
}

/// <summary>
/// This should only be used with the purpose of enabling write concurrency in the database
/// </summary>
internal class MsDbContextFactory : IApplicationDbContextFactory
{
    private readonly string dbDir;
    private readonly string dbFile;

    public MsDbContextFactory(string dbDir, string dbFile)
    {
        this.dbDir = dbDir;
        this.dbFile = dbFile;
    }

    /// <summary>
    /// Builds the same options whether writable is true or false. Query splitting is set to
    /// SingleQuery, sensitive data logging is enabled, and the context is given a null second
    /// argument.
    /// </summary>
    public ValmeDorDbContext CreateDbContext(bool writable = false)
    {
        // Pooling = false so that the connections are not reused.
        var dbPath = Path.Combine(dbDir, dbFile);
        SqliteConnectionStringBuilder connectionStringBuilder = new SqliteConnectionStringBuilder()
        {
            DataSource = dbPath,
            Pooling = false
        };
        var builder = new DbContextOptionsBuilder();
        builder.UseSqlite(connectionStringBuilder.ConnectionString, o =>
        {
            o.UseQuerySplittingBehavior(QuerySplittingBehavior.SingleQuery);
        }).EnableSensitiveDataLogging();

        return new ValmeDorDbContext(builder.Options, null);
    }
}
