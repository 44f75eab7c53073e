/*
 * Configures how Entity Framework Core stores alarm history: a generated key, indexes led by
 * category, enums saved as their name strings, and times read back as UTC.
 */
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.Utilities;
using qualelia.MS.Utilities.Internal.Monitoring.Events;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class AlarmHistoryEntityConfiguration : IEntityTypeConfiguration<AlarmHistoryEntity>
{
	public void Configure(EntityTypeBuilder<AlarmHistoryEntity> builder)
	{
		builder.Property(y => y.Id).ValueGeneratedOnAdd();
		builder.HasKey(y => new { y.Id });
		// Both indexes start with Category, so a query filtered by category and then by a start or
		// end time range can use them.
		builder.HasIndex(a => new { a.Category, a.StartTime });
		builder.HasIndex(a => new { a.Category, a.EndTime });

		// Enums are saved by name, so renaming a member leaves older rows holding a name the enum
		// no longer has.
		builder
			.Property(y => y.Severity)
			.HasConversion(
				v => v.ToString(),
				v => GenericValueConverter.ToEnum<EventRuleNotificationSeverity>(v)
			);

		builder
			.Property(y => y.Category)
			.HasConversion(
				v => v.ToString(),
				v => GenericValueConverter.ToEnum<EventCategory>(v)
			);

		// Values are written unchanged; on read the kind is set to Utc without shifting the clock,
		// so a stored 08:00 comes back as 08:00 UTC.
		builder
			.Property(y => y.StartTime)
			.HasConversion(
				v => v,
				v => DateTime.SpecifyKind(v, DateTimeKind.Utc));

		builder
			.Property(y => y.EndTime)
			.HasConversion(
				v => v,
				v => DateTime.SpecifyKind(v, DateTimeKind.Utc));
	}
}
