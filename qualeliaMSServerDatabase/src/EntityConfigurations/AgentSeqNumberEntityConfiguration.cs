/*
 * Keys agent sequence number rows by folder and agent together, so each folder and agent pair has
 * at most one row.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using qualelia.MS.Server.Database.Entities;

namespace qualelia.MS.Server.Database.EntityConfigurations;


internal class AgentSeqNumberEntityConfiguration : IEntityTypeConfiguration<AgentSeqNumberEntity>
{
    public void Configure(EntityTypeBuilder<AgentSeqNumberEntity> builder)
    {
        builder.HasKey(y => new { y.FolderId, y.AgentId });
    }
}
