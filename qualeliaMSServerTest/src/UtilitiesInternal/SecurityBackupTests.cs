/*
 * Tests SecurityBackup.Create, which zips a Security folder into a Backup folder. The zip keeps
 * subfolder paths. A missing source creates nothing, not even the Backup folder. Rotation keeps
 * five Security_*.zip archives and leaves any other file in the Backup folder alone. The
 * constructor seeds a Security folder with one nested file and one top-level file, and each test
 * runs against its own temp root.
 */
using qualelia.MS.Utilities.Internal;

namespace qualelia.MS.Server.Test.UtilitiesInternal;

public class SecurityBackupTests : IDisposable
{
    /// <summary>
    /// A new GUID per test instance keeps parallel or repeated runs from sharing backup folders.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "valmeDor.SecurityBackupTests", Guid.NewGuid().ToString("N"));

    private string SecurityPath => Path.Combine(_root, "Security");

    private string BackupPath => Path.Combine(_root, "Backup");

    public SecurityBackupTests()
    {
        // Seed a stand-in Security folder next to the (empty) Backup folder.
        Directory.CreateDirectory(Path.Combine(SecurityPath, "SharedKeys"));
        // A file inside a subfolder lets the test check that relative paths are kept in the
        // archive.
        File.WriteAllText(Path.Combine(SecurityPath, "SharedKeys", "key-test.xml"), "<key />");
        File.WriteAllText(Path.Combine(SecurityPath, "secrets.json"), "{}");
    }

    public void Dispose()
    {
        try
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }
        catch (IOException)
        {
            // Best-effort cleanup; a locked temp file does not fail the test.
        }
    }

    [Fact]
    public void Create_SecurityFolder_ProducesZipWithFullContent()
    {
        SecurityBackup.Create(SecurityPath, BackupPath);

        // Single also asserts that exactly one archive was written.
        string zip = Directory.GetFiles(BackupPath, "Security_*.zip").Single();
        using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
        {
            // Entry names may use either separator depending on the platform that wrote them, so
            // they are normalised before comparing.
            Assert.Contains(archive.Entries, e => e.FullName.Replace('\\', '/') == "SharedKeys/key-test.xml");
            Assert.Contains(archive.Entries, e => e.FullName == "secrets.json");
        }
    }

    [Fact]
    public void Create_MissingSecurityFolder_DoesNothing()
    {
        SecurityBackup.Create(Path.Combine(_root, "does-not-exist"), BackupPath);

        // A missing source must not even create the Backup folder.
        Assert.False(Directory.Exists(BackupPath));
    }

    [Fact]
    public void Create_MoreThanFiveBackups_KeepsOnlyTheNewest()
    {
        // Six pre-existing archives plus the new one make seven, and keeping five means two get
        // deleted.
        Directory.CreateDirectory(BackupPath);
        // Names sort lexicographically in chronological order, so the newest backup is the highest date.
        for (int d = 1; d <= 6; d++)
            File.WriteAllText(Path.Combine(BackupPath, $"Security_2026-01-0{d}_00-00-00.zip"), string.Empty);

        SecurityBackup.Create(SecurityPath, BackupPath);

        var remaining = Directory.GetFiles(BackupPath, "Security_*.zip")
                                 .OrderBy(f => f)
                                 .ToList();
        // Seven archives minus two rotated out leaves five.
        Assert.Equal(5, remaining.Count);
        // The two oldest (2026-01-01, 2026-01-02) are rotated out; the new backup and the rest remain.
        Assert.DoesNotContain(remaining, f => f.Contains("2026-01-01") || f.Contains("2026-01-02"));
    }

    [Fact]
    public void Create_OtherFilesInBackupFolder_AreLeftAlone()
    {
        Directory.CreateDirectory(BackupPath);
        // This file does not match Security_*.zip, so rotation must ignore it.
        File.WriteAllText(Path.Combine(BackupPath, "msServer_backup.json"), "{}");

        SecurityBackup.Create(SecurityPath, BackupPath);

        // Rotation only touches Security_*.zip.
        Assert.True(File.Exists(Path.Combine(BackupPath, "msServer_backup.json")));
    }
}
