/*
 * A server setting stored as a type key with a nullable string value.
 */
namespace qualelia.MS.Server.Database.Entities;

public enum ServerConfigType
{
    Unknown,
    Alias,
    AutoUpdateWibuLicenses,
    SmtpEnabled,
}

public class ServerConfigItem
{
    public ServerConfigType Type { get; set; }
    public string? Value { get; set; }
}
