/*
 * Tests the database library end to end against a new SQLite file for each test: xUnit makes a new
 * class instance per test, and each instance has its own host and file. Most tests write through a
 * context made with true, dispose it, then read through one made with false, so the checks see
 * stored rows rather than tracked objects. CreateUserInRoleAsync seeds the role Operators with a
 * permission claim and the user alice in that role, which the user, sign-in and deletion tests
 * build on.
 */
using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using qualelia.MS.Server.Database;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.Entities.Extensions;
using qualelia.MS.Server.Database.IdentityExtensions;
using qualelia.MS.Utilities.Internal.Monitoring.Events;
using qualelia.MS.Utilities.Internal.Monitoring.Rules;
using Xunit;

namespace qualelia.MS.Server.Test.Database;

/// <summary>
/// The database as the server uses it: records, users and roles, sign-in and event rules,
/// then the rules they rest on.
/// </summary>
public class DatabaseTests : IDisposable
{
    /// <summary>
    /// A new host, and so a new database file, for each test; Dispose below removes the file.
    /// </summary>
    private readonly DatabaseTestHost _host = new();

    public void Dispose() => _host.Dispose();

    /// <summary>
    /// Every Identity call is asserted to succeed, so a failed seed stops the test here rather than
    /// in a later lookup; the password is the one the sign-in test checks.
    /// </summary>
    private async Task<(User User, Role Role)> CreateUserInRoleAsync(ValmeDorDbContext db)
    {
        var role = new Role { Name = "Operators", Sid = "S-1-5-21-100" };
        var roleManager = _host.Get<RoleManagerFactory>().CreateRoleManager(db);
        Assert.True((await roleManager.CreateAsync(role)).Succeeded);
        Assert.True((await roleManager.AddClaimAsync(role, new Claim("permission", "agents.change"))).Succeeded);

        var user = new User { UserName = "alice", Email = "alice@example.org", Sid = "S-1-5-21-1001" };
        var userManager = _host.Get<UserManagerFactory>().CreateUserManager(db);
        Assert.True((await userManager.CreateAsync(user, "Secret-123")).Succeeded);
        Assert.True((await userManager.AddToRoleAsync(user, role.Name!)).Succeeded);
        return (user, role);
    }

    [Fact]
    public async Task EveryEntitySetRoundTrips()
    {
        using (var db = _host.Factory.CreateDbContext(true))
        {
            var (user, role) = await CreateUserInRoleAsync(db);
            var agent = new AgentEntity { Name = "agent", Host = "host", Port = 4840, Password = "pw" };
            var folder = new FolderEntity { Name = "folder" };
            var account = new EmailAccountSettingsEntity { Guid = Guid.NewGuid(), DefaultAccount = true };
            // Agent, folder and account are saved first so the agent's generated Id exists before
            // the rows below use it; the account's key is the Guid set here.
            db.AddRange(agent, folder, account);
            db.SaveChanges();

            var now = DateTime.UtcNow;
            // Link and permission rows go in through the folder's and agent's collections, so
            // their folder and agent keys are filled in on save instead of being set here.
            folder.Agents.Add(new AgentSeqNumberEntity { AgentId = agent.Id, SequenceNumber = 1 });
            folder.UserPermissions.Add(new FolderUserPermissionEntity { UserId = user.Id, Access = AccessLevel.See });
            folder.RolePermissions.Add(new FolderRolePermissionEntity { RoleId = role.Id, Access = AccessLevel.Use });
            agent.UserPermissions.Add(new AgentUserPermissionEntity { UserId = user.Id, Access = AccessLevel.Change });
            agent.RolePermissions.Add(new AgentRolePermissionEntity { RoleId = role.Id, Access = AccessLevel.None });
            agent.RemoteSystemCredentials.Add(new RemoteSystemCredentialEntity { UserId = user.Id, DefaultRemoteUserName = "remote" });
            db.AgentDataStores.Add(new AgentDataStore { AgentId = agent.Id, Type = AgentDataStoreType.WibuLicenseInfo, Data = "{}", TimeStamp = now });
            db.ServerConfigurationItems.Add(new ServerConfigItem { Type = ServerConfigType.Alias, Value = "server" });
            db.WibuLicenseTickets.Add(new WibuLicenseTicketEntity { Ticket = "ticket", ContainerId = "1-2", UsedByUserId = user.Id, UsedAt = now });
            db.ActionHistoryItems.Add(new ActionHistoryEntity { ActionType = ActionHistoryActionType.SoftwareUpdate, StartDateTime = now, EndDateTime = now, UserId = user.Id, AgentId = agent.Id });
            db.EventRules.Add(new EventRuleEntity { Category = EventCategory.Cpu, AgentId = agent.Id, RuleSettingsJson = "{}" });
            db.AlarmHistoryItems.Add(new AlarmHistoryEntity { Category = EventCategory.Disk, StartTime = now, EndTime = now, Severity = EventRuleNotificationSeverity.Alarm, RuleSettingsJson = "{}", EventInformationJson = "{}", AgentId = agent.Id });
            db.AlarmMailingSnapShots.Add(new AlarmMailingSnapshotEntity { Category = EventCategory.Agent, SnapshotData = "{}", Timestamp = now });
            var emailSettings = new EventRuleEmailSettingsEntity { Category = EventCategory.Cpu, AgentId = agent.Id, EmailAccountId = account.Guid, AggregationWindow = AggregationWindowType.OneHour };
            emailSettings.RecipientUsers.Add(new EventRuleEmailSettingsRecipientUserEntity { UserId = user.Id });
            emailSettings.RecipientRoles.Add(new EventRuleEmailSettingsRecipientRoleEntity { RoleId = role.Id });
            db.EventRuleEmailSettings.Add(emailSettings);
            // AgentRuleStates and Recipients are set with collection expressions; the read below
            // checks both come back, AgentRuleStates through Include.
            db.EmailHistoryItems.Add(new EmailHistoryEntity
            {
                TimestampSent = now,
                Category = EventCategory.Cpu,
                AgentRuleStates = [new AgentRuleState(agent.Id, RuleState.ViolatedAndRecovered)],
                Recipients = ["alice@example.org"],
            });
            db.InstallerDownloadFailures.Add(new InstallerDownloadFailureEntity { S3Key = "installers/a.exe", FailureCount = 1, LastFailureUtc = now, LastReason = InstallerDownloadFailureReason.SignatureInvalid });
            db.SaveChanges();
        }

        // A new context starts with nothing tracked, so each Single reads the file and also fails
        // if the save wrote more rows than expected.
        using (var db = _host.Factory.CreateDbContext(false))
        {
            var folder = db.Folders.Include(y => y.Agents).Include(y => y.UserPermissions).Include(y => y.RolePermissions).Single();
            Assert.Equal((1, AccessLevel.See, AccessLevel.Use), (folder.Agents.Single().SequenceNumber, folder.UserPermissions.Single().Access, folder.RolePermissions.Single().Access));
            var agent = db.Agents.Include(y => y.UserPermissions).Include(y => y.RolePermissions).Include(y => y.RemoteSystemCredentials).Single();
            Assert.Equal((AccessLevel.Change, AccessLevel.None, "remote"), (agent.UserPermissions.Single().Access, agent.RolePermissions.Single().Access, agent.RemoteSystemCredentials.Single().DefaultRemoteUserName));
            // Counting through the context's own permission sets shows each permission row was
            // saved once, though it was added through a navigation collection.
            Assert.Equal([1, 1, 1, 1], new[] { db.FolderUserPermission.Count(), db.FolderRolePermission.Count(), db.AgentUserPermission.Count(), db.AgentRolePermission.Count() });
            Assert.Equal(AgentDataStoreType.WibuLicenseInfo, db.AgentDataStores.Single().Type);
            Assert.Equal("server", db.ServerConfigurationItems.Single(y => y.Type == ServerConfigType.Alias).Value);
            Assert.Equal("ticket", db.WibuLicenseTickets.Single().Ticket);
            Assert.Equal(ActionHistoryActionType.SoftwareUpdate, db.ActionHistoryItems.Single().ActionType);
            Assert.Equal(EventCategory.Cpu, db.EventRules.Single().Category);
            Assert.Equal(EventRuleNotificationSeverity.Alarm, db.AlarmHistoryItems.Single().Severity);
            Assert.Equal(EventCategory.Agent, db.AlarmMailingSnapShots.Single().Category);
            Assert.True(db.EmailAccountSettings.Single().DefaultAccount);
            var emailSettings = db.EventRuleEmailSettings.Include(y => y.RecipientUsers).Include(y => y.RecipientRoles).Single();
            Assert.Equal((AggregationWindowType.OneHour, 1, 1), (emailSettings.AggregationWindow, emailSettings.RecipientUsers.Count, emailSettings.RecipientRoles.Count));
            var history = db.EmailHistoryItems.Include(y => y.AgentRuleStates).Single();
            Assert.Equal(RuleState.ViolatedAndRecovered, history.AgentRuleStates.Single().RuleState);
            Assert.Equal(["alice@example.org"], history.Recipients);
            Assert.Equal(InstallerDownloadFailureReason.SignatureInvalid, db.InstallerDownloadFailures.Single().LastReason);
        }
    }

    [Fact]
    public async Task UsersAndRolesAreCreatedAndFoundWithRolesAndClaims()
    {
        using (var db = _host.Factory.CreateDbContext(true))
        {
            await CreateUserInRoleAsync(db);
        }

        using var readDb = _host.Factory.CreateDbContext(false);
        var userManager = _host.Get<UserManagerFactory>().CreateUserManager(readDb);
        var roleManager = _host.Get<RoleManagerFactory>().CreateRoleManager(readDb);

        // Three lookups of the same user in one context return one instance, because the context
        // hands back the object it already tracks for that key.
        var bySid = await userManager.FindBySidAsync("S-1-5-21-1001");
        var byName = await userManager.FindByNameAsync("alice");
        var byEmail = await userManager.FindByEmailAsync("alice@example.org");
        Assert.Equal("alice", bySid!.UserName);
        Assert.Same(bySid, byName);
        Assert.Same(bySid, byEmail);
        // UserRoles and the role's Claims are read without Include, so the test depends on
        // FindBySidAsync having loaded them.
        var userRole = Assert.Single(bySid.UserRoles!);
        Assert.Equal("Operators", userRole.Role!.Name);
        Assert.Equal("agents.change", Assert.Single(userRole.Role.Claims).ClaimValue);

        var role = await roleManager.FindBySidAsync("S-1-5-21-100");
        Assert.Equal("Operators", role!.Name);
        // RolesIncludingUserIdsAndClaims lists exactly one role, with alice's Id as its only
        // member and one claim.
        var listed = Assert.Single(roleManager.RolesIncludingUserIdsAndClaims.ToList());
        Assert.Equal(bySid.Id, Assert.Single(listed.UserRoles!).UserId);
        Assert.Single(listed.Claims);
    }

    [Fact]
    public async Task SignInChecksPasswordAndPrincipalCarriesRoleClaims()
    {
        using var db = _host.Factory.CreateDbContext(true);
        var (user, _) = await CreateUserInRoleAsync(db);
        var userManager = _host.Get<UserManagerFactory>().CreateUserManager(db);
        var roleManager = _host.Get<RoleManagerFactory>().CreateRoleManager(db);

        var signInManager = _host.Get<SignInManagerFactory>().CreateSignInManager(userManager, roleManager);
        // With false as the last argument failures are not counted toward lockout, so the
        // wrong-password check runs against an account that is not locked.
        Assert.True((await signInManager.CheckPasswordSignInAsync(user, "Secret-123", false)).Succeeded);
        Assert.False((await signInManager.CheckPasswordSignInAsync(user, "wrong", false)).Succeeded);

        // The role claim comes from alice's membership and the permission claim from the role's
        // claims, which the principal factory adds.
        var principal = await _host.Get<UserClaimsPrincipalFactoryFactory>()
            .CreateUserClaimsPrincipalFactoryManager(userManager, roleManager).CreateAsync(user);
        Assert.True(principal.IsInRole("Operators"));
        Assert.True(principal.HasClaim("permission", "agents.change"));
    }

    [Fact]
    public void StoredEventRuleMapsToEventRule()
    {
        using (var db = _host.Factory.CreateDbContext(true))
        {
            db.EventRules.Add(new EventRuleEntity { Category = EventCategory.Ram, RuleSettingsJson = "{\"threshold\":90}" });
            db.SaveChanges();
        }

        using var readDb = _host.Factory.CreateDbContext(false);
        var entity = readDb.EventRules.Single();
        var rule = entity.ToEventRule();
        Assert.Equal(EventCategory.Ram, rule.Category);
        // RuleSettings is the record holding the parsed JSON, so "threshold" reads back as 90.
        Assert.Equal(90, ((RuleSettings)rule.RuleSettings!).Json.GetProperty("threshold").GetInt32());

        // ToEventRule with a target fills that object and returns it: with the JSON cleared, the
        // target's Cpu becomes Ram and its earlier settings become null.
        var target = new EventRule { Category = EventCategory.Cpu, RuleSettings = rule.RuleSettings };
        entity.RuleSettingsJson = null;
        Assert.Same(target, entity.ToEventRule(target));
        Assert.Equal(EventCategory.Ram, target.Category);
        Assert.Null(target.RuleSettings);
    }

    [Fact]
    public async Task DeletingFolderDeletesItsAgentLinksAndPermissions()
    {
        using var db = _host.Factory.CreateDbContext(true);
        var (user, role) = await CreateUserInRoleAsync(db);
        var agent = new AgentEntity { Name = "agent", Host = "host", Password = "pw" };
        var folder = new FolderEntity { Name = "folder" };
        db.AddRange(agent, folder);
        db.SaveChanges();
        folder.Agents.Add(new AgentSeqNumberEntity { AgentId = agent.Id });
        folder.UserPermissions.Add(new FolderUserPermissionEntity { UserId = user.Id, Access = AccessLevel.See });
        folder.RolePermissions.Add(new FolderRolePermissionEntity { RoleId = role.Id, Access = AccessLevel.See });
        db.SaveChanges();

        // ExecuteDelete runs a SQL DELETE without the change tracker, so the linked rows counted
        // below can only disappear through the database's own cascade rules, while the agent
        // stays.
        db.Folders.Where(y => y.Id == folder.Id).ExecuteDelete();

        Assert.Equal([0, 0, 0], new[] { db.Set<AgentSeqNumberEntity>().Count(), db.FolderUserPermission.Count(), db.FolderRolePermission.Count() });
        Assert.Equal(1, db.Agents.Count());
    }

    [Fact]
    public void OnlyOneEmailAccountCanBeTheDefault()
    {
        using var db = _host.Factory.CreateDbContext(true);
        db.EmailAccountSettings.AddRange(
            new EmailAccountSettingsEntity { Guid = Guid.NewGuid(), DefaultAccount = true },
            new EmailAccountSettingsEntity { Guid = Guid.NewGuid() },
            new EmailAccountSettingsEntity { Guid = Guid.NewGuid() });
        db.SaveChanges();

        // A second default account is refused when the row is written, so the rule is checked by
        // the database and surfaces as DbUpdateException from SaveChanges.
        db.EmailAccountSettings.Add(new EmailAccountSettingsEntity { Guid = Guid.NewGuid(), DefaultAccount = true });
        Assert.Throws<DbUpdateException>(() => db.SaveChanges());
    }

    [Fact]
    public void StoredValuesUseTheConfiguredConversions()
    {
        // A local time goes in and comes back marked Utc with the same ticks, so the clock reading
        // is kept and only the kind changes on read.
        var local = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Local);
        using (var db = _host.Factory.CreateDbContext(true))
        {
            db.Agents.Add(new AgentEntity { Name = "agent", Host = "host", Password = "pw", Mode = AgentEntity.ConnectionMode.WAN });
            db.ActionHistoryItems.Add(new ActionHistoryEntity { StartDateTime = local, EndDateTime = local });
            db.AlarmHistoryItems.Add(new AlarmHistoryEntity { Category = EventCategory.Disk, Severity = EventRuleNotificationSeverity.Warning, RuleSettingsJson = "", EventInformationJson = "" });
            db.SaveChanges();
        }

        using var readDb = _host.Factory.CreateDbContext(false);
        var action = readDb.ActionHistoryItems.Single();
        Assert.Equal((DateTimeKind.Utc, DateTimeKind.Utc), (action.StartDateTime.Kind, action.EndDateTime.Kind));
        Assert.Equal(local.Ticks, action.StartDateTime.Ticks);
        // Raw SQL shows the stored text: Mode as "WAN", Category and Severity as member names;
        // SqlQueryRaw of a scalar type needs the column named Value.
        Assert.Equal("WAN", readDb.Database.SqlQueryRaw<string>("SELECT \"Mode\" AS \"Value\" FROM \"Agents\"").Single());
        Assert.Equal("Disk Warning", readDb.Database.SqlQueryRaw<string>("SELECT \"Category\" || ' ' || \"Severity\" AS \"Value\" FROM \"AlarmHistoryItems\"").Single());
    }

    [Fact]
    public async Task FindBySidAsyncReturnsNullForUnknownAndThrowsForNull()
    {
        using var db = _host.Factory.CreateDbContext(true);
        await CreateUserInRoleAsync(db);
        var userManager = _host.Get<UserManagerFactory>().CreateUserManager(db);
        var roleManager = _host.Get<RoleManagerFactory>().CreateRoleManager(db);

        // An unknown SID gives null from both managers, while a null SID throws
        // ArgumentNullException.
        Assert.Null(await userManager.FindBySidAsync("S-1-5-21-9999"));
        Assert.Null(await roleManager.FindBySidAsync("S-1-5-21-9999"));
        await Assert.ThrowsAsync<ArgumentNullException>(() => userManager.FindBySidAsync(null!));
        await Assert.ThrowsAsync<ArgumentNullException>(() => roleManager.FindBySidAsync(null!));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("  ")]
    public void GetRuleSettingsIsNullForBlankJson(string? json)
    {
        // Null, empty and whitespace-only text all give null settings, instead of the
        // JsonException FromJson raises for text that is not JSON.
        Assert.Null(new EventRuleEntity { RuleSettingsJson = json }.GetRuleSettings());
    }
}
