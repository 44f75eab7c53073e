/*
 * Lists the monitoring event categories; Unknown is zero and each later member counts up by one in
 * order, so Agent is 1 and Cpu is 3.
 */
namespace qualelia.MS.Utilities.Internal.Monitoring.Events;

/// <summary>
/// Category of a monitoring event; stored by member name where a configuration says so.
/// </summary>
public enum EventCategory
{
    /// <summary>
    /// Where a category is stored by number, inserting or reordering members changes what stored
    /// values read back as.
    /// </summary>
    Unknown = 0,
    Agent,
    AgentPerformance_Rule_ProcessingTime,
    Cpu,
    Ram,
    Disk,
    Performance,
    Operational,
    ProcessData,
    System,
    HDServerDown,
    HDServerStopped,
    VisionProgramNotRunning,
    VisionStopped,
    CaptureDown,
    CaptureStopped,
    PDAServerDown,
    PDAServerStopped,
    PDAClientDisconnected,
    PDAClientHDServerDisconnected,
    PDAClientPDAServerDisconnected,
    CMCDown,
    DaViSDown,
    OpcStackFailed,
    LicenseEupDateExpiring,
    LicenseExpiring,
    LicenseUpdate,
    NewLicenseAvailable,
    CertificateExpiring,
    SoftwareUpdate,
    SwUpdateMonitoring,
    ManagementStudioCertificateExpiring,
    ManagementStudioLicenseExpiring,
    Server,
    Server_StatusUpdate,
}
