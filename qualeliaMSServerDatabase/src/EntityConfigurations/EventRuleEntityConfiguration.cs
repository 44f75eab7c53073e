/*
 * Configures event rules with a database-generated id and a unique index, allowing at most one
 * rule per category and agent pair.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class EventRuleEntityConfiguration : IEntityTypeConfiguration<EventRuleEntity>
{
	public void Configure(EntityTypeBuilder<EventRuleEntity> builder)
	{
		builder.Property(y => y.Id).ValueGeneratedOnAdd();

		builder.HasIndex(e => new { e.Category, e.AgentId }).IsUnique();
	}
}
