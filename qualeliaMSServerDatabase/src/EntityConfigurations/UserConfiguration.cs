/*
 * Configures how EF Core maps User. Language is required, and deleting a user cascades to its role
 * memberships, claims, folder and agent permissions, and remote system credentials. The last three
 * use HasMany<T>().WithOne() with no navigation on either side, so only their UserId foreign key
 * ties them to the user.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

// ReSharper disable once CheckNamespace

namespace qualelia.MS.Server.Database.EntityConfigurations
{
    internal class UserConfiguration : IEntityTypeConfiguration<User>
    {
        public void Configure(EntityTypeBuilder<User> builder)
        {
            // Language stored as string in db.
            builder.Property(y => y.Language).HasConversion<string>().IsRequired();

            // Cascade delete
            builder.HasMany(y => y.UserRoles).WithOne(y => y.User)
                .HasForeignKey(y => y.UserId)
                .IsRequired(true)
                .OnDelete(DeleteBehavior.Cascade);

            // WithOne() takes no argument here because UserClaim has no User navigation.
            builder.HasMany(y => y.Claims)
                .WithOne()
                .HasForeignKey(y => y.UserId)
                .IsRequired(true)
                .OnDelete(DeleteBehavior.Cascade);

            // Deleting the user with Id 9 removes every folder permission row whose UserId is 9.
            builder.HasMany<FolderUserPermissionEntity>()
                .WithOne()
                .HasForeignKey(y => y.UserId).OnDelete(DeleteBehavior.Cascade);

            builder.HasMany<AgentUserPermissionEntity>()
                .WithOne()
                .HasForeignKey(y => y.UserId).OnDelete(DeleteBehavior.Cascade);

            builder.HasMany<RemoteSystemCredentialEntity>()
                .WithOne()
                .HasForeignKey(y => y.UserId).OnDelete(DeleteBehavior.Cascade);
        }
    }
}
