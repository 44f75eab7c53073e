/*
 * Checks that LegacySecretsMigration rewrites secrets stored in the legacy Crypt formats into
 * SecretProtector's protected format, and leaves empty or unreadable values as they were. It also
 * checks that a second run changes nothing and that a value from a foreign key ring latches the
 * mismatch flag. Each test gets its own temp directory holding a migrated database and a key ring.
 * Helpers seed one row through one context and read it back through a fresh context, so each
 * assertion sees what was actually saved.
 */
using qualelia.MS.Server.Database;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Server;
using qualelia.MS.Utilities.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;

namespace qualelia.MS.Server.Test.Server;

public class LegacySecretsMigrationTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so the GUID suffix gives every test its own database
    /// file and key ring.
    /// </summary>
    private readonly string _directory = Path.Combine(Path.GetTempPath(), "valmeDor.LegacySecretsMigrationTests", Guid.NewGuid().ToString("N"));
    private readonly ApplicationDbContextFactory _dbFactory;
    private readonly SecretProtector _protector;
    private readonly LegacySecretsMigration _migration;

    public LegacySecretsMigrationTests()
    {
        // The Crypt host keys are initialized the way the server does at startup.
        CryptInitializer.InitializeCrypt();

        Directory.CreateDirectory(_directory);
        _dbFactory = new ApplicationDbContextFactory(Path.Combine(_directory, "msServer.db"));
        // The schema must exist before any seeding; Migrate applies the EF Core migrations to the
        // new database file.
        using (var context = _dbFactory.CreateDbContext(true))
            context.Database.Migrate();

        // The key ring lives under the per-test directory, so keys created here never leak into
        // other tests.
        _protector = new SecretProtector(Path.Combine(_directory, "Security"));
        _migration = new LegacySecretsMigration(_dbFactory, _protector, NullLogger<LegacySecretsMigration>.Instance);
    }

    /// <summary>
    /// xUnit calls this after each test, removing the database and key files together.
    /// </summary>
    public void Dispose()
    {
        try
        {
            if (Directory.Exists(_directory))
                Directory.Delete(_directory, true);
        }
        catch (IOException)
        {
            // Best-effort cleanup; a locked temp file does not fail the test.
        }
    }

    [Fact]
    public void Migrate_LegacyEncryptedEmailPassword_ReprotectsWithDataProtection()
    {
        // The single-argument Crypt.Encrypt produces the legacy email-password format the
        // migration must recognise.
        SeedEmailAccount(Crypt.Encrypt("email-password"));

        _migration.Migrate();

        string stored = ReadEmailPassword();
        // The format check alone could pass on a wrong value, so the round trip also proves the
        // plaintext survived reprotection.
        Assert.True(SecretProtector.IsProtected(stored));
        Assert.Equal("email-password", _protector.UnprotectOrLegacy(stored));
    }

    [Fact]
    public void Migrate_LegacyDpapiRemoteCredential_ReprotectsWithDataProtection()
    {
        // The scope-taking overload produces the DPAPI-based legacy form used for remote
        // credentials.
        SeedRemoteCredential(Crypt.Encrypt("remote-password", System.Security.Cryptography.DataProtectionScope.LocalMachine));

        _migration.Migrate();

        string stored = ReadRemoteCredentialHash();
        Assert.True(SecretProtector.IsProtected(stored));
        Assert.Equal("remote-password", _protector.UnprotectOrLegacy(stored));
    }

    [Fact]
    public void Migrate_RunTwice_SecondRunChangesNothing()
    {
        SeedEmailAccount(Crypt.Encrypt("email-password"));
        _migration.Migrate();
        string afterFirst = ReadEmailPassword();

        _migration.Migrate();

        // Exact string equality shows the already protected value was skipped rather than
        // protected a second time.
        Assert.Equal(afterFirst, ReadEmailPassword());
    }

    [Fact]
    public void Migrate_UndecryptableValue_IsLeftUnchanged()
    {
        // This value matches neither the protected format nor Base64, so no decryption path
        // applies and the migration must neither throw nor overwrite it.
        SeedEmailAccount("neither-format-nor-base64");

        _migration.Migrate();

        Assert.Equal("neither-format-nor-base64", ReadEmailPassword());
    }

    [Fact]
    public void Migrate_EmptyPassword_IsLeftUnchanged()
    {
        SeedEmailAccount(string.Empty);

        _migration.Migrate();

        Assert.Equal(string.Empty, ReadEmailPassword());
    }

    [Fact]
    public void Migrate_ValueFromAnotherKeyRing_LatchesMismatchAtStartup()
    {
        // Failed unprotects during migration latch the key ring mismatch flag.
        var other = new SecretProtector(Path.Combine(_directory, "Other", "Security"));
        // The value is in protected format but was made with a different key ring, so _protector
        // cannot unprotect it.
        SeedEmailAccount(other.Protect("email-password"));

        _migration.Migrate();

        Assert.True(_protector.KeyRingMismatchDetected);
        // The foreign value stays in place rather than being replaced or cleared.
        Assert.True(SecretProtector.IsProtected(ReadEmailPassword()));
    }

    private void SeedEmailAccount(string storedPassword)
    {
        using (var context = _dbFactory.CreateDbContext(true))
        {
            context.EmailAccountSettings.Add(new EmailAccountSettingsEntity
            {
                Guid = Guid.NewGuid(),
                AccountName = "test-account",
                Password = storedPassword
            });
            // Saving in its own context means the read helper cannot see unsaved tracked state.
            context.SaveChanges();
        }
    }

    private string ReadEmailPassword()
    {
        // Single throws unless exactly one row exists, so each test seeds exactly one account.
        using (var context = _dbFactory.CreateDbContext(false))
            return context.EmailAccountSettings.Single().Password;
    }

    private void SeedRemoteCredential(string storedHash)
    {
        using (var context = _dbFactory.CreateDbContext(true))
        {
            var user = new User { UserName = "test-user" };
            context.Users.Add(user);
            var agent = new AgentEntity { Name = "test-agent" };
            context.Agents.Add(agent);
            // Saving first fills user.Id and agent.Id, which the credential row needs as
            // references.
            context.SaveChanges();

            // "Hash" is historic naming: the value is encrypted, not hashed.
            context.RemoteSystemCredentials.Add(new RemoteSystemCredentialEntity
            {
                AgentId = agent.Id,
                UserId = user.Id,
                DefaultRemoteUserName = "remote-user",
                DefaultRemotePasswordHash = storedHash
            });
            context.SaveChanges();
        }
    }

    private string ReadRemoteCredentialHash()
    {
        using (var context = _dbFactory.CreateDbContext(false))
            return context.RemoteSystemCredentials.Single().DefaultRemotePasswordHash;
    }
}
