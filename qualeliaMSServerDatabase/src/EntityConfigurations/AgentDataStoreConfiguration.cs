/*
 * Maps agent data store rows with a composite key of agent and type, a foreign key to agents, and
 * Type saved as a string.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using qualelia.MS.Server.Database.Entities;

namespace qualelia.MS.Server.Database.EntityConfigurations;


internal class AgentDataStoreConfiguration : IEntityTypeConfiguration<AgentDataStore>
{
    public void Configure(EntityTypeBuilder<AgentDataStore> builder)
    {
        // Allows one row per agent per Type; a second row with the same pair breaks the key.
        builder.HasKey(y => new { y.AgentId, y.Type });
        builder.HasOne<AgentEntity>()
            .WithMany()
            .HasForeignKey(c => c.AgentId);

        builder.Property(y => y.Type)
            .HasConversion<string>();
    }
}
