using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

public class EmailAccountSettingsEntityConfiguration : IEntityTypeConfiguration<EmailAccountSettingsEntity>
{
	/// <summary>
	/// Rows with DefaultAccount false fall outside the filter, so any number of them may exist.
	/// </summary>
	public void Configure(EntityTypeBuilder<EmailAccountSettingsEntity> builder) =>
		builder
			// only one entry in the table may have DefaultAccount set to true
			.HasIndex(a => a.DefaultAccount)
			.IsUnique()
			.HasFilter($"[{nameof(EmailAccountSettingsEntity.DefaultAccount)}] = 1");
}
