/*
 * Configures alarm mailing snapshot storage in Entity Framework Core: a generated key, an index on
 * category then timestamp, and the category enum saved as its name string.
 */
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.Utilities;
using qualelia.MS.Utilities.Internal.Monitoring.Events;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class AlarmMailingSnapshotEntityConfiguration : IEntityTypeConfiguration<AlarmMailingSnapshotEntity>
{
	public void Configure(EntityTypeBuilder<AlarmMailingSnapshotEntity> builder)
	{
		builder.Property(y => y.Id).ValueGeneratedOnAdd();
		builder.HasKey(y => new { y.Id });
		// Category comes first, so queries by category, narrowed or not by timestamp, can use this
		// index.
		builder.HasIndex(a => new { a.Category, a.Timestamp });

		builder
			.Property(y => y.Category)
			.HasConversion(
				v => v.ToString(),
				v => GenericValueConverter.ToEnum<EventCategory>(v)
			);
	}
}
