using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Interfaces.Agents;
using qualelia.MS.Server.Interfaces.Monitoring;
using qualelia.MS.Server.Interfaces.Server;
using qualelia.MS.Server.Monitoring.EventInformation;
using qualelia.MS.Server.Monitoring.Mailing;
using qualelia.MS.Server.Monitoring.Mailing.Interfaces;
using qualelia.MS.Server.Models.Alarm;
using qualelia.MS.Server.Models.Licensing;
using qualelia.MS.Server.Models.SwUpdate;
using qualelia.MS.Server.Monitoring;
using qualelia.MS.Server.Monitoring.Rules;
using qualelia.MS.Utilities.Internal.Monitoring.Events;
using qualelia.MS.Utilities.Internal.Monitoring.Models;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Time.Testing;
using NSubstitute;
using Xunit;

namespace qualelia.MS.Server.Test.Mailing;

/// <summary>
/// Tests drive the service one poll cycle at a time on a fake clock. Each cycle is a direct
/// ScheduleAsync call, so all timing depends only on how far the clock is advanced between calls.
/// </summary>
public class AlarmMailingServiceTests
{
    /// <summary>
    /// One clock step per TickAsync iteration. Every tick count in these tests is therefore a
    /// number of minutes.
    /// </summary>
    private static readonly TimeSpan CheckUnit = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Must equal the AggregationWindowType.Min5 setting handed to the service below. Tick counts
    /// are derived from this value, so changing one without the other breaks the boundary tests.
    /// </summary>
    private static readonly TimeSpan AggregationWindow = TimeSpan.FromMinutes(5);
    /// <summary>
    /// Must equal the CooldownPeriodType.Min30 setting handed to the service below, for the same
    /// reason.
    /// </summary>
    private static readonly TimeSpan CooldownPeriod = TimeSpan.FromMinutes(30);

    /// <summary>
    /// The Utc kind makes the implicit conversion to DateTimeOffset use a zero offset. The fake
    /// clock's UTC time then equals BaseTime exactly, which the history-query assertions compare
    /// against.
    /// </summary>
    private static readonly DateTime BaseTime = new(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Minimal IEventInformation stub whose Key can be set per-test to differentiate alarm identities.
    /// </summary>
    private sealed record FakeEventInformation(string Key = "") : IEventInformation
    {
        /// <summary>
        /// Equality rests on Key alone, so two instances with the same Key count as the same event.
        /// Alarms built with the default Key therefore differ only by agent id.
        /// </summary>
        public bool Equals(IEventInformation? other) => other is FakeEventInformation f && f.Key == Key;
        public IEventInformation Subtract(IEventInformation other) => this;
        /// <summary>
        /// Kept consistent with Equals so that equal instances fall into the same bucket of
        /// hash-based sets and dictionaries.
        /// </summary>
        public override int GetHashCode() => Key.GetHashCode();
    }

    /// <summary>
    /// Copy of the arguments of one SendEmailAsync call, so tests can inspect what would have been
    /// mailed.
    /// </summary>
    private sealed record SentEmail(
        EventCategory Category,
        List<(int? AgentId, AlarmState State)> CurrentAlarms,
        HashSet<AlarmMailingIdentity> PreviousSnapshot,
        IReadOnlyList<AlarmHistoryItem> HistoryItems);

    /// <summary>
    /// Replaces the mail send with recording into SentEmails. It also exposes the cycle methods so
    /// a test can run them without a background loop.
    /// </summary>
    private sealed class TestableAlarmMailingService : AlarmMailingService
    {
        private readonly EventCategory _category;
        private readonly EventRuleEmailSettings _settings;

        /// <summary>
        /// The mailing phase of the default category (used by most single-category tests).
        /// </summary>
        public AlarmMailingPhase Phase =>
            _ruleStates.TryGetValue(_category, out var state)
                ? state.Phase
                : AlarmMailingPhase.Idle;

        /// <summary>
        /// Phase reports Idle both for a state in the Idle phase and for no state at all. This
        /// method tells the two apart, which the enable and disable tests rely on.
        /// </summary>
        public bool HasStateFor(EventCategory category) => _ruleStates.ContainsKey(category);

        /// <summary>
        /// Read lazily by the settings stub below. Assigning a new set enables or disables
        /// categories from the next cycle on.
        /// </summary>
        public IEnumerable<EventCategory> ConfiguredCategories { get; set; }

        public List<SentEmail> SentEmails { get; } = [];

        /// <summary>
        /// Also read lazily by the settings stub. A change takes effect on the next cycle, not on
        /// cycles already run.
        /// </summary>
        public IReadOnlyList<int> MutedAgentIds { get; set; } = [];

        public TestableAlarmMailingService(
            EventCategory category,
            IAgentAlarmService agentAlarmService,
            IServerAlarmService serverAlarmService,
            IAlarmMailingSnapshotRepository snapshotRepository,
            IEventRuleEmailSettingsRepository settingsRepository,
            IAlarmHistoryService alarmHistoryService,
            TimeProvider timeProvider,
            TimeSpan? aggregationWindow = null,
            TimeSpan? cooldownPeriod = null)
            : base(agentAlarmService, serverAlarmService, snapshotRepository,
                   settingsRepository, alarmHistoryService, NullLogger.Instance,
                   timeProvider, Substitute.For<IServerConfigurationManagementService>(),
                   Substitute.For<IAgentManagementServiceInternal>(), EnabledEmailManager())
        {
            _category = category;
            // By default only the category under test is configured.
            ConfiguredCategories = [category];

            // Min5 and Min30 must agree with AggregationWindow and CooldownPeriod above. Email is
            // enabled with one recipient so that the settings alone never block a send.
            _settings = new EventRuleEmailSettings(
                Id: 0,
                Category: category,
                IsEmailEnabled: true,
                EmailSettingsId: null,
                AggregationWindow: AggregationWindowType.Min5,
                CooldownPeriod: CooldownPeriodType.Min30,
                Recipients: [1],
                MutedAgentIds: []);

            // The Returns callback runs on every GetAll call, so later changes to
            // ConfiguredCategories or MutedAgentIds are picked up. Each category gets its own copy
            // of the settings through the with expression. An empty category set yields an empty
            // list, which the service treats as every category disabled.
            settingsRepository
                .GetAll(Arg.Any<bool>())
                .Returns(_ => ConfiguredCategories
                    .Select(c => _settings with { Category = c, MutedAgentIds = MutedAgentIds })
                    .ToList());
        }

        /// <summary>
        /// Static because it is called in the base constructor argument list, where instance
        /// members are not yet usable.
        /// </summary>
        private static IEmailManager EnabledEmailManager()
        {
            var mgr = Substitute.For<IEmailManager>();
            // IsEnabled returning true keeps the global email switch from suppressing any send.
            mgr.IsEnabled.Returns(true);
            return mgr;
        }

        public Task StartAsync() => base.StartAsync();

        public Task ScheduleAsync() => base.ScheduleAsync();

        protected override Task<bool> SendEmailAsync(EventRuleEmailSettings settings, List<(int? AgentId, AlarmState State)> currentAlarms, HashSet<AlarmMailingIdentity> previousSnapshot, IReadOnlyList<AlarmHistoryItem> historyItems)
        {
            // ToList copies the alarm list, so later changes to the service's list cannot alter a
            // recorded email. The snapshot set and history list are stored as passed.
            SentEmails.Add(new SentEmail(settings.Category, currentAlarms.ToList(), previousSnapshot, historyItems));
            // Every send reports success, so no test here exercises a failed send.
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Without startTime the alarm starts at BaseTime. Without eventInfo it gets a default-key
    /// event that equals every other default one.
    /// </summary>
    private static AlarmState MakeAlarm(EventCategory category, DateTime? startTime = null, IEventInformation? eventInfo = null) => new()
    {
        Category = category,
        StartTimeUtc = startTime ?? BaseTime,
        EventInformation = eventInfo ?? new FakeEventInformation()
    };

    /// <summary>
    /// Creates a testable service backed by a mocked agent alarm service, server alarm service,
    /// snapshot repository, and fake time provider.
    /// </summary>
    private static (TestableAlarmMailingService, IAgentAlarmService, IServerAlarmService, IAlarmMailingSnapshotRepository, IAlarmHistoryService, FakeTimeProvider) CreateSut(
        EventCategory category = EventCategory.Agent,
        IAlarmMailingSnapshotRepository? snapshotRepository = null,
        IAlarmHistoryService? alarmHistoryService = null)
    {
        // The clock starts at BaseTime and moves only through Advance, so the first cycle of every
        // test runs at BaseTime.
        FakeTimeProvider time = new(BaseTime);

        IAgentAlarmService agentAlarmService = Substitute.For<IAgentAlarmService>();
        IServerAlarmService serverAlarmService = Substitute.For<IServerAlarmService>();
        // Empty alarm sources by default. Tests replace them with a later Returns, which overrides
        // this one for all subsequent reads.
        agentAlarmService.AgentAlarmStates.Returns(
            new Dictionary<int, IList<AlarmState>>());
        serverAlarmService.ServerAlarmStates.Returns(new List<AlarmState>());

        // A supplied repository keeps its own stubbing. Only the default one is given an empty
        // snapshot list, meaning nothing to restore.
        IAlarmMailingSnapshotRepository repo = snapshotRepository ?? Substitute.For<IAlarmMailingSnapshotRepository>();
        if (snapshotRepository is null)
            repo.LoadSnapshotsAsync().Returns(Task.FromResult(new List<AlarmMailingSnapshot>()));

        IAlarmHistoryService historySvc = alarmHistoryService ?? Substitute.For<IAlarmHistoryService>();
        // Same rule for the history service: a supplied one is left as configured, and the default
        // returns no history for any category.
        if (alarmHistoryService is null)
            historySvc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
                      .Returns(Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(
                          new Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>()));

        // Stubbed inside the TestableAlarmMailingService constructor, so it needs no setup here.
        IEventRuleEmailSettingsRepository settingsRepo = Substitute.For<IEventRuleEmailSettingsRepository>();
        TestableAlarmMailingService sut = new(category, agentAlarmService, serverAlarmService, repo, settingsRepo,
                                              historySvc, time);
        return (sut, agentAlarmService, serverAlarmService, repo, historySvc, time);
    }

    /// <summary>
    /// Advances the fake clock by one check interval and runs one poll cycle.
    /// This is the primary test driver: it mimics what <see cref="BackgroundHostedService"/> does
    /// every check interval, but without the background thread or real timer.
    /// </summary>
    private static async Task TickAsync(TestableAlarmMailingService sut, FakeTimeProvider time, int ticks = 1)
    {
        // The clock advances before each cycle, so after n ticks exactly n minutes have passed.
        // For example, a seed call at 12:00 followed by TickAsync(5) runs cycles at 12:01 through
        // 12:05. The 12:05 cycle is the one exactly one window later.
        for (int i = 0; i < ticks; i++)
        {
            time.Advance(CheckUnit);
            await sut.ScheduleAsync();
        }
    }

    /// <summary>
    /// When no alarms are active and none are stored, the state machine must stay in Idle indefinitely.
    /// </summary>
    [Fact]
    public async Task Idle_NoAlarms_NoLastSent_StaysIdle()
    {
        (TestableAlarmMailingService sut, _, _, _, _, _) = CreateSut();

        // StartAsync loads stored snapshots and must precede the first ScheduleAsync in every
        // test.
        await sut.StartAsync();

        // run a few cycles with no alarms
        await sut.ScheduleAsync();
        // The clock is never advanced, so all seven cycles run at BaseTime. No window could elapse
        // here even if one had started.
        await sut.ScheduleAsync();
        await sut.ScheduleAsync();
        await sut.ScheduleAsync();
        await sut.ScheduleAsync();
        await sut.ScheduleAsync();
        await sut.ScheduleAsync();

        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// When an agent alarm appears, the service must move from Idle to Aggregating.
    /// No email must be sent yet.
    /// </summary>
    [Fact]
    public async Task Idle_AlarmAppears_TransitionsToAggregating()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, _) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] = new List<AlarmState> { alarm }
        });

        // This first cycle at BaseTime opens the window. With no time advanced, the window cannot
        // have closed yet.
        await sut.ScheduleAsync();

        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// When the current alarms still match the snapshot of the last sent email, the service must stay Idle
    /// because there is no change to report.
    /// </summary>
    [Fact]
    public async Task Idle_SnapshotMatchesLastSent_StaysIdle()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        // Start with an active alarm
        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] = new List<AlarmState> { alarm }
        });

        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Run through the full aggregation window to trigger an email
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);

        // Run through the cooldown so the snapshot is stored and phase returns to Idle
        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);

        // The alarm is unchanged, so the current state matches the stored snapshot
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);

        // Only one email should have been sent in total
        Assert.Single(sut.SentEmails);
    }

    /// <summary>
    /// After an alert appears, every single poll tick before the aggregation window closes must
    /// keep the phase in Aggregating, no emails sent, no cooldown started.
    /// </summary>
    [Fact]
    public async Task Aggregating_EachTickBeforeWindowElapses_StaysAggregating()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // Seed Aggregating with the first tick
        await sut.ScheduleAsync();
        // Four ticks reach 12:04 at most, still one minute short of the window.
        int ticksBeforeWindow = (int)AggregationWindow.TotalMinutes - 1;
        for (int tick = 1; tick <= ticksBeforeWindow; tick++)
        {
            time.Advance(CheckUnit);
            await sut.ScheduleAsync();

            Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
            Assert.Empty(sut.SentEmails);
        }
    }

    /// <summary>
    /// After exactly AggregationWindow minutes have elapsed (on the tick that crosses the boundary),
    /// the service must send the email, record the timestamp, and enter Cooldown.
    /// </summary>
    [Fact]
    public async Task Aggregating_ExactlyAtWindowBoundary_SendsEmailAndEntersCooldown()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // first tick:
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        Assert.Empty(sut.SentEmails);

        // aggregating
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        // The closing cycle runs exactly five minutes after the start. The boundary itself counts
        // as elapsed, so no later tick is needed.
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        Assert.Equal(EventCategory.Agent, sut.SentEmails[0].Category);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);
    }

    /// <summary>
    /// If by the time the aggregation window closes all alarms have cleared (transient glitch),
    /// the service must not send an email and must return to Idle.
    /// </summary>
    [Fact]
    public async Task Aggregating_WindowElapsed_NoStateChange_BackToIdle()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // first tick
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Email is sent, this is the reference state
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);

        // Go to into idle
        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);

        // Clear all alarms before the next idle tick runs
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>());

        // Once the agent clears, snapshot is {} while the stored snapshot is not - change apparent - service
        // switches to Aggregating in preparation for the next email.
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // a glitch occurred = back to the original state
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // Transition Aggregating to Idle -> no email
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        // The window opened at 12:35 and closed at 12:40 with the alarm back. The state matched
        // the 12:05 snapshot again, so nothing was reported.
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
        Assert.Single(sut.SentEmails);
    }

    /// <summary>
    /// If the alarm set has responded with an empty list and a previous email had been sent,
    /// the service must send a "resolved" email (empty current alarms) after some time which represented by aggregation window.
    /// </summary>
    [Fact]
    public async Task Aggregating_AlarmsCleared_PreviousEmailExisted_SendsClearedEmail()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // first tick
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Email is sent, this is the reference state
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);

        // End of the cooldown phase
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>());
        // The alarms clear during cooldown, but the change is held back until the cooldown ends at
        // 12:35.
        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);

        // Transition back to Aggregating
        await sut.ScheduleAsync();
        // The empty state differs from the 12:05 snapshot, so the first Idle cycle opens a new
        // window.
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Trigger email check
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Equal(2, sut.SentEmails.Count);
        // The empty alarm list is what makes this the resolved email.
        Assert.Empty(sut.SentEmails[1].CurrentAlarms);
        Assert.NotNull(sut.SentEmails[1].PreviousSnapshot);
    }

    /// <summary>
    /// If the alarm set has responded with an empty list and no previous email had ever been sent,
    /// the service must not trigger aggregation at all
    /// </summary>
    [Fact]
    public async Task Aggregating_AlarmsCleared_NoPriorEmail_NoEmailSent_BackToIdle()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // first tick
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // alarm cleared - but no email exist yet not even applied in the past
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>());
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// A new alarm that appears while in Aggregating must be included in the email snapshot
    /// taken at cooldown start (bottom-up aggregation).
    /// </summary>
    [Fact]
    public async Task Aggregating_NewAlarmAppearsEachMinute_AllCapturedInEmail()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm1 = MakeAlarm(EventCategory.Agent, BaseTime);

        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm1
            ]
        });

        // first tick
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        Assert.Empty(sut.SentEmails);

        // go to aggregation window - just before the threshold - alarm 2 has to be
        // added before the end of the aggregation window
        for (int tick = 1; tick < (int)AggregationWindow.TotalMinutes; tick++)
        {
            // Set before the second tick's advance, so agent 2's alarm is first seen in the 12:02
            // cycle, in the middle of the window.
            if (tick == 2)
            {
                // Agent 2 makes this a separate identity even though its event information equals
                // alarm1's default one.
                AlarmState alarm2 = MakeAlarm(EventCategory.Agent, BaseTime + (CheckUnit * 2));
                agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
                {
                    [1] =
                    [
                        alarm1
                    ],
                    [2] =
                    [
                        alarm2
                    ]
                });
            }
            // The loop covers the cycles from 12:01 to 12:04.
            time.Advance(CheckUnit);
            await sut.ScheduleAsync();
            Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        }

        // with new tick done - exactly 5 minutes - the email must be sent
        time.Advance(CheckUnit);
        // At 12:05 the window that opened with alarm1 at 12:00 closes. The later alarm did not
        // push the close back.
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        // both the alarms must be included in the email, the one from the start and the other from minute 2
        Assert.Equal(2, sut.SentEmails[0].CurrentAlarms.Count);
    }

    // =========================================================================
    // Cooldown phase
    // =========================================================================

    /// <summary>
    /// During the cool-down phase the service must remain in Cooldown for the entire hold period
    /// regardless of how many poll cycles run.  No second email must be queued.
    /// </summary>
    [Fact]
    public async Task Cooldown_EachTickBeforePeriodElapses_StaysInCooldown()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // Seed Aggregating

        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Advance to exactly AggregationWindow to get the email
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);   // one email from window close

        // 29 ticks reach 12:34, one minute before the cooldown that began at 12:05 ends.
        int ticksBeforeCooldown = (int)CooldownPeriod.TotalMinutes - 1;
        for (int tick = 1; tick <= ticksBeforeCooldown; tick++)
        {
            time.Advance(CheckUnit);
            await sut.ScheduleAsync();

            // Must stay in Cooldown - the hold period is not over yet
            Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
            // No additional email must have been queued
            Assert.Single(sut.SentEmails);
        }
    }

    /// <summary>
    /// Exactly CooldownPeriod minutes after the cooldown begins (i.e. on the tick that tests
    /// exactly at the boundary) the service must transition to Idle.
    /// </summary>
    [Fact]
    public async Task Cooldown_ExactlyAtPeriodBoundary_TransitionsToIdle()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // Seed -> Aggregating
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        //Aggregating -> Email sent
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);

        // Now tick the cooldown to the expiration of the cooldown window
        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
    }

    /// <summary>
    /// State changes during cooldown must be completely ignored, no second email.
    /// </summary>
    [Fact]
    public async Task Cooldown_StateChangesEachMinute_NoAdditionalEmailSent()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // Seed Aggregating
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Advance to exactly AggregationWindow to get the email
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);   // one email from window close

        // alternate between the states - with the alarm for each 2nd minute, no email must be sent
        int ticksBeforeCooldown = (int)CooldownPeriod.TotalMinutes - 1;
        for (int tick = 1; tick <= ticksBeforeCooldown; tick++)
        {
            // Odd ticks show no alarms and even ticks show the original one, so the state changes
            // on every cycle. Tick 29, the last, leaves the alarms cleared.
            agentService.AgentAlarmStates.Returns(tick % 2 != 0
                ? new Dictionary<int, IList<AlarmState>>()
                : new Dictionary<int, IList<AlarmState>>
                {
                    [1] =
                    [
                        alarm
                    ]
                });
            time.Advance(CheckUnit);
            await sut.ScheduleAsync();

            Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
            Assert.Single(sut.SentEmails);
        }
    }

    // =========================================================================
    // Full end-to-end cycles
    // =========================================================================

    /// <summary>
    /// Simulates a complete alarm cycle from detection through cooldown to return to Idle,
    /// verifying that exactly one email is sent for an active-alarm phase and one for the cleared phase.
    /// </summary>
    [Fact]
    public async Task FullCycle_ActiveThenCleared_TwoEmailsSent()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // First poll to detect the active alarm in Idle
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Advance to the Aggregating window exact boundary to trigger the first email
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);

        // Wait out the full cooldown window
        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);

        // now alarms are cleared
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>());
        // At 12:35, right after the cooldown, the empty state differs from the emailed one.
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Advance to the Aggregating window boundary to trigger the second email
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        // The second email goes out at 12:40, when the second window closes.
        Assert.Equal(2, sut.SentEmails.Count);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);
        Assert.Empty(sut.SentEmails[1].CurrentAlarms);
    }

    // =========================================================================
    // State restoration from the persistent snapshot repository
    // =========================================================================

    /// <summary>
    /// When the repository holds a snapshot that was stored recently (within the cooldown period),
    /// the service must restore to Cooldown phase so that no second email is triggered immediately.
    /// </summary>
    [Fact]
    public async Task Initialize_SnapshotWithinCooldown_RestoresCooldownPhase()
    {
        // Ten minutes old, under the 30-minute cooldown, so restoration lands in Cooldown.
        DateTime snapshotTime = BaseTime - TimeSpan.FromMinutes(10);
        // The current alarm below reuses this instance, so its identity for agent 1 matches the
        // stored one.
        FakeEventInformation eventInfo = new("alarm-1");
        AlarmMailingSnapshot stored = new()
        {
            Category = EventCategory.Agent,
            Timestamp = snapshotTime,
            SnapshotData = [new AlarmMailingIdentity(1, eventInfo)]
        };

        IAlarmMailingSnapshotRepository snapshotRepository = Substitute.For<IAlarmMailingSnapshotRepository>();
        snapshotRepository.LoadSnapshotsAsync().Returns(Task.FromResult(new List<AlarmMailingSnapshot> { stored }));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, _) = CreateSut(snapshotRepository: snapshotRepository);
        AlarmState alarm = MakeAlarm(EventCategory.Agent, eventInfo: eventInfo);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        await sut.StartAsync(); // initializes states from repository
        // The clock stays at BaseTime, only ten minutes after the stored send.
        await sut.ScheduleAsync(); // give it one cycle to run

        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// When the repository holds a snapshot that was stored beyond the cooldown period,
    /// the service must start in Idle so the next tick can initiate a fresh cycle.
    /// </summary>
    [Fact]
    public async Task Initialize_SnapshotBeyondCooldown_RestoresIdlePhase()
    {
        // An hour old, past the 30-minute cooldown, so restoration lands in Idle.
        DateTime snapshotTime = BaseTime - TimeSpan.FromMinutes(60);
        FakeEventInformation eventInfo = new("alarm-1");
        AlarmMailingSnapshot stored = new()
        {
            Category = EventCategory.Agent,
            Timestamp = snapshotTime,
            SnapshotData = [new AlarmMailingIdentity(1, eventInfo)]
        };

        IAlarmMailingSnapshotRepository snapshotRepository = Substitute.For<IAlarmMailingSnapshotRepository>();
        snapshotRepository.LoadSnapshotsAsync().Returns(Task.FromResult(new List<AlarmMailingSnapshot> { stored }));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, _) = CreateSut(snapshotRepository: snapshotRepository);
        // Agent 1 with key alarm-1 matches the stored identity, so no change is detected.
        AlarmState alarm = MakeAlarm(EventCategory.Agent, eventInfo: eventInfo);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        await sut.StartAsync();
        await sut.ScheduleAsync();

        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// When the repository returns a snapshot stored beyond the cooldown period but the current
    /// alarm is different, the service must re-aggregate
    /// </summary>
    [Fact]
    public async Task Initialize_SnapshotBeyondCooldown_DifferentAlarm_TransitionsToAggregating()
    {
        DateTime snapshotTime = BaseTime - TimeSpan.FromMinutes(60);
        FakeEventInformation eventInfo = new("alarm-1");
        AlarmMailingSnapshot stored = new()
        {
            Category = EventCategory.Agent,
            Timestamp = snapshotTime,
            SnapshotData = [new AlarmMailingIdentity(1, eventInfo)]
        };

        IAlarmMailingSnapshotRepository snapshotRepository = Substitute.For<IAlarmMailingSnapshotRepository>();
        snapshotRepository.LoadSnapshotsAsync().Returns(Task.FromResult(new List<AlarmMailingSnapshot> { stored }));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, _) = CreateSut(
            snapshotRepository: snapshotRepository);

        // Current alarm has a different EventInformation key than the stored snapshot
        AlarmState alarm = MakeAlarm(EventCategory.Agent, eventInfo: new FakeEventInformation("alarm-2"));
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        await sut.StartAsync();
        await sut.ScheduleAsync();

        // Key alarm-2 on agent 1 differs from the stored alarm-1. That counts as a change even
        // though the number of alarms is the same.
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// When the repository has no snapshot for the category, an active alarm must move the service to Aggregating.
    /// </summary>
    [Fact]
    public async Task Initialize_NoSnapshotInRepository_AlarmTriggersAggregating()
    {
        IAlarmMailingSnapshotRepository snapshotRepository = Substitute.For<IAlarmMailingSnapshotRepository>();
        snapshotRepository.LoadSnapshotsAsync().Returns(Task.FromResult(new List<AlarmMailingSnapshot>()));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _,_,_,_) = CreateSut(snapshotRepository: snapshotRepository);
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        await sut.ScheduleAsync();

        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// After sending an email the service must persist the sent snapshot through the repository.
    /// </summary>
    [Fact]
    public async Task ProcessRule_SendsEmail_PersistsSnapshotViaRepository()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, IAlarmMailingSnapshotRepository repo, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);

        // Exactly one save, holding the single identity of agent 1's alarm.
        await repo.Received(1).SaveAsync(Arg.Is<AlarmMailingSnapshot>(s =>
            s.Category == EventCategory.Agent && s.SnapshotData.Count == 1));
    }

    /// <summary>
    /// When no email is sent, the service must not persist a snapshot through the repository.
    /// </summary>
    [Fact]
    public async Task ProcessRule_NoEmailSent_DoesNotPersistSnapshot()
    {
        (TestableAlarmMailingService sut, _, _, IAlarmMailingSnapshotRepository repo, _, _) = CreateSut();
        await sut.StartAsync();

        // empty alarm set - no email-producing transition
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);

        // SaveAsync must never be called because no email was sent
        await repo.DidNotReceive().SaveAsync(Arg.Any<AlarmMailingSnapshot>());
    }

    /// <summary>
    /// When a watched category is disabled (no rule email settings), the service must remove
    /// its in-memory state and call CleanupSnapshotsAsync on the repository.
    /// </summary>
    [Fact]
    public async Task ScheduleAsync_CategoryDisabled_StateRemovedAndSnapshotCleanedUp()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, IAlarmMailingSnapshotRepository repo, _, _) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        await sut.ScheduleAsync();
        Assert.True(sut.HasStateFor(EventCategory.Agent));

        // Disable the category
        sut.ConfiguredCategories = [];

        // GetAll now returns no settings, so the Agent category counts as disabled on this cycle.
        await sut.ScheduleAsync();

        Assert.False(sut.HasStateFor(EventCategory.Agent));
        // A single disabling cycle must trigger exactly one cleanup.
        await repo.Received(1).CleanupSnapshotsAsync(EventCategory.Agent);
    }

    /// <summary>
    /// When a disabled category is re-enabled it must start fresh from Idle,
    /// with no snapshot restored from a cleaned-up state.
    /// </summary>
    [Fact]
    public async Task ScheduleAsync_CategoryReEnabled_StartsWithFreshState()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, IAlarmMailingSnapshotRepository repo, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        // Send an email
        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Single(sut.SentEmails);

        // Disable
        sut.ConfiguredCategories = [];
        // Disabled while in Cooldown at 12:05. The cooldown that would have run until 12:35 is
        // discarded together with the state.
        await sut.ScheduleAsync();

        Assert.False(sut.HasStateFor(EventCategory.Agent));
        await repo.Received(1).CleanupSnapshotsAsync(EventCategory.Agent);

        // Re-enable - the repository returns an empty list (post-cleanup), so far it sees as if
        // the category never existed before - so the request results in phase "being new" and
        // therefore the aggregation phase is entered.
        sut.ConfiguredCategories = [EventCategory.Agent];

        // Still 12:05. The same alarm counts as new because its state and snapshot were discarded,
        // so a fresh window runs to 12:10.
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // A second email must be triggered independently
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        // 12:10 falls inside the discarded cooldown, which shows that no cooldown carried over
        // across the re-enable.
        Assert.Equal(2, sut.SentEmails.Count);
    }

    /// <summary>
    /// A snapshot for a category not in the configured set must be cleaned up and not restored.
    /// </summary>
    [Fact]
    public async Task Initialize_UnconfiguredCategorySnapshot_CleanedUpAndDoesNotRestore()
    {
        // Snapshot for Server category only; sut is configured only for the Agent category
        AlarmMailingSnapshot serverSnapshot = new()
        {
            Category = EventCategory.Server,
            Timestamp = BaseTime - TimeSpan.FromMinutes(10),
            SnapshotData = [new AlarmMailingIdentity(1, new FakeEventInformation("alarm-1"))]
        };

        // Only a Server snapshot is stored, and the service is configured for Agent alone.
        IAlarmMailingSnapshotRepository repo = Substitute.For<IAlarmMailingSnapshotRepository>();
        repo.LoadSnapshotsAsync().Returns(Task.FromResult(new List<AlarmMailingSnapshot> { serverSnapshot }));

        (TestableAlarmMailingService sut, _, _, _, _, _) = CreateSut(
            EventCategory.Agent, snapshotRepository: repo);

        await sut.StartAsync();
        // The Server snapshot is cleaned up by the end of StartAsync plus one cycle. The test does
        // not pin down which of the two does it.
        await sut.ScheduleAsync();

        // The unconfigured snapshot must have been deleted from the DB
        await repo.Received(1).CleanupSnapshotsAsync(EventCategory.Server);
        // Server category must not be restored
        Assert.False(sut.HasStateFor(EventCategory.Server));
    }

    /// <summary>
    /// When multiple categories are disabled at once, all their states must be cleaned up.
    /// </summary>
    [Fact]
    public async Task ScheduleAsync_MultipleCategoriesDisabled_AllCleanedUp()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, IAlarmMailingSnapshotRepository repo, _, _) = CreateSut();
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        await sut.ScheduleAsync();
        Assert.True(sut.HasStateFor(EventCategory.Agent));

        // Swap to a different category so both "Agent" is removed and "Server" becomes new
        sut.ConfiguredCategories = [EventCategory.Server];
        await sut.ScheduleAsync();

        Assert.False(sut.HasStateFor(EventCategory.Agent));
        // A newly configured category gets state on its first cycle even with no alarms.
        // HasStateFor detects this, whereas Phase would only read Idle.
        Assert.True(sut.HasStateFor(EventCategory.Server));
        await repo.Received(1).CleanupSnapshotsAsync(EventCategory.Agent);
    }

    /// <summary>
    /// Overload for tests that do not care about event details. All its items share the key
    /// history.
    /// </summary>
    private static AlarmHistoryItem MakeHistoryItem(EventCategory category, int agentId, DateTime endTimeUtc) =>
        MakeHistoryItem(category, agentId, endTimeUtc, new FakeEventInformation("history"));

    /// <summary>
    /// Each item lasts one minute and ends at endTimeUtc.
    /// </summary>
    private static AlarmHistoryItem MakeHistoryItem(
        EventCategory category, int agentId, DateTime endTimeUtc, IEventInformation eventInformation) =>
        new()
        {
            AgentId = agentId,
            Category = category,
            StartTime = endTimeUtc.AddMinutes(-1),
            EndTime = endTimeUtc,
            EventInformation = eventInformation
        };

    private static SoftwareUpdateEventInformation MakeSoftwareUpdateInfo(
        string productName = "cytaRio",
        string targetVersion = "8.0.0",
        string fileName = "cytaRio-Setup.exe") =>
        new([
            new SwUpdateInformation
            {
                ProductName = productName,
                TargetVersion = targetVersion,
                FileName = fileName
            }
        ]);

    private static LicenseUpdateEventInformation MakeLicenseUpdateInfo(
        string containerId = "container-1",
        string fileName = "license.lic",
        string ticket = "T-001",
        LicenseUpdateInformationType type = LicenseUpdateInformationType.Action) =>
        new([
            new LicenseUpdateInformation
            {
                ContainerId = containerId,
                FileName = fileName,
                Ticket = ticket,
                LicenseUpdateInformationType = type
            }
        ]);

    /// <summary>
    /// Creates an IAlarmHistoryService mock that returns the supplied items for the given category
    /// the next time GetItemsForMailingAsync is called with that category.
    /// </summary>
    private static IAlarmHistoryService MakeHistoryService(EventCategory category, params AlarmHistoryItem[] items)
    {
        // The stub answers every call with the same items, not just the next call, so they stay
        // visible on every cycle until replaced. Only the given category has an entry.
        IAlarmHistoryService svc = Substitute.For<IAlarmHistoryService>();
        Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>> result = new() { [category] = items };
        svc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
           .Returns(Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(result));
        return svc;
    }

    /// <summary>
    /// The specific bug regression: when no agent alarm fires but history items are present,
    /// the service must still transition to Aggregating (not stay Idle).
    /// </summary>
    [Fact]
    public async Task Idle_NoAlarmChange_NewHistoryItemAppears_TransitionsToAggregating()
    {
        // The item ended at 11:59, one minute before the first cycle.
        IAlarmHistoryService historySvc = MakeHistoryService(
            EventCategory.Agent,
            MakeHistoryItem(EventCategory.Agent, agentId: 1, BaseTime.AddMinutes(-1)));

        (TestableAlarmMailingService sut, _, _, _, _, _) = CreateSut(alarmHistoryService: historySvc);
        await sut.StartAsync();

        // No alarms, but history returns one item
        await sut.ScheduleAsync();

        // No alarm ever appears, so history alone moved the phase.
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// When in Aggregating with no alarm-state change but a new history item arrives,
    /// the email must be sent with the history item included (and no current alarms).
    /// </summary>
    [Fact]
    public async Task Aggregating_NoAlarmChange_HistoryItemsPresent_SendsEmailWithHistory()
    {
        IAlarmHistoryService historySvc = MakeHistoryService(
            EventCategory.Agent,
            MakeHistoryItem(EventCategory.Agent, agentId: 1, BaseTime.AddMinutes(-1)));

        (TestableAlarmMailingService sut, _, _, _, _, FakeTimeProvider time) = CreateSut(alarmHistoryService: historySvc);
        await sut.StartAsync();

        // Trigger Aggregating (no alarms → history present)
        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Tick until the window fires
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        // The stub still returns the item at the 12:05 close, so it becomes part of the email.
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        Assert.Empty(sut.SentEmails[0].CurrentAlarms);
        Assert.Single(sut.SentEmails[0].HistoryItems);
    }

    /// <summary>
    /// When both an alarm change and a history item arrive, the email must include both.
    /// </summary>
    [Fact]
    public async Task Aggregating_AlarmChange_HistoryItemsAlsoIncluded()
    {
        IAlarmHistoryService historySvc = MakeHistoryService(
            EventCategory.Agent,
            MakeHistoryItem(EventCategory.Agent, agentId: 9, BaseTime.AddMinutes(-2)));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut(alarmHistoryService: historySvc);
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Single(sut.SentEmails);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);
        Assert.Single(sut.SentEmails[0].HistoryItems);
    }

    /// <summary>
    /// When there is no alarm change and no history items, the service must remain Idle —
    /// even after the aggregation window elapses.
    /// </summary>
    [Fact]
    public async Task Aggregating_NoAlarmChangeAndNoHistory_StaysInIdle()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        // First: alarm seen to trigger Aggregating
        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] =
            [
                alarm
            ]
        });
        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Single(sut.SentEmails); // email went out

        // The cooldown from the 12:05 send ends at 12:35.
        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes);

        // Now everything settles: alarms unchanged, no history
        await sut.ScheduleAsync();

        // This cycle runs at 12:35 without advancing. The alarm still matches the snapshot and the
        // default history is empty.
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
        Assert.Single(sut.SentEmails); // still only one email
    }

    /// <summary>
    /// After ProcessRule sends an email, it must persist the LastSentTimestamp so that the
    /// next history query uses it as the exclusive lower bound.
    /// </summary>
    [Fact]
    public async Task ProcessRule_SendsEmail_QueriesHistorySinceLastSentTimestamp()
    {
        IAlarmHistoryService historySvc = Substitute.For<IAlarmHistoryService>();
        historySvc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
            .Returns(Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(
                new Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>()));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut(alarmHistoryService: historySvc);
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>> { [1] = [alarm] });

        await sut.ScheduleAsync(); // → Aggregating
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);// → Cooldown; email sent

        // Received() without a count passes if any earlier call matched. This checks that some
        // query before the first send used BaseTime for the Agent category.
        await historySvc.Received().GetItemsForMailingAsync(
            Arg.Is<IReadOnlyDictionary<EventCategory, DateTime?>>(d =>
                d[EventCategory.Agent] == BaseTime));

        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes); // → Idle

        // Next aggregation must use LastSentTimestamp as its lower bound
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>());
        // At 12:35 the emptied state differs from the snapshot, opening a window that closes at
        // 12:40.
        await sut.ScheduleAsync(); // Aggregating

        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);// window fires again → query

        // 12:00 plus the five-minute window gives 12:05, the time of the first send.
        DateTime firstSendUtc = BaseTime + AggregationWindow;
        // Unlike the check above, this needs a query carrying 12:05, so the value passed for Agent
        // must move forward after a send.
        await historySvc.Received().GetItemsForMailingAsync(
            Arg.Is<IReadOnlyDictionary<EventCategory, DateTime?>>(d =>
                d[EventCategory.Agent] == firstSendUtc));
    }

    /// <summary>
    /// A snapshot restored from the DB must carry LastSentTimestamp so the next history query
    /// starts after the last dispatched email rather than retrieving all history from epoch.
    /// </summary>
    [Fact]
    public async Task Initialize_SnapshotRestored_LastSentTimestampUsedForHistoryQuery()
    {
        // Stored at 11:00. That timestamp must reach the history query as the Agent value.
        DateTime snapshotTime = BaseTime - TimeSpan.FromMinutes(60);
        AlarmMailingSnapshot stored = new()
        {
            Category = EventCategory.Agent,
            Timestamp = snapshotTime,
            SnapshotData = [new AlarmMailingIdentity(1, new FakeEventInformation("alarm-1"))]
        };

        IAlarmMailingSnapshotRepository repo = Substitute.For<IAlarmMailingSnapshotRepository>();
        repo.LoadSnapshotsAsync().Returns(Task.FromResult(new List<AlarmMailingSnapshot> { stored }));

        IAlarmHistoryService historySvc = Substitute.For<IAlarmHistoryService>();
        historySvc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
            .Returns(Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(
                new Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>()));

        (TestableAlarmMailingService sut, _, _, _, _, _) = CreateSut(EventCategory.Agent, snapshotRepository: repo,
            alarmHistoryService: historySvc);
        await sut.StartAsync();
        // One cycle is enough, because Received() checks every call made so far.
        await sut.ScheduleAsync();

        // LastSentTimestamp = snapshotTime is passed as the lower bound
        await historySvc.Received().GetItemsForMailingAsync(
            Arg.Is<IReadOnlyDictionary<EventCategory, DateTime?>>(d =>
                d[EventCategory.Agent] == snapshotTime));
    }

    /// <summary>
    /// GetItemsForMailingAsync must be called exactly once per live scheduling cycle.
    /// </summary>
    [Fact]
    public async Task ScheduleAsync_QueriesHistoryExactlyOncePerCycle()
    {
        IAlarmHistoryService historySvc = Substitute.For<IAlarmHistoryService>();
        historySvc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
            .Returns(Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(
                new Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>()));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut(alarmHistoryService: historySvc);
        await sut.StartAsync();

        AlarmState alarm = MakeAlarm(EventCategory.Agent);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>> { [1] = [alarm] });

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        // One seed cycle plus five ticks makes six cycles and so six queries. A second query in
        // any cycle would break this count.
        await historySvc.Received((int)AggregationWindow.TotalMinutes + 1)
            .GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>());
    }

    // =========================================================================
    // Software update event info tests
    // =========================================================================

    /// <summary>
    /// A software update alarm active during Aggregating plus a completed history item must
    /// result in an email containing both the current alarm and the history item.
    /// </summary>
    [Fact]
    public async Task SoftwareUpdate_AlarmAndHistoryItems_SendsEmailWithBoth()
    {
        SoftwareUpdateEventInformation currentSwInfo = MakeSoftwareUpdateInfo("cytaRio", "8.0.0", "cytaRio-Setup.exe");
        AlarmHistoryItem historyItem = MakeHistoryItem(
            EventCategory.SoftwareUpdate,
            agentId: 1,
            BaseTime.AddMinutes(-1),
            MakeSoftwareUpdateInfo("cyviLix-Server", "7.5.0", "cytaRio-Setup.exe"));

        IAlarmHistoryService historySvc = MakeHistoryService(EventCategory.SoftwareUpdate, historyItem);

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut(
            EventCategory.SoftwareUpdate, alarmHistoryService: historySvc);
        await sut.StartAsync();

        // Fed through the agent alarm source with category SoftwareUpdate, while the service is
        // configured for SoftwareUpdate only.
        AlarmState swAlarm = MakeAlarm(EventCategory.SoftwareUpdate, eventInfo: currentSwInfo);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>> { [1] = [swAlarm] });

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        Assert.Equal(EventCategory.SoftwareUpdate, sut.SentEmails[0].Category);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);
        Assert.IsType<SoftwareUpdateEventInformation>(sut.SentEmails[0].CurrentAlarms[0].State.EventInformation);
        Assert.Single(sut.SentEmails[0].HistoryItems);
        Assert.IsType<SoftwareUpdateEventInformation>(sut.SentEmails[0].HistoryItems[0].EventInformation);
    }

    /// <summary>
    /// When a software update has fully completed (no lingering alarm), only the history item is present
    /// and it still appears in the email.
    /// </summary>
    [Fact]
    public async Task SoftwareUpdate_OnlyHistoryItems_NoActiveAlarm_SendsEmailWithHistoryOnly()
    {
        AlarmHistoryItem historyItem = MakeHistoryItem(
            EventCategory.SoftwareUpdate,
            agentId: 2,
            BaseTime.AddMinutes(-2),
            MakeSoftwareUpdateInfo("cytaRio", "8.1.0", "cytaRio-Setup.exe"));

        IAlarmHistoryService historySvc = MakeHistoryService(EventCategory.SoftwareUpdate, historyItem);

        (TestableAlarmMailingService sut, _, _, _, _, FakeTimeProvider time) = CreateSut(
            EventCategory.SoftwareUpdate, alarmHistoryService: historySvc);
        await sut.StartAsync();
        await sut.ScheduleAsync();

        // No alarms - service should transition to Aggregating purely from history
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        Assert.Empty(sut.SentEmails[0].CurrentAlarms);
        Assert.Single(sut.SentEmails[0].HistoryItems);
        SoftwareUpdateEventInformation info = Assert.IsType<SoftwareUpdateEventInformation>(
            sut.SentEmails[0].HistoryItems[0].EventInformation);
        Assert.Equal("cytaRio", info.SoftwareUpdates[0].ProductName);
        Assert.Equal("8.1.0", info.SoftwareUpdates[0].TargetVersion);
    }

    /// <summary>
    /// Multiple completed software-update history items from different agents must all appear
    /// in the single email dispatched at the aggregation window boundary.
    /// </summary>
    [Fact]
    public async Task SoftwareUpdate_MultipleHistoryItems_AllIncludedInEmail()
    {
        AlarmHistoryItem[] items =
        [
            MakeHistoryItem(EventCategory.SoftwareUpdate, agentId: 1, BaseTime.AddMinutes(-3),
                MakeSoftwareUpdateInfo("cytaRio", "8.0.0", "cytaRio-Setup.exe")),
            MakeHistoryItem(EventCategory.SoftwareUpdate, agentId: 2, BaseTime.AddMinutes(-2),
                MakeSoftwareUpdateInfo("cyviLix-Server", "7.5.0", "cytaRio-Setup.exe")),
            MakeHistoryItem(EventCategory.SoftwareUpdate, agentId: 3, BaseTime.AddMinutes(-1),
                MakeSoftwareUpdateInfo("garreNix", "5.2.0", "cytaRio-Setup.exe"))
        ];

        IAlarmHistoryService historySvc = MakeHistoryService(EventCategory.SoftwareUpdate, items);

        (TestableAlarmMailingService sut, _, _, _, _, FakeTimeProvider time) = CreateSut(
            EventCategory.SoftwareUpdate, alarmHistoryService: historySvc);
        await sut.StartAsync();
        await sut.ScheduleAsync();

        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Single(sut.SentEmails);
        Assert.Empty(sut.SentEmails[0].CurrentAlarms);
        Assert.Equal(3, sut.SentEmails[0].HistoryItems.Count);
        Assert.All(sut.SentEmails[0].HistoryItems,
            item => Assert.IsType<SoftwareUpdateEventInformation>(item.EventInformation));
    }

    // =========================================================================
    // License update event info tests
    // =========================================================================

    /// <summary>
    /// A license update alarm active during Aggregating plus a completed history item must
    /// result in an email containing both the current alarm and the history item.
    /// </summary>
    [Fact]
    public async Task LicenseUpdate_AlarmAndHistoryItems_SendsEmailWithBoth()
    {
        LicenseUpdateEventInformation currentLicenseInfo = MakeLicenseUpdateInfo(
            containerId: "container-active",
            fileName: "active.lic",
            ticket: "T-001",
            type: LicenseUpdateInformationType.Action);
        AlarmHistoryItem historyItem = MakeHistoryItem(
            EventCategory.LicenseUpdate,
            agentId: 1,
            BaseTime.AddMinutes(-1),
            MakeLicenseUpdateInfo("container-history", "history.lic", "T-001", LicenseUpdateInformationType.Action));

        IAlarmHistoryService historySvc = MakeHistoryService(EventCategory.LicenseUpdate, historyItem);

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut(
            EventCategory.LicenseUpdate, alarmHistoryService: historySvc);
        await sut.StartAsync();

        AlarmState licAlarm = MakeAlarm(EventCategory.LicenseUpdate, eventInfo: currentLicenseInfo);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>> { [1] = [licAlarm] });

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        Assert.Equal(EventCategory.LicenseUpdate, sut.SentEmails[0].Category);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);
        Assert.IsType<LicenseUpdateEventInformation>(sut.SentEmails[0].CurrentAlarms[0].State.EventInformation);
        Assert.Single(sut.SentEmails[0].HistoryItems);
        Assert.IsType<LicenseUpdateEventInformation>(sut.SentEmails[0].HistoryItems[0].EventInformation);
    }

    /// <summary>
    /// When a license update has fully completed (no lingering alarm), only the history item is present
    /// and it still appears in the email.
    /// </summary>
    [Fact]
    public async Task LicenseUpdate_OnlyHistoryItems_NoActiveAlarm_SendsEmailWithHistoryOnly()
    {
        AlarmHistoryItem historyItem = MakeHistoryItem(
            EventCategory.LicenseUpdate,
            agentId: 7,
            BaseTime.AddMinutes(-2),
            MakeLicenseUpdateInfo("container-applied", "applied.lic", "T-999", LicenseUpdateInformationType.Applied));

        IAlarmHistoryService historySvc = MakeHistoryService(EventCategory.LicenseUpdate, historyItem);

        (TestableAlarmMailingService sut, _, _, _, _, FakeTimeProvider time) = CreateSut(
            EventCategory.LicenseUpdate, alarmHistoryService: historySvc);
        await sut.StartAsync();
        await sut.ScheduleAsync();

        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        Assert.Empty(sut.SentEmails[0].CurrentAlarms);
        Assert.Single(sut.SentEmails[0].HistoryItems);
        LicenseUpdateEventInformation info = Assert.IsType<LicenseUpdateEventInformation>(
            sut.SentEmails[0].HistoryItems[0].EventInformation);
        Assert.Equal("container-applied", info.LicenseUpdates[0].ContainerId);
        Assert.Equal(LicenseUpdateInformationType.Applied, info.LicenseUpdates[0].LicenseUpdateInformationType);
    }

    /// <summary>
    /// Multiple license update history items from different agents must all appear
    /// in the single email dispatched at the aggregation window boundary.
    /// </summary>
    [Fact]
    public async Task LicenseUpdate_MultipleHistoryItems_AllIncludedInEmail()
    {
        AlarmHistoryItem[] items =
        [
            MakeHistoryItem(EventCategory.LicenseUpdate, agentId: 1, BaseTime.AddMinutes(-3),
                MakeLicenseUpdateInfo("container-1", "license-1.lic", "T-001", LicenseUpdateInformationType.Action)),
            MakeHistoryItem(EventCategory.LicenseUpdate, agentId: 2, BaseTime.AddMinutes(-2),
                MakeLicenseUpdateInfo("container-2", "license-2.lic", "T-001", LicenseUpdateInformationType.Applied))
        ];

        IAlarmHistoryService historySvc = MakeHistoryService(EventCategory.LicenseUpdate, items);

        (TestableAlarmMailingService sut, _, _, _, _, FakeTimeProvider time) = CreateSut(
            EventCategory.LicenseUpdate, alarmHistoryService: historySvc);
        await sut.StartAsync();
        await sut.ScheduleAsync();

        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Single(sut.SentEmails);
        Assert.Empty(sut.SentEmails[0].CurrentAlarms);
        Assert.Equal(2, sut.SentEmails[0].HistoryItems.Count);
        Assert.All(sut.SentEmails[0].HistoryItems,
            item => Assert.IsType<LicenseUpdateEventInformation>(item.EventInformation));
    }

    /// <summary>
    /// A software update that spans the alarm lifecycle (active > cleared) stores its history item
    /// in the DB; the very next poll serves it through GetItemsForMailingAsync so the email that is
    /// triggered after the alarm clears includes the completed update record.
    /// </summary>
    [Fact]
    public async Task SoftwareUpdate_AlarmActiveThenCleared_HistoryAccumulatedAcrossCycles()
    {
        SoftwareUpdateEventInformation swInfo = MakeSoftwareUpdateInfo("cytaRio", "8.0.0", "cytaRio-Setup.exe");
        AlarmHistoryItem completedHistoryItem = MakeHistoryItem(
            EventCategory.SoftwareUpdate, agentId: 1,
            BaseTime + AggregationWindow + TimeSpan.FromMinutes(1),
            MakeSoftwareUpdateInfo("cytaRio", "8.0.0", "cytaRio-Setup.exe"));

        IAlarmHistoryService historySvc = Substitute.For<IAlarmHistoryService>();
        // First query: returns nothing (system still installing)
        historySvc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
                  .Returns(
                      Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(
                          new Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>()));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut(
            EventCategory.SoftwareUpdate, alarmHistoryService: historySvc);
        await sut.StartAsync();

        AlarmState swAlarm = MakeAlarm(EventCategory.SoftwareUpdate, eventInfo: swInfo);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>> { [1] = [swAlarm] });

        await sut.ScheduleAsync();

        // Window fires while alarm is still active and history is empty
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Single(sut.SentEmails);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);
        Assert.Empty(sut.SentEmails[0].HistoryItems);

        // Cooldown ends: update has completed and written its history item
        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes);

        // Alarm cleared; next history query returns the completed history item
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>());
        // Replaces the earlier stub for all later calls, since both use Arg.Any and the most
        // recent Returns wins.
        historySvc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
                  .Returns(
                      Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(
                          new Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>
                          {
                              [EventCategory.SoftwareUpdate] = [completedHistoryItem]
                          }));

        // At 12:35 the cleared alarm and the new history open a window that closes at 12:40.
        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        // Second email must carry the history item but no current alarms
        Assert.Equal(2, sut.SentEmails.Count);
        Assert.Empty(sut.SentEmails[1].CurrentAlarms);
        Assert.Single(sut.SentEmails[1].HistoryItems);
        Assert.IsType<SoftwareUpdateEventInformation>(sut.SentEmails[1].HistoryItems[0].EventInformation);
    }

    /// <summary>
    /// Regression: when a software update alarm becomes active AND clears entirely within one
    /// aggregation window (so no intermediate email was sent), the after-cooldown email must still
    /// be scheduled because the history repository contains a new completed-update record.
    /// </summary>
    [Fact]
    public async Task SoftwareUpdate_AlarmClearedWithinAggregation_NoPriorEmail_HistoryStillTriggersSend()
    {
        SoftwareUpdateEventInformation swInfo = MakeSoftwareUpdateInfo("cytaRio", "8.0.0", "cytaRio-Setup.exe");
        AlarmHistoryItem completedHistoryItem = MakeHistoryItem(
            EventCategory.SoftwareUpdate, agentId: 1,
            BaseTime + TimeSpan.FromMinutes(3),
            MakeSoftwareUpdateInfo("cytaRio", "8.0.0", "cytaRio-Setup.exe"));

        IAlarmHistoryService historySvc = Substitute.For<IAlarmHistoryService>();
        // No history yet while alarm is active
        historySvc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
                  .Returns(
                      Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(
                          new Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>()));

        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut(
            EventCategory.SoftwareUpdate, alarmHistoryService: historySvc);
        await sut.StartAsync();

        AlarmState swAlarm = MakeAlarm(EventCategory.SoftwareUpdate, eventInfo: swInfo);
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>> { [1] = [swAlarm] });

        await sut.ScheduleAsync();
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);

        // Tick half the window - update activates at ~1 min and clears before window closes
        int midWindowTicks = (int)AggregationWindow.TotalMinutes / 2;
        // Integer division gives two ticks, reaching 12:02.
        await TickAsync(sut, time, midWindowTicks);
        // No email yet - configured for an aggregation window
        Assert.Equal(AlarmMailingPhase.Aggregating, sut.Phase);
        Assert.Empty(sut.SentEmails);

        // Alarm clears and history now contains the completed update
        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>());
        historySvc.GetItemsForMailingAsync(Arg.Any<IReadOnlyDictionary<EventCategory, DateTime?>>())
                  .Returns(
                      Task.FromResult<IReadOnlyDictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>>(
                          new Dictionary<EventCategory, IReadOnlyList<AlarmHistoryItem>>
                          {
                              [EventCategory.SoftwareUpdate] = [completedHistoryItem]
                          }));

        // The remaining three ticks reach 12:05 and close the window. The alarm is gone by then,
        // so only the history item can account for the send.
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes - midWindowTicks);

        // Window fires: history is not empty so CheckChange returns true - email must be sent
        Assert.Equal(AlarmMailingPhase.Cooldown, sut.Phase);
        Assert.Single(sut.SentEmails);
        Assert.Empty(sut.SentEmails[0].CurrentAlarms);
        Assert.Single(sut.SentEmails[0].HistoryItems);
        Assert.IsType<SoftwareUpdateEventInformation>(sut.SentEmails[0].HistoryItems[0].EventInformation);
    }

    /// <summary>
    /// Alarms of muted agents are left out of the email: agent 2's alarm is dropped and agent 1's
    /// is sent.
    /// </summary>
    [Fact]
    public async Task Mute_MutedAgentAlarm_ExcludedFromEmail()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        // Set after StartAsync and before the first cycle. The settings stub reads it on the next
        // GetAll.
        sut.MutedAgentIds = [2];

        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] = [MakeAlarm(EventCategory.Agent)],
            [2] = [MakeAlarm(EventCategory.Agent)]
        });

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Single(sut.SentEmails);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);
        Assert.Equal(1, sut.SentEmails[0].CurrentAlarms[0].AgentId);
    }

    /// <summary>
    /// With the only alarming agent muted, the window closing at 12:05 finds nothing to report.
    /// </summary>
    [Fact]
    public async Task Mute_AllAffectedAgentsMuted_NoEmailSent()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        sut.MutedAgentIds = [1];

        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] = [MakeAlarm(EventCategory.Agent)]
        });

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

    /// <summary>
    /// Server alarms carry no agent id, so agent muting cannot filter them, even when their
    /// category is Agent.
    /// </summary>
    [Fact]
    public async Task Mute_DoesNotAffectServerAlarms()
    {
        (TestableAlarmMailingService sut, _, IServerAlarmService serverService, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        sut.MutedAgentIds = [1];

        // The alarm has category Agent but comes from the server source.
        serverService.ServerAlarmStates.Returns([MakeAlarm(EventCategory.Agent)]);

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        Assert.Single(sut.SentEmails);
        Assert.Single(sut.SentEmails[0].CurrentAlarms);
        // A null agent id marks an alarm from the server source.
        Assert.Null(sut.SentEmails[0].CurrentAlarms[0].AgentId);
    }

    /// <summary>
    /// Muting an agent whose alarm was in the last email must not look like that alarm resolving.
    /// </summary>
    [Fact]
    public async Task Mute_AgentInLastSentSnapshot_DoesNotTriggerSpuriousResolvedEmail()
    {
        (TestableAlarmMailingService sut, IAgentAlarmService agentService, _, _, _, FakeTimeProvider time) = CreateSut();
        await sut.StartAsync();

        agentService.AgentAlarmStates.Returns(new Dictionary<int, IList<AlarmState>>
        {
            [1] = [MakeAlarm(EventCategory.Agent)],
            [2] = [MakeAlarm(EventCategory.Agent)]
        });

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);
        Assert.Single(sut.SentEmails);
        Assert.Equal(2, sut.SentEmails[0].CurrentAlarms.Count);

        // Wait for cooldown to expire so next aggregation cycle begins.
        await TickAsync(sut, time, (int)CooldownPeriod.TotalMinutes);

        // Mute agent 2 mid-incident; agent 1 alarm persists.
        sut.MutedAgentIds = [2];
        // Cycles run at 12:36 to 12:38. The 12:05 snapshot still holds agent 2, so a plain
        // comparison would see its alarm as gone. The test requires that not to count as a change.
        await TickAsync(sut, time, 3);

        // No email: muting agent 2 must not be reported as a resolved alarm.
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
        Assert.Single(sut.SentEmails); // only the original email
    }

    /// <summary>
    /// A completed history item from a muted agent must neither open a window nor appear in an
    /// email.
    /// </summary>
    [Fact]
    public async Task Mute_HistoryItemFromMutedAgent_DoesNotTriggerEmail()
    {
        AlarmHistoryItem[] items = { MakeHistoryItem(EventCategory.Agent, agentId: 2, BaseTime.AddMinutes(-1)) };
        IAlarmHistoryService alarmHistoryService = MakeHistoryService(EventCategory.Agent, items);

        (TestableAlarmMailingService sut, _, _, _, _, FakeTimeProvider time) = CreateSut(alarmHistoryService: alarmHistoryService);
        await sut.StartAsync();

        sut.MutedAgentIds = [2];

        await sut.ScheduleAsync();
        await TickAsync(sut, time, (int)AggregationWindow.TotalMinutes);

        // The item is returned on every cycle, yet because it comes from a muted agent it never
        // counts.
        Assert.Equal(AlarmMailingPhase.Idle, sut.Phase);
        Assert.Empty(sut.SentEmails);
    }

}
