/*
 * Tests Config's round trip through its settings file and its two validation rules. The first test
 * points XDG_CONFIG_HOME at a fresh temporary folder, which is where .NET on Unix takes
 * ApplicationData from, so Load and Save touch no real settings. The variable is restored and the
 * folder deleted afterwards.
 */
using Xunit;

namespace BoltReporter.Tests;

public class ConfigTests
{
    [Fact]
    public void SavedSettingsLoadAgainAndABadFileGivesTheDefaults()
    {
        string home = Path.Combine(Path.GetTempPath(), "bolt-config-" + Guid.NewGuid().ToString("N"));
        string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        try
        {
            // No file exists yet in the new folder, so Load gives the defaults, including the
            // interval of 10.
            Assert.Equal(10, Config.Load().UpdateInterval);

            new Config
            {
                ServerUrl = "http://127.0.0.1:5055/",
                DeviceId = "bolt-0123abcd",
                GpsConnectionType = GpsConnectionType.Tcp,
                TcpHost = "127.0.0.1",
                TcpPort = 10111,
                BoltApiBaseUrl = "http://127.0.0.1:5055/api"
            }.Save();
            var loaded = Config.Load();
            Assert.Equal("http://127.0.0.1:5055/", loaded.ServerUrl);
            Assert.Equal("bolt-0123abcd", loaded.DeviceId);
            Assert.Equal(GpsConnectionType.Tcp, loaded.GpsConnectionType);
            Assert.Equal("127.0.0.1", loaded.TcpHost);
            Assert.Equal(10111, loaded.TcpPort);
            Assert.Equal("http://127.0.0.1:5055/api", loaded.BoltApiBaseUrl);

            // Save created BoltReporter/config.json under the folder. Overwriting it with text
            // that isn't JSON makes Load fall back to a new Config, whose DeviceId is empty.
            File.WriteAllText(Path.Combine(home, "BoltReporter", "config.json"), "{ not json");
            Assert.Equal("", Config.Load().DeviceId);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            Directory.Delete(home, true);
        }
    }

    /// <summary>
    /// The pattern is anchored at both ends and allows lowercase hex only, so seven or nine digits,
    /// a g, uppercase digits, a capital B or a leading space all fail.
    /// </summary>
    [Theory]
    [InlineData("bolt-0123abcd", true)]
    [InlineData("bolt-0123abc", false)]
    [InlineData("bolt-0123abcde", false)]
    [InlineData("bolt-0123abcg", false)]
    [InlineData("bolt-0123ABCD", false)]
    [InlineData("Bolt-0123abcd", false)]
    [InlineData(" bolt-0123abcd", false)]
    public void DeviceTokenIsBoltAndEightHexDigits(string token, bool valid)
    {
        Assert.Equal(valid, Config.IsValidDeviceToken(token));
    }

    /// <summary>
    /// Rows also fill the other source's fields, so only the chosen type's settings count. The TCP
    /// row with COM3 still fails on a blank host, and the serial row with port 0 passes.
    /// </summary>
    [Theory]
    [InlineData(GpsConnectionType.Tcp, "", "127.0.0.1", 10110, true)]
    [InlineData(GpsConnectionType.Tcp, "COM3", " ", 10110, false)]
    [InlineData(GpsConnectionType.Tcp, "", "127.0.0.1", 0, false)]
    [InlineData(GpsConnectionType.Tcp, "", "127.0.0.1", 65536, false)]
    [InlineData(GpsConnectionType.Serial, "COM3", "", 0, true)]
    [InlineData(GpsConnectionType.Serial, "", "127.0.0.1", 10110, false)]
    public void GpsSourceNeedsItsOwnSettings(GpsConnectionType type, string comPort, string host, int port, bool valid)
    {
        var config = new Config { GpsConnectionType = type, ComPort = comPort, TcpHost = host, TcpPort = port };

        Assert.Equal(valid, config.HasValidGpsSource());
    }
}
