/*
 * Configures how deleting a role cascades to its user-role links, claims, folder role permissions
 * and agent role permissions.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations;
internal class RoleConfiguration :
	IEntityTypeConfiguration<Role>
{
	public void Configure(EntityTypeBuilder<Role> builder)
	{
		// UserRoles and Claims are required links, so their rows cannot exist without a role.
		builder
			.HasMany(y => y.UserRoles)
			.WithOne(y => y.Role)
			.HasForeignKey(y => y.RoleId)
			.IsRequired()
			.OnDelete(DeleteBehavior.Cascade);

		builder
			.HasMany(y => y.Claims)
			.WithOne()
			.HasForeignKey(y => y.RoleId)
			.IsRequired()
			.OnDelete(DeleteBehavior.Cascade);

		// These permission links are declared without a navigation and keyed only by RoleId, and
		// deleting a role also deletes them.
		builder.HasMany<FolderRolePermissionEntity>() 
			   .WithOne()
			   .HasForeignKey(y => y.RoleId)
			   .OnDelete(DeleteBehavior.Cascade);

		builder.HasMany<AgentRolePermissionEntity>()
			   .WithOne()
			   .HasForeignKey(y => y.RoleId)
			   .OnDelete(DeleteBehavior.Cascade);
	}
}
