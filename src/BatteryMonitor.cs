namespace BoltReporter;

/// <summary>バッテリー状態</summary>
public class BatteryStatus
{
    /// <summary>残量（0–100）</summary>
    public int Percentage { get; set; }

    /// <summary>充電中かどうか</summary>
    public bool IsCharging { get; set; }
}

public static class BatteryMonitor
{
    public static BatteryStatus GetStatus()
    {
        // Where the status can't be read (no battery, or a platform that does not implement
        // PowerStatus), the machine is reported as on mains power.
        try
        {
            var power = SystemInformation.PowerStatus;
            if ((power.BatteryChargeStatus & BatteryChargeStatus.NoSystemBattery) == 0
                && power.BatteryLifePercent >= 0 && power.BatteryLifePercent <= 1)
            {
                return new BatteryStatus
                {
                    Percentage = (int)Math.Round(power.BatteryLifePercent * 100),
                    IsCharging = power.PowerLineStatus == PowerLineStatus.Online
                };
            }
        }
        catch
        {
        }

        return new BatteryStatus { Percentage = 100, IsCharging = true };
    }
}
