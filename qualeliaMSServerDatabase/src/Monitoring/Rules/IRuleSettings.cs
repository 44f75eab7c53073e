using System.Text.Json;

namespace qualelia.MS.Utilities.Internal.Monitoring.Rules;

/// <summary>
/// Settings of an event rule, read from the JSON that EventRuleEntity stores.
/// </summary>
public interface IRuleSettings
{
    /// <summary>
    /// Throws JsonException when the text is not JSON.
    /// </summary>
    static IRuleSettings FromJson(string json) => new RuleSettings(JsonSerializer.Deserialize<JsonElement>(json));
}
