/*
 * Lists the serial port names the system reports as ComPortInfo items, with duplicates dropped and
 * sorted by name; ToString gives the name, so a list control shows it.
 */
using System.IO.Ports;

namespace BoltReporter;

/// <summary>COMポート</summary>
public class ComPortInfo
{
    public string PortName { get; set; } = "";

    public override string ToString() => PortName;

    public static List<ComPortInfo> GetAvailablePorts()
    {
        return SerialPort.GetPortNames()
            .Distinct()
            .OrderBy(name => name)
            .Select(name => new ComPortInfo { PortName = name })
            .ToList();
    }
}
