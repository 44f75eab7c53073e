/*
 * Passes hand-built exceptions to the static S3CentralRepositoryService.ClassifyDownloadException
 * and checks the DownloadOutcome for each. The mapping is as follows. IOExceptions with the listed
 * local HResults, UnauthorizedAccessException and the file-system not-found exceptions give
 * TempIoError. Other IOExceptions, HTTP failures, cancellations, AmazonClientException and S3
 * errors other than NoSuchKey or AccessDenied give NetworkError. S3 NoSuchKey gives FileNotFound,
 * and S3 AccessDenied gives PermissionDenied. Inner exceptions and AggregateException members are
 * inspected too, and a local storage error wins over a network error in the same aggregate.
 */
using Amazon.Runtime;
using Amazon.S3;
using qualelia.MS.Server.Models.Repository;
using qualelia.MS.Server.Repository;
using Xunit;

namespace qualelia.MS.Server.Test.Repository;

/// <summary>
/// Classification of download exceptions: the Windows codes for a full disk and a missing
/// directory must read as <see cref="DownloadOutcome.TempIoError" /> — otherwise a full local
/// temp volume shows up as a "network error" in the UI.
/// </summary>
public class S3CentralRepositoryServiceTests
{
    /// <summary>ERROR_DISK_FULL (0x80070070).</summary>
    private const int DiskFull = unchecked((int)0x80070070);

    /// <summary>ERROR_HANDLE_DISK_FULL (0x80070027).</summary>
    private const int HandleDiskFull = unchecked((int)0x80070027);

    /// <summary>ERROR_PATH_NOT_FOUND (0x80070003).</summary>
    private const int PathNotFound = unchecked((int)0x80070003);

    /// <summary>ERROR_ACCESS_DENIED (0x80070005).</summary>
    private const int AccessDenied = unchecked((int)0x80070005);

    /// <summary>ERROR_BROKEN_PIPE (0x8007006D).</summary>
    private const int BrokenPipe = unchecked((int)0x8007006D);

    /// <summary>
    /// The constants above use unchecked casts because values like 0x80070070 exceed int.MaxValue.
    /// They become the negative ints that HResult holds.
    /// </summary>
    [Theory]
    [InlineData(DiskFull)]
    [InlineData(HandleDiskFull)]
    [InlineData(PathNotFound)]
    [InlineData(AccessDenied)]
    public void LocalStorageIoErrorsAreTempIoErrors(int hResult)
    {
        // This IOException constructor sets HResult, which is the only thing that separates these
        // cases from the broken-pipe case.
        var outcome = S3CentralRepositoryService.ClassifyDownloadException(
            new IOException("io", hResult));

        Assert.Equal(DownloadOutcome.TempIoError, outcome);
    }

    [Fact]
    public void OtherIoErrorsAreNetworkErrors()
    {
        // A broken network pipe is not a local storage problem.
        Assert.Equal(DownloadOutcome.NetworkError,
            S3CentralRepositoryService.ClassifyDownloadException(new IOException("pipe", BrokenPipe)));

        // An IOException without a win32 code counts as a network error.
        Assert.Equal(DownloadOutcome.NetworkError,
            S3CentralRepositoryService.ClassifyDownloadException(new IOException("plain")));
    }

    [Fact]
    public void NetworkExceptionsAreNetworkErrors()
    {
        Assert.Equal(DownloadOutcome.NetworkError,
            S3CentralRepositoryService.ClassifyDownloadException(new HttpRequestException("down")));

        // Cancellation, including the derived TaskCanceledException, counts as a network error and
        // has no outcome of its own.
        Assert.Equal(DownloadOutcome.NetworkError,
            S3CentralRepositoryService.ClassifyDownloadException(new OperationCanceledException()));

        Assert.Equal(DownloadOutcome.NetworkError,
            S3CentralRepositoryService.ClassifyDownloadException(new TaskCanceledException()));

        Assert.Equal(DownloadOutcome.NetworkError,
            S3CentralRepositoryService.ClassifyDownloadException(new AmazonClientException("checksum")));

        // A throttling response with status 503 has no specific mapping and falls back to
        // NetworkError.
        Assert.Equal(DownloadOutcome.NetworkError,
            S3CentralRepositoryService.ClassifyDownloadException(
                new AmazonS3Exception("slow down", ErrorType.Receiver, "SlowDown", "req", System.Net.HttpStatusCode.ServiceUnavailable)));
    }

    [Fact]
    public void NotFoundAndAccessDeniedAreRecognized()
    {
        // The test sets both the S3 error code and the HTTP status, so it does not show which of
        // them the classifier reads.
        Assert.Equal(DownloadOutcome.FileNotFound,
            S3CentralRepositoryService.ClassifyDownloadException(
                new AmazonS3Exception("gone", ErrorType.Sender, "NoSuchKey", "req", System.Net.HttpStatusCode.NotFound)));

        Assert.Equal(DownloadOutcome.PermissionDenied,
            S3CentralRepositoryService.ClassifyDownloadException(
                new AmazonS3Exception("denied", ErrorType.Sender, "AccessDenied", "req", System.Net.HttpStatusCode.Forbidden)));
    }

    [Fact]
    public void LocalFileSystemExceptionsAreTempIoErrors()
    {
        Assert.Equal(DownloadOutcome.TempIoError,
            S3CentralRepositoryService.ClassifyDownloadException(new UnauthorizedAccessException()));

        Assert.Equal(DownloadOutcome.TempIoError,
            S3CentralRepositoryService.ClassifyDownloadException(new DirectoryNotFoundException()));

        // A local FileNotFoundException gives TempIoError, not FileNotFound. FileNotFound is
        // reserved for a missing S3 object.
        Assert.Equal(DownloadOutcome.TempIoError,
            S3CentralRepositoryService.ClassifyDownloadException(new FileNotFoundException()));
    }

    [Fact]
    public void WrappedExceptionsAreUnwrapped()
    {
        // On its own an AmazonClientException is a network error. Here its inner disk-full
        // IOException decides the outcome.
        var wrapped = new AmazonClientException("wrapped", new IOException("full", DiskFull));

        Assert.Equal(DownloadOutcome.TempIoError,
            S3CentralRepositoryService.ClassifyDownloadException(wrapped));

        // An aggregate containing a local storage error is a temp I/O error.
        var aggregate = new AggregateException(
            new HttpRequestException("down"), new IOException("full", DiskFull));

        // The network error comes first in the aggregate, yet the disk-full member wins, so member
        // order does not decide.
        Assert.Equal(DownloadOutcome.TempIoError,
            S3CentralRepositoryService.ClassifyDownloadException(aggregate));

        // A not-found inside an aggregate is still recognized.
        var notFound = new AggregateException(
            new AmazonS3Exception("gone", ErrorType.Sender, "NoSuchKey", "req", System.Net.HttpStatusCode.NotFound));

        Assert.Equal(DownloadOutcome.FileNotFound,
            S3CentralRepositoryService.ClassifyDownloadException(notFound));
    }
}
