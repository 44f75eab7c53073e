/*
 * Stores folder permissions for roles keyed by folder and role together, so a role has at most one
 * access entry per folder, with Access saved as a string.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class FolderRolePermissionConfiguration :
	IEntityTypeConfiguration<FolderRolePermissionEntity>
{
	public void Configure(EntityTypeBuilder<FolderRolePermissionEntity> builder)
	{
		builder.HasKey(y => new { y.FolderId, y.RoleId });

		builder.Property(y => y.Access).HasConversion<string>();
	}
}
