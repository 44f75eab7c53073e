/*
 * Stores folder permissions for users keyed by folder and user together, so a user has at most one
 * access entry per folder, with Access saved as a string.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class FolderUserPermissionConfiguration :
	IEntityTypeConfiguration<FolderUserPermissionEntity>
{
	public void Configure(EntityTypeBuilder<FolderUserPermissionEntity> builder)
	{
		builder.HasKey(y => new { y.FolderId, y.UserId });

		builder.Property(y => y.Access).HasConversion<string>();
	}
}
