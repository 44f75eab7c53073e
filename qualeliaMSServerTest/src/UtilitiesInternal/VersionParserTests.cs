/*
 * Tests VersionParser.ParseVersion, which returns a (version, beta, transition) tuple, and
 * VersionParser.Compare. A numeric version may be followed by a space or hyphen and an optional
 * beta suffix. When the numeric part is not clean, the version is 0.0. Any text that cannot be
 * read sets transition to true, and a readable beta fills the beta version. Compare must be
 * antisymmetric: equal pairs give 0 both ways, and ordered pairs give opposite signs when swapped.
 */
using qualelia.MS.Utilities.Internal;

namespace qualelia.MS.Server.Test.UtilitiesInternal;

public class VersionParserTests
{
    public static IEnumerable<object[]> GetVersions()
    {
        // Null, empty and unreadable input all give 0.0 for both parts, with transition set.
        yield return new object[] { null, (new Version(0, 0), new Version(0, 0), true) };
        yield return new object[] { string.Empty, (new Version(0, 0), new Version(0, 0), true) };
        yield return new object[] { "random_string", (new Version(0, 0), new Version(0, 0), true) };
        yield return new object[] { "1.2.3", (new Version(1, 2, 3), new Version(0, 0), false) };
        // A trailing space or hyphen with nothing after it is accepted without setting transition.
        yield return new object[] { "1.2.3 ", (new Version(1, 2, 3), new Version(0, 0), false) };
        yield return new object[] { "1.2.3-", (new Version(1, 2, 3), new Version(0, 0), false) };
        // Letters glued straight onto the number invalidate the whole version, unlike text after a
        // separator on the next line.
        yield return new object[] { "1.2.3random_string", (new Version(0, 0), new Version(0, 0), true) };
        yield return new object[] { "1.2.3 random_string", (new Version(1, 2, 3), new Version(0, 0), true) };
        yield return new object[] { "1.2.3-random_string", (new Version(1, 2, 3), new Version(0, 0), true) };
        yield return new object[] { "1.2.3-random string", (new Version(1, 2, 3), new Version(0, 0), true) };
        // "BETA" is matched case-insensitively, and BETA4 becomes beta version 4.0.
        yield return new object[] { "1.2.3 BETA4", (new Version(1, 2, 3), new Version(4, 0), false) };
        yield return new object[] { "1.2.3 BeTa4", (new Version(1, 2, 3), new Version(4, 0), false) };
        yield return new object[] { "1.2.3 BETA4 ", (new Version(1, 2, 3), new Version(4, 0), false) };
        // Any trailing character after the beta number voids the beta and sets transition.
        yield return new object[] { "1.2.3 BETA4a ", (new Version(1, 2, 3), new Version(0, 0), true) };
        // A date-style beta maps year, month, day and an optional build number onto the Version
        // components, e.g. _2022_11_25_1 gives 2022.11.25.1.
        yield return new object[] { "1.2.3 BETA_2022_11_25", (new Version(1, 2, 3), new Version(2022, 11, 25), false) };
        yield return new object[] { "1.2.3 BETA_2022_11_25_1", (new Version(1, 2, 3), new Version(2022, 11, 25, 1), false) };
        yield return new object[] { "1.2.3 BETA_2022_11_a_1", (new Version(1, 2, 3), new Version(0, 0), true) };
        yield return new object[] { "1.2.3 BETA_2022_11_25_1.a", (new Version(1, 2, 3), new Version(0, 0), true) };
        // The hyphenated lower-case form with dots and hyphens yields the same beta as the
        // underscore form.
        yield return new object[] { "1.2.3-beta.2022-11-25.1", (new Version(1, 2, 3), new Version(2022, 11, 25, 1), false) };
        yield return new object[] { "1.2.3-beta.2022-a-25.1", (new Version(1, 2, 3), new Version(0, 0), true) };
        yield return new object[] { "1.2.3-beta.2022-11-25.1a", (new Version(1, 2, 3), new Version(0, 0), true) };
    }

    [Theory]
    [MemberData(nameof(GetVersions))]
    public void ParsesVersionsCorrectly(string versionString, (Version version, Version beta, bool transition) expectedValues)
    {
        (Version version, Version beta, bool transition) values = VersionParser.ParseVersion(versionString);

        Assert.Equal(expectedValues.version, values.version);
        Assert.Equal(expectedValues.beta, values.beta);
        Assert.Equal(expectedValues.transition, values.transition);
    }

    public static IEnumerable<object[]> GetEqualVersions()
    {
        // Null, empty and unreadable strings compare equal because they all parse to the same
        // tuple.
        yield return new object[] { null, null };
        yield return new object[] { null, string.Empty };
        yield return new object[] { "random_string", null };
        yield return new object[] { "1.2.3random_string", null };
        yield return new object[] { "1.2.3", "1.2.3" };
        yield return new object[] { "1.2.3 BETA4", "1.2.3 BeTa4" };
        // The underscore and dotted beta spellings compare equal.
        yield return new object[] { "1.2.3 BETA_2022_11_25_1", "1.2.3-beta.2022_11_25.1" };
        // The unreadable trailing text itself is not compared, only that it made transition true.
        yield return new object[] { "1.2.3 random_string", "1.2.3 random_string2" };
    }

    [Theory]
    [MemberData(nameof(GetEqualVersions))]
    public void ComparesEqualVersionsCorrectly(string v1, string v2)
    {
        // Both orders are checked so that a comparer which always returns 0 one way is caught.
        int result = VersionParser.Compare(v1, v2);

        Assert.Equal(0, result);

        result = VersionParser.Compare(v2, v1);

        Assert.Equal(0, result);
    }

    /// <summary>
    /// Each pair is ordered so that v1 sorts before v2.
    /// </summary>
    public static IEnumerable<object[]> GetUnequalVersions()
    {
        // With equal parsed versions, an input that set transition sorts before a clean one.
        yield return new object[] { "random_string", "0.0" };
        yield return new object[] { "1.2.3", "1.2.4" };
        yield return new object[] { "1.2.3 random_string", "1.2.3" };
        yield return new object[] { "1.2.3 random_string", "1.2.3 BETA1" };
        yield return new object[] { "1.2.3 BETA1random_string", "1.2.3 BETA1" };
        yield return new object[] { "1.2.3 BETA1", "1.2.3 BETA2" };
        // A date beta without a build number sorts before the same date with build 1, because an
        // unset Version component compares as lower.
        yield return new object[] { "1.2.3 BETA_2022_11_25", "1.2.3 BETA_2022_11_25_1" };
        yield return new object[] { "1.2.3 BETA_2022_11_25_1", "1.2.3-beta.2022_12_25.1" };
        // BETA2021 gives beta 2021.0, which sorts below 2022.12.25.1 on the first component.
        yield return new object[] { "1.2.3 BETA2021", "1.2.3-beta.2022_12_25.1" };
    }

    [Theory]
    [MemberData(nameof(GetUnequalVersions))]
    public void ComparesUnequalVersionsCorrectly(string v1, string v2)
    {
        int result = VersionParser.Compare(v1, v2);

        Assert.True(result < 0);

        result = VersionParser.Compare(v2, v1);

        Assert.True(result > 0);
    }
}
