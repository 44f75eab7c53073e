/*
 * Checks the server list control through the DataGridView it hosts, plus the numeric string
 * comparer and the text wrapper. Each test gets a fresh form with the list docked in it and an
 * in-memory profile. Answers reach the list in one of two ways: from a UDP responder thread on the
 * loopback address, or by calling QualeliaDiscoveryResponse directly. The tests then read cell
 * values from the inner grid. The responder's port is passed through a process-wide environment
 * variable, so each test that starts a responder changes it for the whole process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Forms.ServerSelection;
using qualelia.Utilities.Interfaces.Discovery;
using Xunit;

namespace qualelia.Utilities.Forms.Test
{
    /// <summary>
    /// An answer as the discovery service hands it on.
    /// </summary>
    internal class TestResponse : IQualeliaDiscoveryResponse
    {
        /// <summary>
        /// Extra named values that TryGetValue answers from. A key that is left out reads as not
        /// found, so a test can build an answer with no client version bound.
        /// </summary>
        public readonly Dictionary<string, string> Values = new();

        public TestResponse(string host, string version, int port = 4000)
        {
            QualeliaDiscoveryResponseData = new QualeliaDiscoveryResponseData { HostName = host, Port = port, Version = version };
        }

        public QualeliaDiscoveryResponseData QualeliaDiscoveryResponseData { get; }

        public IPAddress IPAddress { get; set; } = IPAddress.Parse("10.0.0.1");

        public bool TryGetValue<T>(string key, out T value)
        {
            bool found = Values.TryGetValue(key, out var text);
            // The text is converted with Convert.ChangeType, so text that cannot become T throws
            // instead of returning false. A missing key yields default(T).
            value = found ? (T)Convert.ChangeType(text, typeof(T)) : default;
            return found;
        }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so each test has its own form, list and profile.
    /// Disposing the form also disposes the list it contains.
    /// </summary>
    public class ControlServerListTests : IDisposable
    {
        private readonly MemoryProfiler profiler = new();
        private readonly Form form = new() { Size = new Size(600, 400) };
        private readonly ControlServerList list = new() { Dock = DockStyle.Fill };

        public ControlServerListTests()
        {
            form.Controls.Add(list);
        }

        public void Dispose() => form.Dispose();

        /// <summary>
        /// Reaches the DataGridView through the single GridControl inside the list. Single throws
        /// if there is none or more than one.
        /// </summary>
        private DataGridView Grid => list.Controls.OfType<GridControl>().Single().Controls.OfType<DataGridView>().Single();

        /// <summary>
        /// Starts the responder stand-in on a free port of 127.0.0.1 and points discovery at it.
        /// </summary>
        internal static void StartResponder(params string[] servers)
        {
            int port;
            // Binding to port 0 lets the operating system pick a free port. The probe is closed at
            // once so the responder can bind the same number.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            // A background thread cannot keep the test process alive. The arguments are the port,
            // the software name and one record per server.
            new Thread(() => DiscoveryResponder.Program.Main(new[] { "--port", port.ToString(), "Analyzer" }.Concat(servers).ToArray())) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("QUALELIA_DISCOVERY_PORT", port.ToString());
            // Gives the responder time to bind before a locate starts.
            Thread.Sleep(200);
        }

        internal static void WaitUntil(Func<bool> condition)
        {
            // Polls for up to ten seconds and returns quietly on timeout, so the caller's asserts
            // report the failure. DoEvents lets queued UI work run between checks.
            for (var start = DateTime.UtcNow; !condition() && DateTime.UtcNow - start < TimeSpan.FromSeconds(10);)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void ListsTheServersThatAnswerUntilTheLocateIsDone()
        {
            StartResponder("srv10;4010;5.0.9;Line 10;Hall B;Press;0;9000", "srv9;4009;5.1.0;Line 9;Hall A;Oven;0;9000");
            List<ServerItemDiscovery> discovered = null;
            list.ServerItemsDiscovered = items => discovered = items;
            list.Init(null, profiler, qualeliaSoftware.Analyzer, DiscoveryMode.Broadcast, 100);
            form.Show();
            var progressBar = list.Controls.OfType<ProgressBar>().Single();

            // The progress bar is visible as soon as Restart returns and hides when the locate
            // ends.
            list.Restart();
            Assert.True(progressBar.Visible);
            WaitUntil(() => !progressBar.Visible);

            Assert.False(progressBar.Visible);
            // The expected order is numeric, not ordinal: srv9 comes before srv10.
            Assert.Equal(new[] { "srv9", "srv10" }, Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["colServer"].Value));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.1" }, Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["colIpAddress"].Value));
            Assert.Equal(new[] { "Line 9", "5.1.0" }, new[] { Grid.Rows[0].Cells["colAlias"].Value, Grid.Rows[0].Cells["colVersion"].Value });
            Assert.Equal(2, discovered.Count);
            Assert.Equal("127.0.0.1", list.GetIPAddress("srv10"));
        }

        [Fact]
        public void ASecondAnswerFromTheSameHostAndPortReplacesItsRowAndAnotherPortAddsOne()
        {
            list.Init(null, profiler, qualeliaSoftware.Analyzer, DiscoveryMode.Broadcast, 100);

            // Rows are keyed by host and port. The second answer for srv1:4000 replaces the first,
            // while port 4001 adds a second srv1 row.
            list.QualeliaDiscoveryResponse(new TestResponse("srv1", "1.0.0"));
            list.QualeliaDiscoveryResponse(new TestResponse("srv1", "2.0.0"));
            list.QualeliaDiscoveryResponse(new TestResponse("srv1", "3.0.0", 4001));

            Assert.Equal(new[] { ("2.0.0", 4000), ("3.0.0", 4001) },
                Grid.Rows.Cast<DataGridViewRow>().Select(r => ((string)r.Cells["colVersion"].Value, (int)r.Cells["colPort"].Value)).OrderBy(x => x.Item2));
        }

        [Fact]
        public void TheRowMenuAddsTheRightClickedServerToTheFavourites()
        {
            var asked = new List<string>();
            var added = new List<string>();
            list.Init(null, profiler, qualeliaSoftware.Analyzer, DiscoveryMode.Broadcast, 100);
            // The first callback is asked whether host and port may be added, and returns true
            // here. The second records the addition.
            list.InitFavorites((server, port) => { asked.Add(server + ":" + port); return true; }, (server, port) => added.Add(server + ":" + port));
            form.Show();
            list.QualeliaDiscoveryResponse(new TestResponse("srv1", "1.0.0"));
            list.QualeliaDiscoveryResponse(new TestResponse("srv2", "1.0.0", 4002));
            // srv1 is selected, so the menu must act on the right-clicked srv2 in row 1 rather
            // than on the selection.
            list.UpdateSelectedServer("srv1", 4000);

            ControlServerPickerTests.ChooseFromRowMenu(Grid, 1, "Add server to favorites");

            Assert.Equal(new[] { "srv2:4002" }, asked);
            Assert.Equal(new[] { "srv2:4002" }, added);
        }

        /// <summary>
        /// Every case sends one answer from a server reporting version 4.9.0 and checks the row's
        /// text colour.
        /// </summary>
        public static IEnumerable<object[]> ColourCases()
        {
            var tagA = new Feature { Tag = "A", Version = 1, Text = "Feature A" };
            var tagB = new Feature { Tag = "B", Version = 1, Text = "Feature B" };
            // minServerVersion, clientVersion, min and max client version, update possible, server's features, checked features, colour
            yield return new object[] { 5000000, 100, null, null, false, new Feature[0], new Feature[0], Color.Red };
            // Client 100 is above a maximum client version of 50, so the row is red.
            yield return new object[] { 0, 100, null, "50", false, new Feature[0], new Feature[0], Color.Red };
            // Client 100 is below a minimum of 200 but an automatic update is possible, so the row
            // is blue.
            yield return new object[] { 0, 100, "200", null, true, new Feature[0], new Feature[0], Color.Blue };
            // The same bound without an update possible gives red.
            yield return new object[] { 0, 100, "200", null, false, new Feature[0], new Feature[0], Color.Red };
            // Checked feature A is missing on a server offering only B, so the row is red.
            yield return new object[] { 0, 100, null, null, false, new[] { tagB }, new[] { tagA }, Color.Red };
            // The server offers A while A and B are checked, so the row is dark orange.
            yield return new object[] { 0, 100, null, null, false, new[] { tagA }, new[] { tagA, tagB }, Color.DarkOrange };
            // Client 100 lies within 50 to 150 and every checked feature is offered, so the row
            // keeps the default text colour.
            yield return new object[] { 0, 100, "50", "150", false, new[] { tagA, tagB }, new[] { tagA, tagB }, SystemColors.ControlText };
        }

        [Theory]
        [MemberData(nameof(ColourCases))]
        public void RowColourFollowsTheVersionAndFeatureRules(int minServerVersion, int clientVersion, string minClient, string maxClient, bool updatePossible,
            Feature[] serverFeatures, Feature[] checkedFeatures, Color expected)
        {
            list.Init(null, profiler, qualeliaSoftware.Analyzer, DiscoveryMode.Broadcast, clientVersion, minServerVersion);
            list.RetrieveFeatures = _ => serverFeatures.ToList();
            list.RetrieveAutomaticUpdatePossible = _ => updatePossible;
            list.SetCheckedFeatures(checkedFeatures.ToList());
            var response = new TestResponse("srv1", "4.9.0");
            if (minClient != null)
                response.Values["MinimumClientVersion"] = minClient;
            if (maxClient != null)
                response.Values["MaximumClientVersion"] = maxClient;
            form.Show();

            list.QualeliaDiscoveryResponse(response);
            Grid.Refresh();

            // Colours are compared as ARGB because Color equality also compares names, so a named
            // colour and the same components built by value are not equal.
            Assert.Equal(expected.ToArgb(), Grid.Rows[0].DefaultCellStyle.ForeColor.ToArgb());
        }

        [Fact]
        public void TheFilterIsKeptInTheProfile()
        {
            // The filter is written before Init and deleted after it. The final value can
            // therefore only come from the list writing it back on Dispose.
            profiler.WriteProfileString("ServerList", "Filter", "[Port] = 4001");
            list.Init(null, profiler, qualeliaSoftware.Analyzer, DiscoveryMode.Broadcast, 100);
            profiler.DeleteValue("ServerList", "Filter");

            list.Dispose();

            Assert.Equal("[Port] = 4001", profiler.ReadProfileString("ServerList", "Filter", null));
        }

    }

    public class SearchListTextTests
    {
        [Theory]
        [InlineData("srv9", "srv10", -1)]
        [InlineData("srv10", "srv9", 1)]
        [InlineData("SRV2", "srv2", 0)]
        [InlineData("srv007", "srv7", 0)]
        [InlineData("srv2a", "srv2b", -1)]
        [InlineData("srv", "srv1", -1)]
        [InlineData(null, "srv1", -1)]
        [InlineData("99999999999999999999", "100000000000000000000", -1)]
        public void NumbersInStringsCompareByValue(string s1, string s2, int expected)
        {
            // Only the sign is checked. The cases cover numeric value, case, leading zeros, a
            // shorter prefix, null first, and 20-digit numbers beyond the 64-bit integer range.
            Assert.Equal(expected, Math.Sign(StringNumericComparer.Compare(s1, s2)));
        }

        [Theory]
        [InlineData("one two three four", 9, "one two|three|four")]
        [InlineData("a verylongword b", 4, "a|verylongword|b")]
        [InlineData("first line\nsecond", 20, "first line|second")]
        public void WrapTextBreaksAtWords(string text, int width, string expected)
        {
            // Worked case at width 9: "one two" is 7 characters, but adding " three" would make 13
            // and "three four" would be 10, so both break. An overlong word gets its own line and
            // existing line breaks stay. Line ends are shown as "|".
            Assert.Equal(expected, TextWrapper.WrapText(text, width).Replace(Environment.NewLine, "|"));
        }
    }
}
