using System.Text.Json;
using System.Text.RegularExpressions;

namespace BoltReporter;

/// <summary>
/// 設定（ApplicationData の BoltReporter/config.json に保存）
/// </summary>
public class Config
{
    private static readonly Regex DeviceTokenPattern = new("^bolt-[0-9a-f]{8}$");

    /// <summary>位置情報の送信先</summary>
    public string ServerUrl { get; set; } = "https://reporter-portal.example/";

    /// <summary>デバイスAPIトークン</summary>
    public string DeviceId { get; set; } = "";

    public GpsConnectionType GpsConnectionType { get; set; } = GpsConnectionType.Serial;

    public string ComPort { get; set; } = "";

    public string TcpHost { get; set; } = "";

    public int TcpPort { get; set; } = 10110;

    /// <summary>送信間隔（秒）</summary>
    public int UpdateInterval { get; set; } = 10;

    /// <summary>ポータルAPIのベースURL</summary>
    public string BoltApiBaseUrl { get; set; } = "https://reporter-portal.example/api";

    private static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BoltReporter", "config.json");

    public static Config Load()
    {
        // A missing or unreadable file gives the defaults, so a first start needs no file.
        try
        {
            return JsonSerializer.Deserialize<Config>(File.ReadAllText(FilePath)) ?? new Config();
        }
        catch
        {
            return new Config();
        }
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>
    /// "bolt-" followed by exactly 8 hexadecimal digits (0-9, a-f).
    /// </summary>
    public static bool IsValidDeviceToken(string token)
    {
        return token != null && DeviceTokenPattern.IsMatch(token);
    }

    /// <summary>
    /// TCP needs a non-blank host and a port from 1 to 65535; serial needs a non-blank COM port.
    /// </summary>
    public bool HasValidGpsSource()
    {
        if (GpsConnectionType == GpsConnectionType.Tcp)
        {
            return !string.IsNullOrWhiteSpace(TcpHost) && TcpPort > 0 && TcpPort <= 65535;
        }

        return !string.IsNullOrWhiteSpace(ComPort);
    }
}
