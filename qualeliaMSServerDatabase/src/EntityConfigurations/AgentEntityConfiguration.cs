/*
 * Configures agents with a database-generated Id, Mode stored as a string, and four one-to-many
 * child collections keyed by AgentId that are removed along with their agent.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using qualelia.MS.Server.Database.Entities;

namespace qualelia.MS.Server.Database.EntityConfigurations;


internal class AgentEntityConfiguration : IEntityTypeConfiguration<AgentEntity>
{
    public void Configure(EntityTypeBuilder<AgentEntity> builder)
    {
        // The database generates Id on insert, so new agents are added without setting it.
        builder.Property(y => y.Id)
            .ValueGeneratedOnAdd();

        builder.Property(y => y.Mode)
            .HasConversion<string>();

        // Cascade delete means that removing an agent also removes its Parents, user permission,
        // role permission and remote system credential rows.
        builder.HasMany(y => y.Parents)
            .WithOne()
            .HasForeignKey(y => y.AgentId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasMany(y => y.UserPermissions)
            .WithOne()
            .HasForeignKey(y => y.AgentId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasMany(y => y.RolePermissions)
            .WithOne()
            .HasForeignKey(y => y.AgentId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasMany(y => y.RemoteSystemCredentials)
            .WithOne()
            .HasForeignKey(y => y.AgentId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
