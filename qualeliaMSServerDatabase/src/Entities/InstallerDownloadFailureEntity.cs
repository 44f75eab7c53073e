/*
 * Records failed downloads of one installer file, identified by its S3 key together with a version
 * or, for non-versioned files, an ETag. It stores the failure count, the last failure time in UTC,
 * the last reason and a server version; S3Key is required, so it must be set when the object is
 * created.
 */
using System.ComponentModel.DataAnnotations;

namespace qualelia.MS.Server.Database.Entities;

public class InstallerDownloadFailureEntity
{
    [Key]
    public int Id { get; set; }
    public required string S3Key { get; set; }
    public int ProductType { get; set; }
    public string? Version { get; set; }
    /// <summary>
    /// for non-versioned files
    /// </summary>
    public string? ETag { get; set; }
    /// <summary>
    /// number of failures
    /// </summary>
    public int FailureCount { get; set; }
    public DateTime LastFailureUtc { get; set; }
    public InstallerDownloadFailureReason LastReason { get; set; }
    public string? ServerVersion { get; set; }
}

/// <summary>
/// None is the zero value, so a new entity's LastReason starts as None.
/// </summary>
public enum InstallerDownloadFailureReason
{
    None,
    InvalidFileType,
    UnknownProduct,
    ProductMismatch,
    SignatureInvalid,
    CertificateNotTrusted,
    MoveFailed,
    InsufficientDiskSpace,
    TempIoError
}
