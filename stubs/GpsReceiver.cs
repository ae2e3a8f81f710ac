// Stand-in for a GPS receiver that serves NMEA 0183 over TCP, for running Bolt Reporter on this
// machine. It sends the sentences of a file in order, looping, one per interval, to every client,
// with the UTC time and date replaced by the current ones and the checksum recomputed, as a live
// receiver would. Listens on 127.0.0.1 only.
// Run from the repository root: dotnet run stubs/GpsReceiver.cs -- [--port 10110]
//     [--file stubs/sample-track.nmea] [--interval 1]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

int port = 10110;
string file = Path.Combine("stubs", "sample-track.nmea");
double interval = 1;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
        case "--file": file = args[i + 1]; break;
        case "--interval": interval = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
        default: Console.Error.WriteLine($"Unknown option {args[i]}"); return 2;
    }
}

string[] sentences = File.ReadAllLines(file).Where(line => line.StartsWith("$")).ToArray();
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"GPS receiver stand-in on 127.0.0.1:{port}, {sentences.Length} sentences from {file}");

while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    var peer = client.Client.RemoteEndPoint;
    Console.WriteLine($"Client {peer} connected");
    try
    {
        using (client)
        {
            var stream = client.GetStream();
            for (int i = 0; ; i = (i + 1) % sentences.Length)
            {
                byte[] line = Encoding.ASCII.GetBytes(WithCurrentTime(sentences[i]) + "\r\n");
                await stream.WriteAsync(line);
                await Task.Delay(TimeSpan.FromSeconds(interval));
            }
        }
    }
    catch (Exception ex) when (ex is IOException or SocketException)
    {
        Console.WriteLine($"Client {peer} went away");
    }
}

static string WithCurrentTime(string sentence)
{
    int star = sentence.IndexOf('*');
    string[] fields = (star < 0 ? sentence.Substring(1) : sentence.Substring(1, star - 1)).Split(',');
    var now = DateTime.UtcNow;
    string time = now.ToString("HHmmss.ff", CultureInfo.InvariantCulture);
    if (fields[0].EndsWith("RMC") && fields.Length > 9)
    {
        fields[1] = time;
        fields[9] = now.ToString("ddMMyy", CultureInfo.InvariantCulture);
    }
    else if (fields[0].EndsWith("GGA") && fields.Length > 1)
    {
        fields[1] = time;
    }

    string body = string.Join(",", fields);
    int checksum = 0;
    foreach (char c in body)
    {
        checksum ^= c;
    }

    return $"${body}*{checksum:X2}";
}
