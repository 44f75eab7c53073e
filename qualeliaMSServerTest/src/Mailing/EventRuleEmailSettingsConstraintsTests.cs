/*
 * Checks the email-settings constraint helper from two sides: the aggregation windows and cooldown
 * periods it allows for each event category, and whether it accepts or rejects a settings save
 * payload. The theories run once per category except Unknown and expect each to get non-empty
 * lists that are narrower than the full enums. The facts build save payloads that differ in
 * category, enabled flag, recipients, window, agent and override. Each one asserts the single
 * boolean that IsValidForSave or IsValidAggregationWindow returns.
 */
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Monitoring.Mailing;
using qualelia.MS.Server.Monitoring.Rules;
using qualelia.MS.Utilities.Internal.Monitoring.Events;

using Xunit.Abstractions;

namespace qualelia.MS.Server.Test.Mailing;

/// <summary>
/// Pins the <see cref="EventRuleEmailSettingsConstraints"/> contract: the aggregation
/// windows and cooldown periods allowed per <see cref="EventCategory"/> and the
/// validation of save payloads.
/// </summary>
public class EventRuleEmailSettingsConstraintsTests
{
    /// <summary>
    /// Supplies one single-argument row per EventCategory value except Unknown, so any new enum
    /// member is tested automatically by every theory that uses this source.
    /// </summary>
    public static IEnumerable<object[]> NonUnknownCategories =>
        Enum.GetValues<EventCategory>()
            .Where(c => c != EventCategory.Unknown)
            .Select(c => new object[] { c });

    [Theory]
    [MemberData(nameof(NonUnknownCategories))]
    public void Every_non_unknown_category_returns_a_non_empty_aggregation_window_list(
        EventCategory category)
    {
        var windows = EventRuleEmailSettingsConstraints.GetAllowedAggregationWindows(category);

        Assert.NotEmpty(windows);
    }

    [Theory]
    [MemberData(nameof(NonUnknownCategories))]
    public void Every_non_unknown_category_returns_a_non_empty_cooldown_period_list(
        EventCategory category)
    {
        var cooldowns = EventRuleEmailSettingsConstraints.GetAllowedCooldownPeriods(category);

        Assert.NotEmpty(cooldowns);
    }

    [Theory]
    [MemberData(nameof(NonUnknownCategories))]
    public void Every_non_unknown_category_is_classified_as_operational_or_lifecycle(
        EventCategory category)
    {
        // Regression guard: adding a new EventCategory value without extending the switch
        // silently falls through to GetAll() for both lists and widens the constraint bound
        // past intent. Fail loudly so the change has to land in the helper explicitly.
        var windows = EventRuleEmailSettingsConstraints.GetAllowedAggregationWindows(category);
        // Both lists are fetched because the guard below trips only when both match the full enums
        // at once.
        var cooldowns = EventRuleEmailSettingsConstraints.GetAllowedCooldownPeriods(category);

        var allWindows = Enum.GetValues<AggregationWindowType>();
        var allCooldowns = Enum.GetValues<CooldownPeriodType>();

        // Compares only counts against the enum lengths, not the members themselves. For example,
        // if a category's window list had as many entries as AggregationWindowType has values, and
        // its cooldown list likewise matched CooldownPeriodType, the assertion fails.
        Assert.False(
            windows.Count == allWindows.Length && cooldowns.Count == allCooldowns.Length,
            $"Category {category} falls through to the 'all' default — classify it as " +
            $"Operational or Lifecycle in EventRuleEmailSettingsConstraints.");
    }

    [Fact]
    public void Unknown_category_save_payload_is_rejected()
    {
        // Disabled, with empty recipients and a short window, this payload matches the one
        // accepted for Operational further down. Only the Unknown category should cause the
        // rejection.
        var save = new EventRuleEmailSettingsSave
        {
            Category = EventCategory.Unknown,
            EmailNotificationsEnabled = false,
            EmailAccountId = null,
            AggregationWindow = AggregationWindowType.OneMinute,
            CooldownPeriod = CooldownPeriodType.FiveMinutes,
            RecipientUserIds = Array.Empty<int>(),
            RecipientGroupIds = Array.Empty<int>()
        };

        Assert.False(EventRuleEmailSettingsConstraints.IsValidForSave(save));
    }

    [Fact]
    public void Enabled_save_with_no_recipients_is_rejected()
    {
        // Enabled with both recipient arrays empty and no agent set; the helper must reject this.
        var save = new EventRuleEmailSettingsSave
        {
            Category = EventCategory.Operational,
            EmailNotificationsEnabled = true,
            EmailAccountId = null,
            AggregationWindow = AggregationWindowType.OneMinute,
            CooldownPeriod = CooldownPeriodType.FiveMinutes,
            RecipientUserIds = Array.Empty<int>(),
            RecipientGroupIds = Array.Empty<int>()
        };

        Assert.False(EventRuleEmailSettingsConstraints.IsValidForSave(save));
    }

    [Fact]
    public void Disabled_save_with_no_recipients_is_accepted()
    {
        // Same as the previous payload except notifications are disabled, which lets empty
        // recipients pass.
        var save = new EventRuleEmailSettingsSave
        {
            Category = EventCategory.Operational,
            EmailNotificationsEnabled = false,
            EmailAccountId = null,
            AggregationWindow = AggregationWindowType.OneMinute,
            CooldownPeriod = CooldownPeriodType.FiveMinutes,
            RecipientUserIds = Array.Empty<int>(),
            RecipientGroupIds = Array.Empty<int>()
        };

        Assert.True(EventRuleEmailSettingsConstraints.IsValidForSave(save));
    }

    [Fact]
    public void Lifecycle_category_rejects_sub_hour_aggregation_window()
    {
        // System is expected to fall in the group that disallows one-minute windows, as the test
        // name and assertion show.
        Assert.False(EventRuleEmailSettingsConstraints.IsValidAggregationWindow(
            EventCategory.System, AggregationWindowType.OneMinute));
    }

    [Fact]
    public void Operational_category_rejects_day_long_aggregation_window()
    {
        // The reverse bound: an Operational category must not accept a full-day window.
        Assert.False(EventRuleEmailSettingsConstraints.IsValidAggregationWindow(
            EventCategory.Operational, AggregationWindowType.OneDay));
    }

    /// <summary>
    /// Only the override-and-enabled row is rejected. An agent-level override may turn email off
    /// but not on. With an agent set and no override, the enabled row with no recipients is still
    /// expected to pass.
    /// </summary>
    [Theory]
    [InlineData(true, false, true)]
    [InlineData(false, true, true)]
    [InlineData(false, false, true)]
    [InlineData(true, true, false)]
    public void Agent_override_enforces_negative_only(bool isOverride, bool enabled, bool expected)
    {
        // AggregationWindow, CooldownPeriod and EmailAccountId keep their default values here; the
        // outcome depends only on the two flags.
        var save = new EventRuleEmailSettingsSave
        {
            Category = EventCategory.Operational,
            AgentId = 5,
            Override = isOverride,
            EmailNotificationsEnabled = enabled,
            RecipientUserIds = Array.Empty<int>(),
            RecipientGroupIds = Array.Empty<int>()
        };

        Assert.Equal(expected, EventRuleEmailSettingsConstraints.IsValidForSave(save));
    }

    [Fact]
    public void Agent_override_unknown_category_is_rejected()
    {
        // An agent override that disables email is otherwise valid, so Unknown alone must make
        // this fail.
        var save = new EventRuleEmailSettingsSave
        {
            Category = EventCategory.Unknown,
            AgentId = 5,
            Override = true,
            EmailNotificationsEnabled = false,
            RecipientUserIds = Array.Empty<int>(),
            RecipientGroupIds = Array.Empty<int>()
        };

        Assert.False(EventRuleEmailSettingsConstraints.IsValidForSave(save));
    }

    [Fact]
    public void Agent_override_skips_recipient_and_window_validation()
    {
        // OneDay is rejected for Operational when checked directly, and recipients are empty. The
        // save still passes because an agent override with email disabled does not apply those
        // checks.
        var save = new EventRuleEmailSettingsSave
        {
            Category = EventCategory.Operational,
            AgentId = 5,
            Override = true,
            EmailNotificationsEnabled = false,
            AggregationWindow = AggregationWindowType.OneDay,
            RecipientUserIds = Array.Empty<int>(),
            RecipientGroupIds = Array.Empty<int>()
        };

        Assert.True(EventRuleEmailSettingsConstraints.IsValidForSave(save));
    }
}
