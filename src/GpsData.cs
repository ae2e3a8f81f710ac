/*
 * Holds one GPS reading from the NMEA parser: position in degrees, altitude, speed in knots,
 * bearing, a validity flag and an optional UTC fix time.
 */
namespace BoltReporter;

/// <summary>
/// GPS位置情報
/// </summary>
public class GpsData
{
    /// <summary>緯度（度）</summary>
    public double Latitude { get; set; }
    
    /// <summary>経度（度）</summary>
    public double Longitude { get; set; }
    
    /// <summary>高度（m）</summary>
    public double Altitude { get; set; }
    
    /// <summary>速度（ノット）</summary>
    public double Speed { get; set; }
    
    /// <summary>進行方向（度）</summary>
    public double Bearing { get; set; }
    
    /// <summary>有効な位置情報かどうか</summary>
    public bool IsValid { get; set; }
    
    /// <summary>GPS時刻（UTC）</summary>
    public DateTime? FixTimeUtc { get; set; }

    /// <summary>
    /// Copies every field; all of them are value types, so the copy shares nothing with the source.
    /// </summary>
    public GpsData Clone()
    {
        return new GpsData
        {
            Latitude = Latitude,
            Longitude = Longitude,
            Altitude = Altitude,
            Speed = Speed,
            Bearing = Bearing,
            IsValid = IsValid,
            FixTimeUtc = FixTimeUtc
        };
    }
}
