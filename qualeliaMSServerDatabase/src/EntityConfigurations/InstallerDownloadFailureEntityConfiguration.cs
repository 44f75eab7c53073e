/*
 * Records installer download failures with a generated id and a required S3Key.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class InstallerDownloadFailureEntityConfiguration
	: IEntityTypeConfiguration<InstallerDownloadFailureEntity>
{
	public void Configure(EntityTypeBuilder<InstallerDownloadFailureEntity> builder)
	{
		builder.Property(x => x.Id).ValueGeneratedOnAdd();

		builder.Property(x => x.S3Key).IsRequired(true);

		// The unique index allows one failure row per S3Key, so saving a second row with the same
		// key fails.
		builder.HasIndex(x => x.S3Key).IsUnique(true);
	}
}
