/*
 * Maps the join table between event rule email settings and the users that receive their mails,
 * keyed by both ids.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class EventRuleEmailSettingsRecipientUserEntityConfiguration : IEntityTypeConfiguration<EventRuleEmailSettingsRecipientUserEntity>
{
	public void Configure(EntityTypeBuilder<EventRuleEmailSettingsRecipientUserEntity> builder)
	{
		builder.ToTable("EventRuleEmailSettingsRecipientUser");

		builder.HasKey(x => new { x.EventRuleEmailSettingsId, x.UserId });

		// Deleting either the settings row or the user deletes the link row, so no recipient entry
		// is left pointing at a missing record.
		builder.HasOne<EventRuleEmailSettingsEntity>()
		       .WithMany(x => x.RecipientUsers)
		       .HasForeignKey(x => x.EventRuleEmailSettingsId)
		       .OnDelete(DeleteBehavior.Cascade);

		builder.HasOne<User>()
		       .WithMany()
		       .HasForeignKey(x => x.UserId)
		       .OnDelete(DeleteBehavior.Cascade);
	}
}
