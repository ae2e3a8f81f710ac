/*
 * Tests GpsManager over TCP against a local NMEA feed. The tests cover connection and fix events,
 * the merging of GGA and RMC data, reconnection after the peer closes, the release of sockets
 * after refused connects, and a prompt Stop while a Reporter runs. Events are gathered in
 * concurrent queues, and each check waits with Wait.Until rather than a fixed sleep.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace BoltReporter.Tests;

public class GpsManagerTests
{
    /// <summary>
    /// Starts the manager on the feed's port, lets the feed accept, and returns only once
    /// IsConnected holds, so each test begins on a live connection.
    /// </summary>
    private static GpsManager StartTcp(NmeaFeed feed, ConcurrentQueue<string> log)
    {
        var gps = new GpsManager();
        gps.OnLog += message => log.Enqueue(message);
        gps.Start(GpsConnectionType.Tcp, "", "127.0.0.1", feed.Port);
        feed.Accept();
        Assert.True(Wait.Until(() => gps.IsConnected));
        return gps;
    }

    [Fact]
    public void TcpSourceDrivesTheGpsAndFixLights()
    {
        using var feed = new NmeaFeed();
        var connected = new ConcurrentQueue<bool>();
        var fixes = new ConcurrentQueue<bool>();
        using var gps = new GpsManager();
        gps.OnConnectionStateChanged += state => connected.Enqueue(state);
        gps.OnGpsFixStateChanged += state => fixes.Enqueue(state);
        gps.Start(GpsConnectionType.Tcp, "", "127.0.0.1", feed.Port);
        feed.Accept();

        // 4807.038 is 48 degrees plus 7.038 minutes: 7.038/60 = 0.1173, giving 48.1173, and S
        // makes it negative. 01131.000 is 11 degrees plus 31/60 ≈ 0.516667, and W negates it.
        feed.Send(NmeaFeed.Rmc(DateTime.UtcNow, "4807.038,S", "01131.000,W"));
        Assert.True(Wait.Until(() => gps.HasValidFix));
        Assert.Equal(-48.1173, gps.GetLastGpsData()!.Latitude, 4);
        Assert.Equal(-11.516667, gps.GetLastGpsData()!.Longitude, 4);

        // Status V voids the fix, so HasValidFix drops while the link stays up: connected saw a
        // single true, and fixes saw true then false.
        feed.Send(NmeaFeed.Rmc(DateTime.UtcNow, status: "V"));
        Assert.True(Wait.Until(() => !gps.HasValidFix));
        Assert.Equal(new[] { true }, connected);
        Assert.Equal(new[] { true, false }, fixes);
    }

    [Fact]
    public void MergesAltitudeFromGgaWithSpeedBearingAndTimeFromRmc()
    {
        using var feed = new NmeaFeed();
        var log = new ConcurrentQueue<string>();
        using var gps = StartTcp(feed, log);
        var fixTime = new DateTime(2026, 5, 1, 12, 35, 19, DateTimeKind.Utc);

        // The GGA brings altitude only. The RMC that follows brings speed 22.4, bearing 84.4 and
        // the time, and waiting on that speed shows the RMC has been merged.
        feed.Send(NmeaFeed.Gga(altitude: "545.4"));
        feed.Send(NmeaFeed.Rmc(fixTime));
        Assert.True(Wait.Until(() => gps.GetLastGpsData()?.Speed == 22.4));
        Assert.Equal(545.4, gps.GetLastGpsData()!.Altitude);

        // A newer GGA must change the altitude and keep the RMC's speed, bearing and fix time.
        feed.Send(NmeaFeed.Gga(altitude: "600.0"));
        Assert.True(Wait.Until(() => gps.GetLastGpsData()?.Altitude == 600.0));
        var merged = gps.GetLastGpsData()!;
        Assert.Equal(22.4, merged.Speed);
        Assert.Equal(84.4, merged.Bearing);
        Assert.Equal(fixTime, merged.FixTimeUtc);
    }

    [Fact]
    public void ReconnectsAfterThePeerCloses()
    {
        using var feed = new NmeaFeed();
        var log = new ConcurrentQueue<string>();
        var connected = new ConcurrentQueue<bool>();
        using var gps = new GpsManager();
        gps.OnLog += log.Enqueue;
        gps.OnConnectionStateChanged += connected.Enqueue;
        gps.Start(GpsConnectionType.Tcp, "", "127.0.0.1", feed.Port);
        feed.Accept();
        Assert.True(Wait.Until(() => connected.Contains(true)));

        // Closing the feed's side is logged as the peer closing and reported as a disconnect.
        feed.Drop();
        Assert.True(Wait.Until(() => connected.Contains(false)));
        // The back-off is five seconds before the next attempt.
        feed.Accept();
        // The 8000 ms limit leaves room for the five-second back-off; the three states are true,
        // false and true.
        Assert.True(Wait.Until(() => connected.Count() == 3, 8000));
        Assert.Equal(new[] { true, false, true }, connected);
        Assert.Contains(log, line => line.Contains("TCP NMEA peer closed the connection."));
    }

    [Fact]
    public void FailedConnectAttemptsReleaseTheirSockets()
    {
        // A port whose listener is gone refuses every attempt at once.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        // Port 0 lets the system pick a free port, and stopping the probe leaves nothing listening
        // on it.
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var log = new ConcurrentQueue<string>();
        using var gps = new GpsManager();
        gps.OnLog += log.Enqueue;
        // The process's open descriptors, as Linux lists them; each leaked socket holds one.
        int before = Directory.GetFileSystemEntries("/proc/self/fd").Length;

        // Each cycle waits for its own "Failed to connect" line, so every attempt has been refused
        // before Stop.
        for (int attempt = 1; attempt <= 40; attempt++)
        {
            gps.Start(GpsConnectionType.Tcp, "", "127.0.0.1", port);
            Assert.True(Wait.Until(() => log.Count(line => line.Contains("Failed to connect")) == attempt));
            gps.Stop();
        }

        int leaked = Directory.GetFileSystemEntries("/proc/self/fd").Length - before;
        // The margin of 10 allows for descriptors opened elsewhere in the process; forty leaked
        // sockets would far exceed it.
        Assert.True(leaked < 10, $"{leaked} more open handles after 40 refused attempts");
    }

    [Fact]
    public void StopEndsBothLoopsPromptly()
    {
        using var feed = new NmeaFeed();
        using var http = new HttpPeer(_ => (200, ""));
        var log = new ConcurrentQueue<string>();
        using var gps = StartTcp(feed, log);
        using var reporter = new Reporter(gps, new Config { ServerUrl = http.BaseUrl, DeviceId = "bolt-0123abcd" });
        reporter.OnLog += message => log.Enqueue(message);
        reporter.Start();
        // The pause lets the reporter's loop get going before the two are stopped.
        Thread.Sleep(300);

        // The same order as MainForm's Stop: the reporter first, then the GPS manager, whose
        // read is waiting on a silent receiver.
        var watch = Stopwatch.StartNew();
        reporter.Stop();
        gps.Stop();
        watch.Stop();

        // Stop must not wait out the silent read, and the cancellation must not be logged as a
        // timeout or error.
        Assert.True(watch.ElapsedMilliseconds < 2000, $"Stop took {watch.ElapsedMilliseconds} ms");
        Assert.False(gps.IsConnected);
        Assert.DoesNotContain(log, line => line.Contains("Timeout") || line.Contains("error"));
    }
}
