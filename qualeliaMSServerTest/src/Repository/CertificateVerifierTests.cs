/*
 * Tests that CertificateVerifier.VerifyWithReason returns a distinct result for a null or empty
 * path, for a path to a file that does not exist, and for an existing file with no signature. The
 * last case also checks that the instance Verify method returns false. Each test instance works in
 * its own temp directory, which the constructor creates and Dispose deletes.
 */
using qualelia.MS.Server.FileVerification;
using Xunit;

namespace qualelia.MS.Server.Test.Repository;

public sealed class CertificateVerifierTests : IDisposable
{
    /// <summary>
    /// The GUID in "N" format gives each test instance its own directory under the shared test
    /// folder, so files from different tests never collide.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "valmeDor.Server.Test", Guid.NewGuid().ToString("N"));

    public CertificateVerifierTests()
    {
        Directory.CreateDirectory(_root);
    }

    public void Dispose()
    {
        try
        {
            // Errors during deletion, such as a file that is still locked, are ignored so that
            // cleanup cannot fail a test. The directory may then stay in temp.
            Directory.Delete(_root, recursive: true);
        }
        catch
        {
        }
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    public void MissingPathIsReportedAsSuch(string? path)
    {
        Assert.Equal(CertificateVerificationResult.PathMissing, CertificateVerifier.VerifyWithReason(path));
    }

    [Fact]
    public void MissingFileIsReportedAsSuch()
    {
        string missing = Path.Combine(_root, "does-not-exist.exe");

        Assert.Equal(CertificateVerificationResult.FileMissing, CertificateVerifier.VerifyWithReason(missing));
    }

    [Fact]
    public void UnsignedFileIsReportedAsInvalidSignature()
    {
        // Minimal PE-like stub without a signature.
        string unsigned = Path.Combine(_root, "unsigned.exe");
        File.WriteAllBytes(unsigned, [0x4D, 0x5A, 0x90, 0x00, 0x03, 0x00, 0x00, 0x00]);

        Assert.Equal(CertificateVerificationResult.InvalidSignature, CertificateVerifier.VerifyWithReason(unsigned));
        Assert.False(new CertificateVerifier(null).Verify(unsigned));
    }
}
