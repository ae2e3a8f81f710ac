namespace BoltReporter;

/// <summary>GPS接続タイプ</summary>
public enum GpsConnectionType
{
    /// <summary>COM接続</summary>
    Serial,
    /// <summary>TCP接続</summary>
    Tcp
}
