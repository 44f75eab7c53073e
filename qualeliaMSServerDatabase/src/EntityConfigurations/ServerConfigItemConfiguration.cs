/*
 * Stores server configuration items keyed by their type, one row per type, with the type enum
 * saved as its name string, so the key column holds text rather than a number.
 */
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class ServerConfigItemConfiguration
	: IEntityTypeConfiguration<ServerConfigItem>
{
	public void Configure(EntityTypeBuilder<ServerConfigItem> builder)
	{
		builder.HasKey(y => y.Type);

		builder
			.Property(y => y.Type)
			.HasConversion(
				v => v.ToString(),
				v => GenericValueConverter.ToEnum<ServerConfigType>(v)
			);
	}
}
