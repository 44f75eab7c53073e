/*
 * For one user and agent, stores a default remote user name and a password hash.
 */
namespace qualelia.MS.Server.Database.Entities;

public class RemoteSystemCredentialEntity
{
    public int AgentId { get; set; }
    public int UserId { get; set; }
    public string? DefaultRemoteUserName { get; set; }
    public string? DefaultRemotePasswordHash { get; set; }
}
