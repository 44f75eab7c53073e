/*
 * Maps the join table between event rule email settings and the roles that receive their mails,
 * with a composite key and cascading deletes from both sides.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class EventRuleEmailSettingsRecipientRoleEntityConfiguration : IEntityTypeConfiguration<EventRuleEmailSettingsRecipientRoleEntity>
{
	public void Configure(EntityTypeBuilder<EventRuleEmailSettingsRecipientRoleEntity> builder)
	{
		builder.ToTable("EventRuleEmailSettingsRecipientRole");

		// The composite key stops the same role from being listed twice for one settings row.
		builder.HasKey(x => new { x.EventRuleEmailSettingsId, x.RoleId });

		builder.HasOne<EventRuleEmailSettingsEntity>()
		       .WithMany(x => x.RecipientRoles)
		       .HasForeignKey(x => x.EventRuleEmailSettingsId)
		       .OnDelete(DeleteBehavior.Cascade);

		builder.HasOne<Role>()
		       .WithMany()
		       .HasForeignKey(x => x.RoleId)
		       .OnDelete(DeleteBehavior.Cascade);
	}
}
