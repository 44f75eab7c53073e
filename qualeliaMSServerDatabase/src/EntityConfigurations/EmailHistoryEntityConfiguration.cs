/*
 * Makes Entity Framework Core return the sent timestamp of email history rows with its kind set to
 * UTC, while writing the value unchanged.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class EmailHistoryEntityConfiguration : IEntityTypeConfiguration<EmailHistoryEntity>
{
	public void Configure(EntityTypeBuilder<EmailHistoryEntity> builder)
	{
		builder
			.Property(y => y.TimestampSent)
			.HasConversion(
				v => v,
				v => DateTime.SpecifyKind(v, DateTimeKind.Utc));
	}
}
