/*
 * Exercises the static alarm mail builder through its two entry points, BuildEmailBody and
 * BuildEmailSubject, by checking substrings of the HTML or subject text it returns. Each body test
 * builds AlarmMailingData with MakeData, sometimes fed by MakeAlarm and MakeHistoryItem, then
 * calls BuildEmailBody with the English culture and asserts with Contains or DoesNotContain.
 * Expected text is either literal English or read through Resolve from the same resource set in
 * the same culture, so most checks track the resource contents. The alias table, the base time and
 * the fake event type are shared by the tests and are never modified by them.
 */
namespace qualelia.MS.Server.Test.Email;

using System.Collections.Generic;
using System.Globalization;
using System.Text;

using qualelia.MS.Utilities.Internal.Monitoring.EventInformation;
using qualelia.MS.Utilities.Internal.Monitoring.Events;
using qualelia.MS.Utilities.Internal.Monitoring.Models;

using qualelia.MS.Server.Models.Alarm;
using qualelia.MS.Server.Models.Licensing;
using qualelia.MS.Server.Models.SwUpdate;
using qualelia.MS.Server.Monitoring;
using qualelia.MS.Server.Monitoring.EventInformation;
using qualelia.MS.Server.Monitoring.Mailing;
using qualelia.MS.Server.Properties;

using Xunit;

public class AlarmMailingTemplateBuilderTests
{
    /// <summary>
    /// Default alias that MakeData passes to the builder. Tests then look for it both verbatim and
    /// wrapped in strong tags.
    /// </summary>
    private const string TestServerAlias = "TestServer";
    /// <summary>
    /// Neutral English culture given to both the builder and Resolve, so literal English
    /// expectations, resource lookups and date patterns all use one language. xUnit creates a new
    /// class instance per test, so each test gets its own copy of this field.
    /// </summary>
    private readonly CultureInfo CULTURE_EN = new("en");
    /// <summary>
    /// UTC-kinded instant used as the default alarm start and as a history start. The kind matters
    /// because expected times are produced with ToLocalTime.
    /// </summary>
    private static readonly DateTime BaseTime = new(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Shared alias table used unless a test passes its own. Each id used by the tests maps to a
    /// distinct label that assertions can search for. Id 9999 is absent, and the fallback-to-id
    /// test relies on that.
    /// </summary>
    private static readonly Dictionary<int, string> AgentAliases = new()
    {
        { 1, "Agent-1" },
        { 2, "Agent-2" },
        { 3, "Agent-3" },
        { 5, "Agent-5" },
        { 7, "Agent-7" },
        { 10, "Agent-10" },
        { 42, "Agent-42" },
        { 99, "Agent-99" },
    };

    /// <summary>
    /// Builds an alarm with the given category and event info. Without an explicit start time it
    /// uses the shared base time, so all alarms in one test share a timestamp.
    /// </summary>
    private static AlarmState MakeAlarm(EventCategory category, IEventInformation eventInfo, DateTime? startTime = null)
        => new()
        {
            Category = category,
            StartTimeUtc = startTime ?? BaseTime,
            EventInformation = eventInfo,
        };

    /// <summary>
    /// Assembles builder input whose defaults describe nothing to report: an empty current-alarm
    /// list, no previous snapshot, no history, the test server alias and the shared alias table.
    /// Each test overrides only the fields it exercises. A null snapshot and null history are
    /// passed through as null rather than replaced by empty collections, so the tests also cover
    /// how the builder treats null input.
    /// </summary>
    private static AlarmMailingData MakeData(
        EventCategory category,
        List<(int? AgentId, AlarmState Alarm)>? currentAlarms = null,
        HashSet<AlarmMailingIdentity>? previousSnapshot = null,
        IReadOnlyList<AlarmHistoryItem>? historyItems = null,
        string serverAlias = TestServerAlias,
        Dictionary<int, string>? agentAliases = null)
        => new()
        {
            Category = category,
            CurrentAlarms = currentAlarms ?? new List<(int?, AlarmState)>(),
            PreviousSnapshot = previousSnapshot,
            HistoryItems = historyItems,
            ServerAlias = serverAlias,
            AgentAliases = agentAliases ?? AgentAliases,
        };

    /// <summary>
    /// Builds a closed history entry that has both a start and an end time. Event info defaults to
    /// null, so the history tests cover entries that carry no details.
    /// </summary>
    private static AlarmHistoryItem MakeHistoryItem(
        EventCategory category,
        int agentId,
        DateTime startTime,
        DateTime endTime,
        IEventInformation? eventInfo = null)
        => new()
        {
            AgentId = agentId,
            Category = category,
            StartTime = startTime,
            EndTime = endTime,
            EventInformation = eventInfo,
        };

    /// <summary>
    /// Looks up a resource string by key name in the English culture and returns an empty string
    /// when the lookup yields null. Expected text therefore follows the resource file rather than
    /// copy written into the tests.
    /// </summary>
    private string Resolve(string key)
        => Resources.ResourceManager.GetString(key, CULTURE_EN) ?? "";

    // ── Full email body ────────────────────────────────────────────────────────

    [Fact]
    public void BuildEmailBody_ReturnsValidHtmlStructure()
    {
        // An empty alarm set is enough here, because the document skeleton is expected even when
        // there is nothing to report.
        var data = MakeData(EventCategory.Cpu, serverAlias: TestServerAlias);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // Checks only the doctype and the closing body tag, that is, that both ends of a full HTML
        // document are present.
        Assert.Contains("<!DOCTYPE html>", body);
        Assert.Contains("</body>", body);
    }

    [Fact]
    public void BuildEmailBody_ContainsCategoryDisplayName()
    {
        var data = MakeData(EventCategory.Cpu, serverAlias: TestServerAlias);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // The display name comes from the CpuThreshold resource rather than from the enum name, so
        // this checks the mapping from the CPU category to its resource.
        Assert.Contains(Resolve(nameof(Resources.EventCategory_CpuThreshold)), body);
    }

    [Fact]
    public void BuildEmailBody_ContainsGreeting()
    {
        var data = MakeData(EventCategory.Cpu, serverAlias: TestServerAlias);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // Literal English text, so a reworded greeting resource fails this test even if the
        // structure is intact.
        Assert.Contains("Hello,", body);
    }

    [Fact]
    public void BuildEmailBody_ContainsServerAlias()
    {
        var data = MakeData(EventCategory.Cpu, serverAlias: TestServerAlias);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains(TestServerAlias, body);
        // The second assertion requires the alias inside strong tags; the first alone would also
        // pass if the alias appeared somewhere else in the body.
        Assert.Contains($"<strong>{TestServerAlias}</strong>", body);
    }

    [Fact]
    public void BuildEmailBody_ContainsStatusChangedMessage()
    {
        var data = MakeData(EventCategory.Cpu, serverAlias: TestServerAlias);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // Only a fragment of a longer sentence is asserted, which leaves the rest of that sentence
        // free to change.
        Assert.Contains("detected status changes for this rule", body);
    }

    [Fact]
    public void BuildEmailBody_ContainsRuleName()
    {
        var data = MakeData(EventCategory.Cpu, serverAlias: TestServerAlias);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains(Resolve(nameof(Resources.EventCategory_CpuThreshold)), body);
    }

    [Fact]
    public void BuildEmailBody_ContainsFooterMessage()
    {
        var data = MakeData(EventCategory.Cpu, serverAlias: TestServerAlias);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // Matches a fragment of the footer text in English.
        Assert.Contains("Automated message", body);
    }

    [Fact]
    public void BuildEmailBody_ContainsReviewAction()
    {
        var data = MakeData(EventCategory.Cpu, serverAlias: TestServerAlias);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // The full call-to-action sentence is matched exactly, so any rewording in the English
        // resources breaks this test.
        Assert.Contains("Open qualeliaManagementStudio to review and take action if needed", body);
    }

    [Fact]
    public void BuildEmailBody_HtmlEncodesServerAlias()
    {
        // An alias containing a script element checks that the server alias is HTML-encoded before
        // it is inserted.
        var data = MakeData(EventCategory.Cpu, serverAlias: "<script>xss</script>");
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // The raw opening tag must be absent everywhere in the body and its entity-escaped form
        // must be present, which shows the alias was escaped rather than dropped.
        Assert.DoesNotContain("<script>", body);
        Assert.Contains("&lt;script&gt;", body);
    }

    // ── Violated & Recovered sections ─────────────────────────────────────────

    [Fact]
    public void BuildEmailBody_NoAlarms_NoPrevious_NoViolatedOrRecoveredSections()
    {
        // With no current alarms and a null previous snapshot nothing is new and nothing has
        // recovered, so neither section heading may appear.
        var data = MakeData(EventCategory.Cpu, previousSnapshot: null);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.DoesNotContain("Affected systems", body);
        Assert.DoesNotContain("No longer affected", body);
    }

    [Fact]
    public void BuildEmailBody_AllResolved_ShowsRecoveredSection()
    {
        // Previously 1 alarm, now none → 1 recovered
        var prev = new HashSet<AlarmMailingIdentity> { new(1, new FakeEventInformation("a")) };
        // The current alarm list keeps MakeData's empty default, so the single snapshot identity
        // has no match and counts as recovered.
        var data = MakeData(EventCategory.Cpu, previousSnapshot: prev);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // Interpolating the constant {1} simply yields 1, so the expected heading is the section
        // text followed by (1).
        Assert.Contains($"No longer affected ({1})", body);
        Assert.DoesNotContain("Affected systems", body);
    }

    [Fact]
    public void BuildEmailBody_NewAlarms_ShowsViolatedSection()
    {
        // Previously empty, now 1 new alarm → 1 violated
        var evt = new FakeEventInformation("a");
        // Agent 1 with key a has no counterpart in the null previous snapshot, so it lands in the
        // affected section only.
        var alarms = new List<(int?, AlarmState)> { (1, MakeAlarm(EventCategory.Cpu, evt)) };
        var data = MakeData(EventCategory.Cpu, currentAlarms: alarms, previousSnapshot: null);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains($"Affected systems ({1})", body);
        Assert.DoesNotContain("No longer affected", body);
    }

    [Fact]
    public void BuildEmailBody_MixedNewAndResolved_ShowsBothSections()
    {
        // Previously: old, new. Now: new, brand-new. → affected=2, resolved=1
        var a = new FakeEventInformation("old");
        var b = new FakeEventInformation("new");
        // Identity (1, old) has no current counterpart and becomes the single recovered entry.
        // Identity (2, new) is matched by agent 2's current alarm, which holds the same fake
        // instance.
        var prev = new HashSet<AlarmMailingIdentity>
        {
            new(1, a),
            new(2, b),
        };
        // Agent 3's alarm with key brand-new is not in the snapshot at all.
        var alarms = new List<(int?, AlarmState)>
        {
            (2, MakeAlarm(EventCategory.Cpu, b)),
            (3, MakeAlarm(EventCategory.Cpu, new FakeEventInformation("brand-new"))),
        };
        // Worked through: the current list has 2 entries, so the expected affected count is 2
        // (carried-over agent 2 plus new agent 3), not just the 1 new alarm. Previous minus
        // current leaves only agent 1, so the recovered count is 1.
        var data = MakeData(EventCategory.Cpu, currentAlarms: alarms, previousSnapshot: prev);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains($"Affected systems ({2})", body);
        Assert.Contains($"No longer affected ({1})", body);
    }

    // ── Historical items section ───────────────────────────────────────────────

    [Fact]
    public void BuildEmailBody_NoHistoryItems_NoHistorySection()
    {
        // A null history, rather than an empty list, must suppress the activity section heading.
        var data = MakeData(EventCategory.Cpu, historyItems: null);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.DoesNotContain("Activity since last notification", body);
    }

    [Fact]
    public void BuildEmailBody_HistoryItems_ShowsHistorySectionWithCount()
    {
        // One history entry spanning thirty minutes from the base time. The heading is expected
        // with the entry count 1 in parentheses.
        var history = new List<AlarmHistoryItem>
        {
            MakeHistoryItem(EventCategory.Cpu, 1, BaseTime, BaseTime.AddMinutes(30)),
        };
        var data = MakeData(EventCategory.Cpu, historyItems: history);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains($"Activity since last notification (1)", body);
    }

    [Fact]
    public void BuildEmailBody_HistoryItem_ShowsBothOccurredAndResolvedTimes()
    {
        // Start and end are an hour and a half apart, so the occurred line and the resolved line
        // cannot match each other's expected text.
        var startTime = new DateTime(2025, 1, 1, 10, 0, 0, DateTimeKind.Utc);
        var endTime = new DateTime(2025, 1, 1, 11, 30, 0, DateTimeKind.Utc);
        var history = new List<AlarmHistoryItem>
        {
            MakeHistoryItem(EventCategory.Cpu, 1, startTime, endTime),
        };
        var data = MakeData(EventCategory.Cpu, historyItems: history);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // Expected lines fill the history format resources with the local-time short date-and-time
        // ("g") rendering in English. The assertions therefore follow the machine's time zone, and
        // the builder must render the same local form for them to pass.
        var expectedOccurred = string.Format(Resolve(nameof(Resources.AlarmMailing_Format_HistoryOccurred)), startTime.ToLocalTime().ToString("g", CULTURE_EN));
        var expectedResolved = string.Format(Resolve(nameof(Resources.AlarmMailing_Format_HistoryResolved)), endTime.ToLocalTime().ToString("g", CULTURE_EN));

        Assert.Contains(expectedOccurred, body);
        Assert.Contains(expectedResolved, body);
    }

    [Fact]
    public void BuildEmailBody_ServerHistoryItem_ShowsTimesWithoutAgentId()
    {
        var startTime = new DateTime(2025, 1, 1, 8, 0, 0, DateTimeKind.Utc);
        var endTime = new DateTime(2025, 1, 1, 9, 0, 0, DateTimeKind.Utc);
        var history = new List<AlarmHistoryItem>
        {
            MakeHistoryItem(EventCategory.ManagementStudioCertificateExpiring, -1, startTime, endTime),
        };
        var data = MakeData(EventCategory.ManagementStudioCertificateExpiring, historyItems: history);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        var expectedOccurred = string.Format(Resolve(nameof(Resources.AlarmMailing_Format_HistoryOccurred)), startTime.ToLocalTime().ToString("g", CULTURE_EN));
        var expectedResolved = string.Format(Resolve(nameof(Resources.AlarmMailing_Format_HistoryResolved)), endTime.ToLocalTime().ToString("g", CULTURE_EN));

        Assert.Contains(expectedOccurred, body);
        Assert.Contains(expectedResolved, body);
        // The not-available placeholder must be absent from the whole body, so no agent label may
        // be printed for this entry.
        Assert.DoesNotContain(Resources.AlarmMailing_NotAvailable, body);
    }

    // ── Agent formatting ───────────────────────────────────────────────────────

    [Fact]
    public void BuildEmailBody_SimpleAgentAlarm_ShowsOnlyAgentName_NoDetails()
    {
        // Fake event information carries no details → no detail line
        var alarms = new List<(int?, AlarmState)>
        {
            (42, MakeAlarm(EventCategory.Cpu, new FakeEventInformation("a"))),
            (99, MakeAlarm(EventCategory.Cpu, new FakeEventInformation("b"))),
        };
        // Both alarms carry fake event info, which has no detail data.
        var data = MakeData(EventCategory.Cpu, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains("Agent-42", body);
        Assert.Contains("Agent-99", body);
        // The alias followed by a space and the dash begins a detail suffix. Since the fakes have
        // no details, that suffix must not follow either alias.
        Assert.DoesNotContain("Agent-42 —", body);
        Assert.DoesNotContain("Agent-99 —", body);
    }

    [Fact]
    public void BuildEmailBody_NullAgentId_DisplaysNA()
    {
        var alarms = new List<(int?, AlarmState)>
        {
            (null, MakeAlarm(EventCategory.Cpu, new FakeEventInformation(""))),
        };
        // A null agent id cannot be looked up in the alias table, so the English not-available
        // text is expected in its place.
        var data = MakeData(EventCategory.Cpu, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains(Resolve(nameof(Resources.AlarmMailing_NotAvailable)), body);
    }

    [Fact]
    public void BuildEmailBody_ResolvedAlarms_ShowsAgentIdsAsBulletPoints()
    {
        // Two identities with distinct keys and agents, both left unmatched by the empty current
        // list.
        var prev = new HashSet<AlarmMailingIdentity>
        {
            new(42, new FakeEventInformation("resolved")),
            new(7, new FakeEventInformation("also-resolved")),
        };
        // Both agents are expected as recovered entries, each shown by its alias rather than its
        // number.
        var data = MakeData(EventCategory.Cpu, previousSnapshot: prev);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains("Agent-42", body);
        Assert.Contains("Agent-7", body);
    }

    [Fact]
    public void BuildEmailBody_ResolvedNullAgentId_DisplaysNA()
    {
        var prev = new HashSet<AlarmMailingIdentity>
        {
            new(null, new FakeEventInformation("resolved")),
        };
        // A null agent id on the recovered side gets the same not-available placeholder as on the
        // affected side.
        var data = MakeData(EventCategory.Cpu, previousSnapshot: prev);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains(Resolve(nameof(Resources.AlarmMailing_NotAvailable)), body);
    }

    [Fact]
    public void BuildEmailBody_AgentAliasNotFound_FallsBackToAgentId()
    {
        // AgentAliases does not contain agent 9999
        var alarms = new List<(int?, AlarmState)>
        {
            (9999, MakeAlarm(EventCategory.Cpu, new FakeEventInformation(""))),
        };
        // Agent 9999 has no alias entry, so its numeric id is expected as the label instead.
        var data = MakeData(EventCategory.Cpu, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains("9999", body);
    }

    [Fact]
    public void BuildEmailBody_AgentAlias_IsHtmlEncoded()
    {
        // The replacement table maps agent 42 to markup.
        var specialAliases = new Dictionary<int, string>
        {
            { 42, "<b>xss</b>" },
        };
        var alarms = new List<(int?, AlarmState)>
        {
            (42, MakeAlarm(EventCategory.Cpu, new FakeEventInformation(""))),
        };
        // Passing a custom table replaces the shared one entirely, so agent 42 resolves to markup
        // that must come out escaped.
        var data = MakeData(EventCategory.Cpu, currentAlarms: alarms, agentAliases: specialAliases);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.DoesNotContain("<b>xss</b>", body);
        Assert.Contains("&lt;b&gt;xss&lt;/b&gt;", body);
    }

    // ── Event details: software update ─────────────────────────────────────────

    [Fact]
    public void BuildEmailBody_SoftwareUpdate_ShowsProductAndVersion()
    {
        // One product with a target version. Both strings must reach the detail line next to the
        // agent alias.
        var eventInfo = new SoftwareUpdateEventInformation(new List<SwUpdateInformation>
        {
            new() { ProductName = "qualeliaPDA", TargetVersion = "8.5.0" },
        });
        var alarms = new List<(int?, AlarmState)>
        {
            (7, MakeAlarm(EventCategory.SwUpdateMonitoring, eventInfo)),
        };
        var data = MakeData(EventCategory.SwUpdateMonitoring, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains("Agent-7", body);
        Assert.Contains("qualeliaPDA", body);
        Assert.Contains("8.5.0", body);
        // Detail should contain the — separator
        Assert.Contains("—", body);
    }

    // ── Event details: agent license expiration ────────────────────────────────

    [Theory]
    [InlineData(EventCategory.LicenseEupDateExpiring)]
    [InlineData(EventCategory.LicenseExpiring)]
    public void BuildEmailBody_LicenseExpiration_ShowsLicenseDetails(EventCategory category)
    {
        // A single license detail whose expiration is expected in the local short date ("d") form.
        // The theory runs the same check for both license categories.
        var eventInfo = new AgentLicenseEventInformation
        {
            LicenseExpirationDetails = new List<LicenseExpirationDetail>
            {
                new() { Name = "qualeliaPDA", Expiration = new DateTime(2025, 6, 15, 0, 0, 0, DateTimeKind.Utc) },
            },
        };
        var alarms = new List<(int?, AlarmState)>
        {
            (10, MakeAlarm(category, eventInfo)),
        };
        var data = MakeData(category, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains("Agent-10", body);
        Assert.Contains("qualeliaPDA", body);
        // Midnight UTC converted to local time can fall on the previous day west of UTC. The
        // expected string is computed the same way, so it matches in any zone, provided the
        // builder converts likewise.
        var expectedDate = new DateTime(2025, 6, 15, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("d", CULTURE_EN);
        Assert.Contains(expectedDate, body);
    }

    // ── Event details: agent certificate expiration ────────────────────────────

    [Fact]
    public void BuildEmailBody_AgentCertificateExpiration_ShowsExpirationDate()
    {
        // Agent certificate with a known expiration. Only the alias and the date are checked.
        var eventInfo = new AgentCertificateEventInformation
        {
            Expiration = new DateTime(2025, 12, 31, 0, 0, 0, DateTimeKind.Utc),
        };
        var alarms = new List<(int?, AlarmState)>
        {
            (5, MakeAlarm(EventCategory.CertificateExpiring, eventInfo)),
        };
        var data = MakeData(EventCategory.CertificateExpiring, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains("Agent-5", body);
        var expectedDate = new DateTime(2025, 12, 31, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("d", CULTURE_EN);
        Assert.Contains(expectedDate, body);
    }

    [Fact]
    public void BuildEmailBody_AgentCertificateExpiration_NullExpiration_ShowsUnknown()
    {
        // A null expiration must render as the English unknown text instead of a date.
        var eventInfo = new AgentCertificateEventInformation
        {
            Expiration = null,
        };
        var alarms = new List<(int?, AlarmState)>
        {
            (5, MakeAlarm(EventCategory.CertificateExpiring, eventInfo)),
        };
        var data = MakeData(EventCategory.CertificateExpiring, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains(Resolve(nameof(Resources.AlarmMailing_Unknown)), body);
    }

    // ── Event details: license update ──────────────────────────────────────────

    [Fact]
    public void BuildEmailBody_LicenseUpdate_ShowsContainerId()
    {
        // One license update of the container-renewal type. The container id is expected beside
        // agent 3's alias.
        var eventInfo = new LicenseUpdateEventInformation(new List<LicenseUpdateInformation>
        {
            new() { ContainerId = "C-123", LicenseUpdateInformationType = LicenseUpdateInformationType.ContainerLicenseRenewal },
        });
        var alarms = new List<(int?, AlarmState)>
        {
            (3, MakeAlarm(EventCategory.NewLicenseAvailable, eventInfo)),
        };
        var data = MakeData(EventCategory.NewLicenseAvailable, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains("Agent-3", body);
        Assert.Contains("C-123", body);
    }

    // ── Event details: server certificate expiration ───────────────────────────

    [Fact]
    public void BuildEmailBody_ServerCertificateExpiration_ShowsWebAndWanDetails()
    {
        // Both the web and wan flags are set with different expirations, so each part can be
        // checked against its own format resource.
        var eventInfo = new ServerCertificateEventInformation
        {
            WebCertificateExpiring = true,
            WebExpiration = new DateTime(2025, 3, 1, 0, 0, 0, DateTimeKind.Utc),
            WanCertificateExpiring = true,
            WanExpiration = new DateTime(2025, 4, 1, 0, 0, 0, DateTimeKind.Utc),
        };
        // A null agent id paired with a server-level category.
        var alarms = new List<(int?, AlarmState)>
        {
            (null, MakeAlarm(EventCategory.ManagementStudioCertificateExpiring, eventInfo)),
        };
        var data = MakeData(EventCategory.ManagementStudioCertificateExpiring, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        var webExpiryStr = new DateTime(2025, 3, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("d", CULTURE_EN);
        var webPart = string.Format(Resolve(nameof(Resources.AlarmMailing_Format_WebExpires)), webExpiryStr);
        var wanExpiryStr = new DateTime(2025, 4, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("d", CULTURE_EN);
        var wanPart = string.Format(Resolve(nameof(Resources.AlarmMailing_Format_WanExpires)), wanExpiryStr);

        Assert.Contains(webPart, body);
        Assert.Contains(wanPart, body);
    }

    [Fact]
    public void BuildEmailBody_ServerCertificateExpiration_ServerEvent_NoBulletAgentId()
    {
        // Only the web flag is set here. The assertion checks that a null agent id on a server
        // event does not produce the not-available placeholder, unlike the CPU case with a null
        // id.
        var eventInfo = new ServerCertificateEventInformation
        {
            WebCertificateExpiring = true,
            WebExpiration = new DateTime(2025, 3, 1, 0, 0, 0, DateTimeKind.Utc),
        };
        var alarms = new List<(int?, AlarmState)>
        {
            (null, MakeAlarm(EventCategory.ManagementStudioCertificateExpiring, eventInfo)),
        };
        var data = MakeData(EventCategory.ManagementStudioCertificateExpiring, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        // Server events show no agent placeholder
        Assert.DoesNotContain(Resources.AlarmMailing_NotAvailable, body);
    }

    // ── Event details: server license expiration ───────────────────────────────

    [Fact]
    public void BuildEmailBody_ServerLicenseExpiration_ShowsDaysLeft()
    {
        // The option is the only field left null, and the unknown text is expected in the body
        // alongside the 15 days left.
        var eventInfo = new ServerLicenseEventInformation
        {
            ExpiringLicenseOption = null,
            DaysLeft = 15,
        };
        var alarms = new List<(int?, AlarmState)>
        {
            (null, MakeAlarm(EventCategory.ManagementStudioLicenseExpiring, eventInfo)),
        };
        var data = MakeData(EventCategory.ManagementStudioLicenseExpiring, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains("15", body);
        Assert.Contains(Resolve(nameof(Resources.AlarmMailing_Unknown)), body);
    }

    // ── Resolved server alarms ─────────────────────────────────────────────────

    [Fact]
    public void BuildEmailBody_ResolvedServerAlarm_ShowsDetailsWithoutAgentId()
    {
        var eventInfo = new ServerCertificateEventInformation
        {
            WebCertificateExpiring = true,
            WebExpiration = new DateTime(2025, 3, 1, 0, 0, 0, DateTimeKind.Utc),
        };
        // A server event in the previous snapshot with an empty current list. It counts as
        // recovered, and its web certificate detail is still shown without an agent placeholder.
        var prev = new HashSet<AlarmMailingIdentity>
        {
            new(null, eventInfo),
        };
        var data = MakeData(EventCategory.ManagementStudioCertificateExpiring, previousSnapshot: prev);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains($"No longer affected ({1})", body);

        var webExpiryStr = new DateTime(2025, 3, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("d", CULTURE_EN);
        var webPart = string.Format(Resolve(nameof(Resources.AlarmMailing_Format_WebExpires)), webExpiryStr);
        Assert.Contains(webPart, body);
        Assert.DoesNotContain(Resources.AlarmMailing_NotAvailable, body);
    }

    // ── HTML encoding of all fields ───────────────────────────────────────────

    [Fact]
    public void BuildEmailBody_HtmlEncodesSpecialCharacters()
    {
        // LicenseExpirationDetail Name with HTML that would be escaped in the bullet-point detail
        var eventInfo = new AgentLicenseEventInformation
        {
            LicenseExpirationDetails = new List<LicenseExpirationDetail>
            {
                new() { Name = "<script>alert('xss')</script>", Expiration = BaseTime },
            },
        };
        // Here the markup sits in the license detail name rather than in an alias, so this covers
        // encoding of detail text.
        var alarms = new List<(int?, AlarmState)>
        {
            (1, MakeAlarm(EventCategory.LicenseExpiring, eventInfo)),
        };
        var data = MakeData(EventCategory.LicenseExpiring, currentAlarms: alarms);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.DoesNotContain("<script>", body);
        Assert.Contains("&lt;script&gt;", body);
    }

    // ── BuildEmailSubject ──────────────────────────────────────────────────────

    [Fact]
    public void BuildEmailSubject_ContainsCategoryDisplayName()
    {
        // The subject must equal the subject format resource filled with the CPU display name,
        // compared exactly.
        var subject = AlarmMailingTemplateBuilder.BuildEmailSubject(EventCategory.Cpu, CULTURE_EN);
        Assert.Equal(string.Format(Resolve(nameof(Resources.AlarmMailing_Subject)), Resolve(nameof(Resources.EventCategory_CpuThreshold))), subject);
    }

    [Theory]
    [InlineData(EventCategory.HDServerDown)]
    [InlineData(EventCategory.SwUpdateMonitoring)]
    [InlineData(EventCategory.ManagementStudioCertificateExpiring)]
    public void BuildEmailSubject_ContainsMonitoringPrefix(EventCategory category)
    {
        // Three categories from different groups must all carry the same bracketed prefix, which
        // is literal English text.
        var subject = AlarmMailingTemplateBuilder.BuildEmailSubject(category, CULTURE_EN);
        Assert.Contains("[qualeliaMgS monitoring]", subject);
    }

    // ── Category display name ─────────────────────────────────────────────────

    [Theory]
    [InlineData(EventCategory.Unknown, "Unknown")]
    [InlineData(EventCategory.Cpu, "CPU threshold")]
    [InlineData(EventCategory.Ram, "RAM threshold")]
    [InlineData(EventCategory.Disk, "Disk space threshold")]
    [InlineData(EventCategory.HDServerDown, "qualeliaHD-Server service stopped")]
    [InlineData(EventCategory.HDServerStopped, "qualeliaHD-Server stopped")]
    [InlineData(EventCategory.VisionProgramNotRunning, "qualeliaVision application not running")]
    [InlineData(EventCategory.VisionStopped, "qualeliaVision stopped")]
    [InlineData(EventCategory.CaptureDown, "qualeliaCapture service stopped")]
    [InlineData(EventCategory.CaptureStopped, "qualeliaCapture acquisition stopped")]
    [InlineData(EventCategory.PDAServerDown, "qualeliaPDA Server service stopped")]
    [InlineData(EventCategory.PDAServerStopped, "qualeliaPDA Server acquisition stopped")]
    [InlineData(EventCategory.PDAClientDisconnected, "qualeliaPDA Client closed")]
    [InlineData(EventCategory.PDAClientHDServerDisconnected, "qualeliaPDA Client and qualeliaHD-Server disconnected")]
    [InlineData(EventCategory.PDAClientPDAServerDisconnected, "qualeliaPDA Client and qualeliaPDA Server disconnected")]
    [InlineData(EventCategory.CMCDown, "qualeliaCMC service stopped")]
    [InlineData(EventCategory.DaViSDown, "qualeliaDaVIS service stopped")]
    [InlineData(EventCategory.LicenseEupDateExpiring, "License EUP date expiring")]
    [InlineData(EventCategory.LicenseExpiring, "License expiring")]
    [InlineData(EventCategory.CertificateExpiring, "qualeliaManagementStudio Agent certificate expiring")]
    [InlineData(EventCategory.SwUpdateMonitoring, "Software update available")]
    [InlineData(EventCategory.NewLicenseAvailable, "License update available")]
    [InlineData(EventCategory.ManagementStudioCertificateExpiring, "qualeliaManagementStudio Server certificate expiring")]
    [InlineData(EventCategory.ManagementStudioLicenseExpiring, "qualeliaManagementStudio Server license expiring")]
    [InlineData(EventCategory.Server, "Repository status unavailable")]
    public void BuildEmailBody_DisplaysCorrectCategoryName(EventCategory category, string expectedName)
    {
        // An empty alarm set still shows the rule name, so every listed enum member's English
        // display name can be checked without building event data; Unknown and Server are
        // included.
        var data = MakeData(category);
        var body = AlarmMailingTemplateBuilder.BuildEmailBody(data, CULTURE_EN);

        Assert.Contains(expectedName, body);
    }

    // ── FakeEventInformation ──────────────────────────────────────────────────

    private sealed record FakeEventInformation(string Key = "") : IEventInformation
    {
        /// <summary>
        /// Returns the instance unchanged, so subtracting anything from a fake leaves it as it was.
        /// </summary>
        public IEventInformation Subtract(IEventInformation other) => this;
        /// <summary>
        /// Equality looks only at Key. Separate fake instances with the same key compare equal, and
        /// any event info that is not a fake compares unequal.
        /// </summary>
        public bool Equals(IEventInformation? other) => other is FakeEventInformation fake && fake.Key == this.Key;
        /// <summary>
        /// The hash comes from Key alone, which matches the Equals above, so fakes with equal keys
        /// fall into the same hash bucket in the snapshot sets.
        /// </summary>
        public override int GetHashCode() => Key.GetHashCode();
    }
}
