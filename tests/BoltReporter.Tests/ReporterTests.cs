/*
 * Tests Reporter end to end. A Session joins a local NMEA feed, a GpsManager reading it over TCP,
 * a Reporter with a one-second interval, and an HTTP peer whose recorded requests give the query
 * strings. The tests check a report's fields, the fixes that are skipped with no request, and that
 * a point the server refused is sent again before newer ones.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using Xunit;

namespace BoltReporter.Tests;

public class ReporterTests
{
    private sealed class Session : IDisposable
    {
        public readonly NmeaFeed Feed = new();
        public readonly HttpPeer Server;
        public readonly GpsManager Gps = new();
        public readonly Reporter Reporter;
        public readonly ConcurrentQueue<string> Log = new();
        public readonly ConcurrentQueue<bool> Network = new();

        /// <summary>
        /// statusForRequest gets the 1-based number of each request, so a test can fail just the
        /// first one; Interlocked keeps the count right if requests overlap.
        /// </summary>
        public Session(Func<int, int> statusForRequest)
        {
            int count = 0;
            Server = new HttpPeer(_ => (statusForRequest(Interlocked.Increment(ref count)), ""));
            // Joined as MainForm joins them: the reporter reads the manager that the config's
            // GPS source started.
            var config = new Config
            {
                ServerUrl = Server.BaseUrl,
                DeviceId = "bolt-0123abcd",
                GpsConnectionType = GpsConnectionType.Tcp,
                TcpHost = "127.0.0.1",
                TcpPort = Feed.Port,
                UpdateInterval = 1
            };
            Reporter = new Reporter(Gps, config);
            Reporter.OnLog += message => Log.Enqueue(message);
            Reporter.OnNetworkStateChanged += state => Network.Enqueue(state);
            Gps.Start(config.GpsConnectionType, config.ComPort, config.TcpHost, config.TcpPort);
            Feed.Accept();
            // A session is only handed out once the GPS link is up.
            Assert.True(Wait.Until(() => Gps.IsConnected));
        }

        public NameValueCollection[] Queries => Server.Requests.Select(r => r.QueryString).ToArray();

        public void Dispose()
        {
            // The reporter is disposed before the GPS manager it reads, the same order as the Stop
            // test in GpsManagerTests.
            Reporter.Dispose();
            Gps.Dispose();
            Feed.Dispose();
            Server.Dispose();
        }
    }

    [Fact]
    public void ReportsTheCurrentFixToTheServer()
    {
        using var session = new Session(_ => 200);
        var fixTime = DateTime.UtcNow.AddSeconds(-2);
        // The fix time is cut to whole seconds so that the FixTimeUtc parsed from the RMC can
        // equal it.
        fixTime = fixTime.AddTicks(-(fixTime.Ticks % TimeSpan.TicksPerSecond));
        DateTime? reported = null;
        session.Reporter.OnReportSuccess += time => reported = time;
        session.Feed.Send(NmeaFeed.Gga("3513.356,N", "09726.370,W", altitude: "357.0"));
        session.Feed.Send(NmeaFeed.Rmc(fixTime, "3513.356,N", "09726.370,W"));
        // Waiting for this fix time ensures both sentences are merged before reporting starts.
        Assert.True(Wait.Until(() => session.Gps.GetLastGpsData()?.FixTimeUtc == fixTime));

        session.Reporter.Start();
        Assert.True(Wait.Until(() => reported != null));

        var query = session.Queries[0];
        Assert.Equal("bolt-0123abcd", query["id"]);
        // 3513.356 N is 35 + 13.356/60 = 35.2226, sent with six decimals; 09726.370 W is -(97 +
        // 26.370/60) = -97.4395.
        Assert.Equal("35.222600", query["lat"]);
        Assert.Equal("-97.439500", query["lon"]);
        Assert.Equal("357.0", query["altitude"]);
        Assert.Equal("22.4", query["speed"]);
        Assert.Equal("84.4", query["bearing"]);
        // The timestamp is the fix time in Unix seconds.
        Assert.Equal(new DateTimeOffset(fixTime).ToUnixTimeSeconds().ToString(), query["timestamp"]);
        Assert.InRange(int.Parse(query["batt"]), 0, 100);
        Assert.Contains(query["charge"], new[] { "true", "false" });
        // A single network-state event, true, follows the first success.
        Assert.Equal(new[] { true }, session.Network);
    }

    [Theory]
    [InlineData("V", 0, "No valid GPS fix, skipping snapshot")]
    [InlineData("A", -10, "Skipping snapshot: GPS fix is stale")]
    [InlineData("A", 0, "Skipping snapshot: coordinates at origin")]
    public void SkipsFixesThatAreNotWorthReporting(string status, int minutesOld, string expectedLog)
    {
        using var session = new Session(_ => 200);
        // The origin case sends 0000.000,N and 00000.000,E, a valid, fresh fix at 0,0. The other
        // cases send a void fix or one ten minutes old.
        bool atOrigin = expectedLog.Contains("origin");
        session.Feed.Send(NmeaFeed.Rmc(DateTime.UtcNow.AddMinutes(minutesOld),
            atOrigin ? "0000.000,N" : "4807.038,N", atOrigin ? "00000.000,E" : "01131.000,E", status));
        Thread.Sleep(300);

        session.Reporter.Start();
        Assert.True(Wait.Until(() => session.Log.Contains("[Reporter] " + expectedLog)));
        // The extra 1.2 s spans at least one more one-second interval, so a late request would
        // show up.
        Thread.Sleep(1200);

        Assert.Empty(session.Server.Requests);
    }

    [Fact]
    public void FailedPointIsSentAgainBeforeLaterOnes()
    {
        // Only the first request gets 500; every later one gets 200.
        using var session = new Session(request => request == 1 ? 500 : 200);
        int minute = 0;
        using var feeding = new Timer(_ =>
        {
            // Each sentence moves the position, so every snapshot is a different point.
            int m = Interlocked.Increment(ref minute);
            // The feed may already be gone when the timer fires during disposal, and the exception
            // is swallowed because an exception thrown on a timer thread would end the process.
            try { session.Feed.Send(NmeaFeed.Rmc(DateTime.UtcNow, $"48{m:00}.000,N")); } catch { }
        }, null, 0, 200);
        Assert.True(Wait.Until(() => session.Gps.HasValidFix));

        session.Reporter.Start();
        Assert.True(Wait.Until(() => session.Server.Requests.Count >= 3, 8000));
        session.Reporter.Stop();

        var latitudes = session.Queries.Select(q => double.Parse(q["lat"], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        // The second request repeats the first latitude, so the refused point was resent. The
        // third is a later, more northerly point, and the network state went false on the 500 and
        // true on the retry.
        Assert.Equal(latitudes[0], latitudes[1]);
        Assert.True(latitudes[2] > latitudes[1]);
        Assert.Equal(new[] { false, true }, session.Network.Take(2));
    }
}
