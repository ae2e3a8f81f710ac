/*
 * Provides loopback test peers: a raw TCP server that streams NMEA text lines to one connected
 * client, an HTTP server that queues each request and answers through a caller-supplied handler on
 * a background task, and a polling helper. NmeaFeed must Accept before Send, because Send writes
 * to the client that Accept stored. Drop closes that client, and a later Accept takes the next
 * connection and raises Connections. Wait.Until polls a condition every 20 ms until it holds or
 * the deadline passes.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace BoltReporter.Tests;

/// <summary>A GPS receiver on 127.0.0.1 that sends the sentences a test writes.</summary>
internal sealed class NmeaFeed : IDisposable
{
    /// <summary>
    /// Port 0 lets the OS pick a free port, which Port reads back after Start.
    /// </summary>
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    private TcpClient? _client;

    public NmeaFeed()
    {
        _listener.Start();
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public int Connections { get; private set; }

    public void Accept()
    {
        _client = _listener.AcceptTcpClient();
        Connections++;
    }

    public void Send(string sentence)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(sentence + "\r\n");
        _client!.GetStream().Write(bytes, 0, bytes.Length);
    }

    public void Drop()
    {
        _client?.Close();
    }

    public void Dispose()
    {
        _client?.Close();
        _listener.Stop();
    }

    /// <summary>An active RMC sentence for the given UTC time (checksums are not checked).</summary>
    public static string Rmc(DateTime utc, string lat = "4807.038,N", string lon = "01131.000,E", string status = "A")
    {
        // For 12:35:19 UTC the time field is "123519.00"; the date field is day, month and
        // two-digit year.
        return $"$GPRMC,{utc.ToString("HHmmss.00", CultureInfo.InvariantCulture)},{status},{lat},{lon},022.4,084.4," +
               $"{utc.ToString("ddMMyy", CultureInfo.InvariantCulture)},003.1,W*00";
    }

    public static string Gga(string lat = "4807.038,N", string lon = "01131.000,E", string quality = "1", string altitude = "545.4")
    {
        // The time field is fixed, so only position, fix quality and altitude vary.
        return $"$GPGGA,123519,{lat},{lon},{quality},08,0.9,{altitude},M,46.9,M,,*00";
    }
}

/// <summary>An HTTP server on 127.0.0.1 that records each request and answers with the handler's status and body.</summary>
internal sealed class HttpPeer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Func<HttpListenerRequest, (int Status, string Body)> _handler;

    public HttpPeer(Func<HttpListenerRequest, (int Status, string Body)> handler)
    {
        _handler = handler;
        // Binding a TCP listener to port 0 and stopping it finds a free port, since the
        // HttpListener prefix needs an explicit port number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
        _listener.Start();
        Task.Run(Serve);
    }

    public int Port { get; }

    public string BaseUrl => $"http://127.0.0.1:{Port}/";

    public ConcurrentQueue<HttpListenerRequest> Requests { get; } = new();

    private void Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                // GetContext throws once Dispose closes the listener, which ends this loop.
                context = _listener.GetContext();
            }
            catch
            {
                return;
            }

            // Serve runs on a pool thread while tests read Requests, hence the concurrent queue.
            Requests.Enqueue(context.Request);
            var (status, body) = _handler(context.Request);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        _listener.Close();
    }
}

internal static class Wait
{
    public static bool Until(Func<bool> condition, int milliseconds = 5000)
    {
        var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
        while (DateTime.UtcNow < deadline)
        {
            if (condition())
            {
                return true;
            }

            Thread.Sleep(20);
        }

        // One last check after the deadline still counts a condition that became true during the
        // final sleep.
        return condition();
    }
}
