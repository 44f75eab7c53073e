/*
 * Maps agent user permissions with a composite key of agent and user, so each user holds at most
 * one Access entry per agent, and Access is stored as a string.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using qualelia.MS.Server.Database.Entities;

namespace qualelia.MS.Server.Database.EntityConfigurations;


internal class AgentUserPermissionConfiguration : IEntityTypeConfiguration<AgentUserPermissionEntity>
{
    public void Configure(EntityTypeBuilder<AgentUserPermissionEntity> builder)
    {
        builder.HasKey(y => new { y.AgentId, y.UserId });
        builder.Property(y => y.Access)
            .HasConversion<string>();
    }
}
