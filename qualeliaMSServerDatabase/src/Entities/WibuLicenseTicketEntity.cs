/*
 * Records a license ticket used for a container, the id of the user who used it and the time it
 * was used.
 */
using System.ComponentModel.DataAnnotations;

namespace qualelia.MS.Server.Database.Entities
{
    public class WibuLicenseTicketEntity
    {
        [Key] 
        public int Id { get; set; }
        
        public string Ticket { get; set; } = null!;
        
        public string ContainerId { get; set; } = null!;
        
        public int UsedByUserId { get; set; }
        
        public DateTime UsedAt { get; set; }
    }
}
