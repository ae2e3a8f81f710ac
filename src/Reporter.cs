/*
 * Periodically samples the latest GPS fix and battery state, queues it, and sends queued points to
 * a server as HTTP GET query strings. Start runs a background loop that captures one point every
 * UpdateInterval seconds into a bounded FIFO queue. It then sends from the head until the queue
 * empties or a send fails, so unsent points are retried in order on later ticks. The queue is
 * locked, and only the loop thread enqueues or dequeues. Events carry log lines, online/offline
 * changes and send times.
 */
using System.Net.Http;
using System.Globalization;
using System.Collections.Generic;

namespace BoltReporter;

/// <summary>
/// サーバーへの位置情報送信を管理するクラス
/// </summary>
public class Reporter : IDisposable
{
    private readonly HttpClient _httpClient;
    private bool _isRunning;
    private Task? _reportTask;
    private CancellationTokenSource? _cts;
    private readonly GpsManager _gpsManager;
    private Config _config;
    /// <summary>
    /// Set when a request is tried and reset on Start, so failures before any request since Start
    /// do not report the network as down.
    /// </summary>
    private bool _hasAttemptedNetworkReport;
    /// <summary>
    /// Caps the backlog while the server is unreachable; the oldest points are evicted first.
    /// </summary>
    private const int MaxQueueSize = 1800;
    private static readonly TimeSpan StaleFixThreshold = TimeSpan.FromMinutes(5);
    /// <summary>
    /// If both coordinates fall within this of zero, they count as the 0,0 a parser leaves when the
    /// position fields are empty.
    /// </summary>
    private const double OriginThreshold = 1e-9;

    /// <summary>ログ出力時に発火</summary>
    public event Action<string>? OnLog;

    /// <summary>サーバー通信状態変化時に発火</summary>
    public event Action<bool>? OnNetworkStateChanged;

    /// <summary>サーバー通信成功時に発火</summary>
    public event Action<DateTime>? OnReportSuccess;

    /// <summary>
    /// Local time of the last successful send; MinValue until one succeeds.
    /// </summary>
    private DateTime _lastReportTime = DateTime.MinValue;
    private readonly Queue<ReportPoint> _reportQueue = new();
    private readonly object _queueLock = new();

    public Reporter(GpsManager gpsManager, Config config)
    {
        _httpClient = new HttpClient();
        // Bounds each request, which is not tied to the loop's cancellation token.
        _httpClient.Timeout = TimeSpan.FromSeconds(10);
        _gpsManager = gpsManager;
        _config = config;
    }

    public void UpdateConfig(Config config)
    {
        // The loop reads _config on each pass, so a new interval or server URL applies from the
        // next tick.
        _config = config;
    }

    public DateTime GetLastReportTime() => _lastReportTime;

    /// <summary>
    /// 送信ループを開始
    /// </summary>
    public void Start()
    {
        if (_isRunning) return;

        _isRunning = true;
        _cts = new CancellationTokenSource();
        _reportTask = Task.Run(() => ReportLoop(_cts.Token));
        _hasAttemptedNetworkReport = false;
        Log("Reporter started");
    }

    /// <summary>
    /// 送信ループを停止
    /// </summary>
    public void Stop()
    {
        if (!_isRunning) return;

        _isRunning = false;
        _cts?.Cancel();
        // Waits at most five seconds; a request still in flight may outlast this, because only the
        // delays observe cancellation.
        _reportTask?.Wait(TimeSpan.FromSeconds(5));
        Log("Reporter stopped");
    }

    private async Task ReportLoop(CancellationToken ct)
    {
        while (_isRunning && !ct.IsCancellationRequested)
        {
            try
            {
                CaptureLatestReportPoint();
                await FlushQueue(ct);
                // UpdateInterval is in seconds, so 30 gives a 30000 ms wait; cancellation ends
                // this delay and the loop.
                await Task.Delay(_config.UpdateInterval * 1000, ct);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                // Other failures are logged and followed by a fixed five-second pause before the
                // next attempt.
                Log($"Report error: {ex.Message}");
                if (_hasAttemptedNetworkReport)
                {
                    OnNetworkStateChanged?.Invoke(false);
                }
                try
                {
                    await Task.Delay(5000, ct);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }
    }

    private void CaptureLatestReportPoint()
    {
        if (!_gpsManager.IsConnected)
        {
            Log("GPS not connected, skipping snapshot");
            return;
        }

        if (!_gpsManager.HasValidFix)
        {
            Log("No valid GPS fix, skipping snapshot");
            return;
        }

        var gpsData = _gpsManager.GetLastGpsData();
        if (gpsData == null || !gpsData.IsValid)
        {
            Log("No valid GPS fix data available, skipping snapshot");
            return;
        }

        if (!IsGpsDataReportable(gpsData, out string reason))
        {
            Log($"Skipping snapshot: {reason}");
            return;
        }

        var batteryStatus = BatteryMonitor.GetStatus();
        // Without a receiver time, the point is stamped with the current UTC time and the
        // staleness check is skipped.
        var deviceTime = gpsData.FixTimeUtc ?? DateTime.UtcNow;

        if (gpsData.FixTimeUtc.HasValue)
        {
            if (DateTime.UtcNow - gpsData.FixTimeUtc.Value > StaleFixThreshold)
            {
                Log("Skipping snapshot: GPS fix is stale");
                return;
            }
        }

        // The clone keeps the queued point unaffected by later changes to the object the GPS
        // manager returned.
        var reportPoint = new ReportPoint(gpsData.Clone(), batteryStatus, deviceTime, DateTime.Now);
        EnqueueReportPoint(reportPoint);
    }

    private async Task FlushQueue(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            ReportPoint? next = null;
            lock (_queueLock)
            {
                if (_reportQueue.Count > 0)
                {
                    // Peek, not Dequeue: the point leaves the queue only after a successful send,
                    // so a failure keeps it at the head for the next tick.
                    next = _reportQueue.Peek();
                }
            }

            if (next == null)
            {
                break;
            }

            bool sent = await TrySendReport(next);
            if (!sent)
            {
                // Stopping at the first failure keeps the order and avoids repeated requests to an
                // unreachable server within one tick.
                break;
            }

            lock (_queueLock)
            {
                if (_reportQueue.Count > 0)
                {
                    _reportQueue.Dequeue();
                }
            }
        }
    }

    private async Task<bool> TrySendReport(ReportPoint point)
    {
        string url = BuildUrl(point);
        try
        {
            _hasAttemptedNetworkReport = true;
            var response = await _httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                _lastReportTime = DateTime.Now;
                // The sent point stays queued until FlushQueue dequeues it, hence the minus one.
                int remaining = Math.Max(GetQueueCount() - 1, 0);
                Log($"Report sent successfully (remaining queue: {remaining})");
                OnNetworkStateChanged?.Invoke(true);
                OnReportSuccess?.Invoke(_lastReportTime);
                return true;
            }

            Log($"Server returned {response.StatusCode}");
            OnNetworkStateChanged?.Invoke(false);
        }
        catch (Exception ex)
        {
            Log($"Network error: {ex.Message}");
            if (_hasAttemptedNetworkReport)
            {
                OnNetworkStateChanged?.Invoke(false);
            }
        }

        return false;
    }

    private int GetQueueCount()
    {
        lock (_queueLock)
        {
            return _reportQueue.Count;
        }
    }

    private void EnqueueReportPoint(ReportPoint point)
    {
        lock (_queueLock)
        {
            // When the queue is full, the oldest point is dropped so the newest fix is always
            // kept.
            if (_reportQueue.Count >= MaxQueueSize)
            {
                _reportQueue.Dequeue();
                Log("Report queue full, dropping oldest point");
            }

            _reportQueue.Enqueue(point);
            Log($"Queued report point for {point.DeviceTimeUtc:O} (queue size: {_reportQueue.Count})");
        }
    }

    private static bool IsGpsDataReportable(GpsData gpsData, out string reason)
    {
        if (double.IsNaN(gpsData.Latitude) || double.IsNaN(gpsData.Longitude) || double.IsInfinity(gpsData.Latitude) || double.IsInfinity(gpsData.Longitude))
        {
            reason = "coordinates invalid";
            return false;
        }

        if (Math.Abs(gpsData.Latitude) < OriginThreshold && Math.Abs(gpsData.Longitude) < OriginThreshold)
        {
            reason = "coordinates at origin";
            return false;
        }

        reason = string.Empty;
        return true;
    }

    private string BuildUrl(ReportPoint reportPoint)
    {
        // serverURL の末尾スラッシュを除去してから処理
        string baseUrl = _config.ServerUrl.TrimEnd('/');
        var gpsData = reportPoint.GpsData;
        var batteryStatus = reportPoint.BatteryStatus;
        // SpecifyKind relabels the value without converting it; Unix seconds drop any
        // milliseconds.
        long timestamp = new DateTimeOffset(DateTime.SpecifyKind(reportPoint.DeviceTimeUtc, DateTimeKind.Utc)).ToUnixTimeSeconds();

        // Only DeviceId is escaped. Numbers use invariant formatting, so the decimal separator is
        // always a dot (48.1173 becomes 48.117300), and the charging flag becomes true or false.
        return $"{baseUrl}?id={Uri.EscapeDataString(_config.DeviceId)}" +
               $"&lat={gpsData.Latitude.ToString("F6", CultureInfo.InvariantCulture)}" +
               $"&lon={gpsData.Longitude.ToString("F6", CultureInfo.InvariantCulture)}" +
               $"&altitude={gpsData.Altitude.ToString("F1", CultureInfo.InvariantCulture)}" +
               $"&speed={gpsData.Speed.ToString("F1", CultureInfo.InvariantCulture)}" +
               $"&bearing={gpsData.Bearing.ToString("F1", CultureInfo.InvariantCulture)}" +
               $"&timestamp={timestamp}" +
               $"&batt={batteryStatus.Percentage}" +
               $"&charge={batteryStatus.IsCharging.ToString().ToLower()}";
    }

    private void Log(string message)
    {
        OnLog?.Invoke($"[Reporter] {message}");
    }

    public void Dispose()
    {
        // Stop runs first so the loop is cancelled before the client it sends through is disposed.
        Stop();
        _httpClient.Dispose();
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// One queued sample: a GPS copy, the battery state, the fix time forced to UTC kind and the local
/// capture time.
/// </summary>
public class ReportPoint
{
    public ReportPoint(GpsData gpsData, BatteryStatus batteryStatus, DateTime deviceTimeUtc, DateTime capturedAtLocal)
    {
        GpsData = gpsData;
        BatteryStatus = batteryStatus;
        DeviceTimeUtc = DateTime.SpecifyKind(deviceTimeUtc, DateTimeKind.Utc);
        CapturedAtLocal = capturedAtLocal;
    }

    public GpsData GpsData { get; }
    public BatteryStatus BatteryStatus { get; }
    public DateTime DeviceTimeUtc { get; }
    public DateTime CapturedAtLocal { get; }
}
