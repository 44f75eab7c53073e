using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using qualelia.MS.Server.Database.Entities;

namespace qualelia.MS.Server.Database.EntityConfigurations;


internal class ActionHistoryEntityConfiguration : IEntityTypeConfiguration<ActionHistoryEntity>
{
    public void Configure(EntityTypeBuilder<ActionHistoryEntity> builder)
    {
        // The database assigns Id on insert.
        builder.Property(y => y.Id)
            .ValueGeneratedOnAdd();
        // we save all dates with correct UTC timestamp
        // when sqlite reads dates from db, by default it sets it as unspecified >.<
        builder.Property(y => y.StartDateTime)
            .HasConversion(v => v, v => DateTime.SpecifyKind(v, DateTimeKind.Utc));
        // The read side only relabels the kind. A local time written here would come back marked
        // UTC without being shifted.
        builder.Property(y => y.EndDateTime)
            .HasConversion(v => v, v => DateTime.SpecifyKind(v, DateTimeKind.Utc));
    }
}
