namespace qualelia.MS.Utilities.Internal.Monitoring.Events;

/// <summary>
/// State of one agent's rule in a sent email.
/// </summary>
public enum RuleState
{
    Violated,
    Recovered,
    ViolatedAndRecovered,
    OpcUaServerStateChanged,
}
