/*
 * Tests NmeaParser's RMC and GGA parsing. A void or no-fix sentence still parses but isn't valid,
 * and short, other or garbled sentences give null. The hemisphere sets the sign, and an RMC fix
 * time needs a usable time and a real date.
 */
using Xunit;

namespace BoltReporter.Tests;

public class NmeaParserTests
{
    [Fact]
    public void VoidRmcAndFixQualityZeroGgaAreNoFix()
    {
        // V in the RMC status and 0 in the GGA fix quality give data with IsValid false, not null.
        Assert.False(NmeaParser.ParseRmc("$GPRMC,123519,V,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A")!.IsValid);
        Assert.False(NmeaParser.ParseGga("$GPGGA,123519,4807.038,N,01131.000,E,0,08,0.9,545.4,M,46.9,M,,*47")!.IsValid);
    }

    [Theory]
    [InlineData("$GPRMC,123519,A,4807.038,N,01131.000,E,022.4")]
    [InlineData("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9")]
    [InlineData("$GPVTG,054.7,T,034.4,M,005.5,N,010.2,K*48")]
    [InlineData("$GPRMC,123519,A,48x7.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A")]
    public void ShortOtherOrGarbledSentencesAreNull(string sentence)
    {
        // Sentences containing GGA go to ParseGga; the rest, the VTG among them, go to ParseRmc.
        Assert.Null(sentence.Contains("GGA") ? NmeaParser.ParseGga(sentence) : NmeaParser.ParseRmc(sentence));
    }

    [Fact]
    public void SouthAndWestAreNegative()
    {
        var rmc = NmeaParser.ParseRmc("$GNRMC,123519,A,4807.038,S,01131.000,W,022.4,084.4,230394,003.1,W*6A")!;
        var gga = NmeaParser.ParseGga("$GNGGA,123519,4807.038,N,01131.000,W,1,08,0.9,545.4,M,46.9,M,,*47")!;

        Assert.Equal(-48.1173, rmc.Latitude, 4);
        Assert.Equal(-11.516667, rmc.Longitude, 5);
        Assert.Equal(48.1173, gga.Latitude, 4);
        Assert.Equal(-11.516667, gga.Longitude, 5);
        Assert.Equal(545.4, gga.Altitude);
        // A GGA sentence has a time but no date, so it yields no fix time.
        Assert.Null(gga.FixTimeUtc);
    }

    /// <summary>
    /// Fractional seconds round to milliseconds: 12:59:59.9996 becomes 13:00:00.000. At
    /// 23:59:59.9996 the rounding would cross into the next day, and that row gives null, as does
    /// day 32.
    /// </summary>
    [Theory]
    [InlineData("123519", "230394", "1994-03-23T12:35:19.000")]
    [InlineData("125959.9996", "010126", "2026-01-01T13:00:00.000")]
    [InlineData("235959.9996", "010126", null)]
    [InlineData("123519", "320126", null)]
    public void RmcFixTimeCarriesSecondsAndNeedsAValidDate(string time, string date, string? expected)
    {
        var data = NmeaParser.ParseRmc($"$GPRMC,{time},A,4807.038,N,01131.000,E,022.4,084.4,{date},003.1,W*6A")!;

        Assert.True(data.IsValid);
        Assert.Equal(expected, data.FixTimeUtc?.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
    }
}
