using qualelia.MS.Utilities.Internal.Monitoring.Events;

namespace qualelia.MS.Utilities.Internal.Monitoring.Rules;

/// <summary>
/// An event rule as the monitoring uses it; EventRuleEntity is its stored form.
/// </summary>
public record EventRule
{
    public EventCategory Category { get; set; }

    public IRuleSettings? RuleSettings { get; set; }
}
