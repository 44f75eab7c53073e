using qualelia.MS.Utilities.Internal.Monitoring.Events;
using System.ComponentModel.DataAnnotations;

namespace qualelia.MS.Server.Database.Entities
{
    /// <summary>
    /// Persistence for alarm mailing snapshots to ensure it survives server restarts.
    /// This entity stores JSON-serialized snapshots of alarm mailing state and layout
    /// to enable proper tracking of "newly active alarms" and "recently cleared alarms"
    /// across service restarts and long downtimes.
    /// </summary>
    public class AlarmMailingSnapshotEntity
    {
        /// <summary>
        /// Primary key
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// The event category this snapshot belongs to
        /// </summary>
        public EventCategory Category { get; set; }

        /// <summary>
        /// JSON-serialized AlarmMailingSnapshotData containing the last known state
        /// and layout UID for alarm mailing.
        /// </summary>
        public string SnapshotData { get; set; } = null!;

        /// <summary>
        /// When this snapshot was created/updated
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
