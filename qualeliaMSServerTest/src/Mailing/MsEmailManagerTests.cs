/*
 * Tests how MsEmailManager decides who receives alarm emails and how it records them in the email
 * history. CreateSut wires the manager to NSubstitute doubles: a user list, the agents each user
 * can access, one default email account and an email history service. TestableMsEmailManager
 * records each submitted email instead of sending it. Each test builds AlarmMailingData from
 * current alarms and a previous snapshot, runs EnqueueAsync, and then inspects the recorded emails
 * or passes one to HandleEmailSentAsync. HandleEmailSentAsync can only be called once an email has
 * been recorded, since its argument is a captured message.
 */
using qualelia.Mail;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Interfaces.Agents;
using qualelia.MS.Server.Interfaces.Server;
using qualelia.MS.Server.Interfaces.UserManagement;
using qualelia.MS.Server.Models.Agents;
using qualelia.MS.Server.Models.Alarm;
using qualelia.MS.Server.Models.UserManagement;
using qualelia.MS.Server.Monitoring;
using qualelia.MS.Server.Monitoring.Mailing;
using qualelia.MS.Server.Monitoring.Mailing.Interfaces;
using qualelia.MS.Utilities.Internal.Language;
using qualelia.MS.Utilities.Internal.Monitoring.Events;
using qualelia.MS.Utilities.Internal.Monitoring.Models;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;

namespace qualelia.MS.Server.Test.Mailing;

public class MsEmailManagerTests
{
    /// <summary>
    /// Passed as the template argument to every enqueue call; no test checks its text.
    /// </summary>
    private const string Template = "Alarming email";

    /// <summary>
    /// A fixed start time makes all alarms identical except for agent id and key, so only those two
    /// values decide matching.
    /// </summary>
    private static readonly DateTime BaseTime = new(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc);

    #region Helpers

    /// <summary>
    /// Equality and hash code use only Key, so Identity(1, "a1") in a snapshot matches the alarm
    /// built by MakeAlarm(1, "a1") even though they are separate instances. Keeping GetHashCode
    /// consistent with Equals lets the snapshot HashSet find these entries. Subtract returns the
    /// instance unchanged.
    /// </summary>
    private sealed record FakeEventInformation(string Key = "") : IEventInformation
    {
        public bool Equals(IEventInformation? other) => other is FakeEventInformation f && f.Key == Key;
        public IEventInformation Subtract(IEventInformation other) => this;
        public override int GetHashCode() => Key.GetHashCode();
    }

    private static UserModel MakeUser(int id, string email) => new() { Id = id, Email = email };

    /// <summary>
    /// Defaults to High access, and CreateSut never overrides it, so every agent a user is given
    /// counts as fully visible.
    /// </summary>
    private static Agent MakeAgent(int id, PermissionLevel access = PermissionLevel.High) => new() { Id = id, Access = access };

    /// <summary>
    /// A null agentId stands for a server-level alarm, as the server-level tests use it. Every
    /// alarm gets the same category and start time.
    /// </summary>
    private static (int? AgentId, AlarmState State) MakeAlarm(int? agentId, string key) => (agentId, new AlarmState
    {
        Category = EventCategory.AgentPerformance_Rule_ProcessingTime,
        StartTimeUtc = BaseTime,
        EventInformation = new FakeEventInformation(key)
    });

    /// <summary>
    /// Builds the snapshot counterpart of MakeAlarm; the same agentId and key give a matching
    /// entry.
    /// </summary>
    private static AlarmMailingIdentity Identity(int? agentId, string key) => new(agentId, new FakeEventInformation(key));

    /// <summary>
    /// With no snapshot the round is treated as the first one, so every visible alarm is new. Agent
    /// aliases and history items stay empty, and the category matches the one MakeAlarm uses.
    /// </summary>
    private static AlarmMailingData MakeData(List<(int? AgentId, AlarmState State)>? currentAlarms = null,
        HashSet<AlarmMailingIdentity>? previousSnapshot = null) => new()
    {
        Category = EventCategory.AgentPerformance_Rule_ProcessingTime,
        ServerAlias = "server",
        AgentAliases = new Dictionary<int, string>(),
        CurrentAlarms = currentAlarms ?? [],
        PreviousSnapshot = previousSnapshot ?? [],
        HistoryItems = Array.Empty<AlarmHistoryItem>()
    };

    // Captures the submitted emails instead of sending them.
    private sealed class TestableMsEmailManager :
        MsEmailManager
    {
        /// <summary>
        /// Records emails in submission order; one entry is one email, however many recipients it
        /// has.
        /// </summary>
        public List<EnqueuedEmail> Enqueued { get; } = [];

        /// <summary>
        /// The server configuration and monitor services are bare substitutes that no test
        /// configures. Logging goes to NullLogger and time comes from the system clock.
        /// </summary>
        public TestableMsEmailManager(
            IUserManagementService userManagementService,
            IEmailAccountSettingsRepository emailAccountSettingsRepository,
            IEmailHistoryServiceInternal emailHistoryService,
            IAgentManagementServiceInternal agentManagementService)
            : base(
                userManagementService,
                emailAccountSettingsRepository,
                Substitute.For<IServerConfigurationManagementService>(),
                Substitute.For<IServerMonitorService>(),
                agentManagementService,
                emailHistoryService,
                NullLogger.Instance,
                TimeProvider.System)
        { }

        /// <summary>
        /// Copies the recipients into a list so later changes to the passed collection cannot
        /// affect the assertions.
        /// </summary>
        protected override void SubmitEmail(EmailMessage email, SupportedLanguages language,
            IReadOnlyCollection<string> recipientEmails, object? data)
        {
            // The as cast leaves Data null for any other mailing data, such as
            // ServerStatusMailingData or a plain object.
            Enqueued.Add(new EnqueuedEmail(email, language, recipientEmails.ToList(), data as AlarmMailingData));
        }
    }

    private sealed record EnqueuedEmail(EmailMessage Message, SupportedLanguages Language, List<string> Recipients,
        AlarmMailingData? Data);

    // recipientsWithVisibleAgents: every user that should be enqueued as a recipient, together with the
    // agent ids they currently have access to.
    private static TestableMsEmailManager CreateSut(
        IReadOnlyDictionary<UserModel, int[]> recipientsWithVisibleAgents,
        IEmailHistoryServiceInternal? emailHistoryService = null)
    {
        // GetAll returns every dictionary key, so only these users are known to the manager.
        var userManagementService = Substitute.For<IUserManagementService>();
        userManagementService.GetAll().Returns(Task.FromResult(recipientsWithVisibleAgents.Keys.ToList()));

        var agentManagementService = Substitute.For<IAgentManagementServiceInternal>();
        // Each user needs an Id, because the stub is keyed on user.Id!.Value. An empty array gives
        // a user who can access no agent.
        foreach ((var user, int[] visibleAgentIds) in recipientsWithVisibleAgents)
        {
            agentManagementService
                .GetAgentsWithEffectiveAccess(user.Id!.Value)
                .Returns(visibleAgentIds.Select(id => MakeAgent(id)).ToList());
        }

        var accountSettingsRepository = Substitute.For<IEmailAccountSettingsRepository>();
        // Provides exactly one account, marked as default, whatever flag GetAllAsync receives.
        accountSettingsRepository.GetAllAsync(Arg.Any<bool>()).Returns(Task.FromResult<IReadOnlyList<MsEmailAccountSettings>>(
            [new MsEmailAccountSettings("default") { DefaultAccount = true }]));

        // If no history double is passed in, a fresh substitute with no configured returns is
        // used.
        emailHistoryService ??= Substitute.For<IEmailHistoryServiceInternal>();

        return new TestableMsEmailManager(userManagementService, accountSettingsRepository, emailHistoryService,
            agentManagementService);
    }

    /// <summary>
    /// Converts users to their ids and passes null and an empty collection for the other arguments.
    /// The bool result is the value the tests assert as "sent".
    /// </summary>
    private Task<bool> EnqueueAsync(TestableMsEmailManager sut, IEnumerable<UserModel> recipients, object data) =>
        sut.EnqueueMessageAsync(null, Template, recipients.Select(u => u.Id!.Value).ToList(), [], data);

    #endregion

    #region Targeted (dynamic) messages

    /// <summary>
    /// user1 sees agent 1 and is the only recipient. user2 sees agent 2, which has no alarm, so it
    /// gets nothing.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_FirstAlarm_OnlyRecipientWithAccessIsNotified()
    {
        // user1 sees agent 1, user2 only sees agent 2
        UserModel user1 = MakeUser(1, "user1@test.io");
        UserModel user2 = MakeUser(2, "user2@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1],
            [user2] = [2]
        });

        // no previous snapshot: the first alarm notifies every recipient that can already see it
        AlarmMailingData data = MakeData(currentAlarms: [MakeAlarm(1, "a1")]);
        bool sent = await EnqueueAsync(sut, [user1, user2], data);

        Assert.True(sent);
        // The email data is cut down to the recipient's visible agents, so only the agent 1 alarm
        // remains.
        EnqueuedEmail email = Assert.Single(sut.Enqueued);
        Assert.Equal(["user1@test.io"], email.Recipients);
        Assert.Equal(1, Assert.Single(email.Data.CurrentAlarms).AgentId);
    }

    /// <summary>
    /// The trace is: user1 sees {a1}, which was already in the snapshot, so there is no change.
    /// user2 sees {a2}, which is new, so it gets a change. The result is one email, to user2,
    /// containing only a2.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_NewAgentBecomesHigh_AlreadyNotifiedRecipientIsNotReNotified()
    {
        // user1 was already notified about a1 in the previous round and still sees the same set,
        // therefore it must not receive another notification. user2 sees the new alarm a2, so it gets one.
        UserModel user1 = MakeUser(1, "user1@test.io");
        UserModel user2 = MakeUser(2, "user2@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1],
            [user2] = [2]
        });
        AlarmMailingData data = MakeData(
            currentAlarms: [MakeAlarm(1, "a1"), MakeAlarm(2, "a2")],
            previousSnapshot: [Identity(1, "a1")]);

        bool sent = await EnqueueAsync(sut, [user1, user2], data);

        Assert.True(sent);
        EnqueuedEmail email = Assert.Single(sut.Enqueued);
        Assert.Equal(["user2@test.io"], email.Recipients);
        Assert.Equal(2, Assert.Single(email.Data.CurrentAlarms).AgentId);
    }

    /// <summary>
    /// user1 sees agents 1 and 2, and a2 is new. The email carries both visible alarms, not just
    /// the new one.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_VisibleAgentStateChanges_RecipientIsNotified()
    {
        // a new alarm appeared on an agent the recipient can see
        UserModel user1 = MakeUser(1, "user1@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1, 2]
        });
        AlarmMailingData data = MakeData(
            currentAlarms: [MakeAlarm(1, "a1"), MakeAlarm(2, "a2")],
            previousSnapshot: [Identity(1, "a1")]);

        bool sent = await EnqueueAsync(sut, [user1], data);

        Assert.True(sent);
        EnqueuedEmail email = Assert.Single(sut.Enqueued);
        Assert.Equal(["user1@test.io"], email.Recipients);
        Assert.Equal(2, email.Data.CurrentAlarms.Count);
    }

    /// <summary>
    /// user1's visible set {a1} is the same as in the snapshot, and no other recipient exists, so
    /// EnqueueAsync returns false.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_NoVisibleChange_AndNoOtherRecipientAffected_NothingSent()
    {
        // a2 appeared for agent 2, which user1 cannot see.
        UserModel user1 = MakeUser(1, "user1@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1]
        });
        AlarmMailingData data = MakeData(
            currentAlarms: [MakeAlarm(1, "a1"), MakeAlarm(2, "a2")],
            previousSnapshot: [Identity(1, "a1")]);

        bool sent = await EnqueueAsync(sut, [user1], data);

        Assert.False(sent);
        Assert.Empty(sut.Enqueued);
    }

    /// <summary>
    /// The snapshot had a1 and a2, and now only a2 is current. user1 sees only agent 1, so its
    /// visible set went from {a1} to {}, and that change triggers an email.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_RecoveredVisibleSystem_RecipientIsNotified()
    {
        // alarm a1 was visible to user1 and just recovered
        UserModel user1 = MakeUser(1, "user1@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1]
        });
        AlarmMailingData data = MakeData(
            currentAlarms: [MakeAlarm(2, "a2")],
            previousSnapshot: [Identity(1, "a1"), Identity(2, "a2")]);

        bool sent = await EnqueueAsync(sut, [user1], data);

        Assert.True(sent);
        EnqueuedEmail email = Assert.Single(sut.Enqueued);
        Assert.Equal(["user1@test.io"], email.Recipients);
        // a2 is on agent 2, which user1 cannot see, so it is removed from the current alarms. The
        // snapshot is cut down to a1 in the same way.
        Assert.Empty(email.Data.CurrentAlarms);
        Assert.Equal(1, Assert.Single(email.Data.PreviousSnapshot).AgentId);
    }

    #endregion

    #region Grouping

    /// <summary>
    /// Both users end up with the same visible alarm set, so they share a single email. The
    /// recipient order is not guaranteed, so the test sorts it before comparing.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_RecipientsWithSameVisibleSet_AreGroupedIntoOneEmail()
    {
        // both recipients see exactly agent 1 and both can already see new alarm a1
        UserModel user1 = MakeUser(1, "user1@test.io");
        UserModel user2 = MakeUser(2, "user2@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1],
            [user2] = [1]
        });
        AlarmMailingData data = MakeData(currentAlarms: [MakeAlarm(1, "a1")]);

        bool sent = await EnqueueAsync(sut, [user1, user2], data);

        Assert.True(sent);
        EnqueuedEmail email = Assert.Single(sut.Enqueued);
        Assert.Equal(new[] { "user1@test.io", "user2@test.io" }, email.Recipients.OrderBy(e => e).ToArray());
    }

    /// <summary>
    /// A server-level alarm (agent id null) reaches user1 even though user1 can access no agent.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_ServerLevelAlarm_NotifiesEveryoneRegardlessOfAgentAccess()
    {
        // user1 has access to no agent at all, user2 can see agent 2 only. The server level alarm must
        // reach both.
        UserModel user1 = MakeUser(1, "user1@test.io");
        UserModel user2 = MakeUser(2, "user2@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [],
            [user2] = [2]
        });
        AlarmMailingData data = MakeData(currentAlarms: [MakeAlarm(null, "server")]);

        bool sent = await EnqueueAsync(sut, [user1, user2], data);

        Assert.True(sent);
        EnqueuedEmail email = Assert.Single(sut.Enqueued);
        Assert.Equal(new[] { "user1@test.io", "user2@test.io" }, email.Recipients.OrderBy(e => e).ToArray());
    }

    /// <summary>
    /// The server alarm is in both the snapshot and the current alarms. The only change is a2 on
    /// agent 2, which user1 cannot see.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_ServerLevelAlarmUnchanged_NotReNotified()
    {
        // the server level alarm itself is unchanged and the new alarm a2 is on agent 2, which user1
        // cannot see. Nothing is sent.
        UserModel user1 = MakeUser(1, "user1@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1]
        });
        AlarmMailingData data = MakeData(
            currentAlarms: [MakeAlarm(null, "server"), MakeAlarm(2, "a2")],
            previousSnapshot: [Identity(null, "server")]);

        bool sent = await EnqueueAsync(sut, [user1], data);

        Assert.False(sent);
        Assert.Empty(sut.Enqueued);
    }

    #endregion

    #region Edge cases

    /// <summary>
    /// The user has an empty agent list, so the agent 1 alarm reaches no one and nothing is
    /// recorded.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_NoRecipientHasAccess_NothingSent()
    {
        // all recipients are filtered out because they cannot reach the agent at all
        UserModel user1 = MakeUser(1, "user1@test.io");
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = []
        });
        AlarmMailingData data = MakeData(currentAlarms: [MakeAlarm(1, "a1")]);

        bool sent = await EnqueueAsync(sut, [user1], data);

        Assert.False(sent);
        Assert.Empty(sut.Enqueued);
    }

    /// <summary>
    /// Checks that history entries, like emails, are split per recipient group and carry only the
    /// agents that group can see.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_AlarmEmail_HistoryEntityContainsOnlyRecipientsVisibleAgents()
    {
        UserModel user1 = MakeUser(1, "user1@test.io");
        UserModel user2 = MakeUser(2, "user2@test.io");
        IEmailHistoryServiceInternal emailHistoryService = Substitute.For<IEmailHistoryServiceInternal>();
        var created = new List<EmailHistoryEntity>();
        // Arg.Do stores every entity passed to AddOrUpdateAsync, and the call reports success.
        emailHistoryService.AddOrUpdateAsync(Arg.Do<EmailHistoryEntity>(created.Add)).Returns(Task.FromResult(true));
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1],
            [user2] = [2]
        }, emailHistoryService);

        await EnqueueAsync(sut, [user1, user2], MakeData(currentAlarms: [MakeAlarm(1, "a1"), MakeAlarm(2, "a2")]));

        // The two users see different agents, which gives two groups and so two history entities.
        Assert.Equal(2, created.Count);
        EmailHistoryEntity user1History = Assert.Single(created, e => e.Recipients.Contains("user1@test.io"));
        Assert.Equal(["user1@test.io"], user1History.Recipients);
        Assert.Equal(1, Assert.Single(user1History.AgentRuleStates).AgentId);

        EmailHistoryEntity user2History = Assert.Single(created, e => e.Recipients.Contains("user2@test.io"));
        Assert.Equal(["user2@test.io"], user2History.Recipients);
        Assert.Equal(2, Assert.Single(user2History.AgentRuleStates).AgentId);
    }

    #endregion

    #region Email sent confirmation

    /// <summary>
    /// Checks that reporting an email as sent marks the history entity created for that email.
    /// </summary>
    [Fact]
    public async Task EmailSent_EntityCreated_MarksEntityAsSent()
    {
        UserModel user1 = MakeUser(1, "user1@test.io");
        IEmailHistoryServiceInternal history = Substitute.For<IEmailHistoryServiceInternal>();
        // Setting Id inside the callback plays the part of the store assigning a key when the
        // entity is saved.
        history.AddOrUpdateAsync(Arg.Any<EmailHistoryEntity>()).Returns(info =>
        {
            info.Arg<EmailHistoryEntity>().Id = 42;
            return Task.FromResult(true);
        });
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1]
        }, history);

        await EnqueueAsync(sut, [user1], MakeData(currentAlarms: [MakeAlarm(1, "a1")]));
        EmailMessage message = Assert.Single(sut.Enqueued).Message;

        await sut.HandleEmailSentAsync(message);

        // The manager must map the captured message back to the entity saved for it, id 42.
        history.Received(1).SetEmailSentAsync(42);
        history.SetEmailSentAsync(Arg.Any<int>()).Returns(Task.FromResult(true));
    }

    /// <summary>
    /// Checks that nothing is marked when the history entity was never created.
    /// </summary>
    [Fact]
    public async Task EmailSent_EntityNotCreated_DoesNotMarkAnything()
    {
        UserModel user1 = MakeUser(1, "user1@test.io");
        IEmailHistoryServiceInternal history = Substitute.For<IEmailHistoryServiceInternal>();
        // A false return stands for a failed save, so no id is linked to the message.
        history.AddOrUpdateAsync(Arg.Any<EmailHistoryEntity>()).Returns(Task.FromResult(false));
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1]
        }, history);

        await EnqueueAsync(sut, [user1], MakeData(currentAlarms: [MakeAlarm(1, "a1")]));
        EmailMessage message = Assert.Single(sut.Enqueued).Message;

        await sut.HandleEmailSentAsync(message);

        history.DidNotReceive().SetEmailSentAsync(Arg.Any<int>());
        history.SetEmailSentAsync(Arg.Any<int>()).Returns(Task.FromResult(false));
    }

    /// <summary>
    /// Checks that each email is mapped to its own history entity when there are several groups.
    /// </summary>
    [Fact]
    public async Task EmailSent_MultipleGroups_EachEmailMarksItsOwnEntity()
    {
        UserModel user1 = MakeUser(1, "user1@test.io");
        UserModel user2 = MakeUser(2, "user2@test.io");
        IEmailHistoryServiceInternal history = Substitute.For<IEmailHistoryServiceInternal>();
        // Gives each group's entity a different id: 100 for user1's group and 200 for user2's.
        history.AddOrUpdateAsync(Arg.Any<EmailHistoryEntity>()).Returns(info =>
        {
            var entity = info.Arg<EmailHistoryEntity>();
            entity.Id = entity.Recipients.Contains("user1@test.io") ? 100 : 200;
            return Task.FromResult(true);
        });
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1],
            [user2] = [2]
        }, history);

        await EnqueueAsync(sut, [user1, user2], MakeData(currentAlarms: [MakeAlarm(1, "a1"), MakeAlarm(2, "a2")]));
        // Only user2's email is reported, so only entity 200 may be marked.
        EnqueuedEmail user2Email = Assert.Single(sut.Enqueued, e => e.Recipients.Contains("user2@test.io"));

        await sut.HandleEmailSentAsync(user2Email.Message);

        history.Received(1).SetEmailSentAsync(200);
        history.DidNotReceive().SetEmailSentAsync(100);
        history.SetEmailSentAsync(Arg.Any<int>()).Returns(Task.FromResult(true));
    }

    /// <summary>
    /// Checks that a repeated sent report does not mark the entity twice.
    /// </summary>
    [Fact]
    public async Task EmailSent_ReportedTwice_EntityMarkedOnlyOnce()
    {
        UserModel user1 = MakeUser(1, "user1@test.io");
        IEmailHistoryServiceInternal history = Substitute.For<IEmailHistoryServiceInternal>();
        history.AddOrUpdateAsync(Arg.Any<EmailHistoryEntity>()).Returns(info =>
        {
            info.Arg<EmailHistoryEntity>().Id = 42;
            return Task.FromResult(true);
        });
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1]
        }, history);

        await EnqueueAsync(sut, [user1], MakeData(currentAlarms: [MakeAlarm(1, "a1")]));
        EmailMessage message = Assert.Single(sut.Enqueued).Message;

        // The same message is reported twice; the test expects only the first report to mark the
        // entity.
        await sut.HandleEmailSentAsync(message);
        await sut.HandleEmailSentAsync(message);

        history.Received(1).SetEmailSentAsync(42);
        history.SetEmailSentAsync(Arg.Any<int>()).Returns(Task.FromResult(true));
    }

    #endregion

    #region Unmanaged messages

    /// <summary>
    /// Checks that a server status email creates a history entity and that it is marked once the
    /// email is sent.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_ServerStatusEmail_CreatesHistoryEntityAndMarksItSent()
    {
        UserModel user1 = MakeUser(1, "user1@test.io");
        IEmailHistoryServiceInternal history = Substitute.For<IEmailHistoryServiceInternal>();
        var created = new List<EmailHistoryEntity>();
        // Captures the saved entity and gives it id 42, as in the sent-confirmation tests.
        history.AddOrUpdateAsync(Arg.Do<EmailHistoryEntity>(created.Add)).Returns(info =>
        {
            info.Arg<EmailHistoryEntity>().Id = 42;
            return Task.FromResult(true);
        });
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = []
        }, history);

        var data = new ServerStatusMailingData
        {
            Category = EventCategory.Server_StatusUpdate,
            StartTime = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc),
            ServerAlias = "server"
        };
        bool sent = await EnqueueAsync(sut, [user1], data);
        // The Data field is null here, because the data is ServerStatusMailingData rather than
        // AlarmMailingData.
        EnqueuedEmail email = Assert.Single(sut.Enqueued);

        // unlike alarm mails, a server status mail is sent even to a recipient without agent access
        Assert.True(sent);
        await sut.HandleEmailSentAsync(email.Message);

        EmailHistoryEntity entity = Assert.Single(created);
        Assert.Equal(["user1@test.io"], entity.Recipients);
        // The test expects exactly one agent rule state, with AgentId -1.
        Assert.Equal(-1, Assert.Single(entity.AgentRuleStates).AgentId);
        history.Received(1).SetEmailSentAsync(42);
        history.SetEmailSentAsync(Arg.Any<int>()).Returns(Task.FromResult(true));
    }

    /// <summary>
    /// Checks that data of an unknown type is still sent to the user, but no history entity is
    /// created for it.
    /// </summary>
    [Fact]
    public async Task EnqueueMessage_UnknownMailingData_NoHistoryEntityCreated()
    {
        UserModel user1 = MakeUser(1, "user1@test.io");
        IEmailHistoryServiceInternal history = Substitute.For<IEmailHistoryServiceInternal>();
        TestableMsEmailManager sut = CreateSut(new Dictionary<UserModel, int[]>
        {
            [user1] = [1]
        }, history);

        // A plain object is neither alarm data nor server status data.
        bool sent = await EnqueueAsync(sut, [user1], new object());

        Assert.True(sent);
        Assert.Single(sut.Enqueued);
        // No history entity means there is nothing to mark when the email is later reported as
        // sent.
        history.DidNotReceive().AddOrUpdateAsync(Arg.Any<EmailHistoryEntity>());
    }

    #endregion
}
