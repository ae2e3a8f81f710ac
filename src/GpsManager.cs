/*
 * Reads NMEA lines from a GPS device over a serial port or TCP on a background task, keeps the
 * latest valid fix, and reports log, connection and fix-state events. Start stops any previous
 * session, records the target, and launches ConnectionLoop, which connects and then reads, again
 * and again, until Stop cancels it. Each trimmed line goes to ProcessNmeaSentence, which merges
 * RMC and GGA data with the last stored fix under _lock. After a connect or read error the port is
 * closed and the next attempt waits five seconds. Stop waits up to five seconds for the task, then
 * clears the fix and releases every handle through ClosePort.
 */
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;

namespace BoltReporter;

public class GpsManager : IDisposable
{
    /// <summary>
    /// Guards _lastGpsData and _hasValidFix, which the background task writes and callers on other
    /// threads read.
    /// </summary>
    private readonly object _lock = new();
    private SerialPort? _serialPort;
    private TcpClient? _tcpClient;
    private NetworkStream? _tcpStream;
    private StreamReader? _reader;
    private string _portName = "";
    private string _tcpHost = "";
    private int _tcpPort;
    private GpsConnectionType _connectionType;
    private bool _isRunning;
    private GpsData? _lastGpsData = null;
    private Task? _readTask;
    private CancellationTokenSource? _cts;
    private bool _hasValidFix = false;

    public event Action<string>? OnLog;
    public event Action<bool>? OnConnectionStateChanged;
    public event Action<bool>? OnGpsFixStateChanged;

    public bool IsConnected
    {
        get
        {
            // For TCP this is the client's Connected flag, which reflects the last socket
            // operation rather than a live check of the peer.
            if (_connectionType == GpsConnectionType.Tcp)
            {
                return _tcpClient?.Connected == true;
            }

            return _serialPort?.IsOpen == true;
        }
    }

    public bool HasValidFix
    {
        get
        {
            lock (_lock)
            {
                return _hasValidFix;
            }
        }
        // Raises OnGpsFixStateChanged only when the value actually changes, and does so while
        // holding _lock, usually on the background task's thread.
        private set
        {
            lock (_lock)
            {
                if (_hasValidFix != value)
                {
                    _hasValidFix = value;
                    OnGpsFixStateChanged?.Invoke(value);
                }
            }
        }
    }


    /// <summary>
    /// ProcessNmeaSentence stores a new object each time instead of changing the stored one, so
    /// this class never alters a returned instance afterwards.
    /// </summary>
    public GpsData? GetLastGpsData()
    {
        lock (_lock)
        {
            return _lastGpsData;
        }
    }

    public void Start(string portName)
    {
        Start(GpsConnectionType.Serial, portName, "", 0);
    }

    public void Start(GpsConnectionType connectionType, string portName, string tcpHost, int tcpPort)
    {
        // Stopping first ends the old task and releases its port before the fields below are
        // overwritten.
        Stop();

        _connectionType = connectionType;
        _portName = portName ?? "";
        _tcpHost = tcpHost ?? "";
        _tcpPort = tcpPort;
        // Must be true before the task starts, because ConnectionLoop checks it before its first
        // pass.
        _isRunning = true;

        _cts = new CancellationTokenSource();
        _readTask = Task.Run(() => ConnectionLoop(_cts.Token));
    }

    public void Stop()
    {
        _isRunning = false;
        // SerialPort.ReadLine does not observe the token, so a serial read ends only when
        // ReadTimeout expires and the loop condition is checked again.
        _cts?.Cancel();

        if (_readTask != null)
        {
            // This method is called from the UI thread and must not wait
            // forever behind a stuck Serial/TCP read.
            var completed = Task.WhenAny(_readTask, Task.Delay(TimeSpan.FromSeconds(5)))
                .GetAwaiter().GetResult();
            // WhenAny returns whichever task finished first. If the delay won, the read task is
            // left running and is dropped here.
            if (!ReferenceEquals(completed, _readTask))
            {
                Log("Timeout while stopping GPS task.");
            }
            else if (_readTask.IsFaulted)
            {
                var ex = _readTask.Exception?.GetBaseException();
                Log($"Error while stopping GPS task: {ex?.Message ?? "Unknown error"}");
                _readTask.Exception?.Handle(_ => true); // mark the exception as observed
            }
            else if (_readTask.IsCanceled)
            {
                Log("GPS task cancelled while stopping.");
            }

            _readTask = null;
        }

        _cts?.Dispose();
        _cts = null;

        // Clearing the fix raises OnGpsFixStateChanged(false) only if a fix was held.
        HasValidFix = false;
        ClosePort();
    }

    /// <summary>
    /// Each pass connects if needed and then reads. ReadSerial returns normally on a read timeout,
    /// so when a serial device is silent for three seconds the loop passes about every 1000 ms and
    /// keeps the port open.
    /// </summary>
    private async Task ConnectionLoop(CancellationToken ct)
    {
        while (_isRunning && !ct.IsCancellationRequested)
        {
            try
            {
                if (!IsConnected)
                {
                    await ConnectAsync(ct);
                }

                if (IsConnected)
                {
                    await ReadDataAsync(ct);
                }
            }
            catch (OperationCanceledException)
            {
                // Normal shutdown path during Stop()/application exit; not an error.
                break;
            }
            catch (Exception ex)
            {
                // Any other failure reports the disconnect, clears the fix and closes all handles.
                // The cancellable five-second delay sets the retry pace.
                Log($"GPS error: {ex.Message}");
                OnConnectionStateChanged?.Invoke(false);
                HasValidFix = false;
                ClosePort();

                try { await Task.Delay(5000, ct); }
                catch (OperationCanceledException) { break; }
            }
        }
    }

    /// <summary>
    /// A failed connect is logged, closed and followed by its own five-second wait, and then the
    /// method returns normally. ConnectionLoop then sees IsConnected is false, skips reading and
    /// tries again. Only cancellation escapes as an exception.
    /// </summary>
    private async Task ConnectAsync(CancellationToken ct)
    {
        try
        {
            if (_connectionType == GpsConnectionType.Tcp)
            {
                Log($"Connecting to GPS over TCP at {_tcpHost}:{_tcpPort}...");

                var client = new TcpClient();
                client.NoDelay = true;
                try
                {
                    await client.ConnectAsync(_tcpHost, _tcpPort, ct);
                }
                catch
                {
                    // A failed attempt is not in the fields yet, so ClosePort would not release it.
                    client.Dispose();
                    throw;
                }

                _tcpClient = client;
                _tcpStream = client.GetStream();
                _tcpStream.ReadTimeout = 10_000;
                // ASCII with no byte-order-mark detection and a 1024-byte buffer. leaveOpen keeps
                // the stream alive so ClosePort can dispose it separately.
                _reader = new StreamReader(_tcpStream, Encoding.ASCII, false, 1024, leaveOpen: true);

                Log($"Connected to {_tcpHost}:{_tcpPort}");
            }
            else
            {
                Log($"Connecting to GPS on {_portName}...");

                // 4800 baud, 8 data bits, no parity, one stop bit is the usual NMEA 0183 serial
                // setting. ReadTimeout bounds each ReadLine to one second.
                var port = new SerialPort(_portName, 4800, Parity.None, 8, StopBits.One)
                {
                    ReadTimeout = 1000
                };

                port.Open();
                _serialPort = port;
                Log($"Connected to {_portName}");
            }

            // Raised after every successful connect, including reconnects.
            OnConnectionStateChanged?.Invoke(true);
        }
        catch (OperationCanceledException)
        {
            ClosePort();
            throw;
        }
        catch (Exception ex)
        {
            string target = _connectionType == GpsConnectionType.Tcp
                ? $"{_tcpHost}:{_tcpPort}"
                : _portName;

            Log($"Failed to connect to {target}: {ex.Message}");
            OnConnectionStateChanged?.Invoke(false);
            ClosePort();

            // Cancellation during the wait reaches ConnectionLoop, which breaks out of its loop.
            try { await Task.Delay(5000, ct); }
            catch (OperationCanceledException) { throw; }
        }
    }


    private async Task ReadDataAsync(CancellationToken ct)
    {
        if (_connectionType == GpsConnectionType.Tcp)
        {
            await ReadTcpAsync(ct);
            return;
        }

        ReadSerial(ct);
    }

    private void ReadSerial(CancellationToken ct)
    {
        // With no open port it returns at once, and ConnectionLoop will try to connect again.
        if (_serialPort == null || !_serialPort.IsOpen)
        {
            return;
        }

        try
        {
            while (_isRunning && !ct.IsCancellationRequested && _serialPort.IsOpen)
            {
                // SerialPort.ReadLine() does not accept CancellationToken directly.
                // ReadTimeout is the bounded wait; ConnectionLoop/Stop owns shutdown.
                string line = _serialPort.ReadLine();
                // The default serial NewLine is "\n", so the line keeps the "\r" that ends NMEA
                // sentences, and Trim removes it.
                if (!string.IsNullOrEmpty(line))
                {
                    ProcessNmeaSentence(line.Trim());
                }
            }
        }
        catch (TimeoutException)
        {
            // Expected with ReadTimeout. Keep the COM connection and wait for next device data.
        }
        catch (Exception ex)
        {
            Log($"Read error: {ex.Message}");
            // Let the outer loop close/reconnect.
            throw;
        }
    }

    private async Task ReadTcpAsync(CancellationToken ct)
    {
        if (_reader == null || _tcpClient == null)
        {
            return;
        }

        try
        {
            while (_isRunning && !ct.IsCancellationRequested && _tcpClient.Connected)
            {
                string? line;
                try
                {
                    // ReadLineAsync returns null when the stream reaches its end.
                    line = await _reader.ReadLineAsync(ct);
                }
                catch (IOException ex) when (ex.InnerException is SocketException)
                {
                    // A true TCP failure breaks the loop and goes through the normal reconnect path.
                    throw;
                }

                // A null line means the peer closed the connection. It becomes an IOException so
                // ConnectionLoop closes the handles and reconnects after its delay.
                if (line == null)
                {
                    throw new IOException("TCP NMEA peer closed the connection.");
                }

                if (!string.IsNullOrEmpty(line))
                {
                    ProcessNmeaSentence(line.Trim());
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Stop() cancelled; do not log as an error and do not mutate UI state here.
            throw;
        }
        catch (Exception ex)
        {
            Log($"Read error: {ex.Message}");
            throw;
        }
    }


    /// <summary>
    /// RMC carries speed, bearing and time, and GGA carries altitude. Each copies the other's
    /// fields from the last stored fix, so the record holds both. For example, a GGA with altitude
    /// 120 followed by an RMC stores the RMC position with altitude 120. Other sentence types leave
    /// data null and change nothing.
    /// </summary>
    private void ProcessNmeaSentence(string sentence)
    {
        GpsData? data = null;

        // Handle $GPRMC, $GNRMC (recommended minimum)
        if (sentence.StartsWith("$GPRMC") || sentence.StartsWith("$GNRMC"))
        {
            data = NmeaParser.ParseRmc(sentence);
            if (data?.IsValid == true)
            {
                // Preserve altitude from previous GGA
                lock (_lock)
                {
                    if (_lastGpsData != null)
                    {
                        data.Altitude = _lastGpsData.Altitude;
                    }
                }
            }
        }
        // Handle $GPGGA, $GNGGA (fix data — has altitude)
        else if (sentence.StartsWith("$GPGGA") || sentence.StartsWith("$GNGGA"))
        {
            data = NmeaParser.ParseGga(sentence);
            if (data?.IsValid == true)
            {
                // Preserve speed and bearing from previous RMC
                lock (_lock)
                {
                    if (_lastGpsData != null)
                    {
                        data.Speed = _lastGpsData.Speed;
                        data.Bearing = _lastGpsData.Bearing;
                        data.FixTimeUtc = _lastGpsData.FixTimeUtc;
                    }
                }
            }
        }

        if (data?.IsValid == true)
        {
            lock (_lock)
            {
                _lastGpsData = data;
            }

            HasValidFix = true;
            Log($"GPS fix: {data.Latitude:F6}, {data.Longitude:F6}");
        }
        else if (data != null && !data.IsValid)
        {
            HasValidFix = false;
        }
    }

    /// <summary>
    /// Each handle is released in its own try, so a failure in one does not skip the rest. The
    /// reader goes first, then the stream, then the client. Nulling the fields makes IsConnected
    /// report false.
    /// </summary>
    private void ClosePort()
    {
        try
        {
            if (_serialPort?.IsOpen == true)
            {
                _serialPort.Close();
            }

            _serialPort?.Dispose();
            _serialPort = null;
        }
        catch { }

        try
        {
            _reader?.Dispose();
            _reader = null;
        }
        catch { }

        try
        {
            _tcpStream?.Dispose();
            _tcpStream = null;
        }
        catch { }

        try
        {
            _tcpClient?.Close();
            _tcpClient?.Dispose();
            _tcpClient = null;
        }
        catch { }
    }

    private void Log(string message)
    {
        // Every message gets the "[GPS] " prefix before OnLog handlers see it.
        OnLog?.Invoke($"[GPS] {message}");
    }

    public void Dispose()
    {
        // Disposing performs a full Stop, including the wait of up to five seconds for the read
        // task.
        Stop();
        GC.SuppressFinalize(this);
    }
}
