/*
 * Holds one mail account's settings, keyed by a Guid: server host and port, timeout, login, sender
 * name and address, security mode, provider, authentication method, logging and revocation checks,
 * plus Enabled and DefaultAccount flags. Every string property starts as empty rather than null.
 */
using qualelia.Mail.Common;
using System.ComponentModel.DataAnnotations;

namespace qualelia.MS.Server.Database.Entities;

public class EmailAccountSettingsEntity
{
    [Key]
    public Guid Guid { get; set; }
    public bool Enabled { get; set; }
    public string AccountName { get; set; } = string.Empty;
    public string Hostname { get; set; } = string.Empty;
    public int TimeOut { get; set; }
    public int Port { get; set; }
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string FullName { get; set; } = string.Empty;
    public string EmailAddress { get; set; } = string.Empty;
    public EmailConnSecurity SecurityMode { get; set; }
    public EmailProvider Provider { get; set; }
    public EmailAuthMethod AuthenticationMethod { get; set; }
    public bool ProtocolLogging { get; set; }
    public bool CheckCertificateRevocation { get; set; }
    public bool DefaultAccount { get; set; }
};
