/*
 * Tests the synchronizer that pulls product installers from a central repository into a local one,
 * and how it counts download failures per object key in a shared test database. Each test sets up
 * a listing and the substitute outcomes, then runs the synchronizer once or several times. It
 * checks the stored failure rows, the action-history calls, and the download calls recorded by the
 * NSubstitute mocks. The synchronizer is built fresh for each run, and the fixture's own
 * repository reads the rows it wrote through the same database factory. That is why counters
 * persist across runs within a test.
 */
using qualelia.MS.Server.Database;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Interfaces.General;
using qualelia.MS.Server.Interfaces.Repository;
using qualelia.MS.Server.Interfaces.Server;
using qualelia.MS.Server.Interfaces.SwProducts;
using qualelia.MS.Server.Models.ActionHistory;
using qualelia.MS.Server.Models.Repository;
using qualelia.MS.Server.Repository;
using qualelia.MS.Utilities.Internal;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Time.Testing;
using NSubstitute;
using NSubstitute.Core;
using Newtonsoft.Json;
using Xunit;

namespace qualelia.MS.Server.Test.Repository
{
    /// <summary>
    /// xUnit creates a new instance per test, so every field and the temporary directory tree below
    /// belong to one test only, and Dispose removes them.
    /// </summary>
    public sealed class CentralRepositorySynchronizerTests : IDisposable
    {
        /// <summary>
        /// Passed in every refresh request, so history entries can be checked for the requesting
        /// user.
        /// </summary>
        private const int UserId = 7;
        /// <summary>
        /// Object key of the default Candidate(); StoredFailureAsync looks up the failure row under
        /// exactly this key.
        /// </summary>
        private const string Key = "qualeliaPDA/8.14.3/qualeliaPDA_v8.14.3.exe";
        /// <summary>
        /// 1073741824 bytes, used as the installer size in the disk-space tests.
        /// </summary>
        private const long Gigabyte = 1024L * 1024 * 1024;

        private readonly TestDbContextFactory _dbFactory;
        private readonly string _root;

        private readonly ICentralRepositoryService _central;
        private readonly IRepositoryFileSystemService _fileSystem;
        private readonly IActionHistoryServiceInternal _history;
        private readonly IStorageService _temporaryStorage;
        private readonly IStorageService _persistedStorage;
        private readonly IStorageServiceFactoryInternal _storageFactory;
        private readonly FakeTimeProvider _time;
        /// <summary>
        /// Seeds and reads failure rows; it shares _dbFactory with the repository each synchronizer
        /// builds, so both see the same rows.
        /// </summary>
        private readonly InstallerDownloadFailureRepository _repository;

        // The validation seam of the synchronizer.
        private InstallerDownloadFailureReason _validationResult;
        /// <summary>
        /// Counts how often the validation delegate was invoked, letting tests prove validation is
        /// skipped when no file was delivered.
        /// </summary>
        private int _validationCalls;

        public CentralRepositorySynchronizerTests()
        {
            _dbFactory = new TestDbContextFactory();
            // A fresh GUID segment keeps this test's directories apart from other tests running at
            // the same time.
            _root = Path.Combine(Path.GetTempPath(), "valmeDor.Server.Test", Guid.NewGuid().ToString("N"));

            _central = Substitute.For<ICentralRepositoryService>();
            _fileSystem = Substitute.For<IRepositoryFileSystemService>();
            _history = Substitute.For<IActionHistoryServiceInternal>();
            _temporaryStorage = Substitute.For<IStorageService>();
            _persistedStorage = Substitute.For<IStorageService>();
            _storageFactory = Substitute.For<IStorageServiceFactoryInternal>();

            // A fixed clock makes the failure timestamp predictable, so
            // ValidationFailureIsCountedWithItsReason can compare LastFailureUtc for equality.
            _time = new FakeTimeProvider(new DateTimeOffset(2026, 10, 6, 12, 0, 0, TimeSpan.Zero));
            _repository = new InstallerDownloadFailureRepository(_dbFactory, "1.0");

            var temporaryDirectory = Path.Combine(_root, "Temp");
            var persistedDirectory = Path.Combine(_root, "Persisted");
            // Both directories must exist because ConfigureStorage maps file names into them and
            // Context() passes the persisted one as the repository path.
            Directory.CreateDirectory(temporaryDirectory);
            Directory.CreateDirectory(persistedDirectory);

            ConfigureStorage(_temporaryStorage, temporaryDirectory);
            ConfigureStorage(_persistedStorage, persistedDirectory);

            _storageFactory.GetTemporaryStorage().Returns(_temporaryStorage);
            _storageFactory.GetPersistedStorage().Returns(_persistedStorage);

            // By default the central repository delivers a file and the move succeeds.
            _central.DownloadInstallerFileAsync(Arg.Any<ProductInstallerFile>(), Arg.Any<string>())
                .Returns(DownloadOutcome.Delivered);
            // Free space defaults to null (unknown), so the disk-space check does not stop
            // downloads unless a test sets a number.
            _fileSystem.TryCopyIntoRepository(Arg.Any<string>(), Arg.Any<string>()).Returns(true);
            _fileSystem.GetAvailableFreeBytes(Arg.Any<string>()).Returns((long?)null);
            // Echoing the path back as its own volume root makes the temporary and persisted
            // directories count as separate volumes by default.
            _fileSystem.GetVolumeRoot(Arg.Any<string>()).Returns(ci => ci.Arg<string>());

            // Returning a completed task keeps the awaited history call from yielding a null task;
            // the calls are read back later through ReceivedCalls.
            _history.CreateActionHistoryAsync(
                    Arg.Any<int>(), Arg.Any<int>(), Arg.Any<DateTime>(), Arg.Any<DateTime>(),
                    Arg.Any<ActionHistoryActionType>(), Arg.Any<string>())
                .Returns(Task.CompletedTask);
        }

        /// <summary>
        /// Disposes the database first, then removes the directory tree; deletion errors are
        /// swallowed so a lingering file cannot fail the test.
        /// </summary>
        public void Dispose()
        {
            _dbFactory.Dispose();
            try
            {
                Directory.Delete(_root, recursive: true);
            }
            catch
            {
                // Best-effort cleanup.
            }
        }

        #region Helpers

        /// <summary>
        /// Maps storage file names into a real directory, lets every lock attempt succeed by
        /// returning a disposable, and reports deletions as successful.
        /// </summary>
        private static void ConfigureStorage(IStorageService storage, string directory)
        {
            storage.GetFilePath(Arg.Any<string>()).Returns(ci => Path.Combine(directory, ci.Arg<string>()));
            storage.TryLockFile(Arg.Any<string>(), Arg.Any<bool>(), Arg.Any<int>()).Returns(_ => Substitute.For<IDisposable>());
            storage.TryDeleteIfExists(Arg.Any<string>()).Returns(Task.FromResult(true));
        }

        /// <summary>
        /// Builds a new repository with the given server version over the shared database, so
        /// ServerUpgradeResetsBlockedVersions can switch versions between runs without losing rows.
        /// </summary>
        private CentralRepositorySynchronizer CreateSynchronizer(string serverVersion = "1.0")
        {
            var repository = new InstallerDownloadFailureRepository(_dbFactory, serverVersion);
            return new CentralRepositorySynchronizer(
                _central,
                _fileSystem,
                repository,
                _history,
                _storageFactory,
                _time,
                NullLogger.Instance,
                (_, _) =>
                {
                    _validationCalls++;
                    return _validationResult;
                });
        }

        /// <summary>
        /// With the defaults, FilePath equals Key, so the failure row for this candidate is found
        /// by StoredFailureAsync.
        /// </summary>
        private static ProductInstallerFile Candidate(string version = "8.14.3", string eTag = "etag-1", long size = 100)
        {
            return new ProductInstallerFile
            {
                ProductType = SwProductType.QualeliaPda,
                ProductName = "qualeliaPDA",
                Version = version,
                FileName = $"qualeliaPDA_v{version}.exe",
                FilePath = $"qualeliaPDA/{version}/qualeliaPDA_v{version}.exe",
                Size = size,
                ETag = eTag,
            };
        }

        /// <summary>
        /// Replaces the listing returned by the central service; isComplete true lets the run
        /// download and prune, unlike CentralRepositoryListing.Incomplete.
        /// </summary>
        private void Listing(params ProductInstallerFile[] installers)
        {
            _central.ListCentralInstallerFilesAsync()
                .Returns(new CentralRepositoryListing(installers, isComplete: true));
        }

        /// <summary>
        /// Covers only one product type, so failure rows of any other product fall outside the run.
        /// </summary>
        private CentralRepositorySyncContext Context(bool manual = false,
            IReadOnlyList<ProductInstallerFile>? local = null)
        {
            return new CentralRepositorySyncContext(
                new RefreshRequest(manual, UserId),
                new HashSet<SwProductType> { SwProductType.QualeliaPda },
                local ?? Array.Empty<ProductInstallerFile>(),
                Path.Combine(_root, "Persisted"));
        }

        private Task RunAsync(bool manual = false, string serverVersion = "1.0")
        {
            return CreateSynchronizer(serverVersion).RunAsync(Context(manual), CancellationToken.None);
        }

        /// <summary>
        /// Picks the recorded CreateActionHistoryAsync calls in call order. It takes the user id
        /// from argument 0 and deserializes the JSON state from argument 5 into
        /// RepositoryActionStateItem.
        /// </summary>
        private List<(int UserId, RepositoryActionStateItem State)> HistoryEntries()
        {
            return _history.ReceivedCalls()
                .Where(c => c.GetMethodInfo().Name == nameof(IActionHistoryServiceInternal.CreateActionHistoryAsync))
                .Select(c => (object[])c.GetArguments())
                .Select(a => ((int)a[0], JsonConvert.DeserializeObject<RepositoryActionStateItem>((string)a[5])!))
                .ToList();
        }

        /// <summary>
        /// SingleOrDefault returns null when no row exists for Key and throws if two rows share
        /// that key.
        /// </summary>
        private async Task<InstallerDownloadFailure?> StoredFailureAsync()
        {
            var failures = await _repository.GetAllAsync();
            return failures.SingleOrDefault(f => f.S3Key == Key);
        }

        /// <summary>
        /// Counts download calls synchronously from the substitute's recorded calls; the Task
        /// wrapper only lets callers await it like the other helpers.
        /// </summary>
        private Task<int> DownloadCallsAsync()
        {
            return Task.FromResult(_central.ReceivedCalls()
                .Count(c => c.GetMethodInfo().Name == nameof(ICentralRepositoryService.DownloadInstallerFileAsync)));
        }

        #endregion

        #region Successful download and temporary-I/O classification

        [Fact]
        public async Task SuccessfulDownloadWritesHistoryAndLeavesNoCounter()
        {
            // With the default setup the download is delivered, validation passes and the copy
            // succeeds.
            Listing(Candidate());

            await RunAsync();

            Assert.Null(await StoredFailureAsync());

            var entry = Assert.Single(HistoryEntries());
            Assert.Equal(RepositoryActionResult.Downloaded, entry.State.Reason);
            Assert.Equal(UserId, entry.UserId);
            // A successful copy is still followed by deletion of the temporary file, checked by
            // name on the temporary storage.
            _fileSystem.Received(1).TryCopyIntoRepository(
                Arg.Any<string>(), Arg.Is<string>(p => p.EndsWith("qualeliaPDA_v8.14.3.exe")));
            await _temporaryStorage.Received(1).TryDeleteIfExists("qualeliaPDA_v8.14.3.exe");
        }

        /// <summary>
        /// These outcomes are expected to leave no failure row and no history entry, and validation
        /// is never reached.
        /// </summary>
        [Theory]
        [InlineData(DownloadOutcome.Transient)]
        [InlineData(DownloadOutcome.AuthenticationFailed)]
        [InlineData(DownloadOutcome.LockedLocally)]
        public async Task TransientDownloadOutcomesAreNotCountedAndWriteNoHistory(DownloadOutcome outcome)
        {
            Listing(Candidate());
            _central.DownloadInstallerFileAsync(Arg.Any<ProductInstallerFile>(), Arg.Any<string>())
                .Returns(outcome);

            await RunAsync();

            Assert.Null(await StoredFailureAsync());
            Assert.Empty(HistoryEntries());
            Assert.Equal(0, _validationCalls);
        }

        /// <summary>
        /// Unlike the transient outcomes above, a temporary-storage I/O error is recorded as a
        /// failure with count 1.
        /// </summary>
        [Fact]
        public async Task TempIoErrorIsCounted()
        {
            Listing(Candidate());
            _central.DownloadInstallerFileAsync(Arg.Any<ProductInstallerFile>(), Arg.Any<string>())
                .Returns(DownloadOutcome.TempIoError);

            await RunAsync();

            var failure = await StoredFailureAsync();
            Assert.NotNull(failure);
            Assert.Equal(1, failure!.FailureCount);
            Assert.Equal(InstallerDownloadFailureReason.TempIoError, failure.LastReason);
        }

        #endregion

        #region Validation

        [Theory]
        [InlineData(InstallerDownloadFailureReason.Corrupt)]
        [InlineData(InstallerDownloadFailureReason.AccessDenied)]
        [InlineData(InstallerDownloadFailureReason.Locked)]
        [InlineData(InstallerDownloadFailureReason.Download)]
        [InlineData(InstallerDownloadFailureReason.Timeout)]
        public async Task ValidationFailureIsCountedWithItsReason(InstallerDownloadFailureReason reason)
        {
            Listing(Candidate());
            _validationResult = reason;

            await RunAsync();

            var failure = await StoredFailureAsync();
            Assert.NotNull(failure);
            Assert.Equal(1, failure!.FailureCount);
            Assert.Equal(reason, failure.LastReason);
            Assert.Equal("etag-1", failure.ETag);
            // Compares against the fake clock, which never advances, so the stored timestamp must
            // equal it exactly.
            Assert.Equal(_time.GetUtcNow().UtcDateTime, failure.LastFailureUtc);

            var entry = Assert.Single(HistoryEntries());
            Assert.Equal(RepositoryActionResult.Failed, entry.State.Reason);
            Assert.Equal(reason, entry.State.FailureReason);
            Assert.Equal(1, entry.State.Attempt);
            // MaxAttempts of 3 is the cap the blocking tests below rely on: after three failures,
            // automatic runs stop downloading.
            Assert.Equal(3, entry.State.MaxAttempts);
            Assert.Equal("8.14.3", entry.State.Version);
            Assert.Equal("qualeliaPDA_v8.14.3.exe", entry.State.Source);

            // A rejected file must not be moved into the repository.
            _fileSystem.DidNotReceiveWithAnyArgs().TryCopyIntoRepository(default!, default!);

            // The temporary file must be deleted.
            await _temporaryStorage.Received(1).TryDeleteIfExists("qualeliaPDA_v8.14.3.exe");
        }

        [Fact]
        public async Task CopyFailureIsCountedAsMoveFailed()
        {
            Listing(Candidate());
            // The download and validation succeed here; only the final copy into the repository
            // reports false.
            _fileSystem.TryCopyIntoRepository(Arg.Any<string>(), Arg.Any<string>()).Returns(false);

            await RunAsync();

            var failure = await StoredFailureAsync();
            Assert.Equal(InstallerDownloadFailureReason.MoveFailed, failure?.LastReason);
            Assert.Equal(RepositoryActionResult.Failed,
                Assert.Single(HistoryEntries()).State.Reason);
        }

        #endregion

        #region Skipping, blocking and retrying

        [Fact]
        public async Task ManualRefreshRetriesABlockedVersionAndKeepsCounting()
        {
            Listing(Candidate());
            _validationResult = InstallerDownloadFailureReason.Corrupt;

            // Three automatic failed runs bring the counter to the cap of 3, which blocks further
            // automatic attempts.
            for (var i = 0; i < 3; i++)
            {
                await RunAsync(manual: false);
            }

            // A manual refresh bypasses the block, so a fourth download happens. It still fails,
            // so the count rises to 4 and the entry reports BlockedAfterFailures.
            await RunAsync(manual: true);

            // The 4th download attempt appears in the history, the counter keeps following on.
            Assert.Equal(4, await DownloadCallsAsync());
            var failure = await StoredFailureAsync();
            Assert.Equal(4, failure?.FailureCount);

            var lastEntry = HistoryEntries().Last();
            Assert.Equal(RepositoryActionResult.BlockedAfterFailures, lastEntry.State.Reason);
            Assert.Equal(4, lastEntry.State.Attempt);
            Assert.Equal(UserId, lastEntry.UserId);
        }

        [Fact]
        public async Task SuccessfulManualRetryResetsTheCounter()
        {
            Listing(Candidate());
            _validationResult = InstallerDownloadFailureReason.Corrupt;
            for (var i = 0; i < 3; i++)
            {
                await RunAsync();
            }

            // Switching validation to Ok makes the manual retry succeed, which is expected to
            // delete the failure row entirely.
            _validationResult = InstallerDownloadFailureReason.Ok;
            await RunAsync(manual: true);

            Assert.Null(await StoredFailureAsync());
            Assert.Equal(RepositoryActionResult.Downloaded, HistoryEntries().Last().State.Reason);
        }

        [Fact]
        public async Task ReplacedObjectResetsTheCounterAutomatically()
        {
            Listing(Candidate(eTag: "etag-1"));
            _validationResult = InstallerDownloadFailureReason.Corrupt;
            for (var i = 0; i < 3; i++)
            {
                await RunAsync();
            }

            // The same key with a new ETag counts as a replaced object. Although three failures
            // are stored, the automatic run downloads again and the count restarts at 1 with the
            // new ETag.
            Listing(Candidate(eTag: "etag-2"));
            await RunAsync();

            Assert.Equal(4, await DownloadCallsAsync());

            var failure = await StoredFailureAsync();
            Assert.Equal(1, failure?.FailureCount);
            Assert.Equal("etag-2", failure?.ETag);

            // A new attempt starts at 1 again for that version.
            Assert.Equal(1, HistoryEntries().Last().State.Attempt);
        }

        [Fact]
        public async Task InsufficientDiskSpaceIsCountedWithoutDownloading()
        {
            // Only 1 GiB is free for a 1 GiB installer.
            Listing(Candidate(size: Gigabyte));
            // Exactly 1 GiB free for a 1 GiB file is expected to be insufficient, so no download
            // is started but a failure and a history entry are recorded.
            _fileSystem.GetAvailableFreeBytes(Arg.Any<string>()).Returns(Gigabyte);

            await RunAsync();

            Assert.Equal(0, await DownloadCallsAsync());

            var failure = await StoredFailureAsync();
            Assert.Equal(InstallerDownloadFailureReason.InsufficientDiskSpace, failure?.LastReason);

            var entry = Assert.Single(HistoryEntries());
            Assert.Equal(InstallerDownloadFailureReason.InsufficientDiskSpace, entry.State.FailureReason);
        }

        [Fact]
        public async Task DiskSpaceIsRequiredTwiceWhenTempAndRepositoryShareAVolume()
        {
            // Temporary storage and repository on separate volumes: 2.5 GiB free is enough.
            Listing(Candidate(size: Gigabyte));
            _fileSystem.GetAvailableFreeBytes(Arg.Any<string>()).Returns(2684354560L);
            // Distinct volume roots mean the check needs room for the file on each volume
            // separately; 2684354560 bytes passes here and one download happens.
            _fileSystem.GetVolumeRoot(Arg.Any<string>()).Returns(ci => ci.Arg<string>());

            await RunAsync();

            Assert.Equal(1, await DownloadCallsAsync());

            // On a shared volume the space is required twice, so 2.5 GiB is not enough.
            _fileSystem.GetVolumeRoot(Arg.Any<string>()).Returns("C:\\");
            await RunAsync();

            Assert.Equal(1, await DownloadCallsAsync());
            Assert.Equal(InstallerDownloadFailureReason.InsufficientDiskSpace,
                (await StoredFailureAsync())?.LastReason);
        }

        [Fact]
        public async Task UnknownFreeSpaceDoesNotBlockTheDownload()
        {
            Listing(Candidate(size: Gigabyte));
            // Null free space means the amount is unknown; the test expects the download to go
            // ahead.
            _fileSystem.GetAvailableFreeBytes(Arg.Any<string>()).Returns((long?)null);

            await RunAsync();

            Assert.Equal(1, await DownloadCallsAsync());
        }

        #endregion

        #region Suppressed runs

        [Fact]
        public async Task IncompleteListingCountsAndPrunesNothing()
        {
            // Seeds a stored failure so the test can show an incomplete listing neither downloads
            // nor prunes this row; its count stays 1.
            await _repository.RecordFailureAsync(Key, SwProductType.QualeliaPda, "8.14.3",
                "etag-1", InstallerDownloadFailureReason.MoveFailed, DateTime.UtcNow);

            _central.ListCentralInstallerFilesAsync().Returns(CentralRepositoryListing.Incomplete);

            await RunAsync();

            Assert.Equal(0, await DownloadCallsAsync());
            Assert.Equal(1, (await StoredFailureAsync())?.FailureCount);
            Assert.Empty(HistoryEntries());
        }

        [Fact]
        public async Task CountersOfVersionsThatAreNoLongerCandidatesArePruned()
        {
            await _repository.RecordFailureAsync(Key, SwProductType.QualeliaPda, "8.14.3",
                "etag-1", InstallerDownloadFailureReason.Corrupt, DateTime.UtcNow);
            // A row for a product type outside Context() is expected to be pruned too.
            await _repository.RecordFailureAsync("qualeliaHD/3.0.0/qualeliaHD_v3.0.0.exe", SwProductType.QualeliaHd,
                "3.0.0", "e", InstallerDownloadFailureReason.MoveFailed, DateTime.UtcNow);

            // The qualeliaHD product is not part of this run, and 8.15.0 supersedes 8.14.3
            // as the candidate.
            var newer = Candidate("8.15.0", "etag-9");
            // Only the newest listed version is downloaded. The 8.14.3 counter goes because it is
            // no longer a candidate, and the qualeliaHD counter because Context() covers only
            // QualeliaPda.
            Listing(Candidate(), newer);

            await RunAsync();

            Assert.Empty(await _repository.GetAllAsync());
            await _central.Received(1).DownloadInstallerFileAsync(
                Arg.Is<ProductInstallerFile>(f => f.Version == "8.15.0"), Arg.Any<string>());
        }

        [Fact]
        public async Task LocalVersionEqualOrHigherIsNotACandidateAndItsCounterIsPruned()
        {
            await _repository.RecordFailureAsync(Key, SwProductType.QualeliaPda, "8.14.3",
                "etag-1", InstallerDownloadFailureReason.Corrupt, DateTime.UtcNow);

            Listing(Candidate());

            // The local repository already holds 8.14.3, equal to the listed version, so nothing
            // is downloaded and the stale counter is pruned.
            await CreateSynchronizer().RunAsync(Context(local: new[]
                {
                    new ProductInstallerFile { ProductType = SwProductType.QualeliaPda, ProductName = "qualeliaPDA", Version = "8.14.3", FileName = "qualeliaPDA_v8.14.3.exe" }
                }), CancellationToken.None);

            Assert.Equal(0, await DownloadCallsAsync());
            Assert.Empty(await _repository.GetAllAsync());
        }

        [Fact]
        public async Task ServerUpgradeResetsBlockedVersions()
        {
            Listing(Candidate());
            _validationResult = InstallerDownloadFailureReason.Corrupt;
            for (var i = 0; i < 3; i++)
            {
                await RunAsync(serverVersion: "1.0");
            }

            // Three failures under server version "1.0" reach the cap.
            Assert.Equal(3, await DownloadCallsAsync());

            // Without an upgrade the version stays blocked.
            await RunAsync(serverVersion: "1.0");
            Assert.Equal(3, await DownloadCallsAsync());

            // After the upgrade the counter starts at 1 again.
            await RunAsync(serverVersion: "2.0");

            Assert.Equal(4, await DownloadCallsAsync());
            Assert.Equal(1, (await StoredFailureAsync())?.FailureCount);
            Assert.Equal(1, HistoryEntries().Last().State.Attempt);

            await RunAsync(serverVersion: "2.0");
            Assert.Equal(2, (await StoredFailureAsync())?.FailureCount);
        }

        #endregion

        #region Temporary cleanup and locking

        [Fact]
        public async Task PartialFilesAreCleanedUpAtTheStartOfEveryRun()
        {
            // An empty listing still runs the startup cleanup, which receives the persisted
            // directory from Context().
            Listing();
            await RunAsync();

            _fileSystem.Received(1).CleanupPartialFiles(Path.Combine(_root, "Persisted"));
        }

        [Fact]
        public async Task LockedTemporaryFilePostponesWithoutCounting()
        {
            Listing(Candidate());
            // A null lock means the temporary file is held elsewhere. The run is expected to
            // postpone without downloading, counting or writing history.
            _temporaryStorage.TryLockFile(Arg.Any<string>(), Arg.Any<bool>(), Arg.Any<int>()).Returns((IDisposable?)null);

            await RunAsync();

            Assert.Equal(0, await DownloadCallsAsync());
            Assert.Null(await StoredFailureAsync());
            Assert.Empty(HistoryEntries());
        }

        #endregion
    }
}
