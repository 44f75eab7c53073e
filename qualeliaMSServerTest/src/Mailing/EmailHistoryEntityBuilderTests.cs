/*
 * Tests for EmailHistoryEntityBuilder in two parts: a truth table for DetermineRuleState, and
 * Build scenarios that turn alarm or server-status mailing data into an email history entity. Each
 * Build test makes its input in place, calls Build with the account "default", a recipient list
 * and the shared fake clock, then checks Account, Recipients, Category, TimestampSent or the
 * AgentRuleStates entries. An agent is matched across CurrentAlarms, PreviousSnapshot and
 * HistoryItems by its id, and a null id counts as the server-level id -1. FakeEventInformation
 * supplies event identities that compare equal by key.
 */
using qualelia.MS.Server;
using qualelia.MS.Server.Monitoring;
using qualelia.MS.Server.Monitoring.Mailing;
using qualelia.MS.Server.Models.Alarm;
using qualelia.MS.Utilities.Internal.Monitoring.Emails;
using qualelia.MS.Utilities.Internal.Monitoring.Events;
using qualelia.MS.Utilities.Internal.Monitoring.Models;
using Microsoft.Extensions.Time.Testing;

namespace qualelia.MS.Server.Test.Mailing;

public class EmailHistoryEntityBuilderTests
{
    /// <summary>
    /// The clock is fixed at 2025-01-01 12:00 UTC and never advanced, so every TimestampSent
    /// assertion expects exactly this instant.
    /// </summary>
    private readonly FakeTimeProvider _timeProvider = new(new DateTimeOffset(2025, 1, 1, 12, 0, 0, TimeSpan.Zero));

    /// <summary>
    /// Rows read as (wasActive, isActive, historyItemCount). With no history items the plain
    /// transition decides: false→true and true→true give Violated, true→false gives Recovered. With
    /// one item, only true→false stays Recovered, because that item is the recovery itself; any
    /// other pair gives ViolatedAndRecovered. With two or more items every pair gives
    /// ViolatedAndRecovered. (false, false, 0) gives null, meaning there is nothing to report.
    /// </summary>
    [Theory]
    [InlineData(false, true, 0, RuleState.Violated)]
    [InlineData(true, true, 0, RuleState.Violated)]
    [InlineData(true, false, 0, RuleState.Recovered)]
    [InlineData(true, false, 1, RuleState.Recovered)]
    [InlineData(true, true, 1, RuleState.ViolatedAndRecovered)]
    [InlineData(true, false, 2, RuleState.ViolatedAndRecovered)]
    [InlineData(true, true, 2, RuleState.ViolatedAndRecovered)]
    [InlineData(false, false, 1, RuleState.ViolatedAndRecovered)]
    [InlineData(false, true, 1, RuleState.ViolatedAndRecovered)]
    [InlineData(false, false, 2, RuleState.ViolatedAndRecovered)]
    [InlineData(false, true, 2, RuleState.ViolatedAndRecovered)]
    [InlineData(false, false, 0, null)]
    public void DetermineRuleState_ReturnsExpectedState(bool wasActive, bool isActive, int historyItemCount, RuleState? expected)
    {
        // A null result is compared directly, so DetermineRuleState must return null rather than a
        // default enum value for an agent with no activity.
        var actual = EmailHistoryEntityBuilder.DetermineRuleState(wasActive, isActive, historyItemCount);

        Assert.Equal(expected, actual);
    }

    [Fact]
    public void Build_CopiesAccountRecipientsAndCategory()
    {
        // All collections empty: only the copied header fields can be checked, and no agent
        // produces a state.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot = [],
            HistoryItems = [],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io", "user2@test.io"], _timeProvider);

        Assert.Equal("default", entity.Account);
        // The recipient list must come through in the order it was passed, since Assert.Equal on a
        // sequence compares element by element.
        Assert.Equal(["user1@test.io", "user2@test.io"], entity.Recipients);
        Assert.Equal(EventCategory.ProcessData, entity.Category);
        // No current alarm, snapshot or history entry exists, so Build adds no entry, in line with
        // the null row of the table above.
        Assert.Empty(entity.AgentRuleStates);
    }

    [Fact]
    public void Build_CurrentAlarm_IsViolated()
    {
        // Agent 1 is only in CurrentAlarms, which is the (false, true, 0) row and gives Violated.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms =
            [
                (1, new AlarmState
                {
                    Category = EventCategory.ProcessData,
                    StartTimeUtc = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc),
                    EventInformation = new FakeEventInformation("a1"),
                })
            ],
            PreviousSnapshot = [],
            HistoryItems = [],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(1, state.AgentId);
        Assert.Equal(RuleState.Violated, state.RuleState);
    }

    [Fact]
    public void Build_ServerLevelCurrentAlarm_IsViolatedWithServerLevelId()
    {
        // A current alarm whose agent id is null is reported under agent id -1.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms =
            [
                (null, new AlarmState
                {
                    Category = EventCategory.ProcessData,
                    StartTimeUtc = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc),
                    EventInformation = new FakeEventInformation("server"),
                })
            ],
            PreviousSnapshot = [],
            HistoryItems = [],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        // -1 is the server-level id, the same one used for server-status emails.
        Assert.Equal(-1, state.AgentId);
        Assert.Equal(RuleState.Violated, state.RuleState);
    }

    [Fact]
    public void Build_SnapshotAgentWithOneHistoryItem_NotCurrent_IsRecovered()
    {
        // Agent 1 was in the previous snapshot, is not current and has one history item: (true,
        // false, 1) gives Recovered.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot =
            [
                new AlarmMailingIdentity(1, new FakeEventInformation("a1")),
            ],
            HistoryItems =
            [
                new AlarmHistoryItem { AgentId = 1 },
            ],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(1, state.AgentId);
        Assert.Equal(RuleState.Recovered, state.RuleState);
    }

    [Fact]
    public void Build_SnapshotAgentWithOneHistoryItem_StillCurrent_IsViolatedAndRecovered()
    {
        // Same as the previous test but agent 1 is still current: (true, true, 1) gives
        // ViolatedAndRecovered, because the history item shows it recovered once before violating
        // again.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms =
            [
                (1, new AlarmState
                {
                    Category = EventCategory.ProcessData,
                    StartTimeUtc = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc),
                    EventInformation = new FakeEventInformation("a1"),
                })
            ],
            PreviousSnapshot =
            [
                new AlarmMailingIdentity(1, new FakeEventInformation("a1")),
            ],
            HistoryItems =
            [
                new AlarmHistoryItem { AgentId = 1 },
            ],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(1, state.AgentId);
        Assert.Equal(RuleState.ViolatedAndRecovered, state.RuleState);
    }

    [Fact]
    public void Build_SnapshotAgentWithoutHistoryItems_NotCurrent_IsRecovered()
    {
        // Snapshot only, no history and not current: (true, false, 0) gives Recovered, so the
        // state does not rely on history items being present.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot =
            [
                new AlarmMailingIdentity(1, new FakeEventInformation("a1")),
            ],
            HistoryItems = [],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(1, state.AgentId);
        Assert.Equal(RuleState.Recovered, state.RuleState);
    }

    [Fact]
    public void Build_OneHistoryItemWithoutSnapshot_IsViolatedAndRecovered()
    {
        // A history item without a snapshot entry or current alarm means the agent both violated
        // and recovered inside the interval: (false, false, 1).
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot = [],
            HistoryItems =
            [
                new AlarmHistoryItem { AgentId = 1 },
            ],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(1, state.AgentId);
        Assert.Equal(RuleState.ViolatedAndRecovered, state.RuleState);
    }

    [Fact]
    public void Build_MultipleHistoryItemsWithOneSnapshot_IsViolatedAndRecovered()
    {
        // Two history items for an agent that was in the snapshot and is no longer current: (true,
        // false, 2). The count is above one, so ViolatedAndRecovered wins over Recovered.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot =
            [
                new AlarmMailingIdentity(1, new FakeEventInformation("a1")),
            ],
            HistoryItems =
            [
                new AlarmHistoryItem { AgentId = 1 },
                new AlarmHistoryItem { AgentId = 1 },
            ],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(1, state.AgentId);
        Assert.Equal(RuleState.ViolatedAndRecovered, state.RuleState);
    }

    [Fact]
    public void Build_ServerLevelSnapshotWithHistoryItem_NotCurrent_IsRecoveredWithServerLevelId()
    {
        // The snapshot holds a null agent id while the history item already carries -1.
        // Assert.Single below passes only if both are merged under the one id -1; separate keys
        // would give two entries.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot =
            [
                new AlarmMailingIdentity(null, new FakeEventInformation("server")),
            ],
            HistoryItems =
            [
                new AlarmHistoryItem { AgentId = -1 },
            ],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(-1, state.AgentId);
        Assert.Equal(RuleState.Recovered, state.RuleState);
    }

    [Fact]
    public void Build_AgentFlappedTwiceWithoutSnapshot_NotCurrent_IsViolatedAndRecovered()
    {
        // Two history items with no snapshot and no current alarm: (false, false, 2) gives
        // ViolatedAndRecovered.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot = [],
            HistoryItems =
            [
                new AlarmHistoryItem { AgentId = 1 },
                new AlarmHistoryItem { AgentId = 1 },
            ],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(1, state.AgentId);
        Assert.Equal(RuleState.ViolatedAndRecovered, state.RuleState);
    }

    [Fact]
    public void Build_AgentFlappedTwiceWithoutSnapshot_StillCurrent_IsViolatedAndRecovered()
    {
        // Two history items and still current, without a snapshot: (false, true, 2) also gives
        // ViolatedAndRecovered, not Violated.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms =
            [
                (1, new AlarmState
                {
                    Category = EventCategory.ProcessData,
                    StartTimeUtc = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc),
                    EventInformation = new FakeEventInformation("a1"),
                })
            ],
            PreviousSnapshot = [],
            HistoryItems =
            [
                new AlarmHistoryItem { AgentId = 1 },
                new AlarmHistoryItem { AgentId = 1 },
            ],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(1, state.AgentId);
        Assert.Equal(RuleState.ViolatedAndRecovered, state.RuleState);
    }

    [Fact]
    public void Build_ExampleEmail_ProducesRecoveredAndViolatedAndRecovered()
    {
        // Agent 1: snapshot, one history item, not current, which is (true, false, 1) and gives
        // Recovered. Agent 2: history only, which is (false, false, 1) and gives
        // ViolatedAndRecovered.
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot =
            [
                new AlarmMailingIdentity(1, new FakeEventInformation("a1")),
            ],
            HistoryItems =
            [
                new AlarmHistoryItem { AgentId = 2 },
                new AlarmHistoryItem { AgentId = 1 },
            ],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        // Exactly one entry per agent, even though the history and the snapshot both mention agent
        // 1.
        Assert.Equal(2, entity.AgentRuleStates.Count);
        // Agent 1 must be at index 0 even though HistoryItems lists agent 2 first, so the order of
        // the list is part of what this test expects.
        Assert.Equal(1, entity.AgentRuleStates[0].AgentId);
        Assert.Equal(RuleState.Recovered, entity.AgentRuleStates[0].RuleState);
        Assert.Equal(2, entity.AgentRuleStates[1].AgentId);
        Assert.Equal(RuleState.ViolatedAndRecovered, entity.AgentRuleStates[1].RuleState);
    }

    [Fact]
    public void Build_ServerStatus_ProducesSingleServerLevelViolatedState()
    {
        // Server-status data carries no agents or alarms, only a category, start time and alias.
        var mailingData = new ServerStatusMailingData
        {
            Category = EventCategory.OpcStackFailed,
            StartTime = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc),
            ServerAlias = "server",
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io", "user2@test.io"], _timeProvider);

        Assert.Equal("default", entity.Account);
        Assert.Equal(["user1@test.io", "user2@test.io"], entity.Recipients);
        Assert.Equal(EventCategory.OpcStackFailed, entity.Category);

        // A server-status email always yields exactly one entry.
        var state = Assert.Single(entity.AgentRuleStates);
        Assert.Equal(-1, state.AgentId);
        // The state is fixed to OpcUaServerStateChanged whatever the category, here
        // OpcStackFailed.
        Assert.Equal(RuleState.OpcUaServerStateChanged, state.RuleState);
    }

    [Fact]
    public void Build_AlarmEmail_UsesTimeFromTimeProvider()
    {
        var mailingData = new AlarmMailingData
        {
            Category = EventCategory.ProcessData,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = [],
            PreviousSnapshot = [],
            HistoryItems = [],
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        // TimestampSent equals the fake clock's UtcNow as a UTC DateTime, not some time taken from
        // the alarm data.
        Assert.Equal(new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc), entity.TimestampSent);
    }

    [Fact]
    public void Build_ServerStatus_UsesTimeFromTimeProvider()
    {
        // StartTime (2024-01-01 13:30) differs from the clock on purpose, so the assertion shows
        // TimestampSent is taken from the time provider and not from StartTime.
        var mailingData = new ServerStatusMailingData
        {
            Category = EventCategory.OpcStackFailed,
            StartTime = new DateTime(2024, 1, 1, 13, 30, 0, DateTimeKind.Utc),
            ServerAlias = "server",
        };

        var entity = EmailHistoryEntityBuilder.Build(
            mailingData, "default", ["user1@test.io"], _timeProvider);

        Assert.Equal(new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc), entity.TimestampSent);
    }

    /// <summary>
    /// A minimal IEventInformation whose identity is its Key string. It is used in alarms and
    /// snapshot identities, so the same key in CurrentAlarms and PreviousSnapshot counts as the
    /// same event.
    /// </summary>
    private sealed record FakeEventInformation(string Key) : IEventInformation
    {
        /// <summary>
        /// Interface equality: only another FakeEventInformation with the same Key is equal. Any
        /// other IEventInformation type, or null, is unequal.
        /// </summary>
        public bool Equals(IEventInformation? other)
        {
            return other is FakeEventInformation info && info.Key == Key;
        }

        /// <summary>
        /// Subtract returns this instance unchanged. None of these tests rely on it changing
        /// anything.
        /// </summary>
        public IEventInformation Subtract(IEventInformation other)
        {
            return this;
        }

        /// <summary>
        /// The hash comes from Key alone, matching the key-only equality, so equal instances hash
        /// alike in sets and dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }
}
