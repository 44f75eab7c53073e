/*
 * Data-driven tests for UserUtilities.SplitUserName, which returns true and splits an account name
 * into a domain part and a user part. It returns false when no user part can be taken. The two
 * member-data methods supply the accepted forms with their expected parts and the rejected inputs.
 */
using qualelia.MS.Server.Utilities;

namespace qualelia.MS.Server.Test.ServerUtilities;

public class UserUtilitiesTests
{
    /// <summary>
    /// The domain is the text before a backslash or after an @. When the separator is missing or
    /// that side is empty, the domain comes back as an empty string rather than failing. For
    /// example, "user@" gives domain "" and user "user".
    /// </summary>
    public static IEnumerable<object[]> GetValidUserNames()
    {
        yield return new object[] { "user", "", "user" };        // user (local)
        yield return new object[] { "domain\\user", "domain", "user" };  // user (AD)
        yield return new object[] { "user@domain", "domain", "user" };   // user (AD) with domain suffix
        yield return new object[] { "\\user", "", "user" };              // \user (.NET SID Resolver)
        yield return new object[] { "user@", "", "user" };               // user@ (.NET SID Resolver)
        yield return new object[] { ".\\user", ".", "user" };            // .\user (.NET SID Resolver)
    }

    /// <summary>
    /// An empty user part fails, as with a trailing backslash or a leading @, and so do empty and
    /// null input.
    /// </summary>
    public static IEnumerable<object[]> GetInvalidUserNames()
    {
        yield return new object[] { "domain\\" };
        yield return new object[] { "@domain" };
        yield return new object[] { "" };
        yield return new object[] { null };
    }

    [Theory]
    [MemberData(nameof(GetValidUserNames))]
    public void CanSplitUserNamesSuccessfully(string origUserName, string expectedDomain, string expectedUserName)
    {
        bool success = UserUtilities.SplitUserName(origUserName, out string domain, out string userName);

        Assert.True(success);
        Assert.Equal(expectedDomain, domain);
        Assert.Equal(expectedUserName, userName);
    }

    [Theory]
    [MemberData(nameof(GetInvalidUserNames))]
    public void SplittingFailsOnInvalidUserNames(string invalidUserName)
    {
        // Only the return value is checked here; the out values are discarded because they carry
        // no expectation on failure.
        bool success = UserUtilities.SplitUserName(invalidUserName, out _, out _);

        Assert.False(success);
    }
}
