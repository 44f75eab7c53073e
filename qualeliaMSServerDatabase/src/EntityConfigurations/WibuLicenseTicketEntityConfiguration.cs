/*
 * Makes EF Core generate WibuLicenseTicketEntity.Id on insert, so a new ticket added with Id left
 * at 0 receives a database-assigned value.
 */
using qualelia.MS.Server.Database.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace qualelia.MS.Server.Database.EntityConfigurations
{
    internal class WibuLicenseTicketEntityConfiguration : IEntityTypeConfiguration<WibuLicenseTicketEntity>
    {
        public void Configure(EntityTypeBuilder<WibuLicenseTicketEntity> builder)
        {
            builder.Property(y => y.Id).ValueGeneratedOnAdd();
        }
    }
}
