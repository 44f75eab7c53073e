using System.Text.Json;

namespace qualelia.MS.Utilities.Internal.Monitoring.Rules;

/// <summary>
/// Keeps the settings as the JSON holds them.
/// </summary>
public record RuleSettings(JsonElement Json) : IRuleSettings;
