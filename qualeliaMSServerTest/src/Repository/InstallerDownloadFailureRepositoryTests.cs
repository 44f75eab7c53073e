/*
 * Runs InstallerDownloadFailureRepository against a freshly migrated SQLite database that
 * TestDbContextFactory creates for each test instance. The tests cover counting repeated failures
 * per S3 key, removing one key, pruning to a given set of keys, clearing rows written under
 * another server version, and ordinal, case-sensitive key uniqueness. The repository is built with
 * a server version string. A second repository on the same factory with a higher version simulates
 * an upgrade that shares the database. Timestamps come from the fixed UTC instant Now, so stored
 * values can be compared exactly.
 */
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Interfaces.SwProducts;
using qualelia.MS.Server.Repository;
using Xunit;

namespace qualelia.MS.Server.Test.Repository;

public sealed class InstallerDownloadFailureRepositoryTests : IDisposable
{
    /// <summary>
    /// The key has the product/version/file-name shape that the other test keys also use.
    /// </summary>
    private const string Key = "qualeliaPDA/8.14.3/qualeliaPDA_v8.14.3.exe";

    /// <summary>
    /// A fixed instant with Kind set to Utc, so assertions can compare the stored time and its Kind
    /// exactly.
    /// </summary>
    private static readonly DateTime Now = new(2026, 10, 6, 12, 0, 0, DateTimeKind.Utc);

    private readonly TestDbContextFactory _dbFactory = new();
    private readonly InstallerDownloadFailureRepository _repository;

    public InstallerDownloadFailureRepositoryTests()
    {
        // "2.5.0" is the server version this repository records with.
        // RowsOfOtherServerVersionsAreRemoved compares rows against it.
        _repository = new InstallerDownloadFailureRepository(_dbFactory, "2.5.0");
    }

    public void Dispose()
    {
        // Deleting the factory's directory removes the database file created for this test.
        _dbFactory.Dispose();
    }

    [Fact]
    public async Task RecordFailureCreatesAndIncrements()
    {
        // RecordFailureAsync returns the row's count after the update: 1 when the key is new, then
        // 2 for the second call on the same key, eTag and version.
        int first = await _repository.RecordFailureAsync(
            Key, SwProductType.qualeliaPDA, "8.14.3", "etag-1", InstallerDownloadFailureReason.CertificateNotTrusted, Now);
        int second = await _repository.RecordFailureAsync(
            Key, SwProductType.qualeliaPDA, "8.14.3", "etag-1", InstallerDownloadFailureReason.SignatureInvalid,
            Now.AddDays(1));
        Assert.Equal(1, first);
        // Exact (eTag, version) repeats advance the count, whatever the cause.
        Assert.Equal(2, second);

        // A single row shows that the second call updated the first row and did not insert
        // another. LastReason and LastFailureUtc take the values of the latest call.
        Models.Repository.InstallerDownloadFailure row = Assert.Single(await _repository.GetAllAsync());
        Assert.Equal(Key, row.S3Key);
        Assert.Equal(SwProductType.qualeliaPDA, row.ProductType);
        Assert.Equal("8.14.3", row.Version);
        Assert.Equal("etag-1", row.ETag);
        Assert.Equal(2, row.FailureCount);
        Assert.Equal(InstallerDownloadFailureReason.SignatureInvalid, row.LastReason);
        Assert.Equal(Now.AddDays(1), row.LastFailureUtc);
        // DateTime equality compares ticks only, so the check above would pass even if the value
        // came back as Unspecified. This line checks the Kind on its own.
        Assert.Equal(DateTimeKind.Utc, row.LastFailureUtc.Kind);
    }

    [Fact]
    public async Task RemoveDeletesTheRow()
    {
        await _repository.RecordFailureAsync(
            Key, SwProductType.qualeliaPDA, "8.14.3", "etag-1", InstallerDownloadFailureReason.OutdatedCertificates, Now);

        // Removal goes by S3 key alone.
        await _repository.RemoveAsync(Key);
        await _repository.RemoveAsync("missing/1.0/missing.exe"); // unknown key is a no-op.

        Assert.Empty(await _repository.GetAllAsync());
    }

    [Fact]
    public async Task PruneKeepsOnlyTheGivenKeys()
    {
        await _repository.RecordFailureAsync("a/1.0/a.exe", SwProductType.qualeliaPDA, "1.0", "e",
            InstallerDownloadFailureReason.SignatureInvalid, Now);
        await _repository.RecordFailureAsync("b/1.0/b.exe", SwProductType.qualeliaAnalyzer, "1.0", "e",
            InstallerDownloadFailureReason.SignatureInvalid, Now);
        await _repository.RecordFailureAsync("c/1.0/c.exe", SwProductType.Driver_QualeliaPADeviceDriver, "1.0", "e",
            InstallerDownloadFailureReason.SignatureInvalid, Now);

        // Only keys in the list survive: a and c are removed and b stays.
        await _repository.PruneAsync(new[] { "b/1.0/b.exe" });
        var remaining = await _repository.GetAllAsync();
        Assert.Equal("b/1.0/b.exe", Assert.Single(remaining).S3Key);

        // An empty list means keep nothing, so every remaining row is deleted.
        await _repository.PruneAsync(Array.Empty<string>());
        Assert.Empty(await _repository.GetAllAsync());
    }

    [Fact]
    public async Task RowsOfOtherServerVersionsAreRemoved()
    {
        await _repository.RecordFailureAsync("a/1.0/a.exe", SwProductType.qualeliaPDA, "1.0", "e",
            InstallerDownloadFailureReason.CertificateNotTrusted, Now);
        await _repository.RecordFailureAsync("b/1.0/b.exe", SwProductType.qualeliaAnalyzer, "1.0", "e",
            InstallerDownloadFailureReason.SignatureInvalid, Now);

        // Nothing recorded under the current version, nothing cleared.
        Assert.Equal(0, await _repository.RemoveRowsOfOtherServerVersionsAsync());
        // Both rows carry the current version "2.5.0", so the call above returned 0 and left both
        // in place.
        Assert.Equal(2, (await _repository.GetAllAsync()).Count);

        // A newer server version owns the rows now.
        var upgraded = new InstallerDownloadFailureRepository(_dbFactory, "2.6.0");
        // The return value is the number of deleted rows: both rows from "2.5.0" go.
        Assert.Equal(2, await upgraded.RemoveRowsOfOtherServerVersionsAsync());
        Assert.Empty(await upgraded.GetAllAsync());

        // Rows recorded under the new version are left alone afterwards.
        await upgraded.RecordFailureAsync("a/1.0/a.exe", SwProductType.qualeliaPDA, "1.0", "e",
            InstallerDownloadFailureReason.SignatureInvalid, Now);
        // The row was just written under "2.6.0", which matches the upgraded repository's version,
        // so nothing is removed.
        Assert.Equal(0, await upgraded.RemoveRowsOfOtherServerVersionsAsync());
        Assert.Single(await upgraded.GetAllAsync());
    }

    [Fact]
    public async Task KeysAreCaseSensitiveAndUnique()
    {
        await _repository.RecordFailureAsync("a/1.0/a.exe", SwProductType.qualeliaPDA, "1.0", "e",
            InstallerDownloadFailureReason.SignatureInvalid, Now);
        // The two keys differ only in letter case. Each gets its own row with a count of 1, so key
        // matching is case-sensitive.
        await _repository.RecordFailureAsync("A/1.0/A.exe", SwProductType.qualeliaPDA, "1.0", "e",
            InstallerDownloadFailureReason.SignatureInvalid, Now);

        var rows = await _repository.GetAllAsync();
        Assert.Equal(2, rows.Count);
        Assert.All(rows, r => Assert.Equal(1, r.FailureCount));
        Assert.Equal(2, rows.Select(r => r.S3Key).Distinct().Count());
    }
}
