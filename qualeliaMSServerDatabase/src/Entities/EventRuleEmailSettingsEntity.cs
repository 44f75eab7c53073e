using System.ComponentModel.DataAnnotations;
using qualelia.MS.Utilities.Internal.Monitoring.Events;

namespace qualelia.MS.Server.Database.Entities;

/// <summary>
/// Represents email notification settings for an event rule.
/// </summary>
public class EventRuleEmailSettingsEntity
{
    [Key]
    public int Id { get; set; }

    public EventCategory Category { get; set; }

    /// <summary>
    /// Null if rule applies to all agents
    /// </summary>
    public int? AgentId { get; set; }

    /// <summary>
    /// Determines whether email notifications are generated for this rule.
    /// </summary>
    public bool EmailNotificationsEnabled { get; set; }

    /// <summary>
    /// Email account GUID used for sending. Null for default account.
    /// </summary>
    public Guid? EmailAccountId { get; set; }

    /// <summary>
    /// Both recipient lists start empty, so adding to them needs no null check.
    /// </summary>
    public ICollection<EventRuleEmailSettingsRecipientUserEntity> RecipientUsers { get; set; } = new List<EventRuleEmailSettingsRecipientUserEntity>();
    
    public ICollection<EventRuleEmailSettingsRecipientRoleEntity> RecipientRoles { get; set; } = new List<EventRuleEmailSettingsRecipientRoleEntity>();
    
    /// <summary>
    /// The time window for which the generated email will be less spammy by being aggregated within the timescale defined.
    /// </summary>
    public AggregationWindowType AggregationWindow { get; set; }

    /// <summary>
    /// The period in which the rule will not be able to send another email if another email has already been sent re: that rule
    /// This only really affects alarm rules, and a Disabled option is not applicable to that rtule type. 
    /// Warning/Info rules will not have this property set, as there is no functional difference in
    /// the behaviour of setting or not setting this property for a warning/Info rule.
    /// However, the property could be set by a web client (error) = Cooldown period should only
    /// apply when an email notification is being sent for an Alarm rule.
    /// </summary>
    public CooldownPeriodType CooldownPeriod { get; set; }
}

/// <summary>
/// Values are window lengths in minutes, for example FourHours = 240 = 4 × 60 and OneWeek = 10080 =
/// 7 × 1440. There is no 0 member, so a field that is never set holds a value outside the enum.
/// </summary>
public enum AggregationWindowType
{
    // For unit testing
    OneMinute = 1,
    // Configurable aggregation windows
    FiveMinutes = 5,
    TenMinutes = 10,
    ThirtyMinutes = 30,
    OneHour = 60,
    FourHours = 240,
    TwelveHours = 720,
    OneDay = 1440,
    OneWeek = 10080
}

/// <summary>
/// During a time period defined by cooldown period, an email cannot be sent.
/// </summary>
public enum CooldownPeriodType
{
    /// <summary>
    /// Values are also in minutes, for example ThirtyDays = 43200 = 30 × 1440. Disabled = 0 is also
    /// what a field that is never set holds.
    /// </summary>
    Disabled = 0,
    FiveMinutes = 5,
    FifteenMinutes = 15,
    ThirtyMinutes = 30,
    OneHour = 60,
    FourHours = 240,
    TwelveHours = 720,
    OneDay = 1440,
    OneWeek = 10080,
    ThirtyDays = 43200
}
