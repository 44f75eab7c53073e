/*
 * These xUnit tests check AlarmMailingDataFilter, which works on the alarm data for one mail:
 * current alarms, the previous snapshot of alarm identities, and history items. The helpers build
 * that data with a fixed Performance category and times, and a fake event-information type whose
 * equality depends only on its Key. Agent-level entries carry an agent id, while server-level
 * entries use a null id in alarms and snapshots and -1 in history items. The tests cover three
 * checks: collecting referenced agent ids, removing entries for agents that are not visible, and
 * deciding whether anything is worth reporting.
 */
using qualelia.MS.Server.Models.Alarm;
using qualelia.MS.Server.Monitoring;
using qualelia.MS.Server.Monitoring.Mailing;
using qualelia.MS.Utilities.Internal.Monitoring.Events;
using qualelia.MS.Utilities.Internal.Monitoring.Models;
using Xunit;

namespace qualelia.MS.Server.Test.Mailing;

public class AlarmMailingDataFilterTests
{
    /// <summary>
    /// Test double for event information: two instances are equal exactly when their Key strings
    /// match, so a test can make an alarm and a snapshot entry match by sharing a key.
    /// </summary>
    private sealed record FakeEventInformation(string Key = "") : IEventInformation
    {
        /// <summary>
        /// Only the Key is compared, so separate instances with the same key count as the same
        /// event.
        /// </summary>
        public bool Equals(IEventInformation? other)
            => other is FakeEventInformation f && f.Key == Key;

        /// <summary>
        /// Ignores its argument and returns the instance unchanged, since no test here depends on
        /// subtraction.
        /// </summary>
        public IEventInformation Subtract(IEventInformation other) => this;

        /// <summary>
        /// Hashes the Key so that hash-based sets, such as the snapshot HashSet, agree with the
        /// Key-based equality above.
        /// </summary>
        public override int GetHashCode() => Key.GetHashCode();
    }

    /// <summary>
    /// Builds an active Performance alarm that starts at a fixed UTC time. Its agent is set by the
    /// tuple it is placed in, not by this helper.
    /// </summary>
    private static AlarmState MakeAlarm(int? agentId = null)
        => new()
        {
            Category = EventCategory.Performance,
            StartTimeUtc = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc),
            EventInformation = new FakeEventInformation(),
        };

    /// <summary>
    /// Builds a closed Performance history entry that lasts five minutes, from 11:00 to 11:05 UTC,
    /// for the given agent id, where -1 marks server level.
    /// </summary>
    private static AlarmHistoryItem MakeHistoryItem(int agentId)
        => new()
        {
            AgentId = agentId,
            Category = EventCategory.Performance,
            StartTime = new DateTime(2025, 1, 1, 11, 0, 0, DateTimeKind.Utc),
            EndTime = new DateTime(2025, 1, 1, 11, 5, 0, DateTimeKind.Utc),
            EventInformation = new FakeEventInformation(),
        };

    /// <summary>
    /// Any collection left null becomes empty, so each test supplies only the parts it cares about.
    /// The alias map is a new empty dictionary, which PreservesMetadata compares by reference.
    /// </summary>
    private static AlarmMailingData MakeData(
        List<(int? AgentId, AlarmState State)>? currentAlarms = null,
        HashSet<AlarmMailingIdentity>? previousSnapshot = null,
        IReadOnlyList<AlarmHistoryItem>? historyItems = null)
        => new()
        {
            Category = EventCategory.Performance,
            ServerAlias = "server",
            AgentAliases = new Dictionary<int, string>(),
            CurrentAlarms = currentAlarms ?? new List<(int?, AlarmState)>(),
            PreviousSnapshot = previousSnapshot ?? new HashSet<AlarmMailingIdentity>(),
            HistoryItems = historyItems ?? Array.Empty<AlarmHistoryItem>(),
        };

    // GetReferencedAgentIds

    [Fact]
    public void GetReferencedAgentIds_CollectsFromAllSources_ExcludesServerLevel()
    {
        // Each source holds one agent entry and one server-level entry. The agents give 1 from
        // alarms, 2 from the snapshot and 3 from history. The server-level entries, null twice and
        // -1 once, must not appear in the result.
        var data = MakeData(
            currentAlarms:
            [
                (1, MakeAlarm()),
                (null, MakeAlarm()),
            ],
            previousSnapshot:
            [
                new AlarmMailingIdentity(2, new FakeEventInformation("a")),
                new AlarmMailingIdentity(null, new FakeEventInformation("b")),
            ],
            historyItems:
            [
                MakeHistoryItem(3),
                MakeHistoryItem(-1),
            ]);

        var result = AlarmMailingDataFilter.GetReferencedAgentIds(data);

        // Sorting first means the test does not depend on the order of the returned ids.
        Assert.Equal(new[] { 1, 2, 3 }, result.OrderBy(id => id).ToArray());
    }

    // FilterForVisibleAgents

    [Fact]
    public void FilterForVisibleAgents_KeepsOnlyVisibleAgents()
    {
        var data = MakeData(
            currentAlarms:
            [
                (1, MakeAlarm()),
                (2, MakeAlarm()),
            ],
            previousSnapshot:
            [
                new AlarmMailingIdentity(1, new FakeEventInformation("p1")),
                new AlarmMailingIdentity(2, new FakeEventInformation("p2")),
            ],
            historyItems:
            [
                MakeHistoryItem(1),
                MakeHistoryItem(2),
            ]);

        // Only agent 1 is visible, so agent 2 must be removed from all three collections.
        var filtered = AlarmMailingDataFilter.FilterForVisibleAgents(data, visibleAgentIds: new HashSet<int> { 1 });

        Assert.Single(filtered.CurrentAlarms);
        Assert.Equal(1, filtered.CurrentAlarms[0].AgentId);

        Assert.Single(filtered.PreviousSnapshot);
        Assert.Equal(1, filtered.PreviousSnapshot.Single().AgentId);

        Assert.Single(filtered.HistoryItems);
        Assert.Equal(1, filtered.HistoryItems[0].AgentId);
    }

    [Fact]
    public void FilterForVisibleAgents_AlwaysKeepsServerLevelEntries()
    {
        // The visible set is empty, yet server-level entries must survive: the null alarm, the
        // null snapshot entry and the -1 history item.
        var data = MakeData(
            currentAlarms:
            [
                (null, MakeAlarm()),
                (2, MakeAlarm()),
            ],
            previousSnapshot:
            [
                new AlarmMailingIdentity(null, new FakeEventInformation("p")),
            ],
            historyItems:
            [
                MakeHistoryItem(-1),
                MakeHistoryItem(2),
            ]);

        var filtered = AlarmMailingDataFilter.FilterForVisibleAgents(data, visibleAgentIds: new HashSet<int>());

        Assert.Single(filtered.CurrentAlarms);
        Assert.Null(filtered.CurrentAlarms[0].AgentId);

        Assert.Single(filtered.PreviousSnapshot);

        Assert.Single(filtered.HistoryItems);
        Assert.Equal(-1, filtered.HistoryItems[0].AgentId);
    }

    [Fact]
    public void FilterForVisibleAgents_NoVisibleAgents_RemovesAllAgentSpecificEntries()
    {
        // With no visible agents, every entry here is agent-specific, so the filtered collections
        // must be empty.
        var data = MakeData(
            currentAlarms:
            [
                (1, MakeAlarm()),
                (2, MakeAlarm()),
            ],
            historyItems:
            [
                MakeHistoryItem(1),
            ]);

        var filtered = AlarmMailingDataFilter.FilterForVisibleAgents(data, visibleAgentIds: new HashSet<int>());

        Assert.Empty(filtered.CurrentAlarms);
        Assert.Empty(filtered.HistoryItems);
    }

    [Fact]
    public void FilterForVisibleAgents_PreservesMetadata()
    {
        var data = MakeData(currentAlarms: [(1, MakeAlarm())]);

        // Filtering must carry over Category and ServerAlias by value and reuse the same
        // AgentAliases instance rather than a copy.
        var filtered = AlarmMailingDataFilter.FilterForVisibleAgents(data, visibleAgentIds: new HashSet<int> { 1 });

        Assert.Equal(data.Category, filtered.Category);
        Assert.Equal(data.ServerAlias, filtered.ServerAlias);
        Assert.Same(data.AgentAliases, filtered.AgentAliases);
    }

    // HasReportableContent

    [Fact]
    public void HasReportableContent_CurrentAlarmsPresent_ReturnsTrue()
    {
        // An alarm with no matching snapshot entry counts as new, so the mail is reportable.
        var data = MakeData(currentAlarms: [(1, MakeAlarm())]);

        Assert.True(AlarmMailingDataFilter.HasReportableContent(data));
    }

    [Fact]
    public void HasReportableContent_HistoryPresent_ReturnsTrue()
    {
        var data = MakeData(historyItems: [MakeHistoryItem(1)]);

        Assert.True(AlarmMailingDataFilter.HasReportableContent(data));
    }

    [Fact]
    public void HasReportableContent_ResolvedSystemPresent_ReturnsTrue()
    {
        // A snapshot entry with no matching current alarm stands for a resolved problem, which is
        // reportable on its own.
        var data = MakeData(
            previousSnapshot:
            [
                new AlarmMailingIdentity(1, new FakeEventInformation("p"))
            ]);

        Assert.True(AlarmMailingDataFilter.HasReportableContent(data));
    }

    [Fact]
    public void HasReportableContent_SnapshotStillActive_Unchanged_ReturnsFalse()
    {
        // The alarm and the snapshot share one info instance, so they match and nothing has
        // changed since the last mail.
        var info = new FakeEventInformation("same");
        var data = MakeData(
            currentAlarms:
            [
                (1, new AlarmState { Category = EventCategory.Performance, EventInformation = info })
            ],
            previousSnapshot:
            [
                new AlarmMailingIdentity(1, info)
            ]);

        Assert.False(AlarmMailingDataFilter.HasReportableContent(data));
    }

    [Fact]
    public void HasReportableContent_NewAlarmAddedToSnapshot_ReturnsTrue()
    {
        var existingInfo = new FakeEventInformation("existing");
        var newInfo = new FakeEventInformation("added");
        // Agent 1 matches the snapshot but agent 2's alarm does not, so one new alarm makes the
        // data reportable.
        var data = MakeData(
            currentAlarms:
            [
                (1, new AlarmState { Category = EventCategory.Performance, EventInformation = existingInfo }),
                (2, new AlarmState { Category = EventCategory.Performance, EventInformation = newInfo }),
            ],
            previousSnapshot:
            [
                new AlarmMailingIdentity(1, existingInfo)
            ]);

        Assert.True(AlarmMailingDataFilter.HasReportableContent(data));
    }

    [Fact]
    public void HasReportableContent_UnchangedAlarmsButNewHistory_ReturnsTrue()
    {
        var info = new FakeEventInformation("same");
        // The alarms match the snapshot, but a history item alone is enough to make the data
        // reportable.
        var data = MakeData(
            currentAlarms:
            [
                (1, new AlarmState { Category = EventCategory.Performance, EventInformation = info })
            ],
            previousSnapshot:
            [
                new AlarmMailingIdentity(1, info)
            ],
            historyItems: [MakeHistoryItem(1)]);

        Assert.True(AlarmMailingDataFilter.HasReportableContent(data));
    }

    [Fact]
    public void HasReportableContent_Empty_ReturnsFalse()
    {
        // All three collections are empty, so there is nothing to send.
        var data = MakeData();

        Assert.False(AlarmMailingDataFilter.HasReportableContent(data));
    }

    [Fact]
    public void HasReportableContent_OnlyAlreadyActiveSnapshotMatchingCurrent_IsReportableButFilteredAwayWhenInvisible()
    {
        // Agent 5 has an alarm and a history item, which would be reportable. With no visible
        // agents the filter removes both and leaves no server-level entries, so the filtered data
        // is not reportable.
        var data = MakeData(
            currentAlarms: [(5, MakeAlarm())],
            historyItems: [MakeHistoryItem(5)]);

        var filtered = AlarmMailingDataFilter.FilterForVisibleAgents(data, visibleAgentIds: new HashSet<int>());

        Assert.False(AlarmMailingDataFilter.HasReportableContent(filtered));
    }
}
