/*
 * Keys remote system credentials by agent and user together, so each user holds at most one
 * credential row per agent.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class RemoteSystemCredentialEntityConfiguration :
	IEntityTypeConfiguration<RemoteSystemCredentialEntity>
{
	public void Configure(EntityTypeBuilder<RemoteSystemCredentialEntity> builder)
	{
		builder.HasKey(y => new { y.AgentId, y.UserId });
	}
}
