/*
 * Tests RepositoryFileSystemService, built with a null logger, inside a per-instance temp
 * directory. The tests cover free-space lookup, including for directories not yet created and for
 * null or empty input, volume-root resolution, copying into the repository, and removal of
 * leftover ".partial" files. The copy tests expect missing target directories to be created, an
 * existing target to be replaced, and the source to be kept. No ".partial" file may remain,
 * whether the copy succeeds or the source is missing.
 */
using qualelia.MS.Server.FileVerification;
using qualelia.MS.Server.Repository;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace qualelia.MS.Server.Test.Repository;

/// <summary>
/// Handling of the repository's local storage directory, in particular the free space
/// measured against its volume.
/// </summary>
public sealed class RepositoryFileSystemServiceTests : IDisposable
{
    private readonly string _root = Path.Combine(Path.GetTempPath(), "valmeDor.Server.Test", Guid.NewGuid().ToString("N"));

    private readonly RepositoryFileSystemService _fileSystem =
        new(NullLogger.Instance);

    public RepositoryFileSystemServiceTests()
    {
        Directory.CreateDirectory(_root);
    }

    public void Dispose()
    {
        try
        {
            Directory.Delete(_root, recursive: true);
        }
        catch
        {
        }
    }

    [Fact]
    public void ReportsFreeSpaceOfAnExistingDirectory()
    {
        // The system temp path always exists, so a positive value is expected.
        long? free = _fileSystem.GetAvailableFreeBytes(Path.GetTempPath());

        Assert.NotNull(free);
        Assert.True(free > 0);
    }

    [Fact]
    public void WalksUpToAnExistingAncestorForMissingDirectories()
    {
        // Neither "Storage" nor "Temp" exists, so the service has to climb to _root to find a
        // directory to measure.
        string missing = Path.Combine(_root, "Storage", "Temp");

        long? free = _fileSystem.GetAvailableFreeBytes(missing);

        Assert.NotNull(free);
        Assert.True(free > 0);
    }

    [Fact]
    public void ReturnsNullForUnusablePaths()
    {
        // An unusable path yields null, not 0, so it cannot be mistaken for a full disk.
        Assert.Null(_fileSystem.GetAvailableFreeBytes(null));
        Assert.Null(_fileSystem.GetAvailableFreeBytes(string.Empty));
    }

    [Fact]
    public void VolumeRootIsSharedByPathsOnTheSameVolume()
    {
        string a = Path.Combine(_root, "a", "b");
        string c = Path.Combine(_root, "c");

        Assert.Equal(_fileSystem.GetVolumeRoot(a), _fileSystem.GetVolumeRoot(c));
        // The expected root is upper-cased with the invariant culture, so "c:\" becomes "C:\", and
        // both paths resolve to that same string.
        Assert.Equal(Path.GetPathRoot(_root)!.ToUpperInvariant(), _fileSystem.GetVolumeRoot(a));
    }

    [Fact]
    public void CopiesThroughPartialFileAndRenames()
    {
        string source = Path.Combine(_root, "temp", "qualeliaPDA_v8.14.3.exe");
        string target = Path.Combine(_root, "repo", "Installers", "qualeliaPDA", "qualeliaPDA_v8.14.3.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(source)!);
        File.WriteAllBytes(source, [1, 2, 3, 4, 5]);

        // Failure is reported through the bool, not by throwing. The target's parent directories
        // do not exist yet.
        bool copied = _fileSystem.TryCopyIntoRepository(source, target);

        Assert.True(copied);
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(target));
        Assert.True(File.Exists(source), "the source is left for the caller to delete");
        // After the rename, no intermediate file is left next to the target.
        Assert.False(File.Exists(target + ".partial"));
    }

    [Fact]
    public void OverwritesAnExistingTarget()
    {
        string source = Path.Combine(_root, "new.exe");
        string target = Path.Combine(_root, "repo", "x.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        File.WriteAllText(source, "new");
        File.WriteAllText(target, "old");

        // An existing "old" target must not block the copy; its content is replaced.
        Assert.True(_fileSystem.TryCopyIntoRepository(source, target));

        Assert.Equal("new", File.ReadAllText(target));
    }

    [Fact]
    public void MissingSourceFailsWithoutLeavingAPartialFile()
    {
        string target = Path.Combine(_root, "repo", "x.exe");

        // Neither the source nor the target directory exists. The call must still return false
        // rather than throw.
        bool copied = _fileSystem.TryCopyIntoRepository(Path.Combine(_root, "missing.exe"), target);

        Assert.False(copied);
        Assert.False(File.Exists(target));
        Assert.False(File.Exists(target + ".partial"));
    }

    [Fact]
    public void CleanupRemovesPartialFilesOnly()
    {
        string directory = Path.Combine(_root, "repo", "Installers", "qualeliaPDA");
        Directory.CreateDirectory(directory);
        string partial = Path.Combine(directory, "qualeliaPDA_v8.14.3.exe.partial");
        string complete = Path.Combine(directory, "qualeliaPDA_v8.14.2.exe");
        File.WriteAllText(partial, "half");
        File.WriteAllText(complete, "whole");

        // The partial file lies two levels below "repo", so the cleanup has to search
        // subdirectories. It removes only names ending in ".partial".
        _fileSystem.CleanupPartialFiles(Path.Combine(_root, "repo"));
        _fileSystem.CleanupPartialFiles(Path.Combine(_root, "does-not-exist")); // no-op, no exception.

        Assert.False(File.Exists(partial));
        Assert.True(File.Exists(complete));
    }
}
