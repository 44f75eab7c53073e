/*
 * Configures folders with a generated id and three one-to-many links, to agents, user permissions
 * and role permissions, each keyed by FolderId.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;

internal class FolderEntityConfiguration : IEntityTypeConfiguration<FolderEntity>
{
	public void Configure(EntityTypeBuilder<FolderEntity> builder)
	{
		builder.Property(y => y.Id).ValueGeneratedOnAdd();

		// Each link cascades, so deleting a folder also deletes its agents and every permission
		// row that names it.
		builder
			.HasMany(y => y.Agents)
			.WithOne()
			.HasForeignKey(y => y.FolderId)
			.OnDelete(DeleteBehavior.Cascade);

		builder
			.HasMany(y => y.UserPermissions)
			.WithOne()
			.HasForeignKey(y => y.FolderId)
			.OnDelete(DeleteBehavior.Cascade);

		builder
			.HasMany(y => y.RolePermissions)
			.WithOne()
			.HasForeignKey(y => y.FolderId)
			.OnDelete(DeleteBehavior.Cascade);
	}
}
