/*
 * Checks how RepositoryActionStateItem builds user messages and log messages. Placeholders must be
 * filled so that no "{{" is left, the attempt appears as "attempt N of M", and the failure reason
 * appears as translated text in the UI message but as the enum name in the log. WithCulture sets
 * the static Resources.Culture for one call and then restores it, so each assertion runs against a
 * known language. Other tests check that JSON from older entries without the newer fields still
 * loads, and that a serialize and deserialize round trip keeps the fields the log message needs.
 */
using System.Globalization;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Models.ActionHistory;
using qualelia.MS.Server.Properties;
using qualelia.MS.Server.Server;
using Newtonsoft.Json;
using Xunit;

namespace qualelia.MS.Server.Test.Repository;

public class RepositoryActionStateItemTests
{
    /// <summary>
    /// Only the result and the attempt vary between tests. MaxAttempts is fixed at 3, so messages
    /// read "attempt N of 3".
    /// </summary>
    private static RepositoryActionStateItem Item(RepositoryActionResult result, int attempt)
    {
        return new RepositoryActionStateItem
        {
            Reason = result,
            Source = "qualeliaPDA_v8.14.3.exe",
            Version = "8.14.3",
            Product = "qualeliaPDA",
            FailureReason = InstallerDownloadFailureReason.CertificateNotTrusted,
            Attempt = attempt,
            MaxAttempts = 3
        };
    }

    [Fact]
    public void DownloadFailedMessageNamesVersionReasonAndAttempt()
    {
        // English is forced so that literal English phrases can be asserted.
        string message = WithCulture("en", () => Item(RepositoryActionResult.DownloadFailed, 1).ToMessage());

        Assert.Contains("qualeliaPDA", message);
        Assert.Contains("8.14.3", message);
        Assert.Contains("qualeliaPDA_v8.14.3.exe", message);
        Assert.Contains("attempt 1 of 3", message);
        Assert.Contains("signing certificate is not known", message);
        Assert.DoesNotContain("{{", message);
    }

    [Fact]
    public void DownloadBlockedMessageTellsTheUserToRefresh()
    {
        string message = WithCulture("en", () => Item(RepositoryActionResult.DownloadBlocked, 3).ToMessage());

        Assert.Contains("attempt 3 of 3", message);
        Assert.Contains("Refresh", message);
        Assert.DoesNotContain("{{", message);
    }

    [Fact]
    public void MessageResolvesForAnyUiCulture()
    {
        // With German resources, only language-neutral parts are checked: product, version, the
        // attempt number and the absence of the raw enum name.
        string message = WithCulture("de", () => Item(RepositoryActionResult.DownloadFailed, 2).ToMessage());

        // Whatever the culture, the message is never rendered raw.
        Assert.Contains("qualeliaPDA", message);
        Assert.Contains("8.14.3", message);
        Assert.Contains("2", message);
        Assert.DoesNotContain("{{", message);
        Assert.DoesNotContain("CertificateNotTrusted", message);
    }

    [Fact]
    public void OldEntriesWithoutTheNewFieldsStillDeserialize()
    {
        // The JSON lacks FailureReason, Attempt and MaxAttempts. Reason 3 must map to
        // ChannelEmpty, and the missing fields keep their defaults.
        var item = JsonConvert.DeserializeObject<RepositoryActionStateItem>(
            "{\"StateVersion\":1,\"Reason\":3,\"Source\":\"x.exe\",\"Version\":\"1.0\",\"Product\":\"qualeliaPDA\"}");

        Assert.NotNull(item);
        Assert.Equal(RepositoryActionResult.ChannelEmpty, item.Reason);
        Assert.Equal(InstallerDownloadFailureReason.None, item.FailureReason);
        Assert.Equal(0, item.Attempt);

        // Missing parameters fall back to the legacy message instead of failing.
        Assert.Contains("qualeliaPDA",
            WithCulture("en", () => ((qualelia.MS.Server.Models.ActionHistory.BaseStateItem)item).ToMessage()));
    }

    [Fact]
    public void LogMessageContainsReasonAndAttempt()
    {
        RepositoryActionStateItem item = Item(RepositoryActionResult.DownloadBlocked, 3);
        // The item goes through ActionHistoryHelper's serialize and deserialize for the
        // UpdateInstallerRepository action type, so the log is built from a persisted copy.
        var parsed = (RepositoryActionStateItem)ActionHistoryHelper.DeserializeStateObject(
            ActionHistoryActionType.UpdateInstallerRepository,
            ActionHistoryHelper.SerializeState((qualelia.MS.Server.Models.ActionHistory.BaseStateItem)item))!;

        string log = ((qualelia.MS.Server.Models.ActionHistory.BaseStateItem)parsed).ToLogMessage();
        Assert.Contains("attempt 3 of 3", log);
        Assert.Contains("CertificateNotTrusted", log);
        // For DownloadBlocked at attempt 3 of 3, the log is expected to say that retrying stopped.
        Assert.Contains("stopped", log);
    }

    private static T WithCulture<T>(string culture, Func<T> func)
    {
        // The previous culture is saved so that the finally block can restore it even when func
        // throws.
        CultureInfo previous = Resources.Culture;
        try
        {
            Resources.Culture = CultureInfo.GetCultureInfo(culture);
            return func();
        }
        finally
        {
            Resources.Culture = previous;
        }
    }
}
