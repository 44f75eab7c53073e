/*
 * Configures event rule email settings per category and agent, linking each row to an email
 * account and an agent.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class EventRuleEmailSettingsEntityConfiguration : IEntityTypeConfiguration<EventRuleEmailSettingsEntity>
{
	public void Configure(EntityTypeBuilder<EventRuleEmailSettingsEntity> builder)
	{
		builder.Property(x => x.Id).ValueGeneratedOnAdd();
		// At most one settings row may exist for each category and agent pair.
		builder.HasIndex(x => new { x.Category, x.AgentId }).IsUnique(true);

		// Deleting the email account keeps these settings but sets EmailAccountId to null, whereas
		// deleting the agent removes them.
		builder.HasOne<EmailAccountSettingsEntity>()
		       .WithMany()
		       .HasForeignKey(x => x.EmailAccountId)
		       .OnDelete(DeleteBehavior.SetNull);

		builder.HasOne<AgentEntity>()
		       .WithMany()
		       .HasForeignKey(x => x.AgentId)
		       .OnDelete(DeleteBehavior.Cascade);
	}
}
