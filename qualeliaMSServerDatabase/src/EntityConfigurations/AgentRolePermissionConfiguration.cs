/*
 * Maps agent role permissions with a composite key of agent and role, so each role holds at most
 * one Access entry per agent, and Access is stored as a string.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using qualelia.MS.Server.Database.Entities;

namespace qualelia.MS.Server.Database.EntityConfigurations;


internal class AgentRolePermissionConfiguration : IEntityTypeConfiguration<AgentRolePermissionEntity>
{
    public void Configure(EntityTypeBuilder<AgentRolePermissionEntity> builder)
    {
        builder.HasKey(y => new { y.AgentId, y.RoleId });
        builder.Property(y => y.Access)
            .HasConversion<string>();
    }
}
