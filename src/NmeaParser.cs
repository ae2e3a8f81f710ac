/*
 * Turns NMEA 0183 text into GpsData: RMC sentences give position, speed, bearing and a UTC fix
 * time, and GGA sentences give position and altitude. Both public parsers split on commas and
 * return null for an unrecognised prefix, too few fields or a number that fails to parse. When the
 * receiver reports no fix, they return a GpsData with IsValid false. The private helpers convert
 * degree-minute coordinates and combine the RMC time and date, and the calling parser catches any
 * exception from the coordinate helper.
 */
using System.Globalization;

namespace BoltReporter;

/// <summary>
/// NMEA 0183 センテンスのパーサー
/// </summary>
public static class NmeaParser
{
    /// <summary>
    /// $GPRMC または $GNRMC センテンスを解析
    /// 例: $GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A
    /// </summary>
    public static GpsData? ParseRmc(string sentence)
    {
        if (string.IsNullOrEmpty(sentence) || 
            (!sentence.StartsWith("$GPRMC") && !sentence.StartsWith("$GNRMC")))
        {
            return null;
        }

        var parts = sentence.Split(',');
        // Ten fields reach index 9, the date, which is the highest index read below.
        if (parts.Length < 10)
        {
            return null;
        }

        // A=Active (有効), V=Void (無効)
        if (parts[2] != "A")
        {
            // A void status yields a non-null result, so callers can tell "no fix" apart from an
            // unparseable line.
            return new GpsData { IsValid = false };
        }

        try
        {
            var data = new GpsData { IsValid = true };

            // A bad or missing time or date leaves FixTimeUtc null rather than failing the whole
            // sentence.
            var fixTime = ParseRmcTimestamp(parts[1], parts[9]);
            if (fixTime.HasValue)
            {
                data.FixTimeUtc = fixTime.Value;
            }

            // 緯度: ddmm.mmmm形式
            if (!string.IsNullOrEmpty(parts[3]) && !string.IsNullOrEmpty(parts[4]))
            {
                // With the sample sentence, 4807.038 and N give 48 + 7.038/60, about 48.1173
                // degrees.
                data.Latitude = ParseCoordinate(parts[3], parts[4]);
            }

            // 経度: dddmm.mmmm形式
            if (!string.IsNullOrEmpty(parts[5]) && !string.IsNullOrEmpty(parts[6]))
            {
                data.Longitude = ParseCoordinate(parts[5], parts[6]);
            }

            // 速度（ノット）
            if (!string.IsNullOrEmpty(parts[7]))
            {
                data.Speed = double.Parse(parts[7], CultureInfo.InvariantCulture);
            }

            // 進行方向
            if (!string.IsNullOrEmpty(parts[8]))
            {
                data.Bearing = double.Parse(parts[8], CultureInfo.InvariantCulture);
            }

            return data;
        }
        catch
        {
            // Any parse failure, including a malformed coordinate, discards the whole sentence.
            return null;
        }
    }

    /// <summary>
    /// $GPGGA または $GNGGA センテンスを解析（高度取得用）
    /// 例: $GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47
    /// </summary>
    public static GpsData? ParseGga(string sentence)
    {
        if (string.IsNullOrEmpty(sentence) || 
            (!sentence.StartsWith("$GPGGA") && !sentence.StartsWith("$GNGGA")))
        {
            return null;
        }

        var parts = sentence.Split(',');
        if (parts.Length < 10)
        {
            return null;
        }

        // Fix quality: 0=無効
        if (parts[6] == "0")
        {
            // Only the exact text 0 counts as no fix; an empty quality field is treated as valid.
            return new GpsData { IsValid = false };
        }

        try
        {
            // GGA carries no date, so this parser never sets FixTimeUtc.
            var data = new GpsData { IsValid = true };

            // 緯度
            if (!string.IsNullOrEmpty(parts[2]) && !string.IsNullOrEmpty(parts[3]))
            {
                data.Latitude = ParseCoordinate(parts[2], parts[3]);
            }

            // 経度
            if (!string.IsNullOrEmpty(parts[4]) && !string.IsNullOrEmpty(parts[5]))
            {
                data.Longitude = ParseCoordinate(parts[4], parts[5]);
            }

            // 高度
            if (!string.IsNullOrEmpty(parts[9]))
            {
                // Field 9 is the altitude value; its unit field is not read.
                data.Altitude = double.Parse(parts[9], CultureInfo.InvariantCulture);
            }

            return data;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Combines hhmmss(.sss) with ddMMyy into a UTC DateTime; 123519 and 230394 give 12:35:19 on 23
    /// March, with the two-digit year resolved by the invariant calendar. Returns null when any
    /// piece fails to parse or the result is out of range.
    /// </summary>
    private static DateTime? ParseRmcTimestamp(string timePart, string datePart)
    {
        if (string.IsNullOrEmpty(timePart) || string.IsNullOrEmpty(datePart))
        {
            return null;
        }

        if (timePart.Length < 6 || datePart.Length != 6)
        {
            return null;
        }

        if (!DateTime.TryParseExact(datePart, "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        {
            return null;
        }

        if (!int.TryParse(timePart.Substring(0, 2), NumberStyles.None, CultureInfo.InvariantCulture, out int hour))
        {
            return null;
        }

        if (!int.TryParse(timePart.Substring(2, 2), NumberStyles.None, CultureInfo.InvariantCulture, out int minute))
        {
            return null;
        }

        if (!double.TryParse(timePart.Substring(4), NumberStyles.Float, CultureInfo.InvariantCulture, out double secondsWithFraction))
        {
            return null;
        }

        int seconds = (int)Math.Floor(secondsWithFraction);
        // Rounding can reach 1000 ms: 19.9996 gives 19 s and 1000 ms, which is carried below to 20
        // s and 0 ms.
        int milliseconds = (int)Math.Round((secondsWithFraction - seconds) * 1000, MidpointRounding.AwayFromZero);

        if (milliseconds >= 1000)
        {
            milliseconds -= 1000;
            seconds += 1;
        }

        // Seconds and then minutes are carried upward; an hour pushed to 24 or more makes the
        // constructor below throw, and the method returns null.
        if (seconds >= 60)
        {
            minute += seconds / 60;
            seconds %= 60;
        }

        if (minute >= 60)
        {
            hour += minute / 60;
            minute %= 60;
        }

        try
        {
            var timestamp = new DateTime(date.Year, date.Month, date.Day, hour, minute, 0, DateTimeKind.Utc);
            timestamp = timestamp.AddSeconds(seconds).AddMilliseconds(milliseconds);
            return timestamp;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// NMEA座標形式を度に変換
    /// DDMM.MMMM (緯度) または DDDMM.MMMM (経度)
    /// </summary>
    private static double ParseCoordinate(string value, string direction)
    {
        // 度・分形式を10進数度に変換
        int dotIndex = value.IndexOf('.');
        // The dot needs at least three characters before it, two minute digits plus one degree
        // digit; otherwise the coordinate becomes 0.
        if (dotIndex < 3) return 0;

        // The two digits before the dot are whole minutes and everything earlier is degrees, so
        // 01131.000 splits into 011 degrees and 31.000 minutes, about 11.5167.
        int degreeLength = dotIndex - 2;
        int degrees = int.Parse(value.Substring(0, degreeLength));
        double minutes = double.Parse(value.Substring(degreeLength), CultureInfo.InvariantCulture);

        double result = degrees + (minutes / 60.0);

        // S（南緯）やW（西経）は負の値
        if (direction == "S" || direction == "W")
        {
            result = -result;
        }

        return result;
    }
}
