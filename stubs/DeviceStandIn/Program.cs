// Stand-in for the point-of-sale devices: plays a printer, a customer display and input devices
// (directly or behind a B-gateway) on 127.0.0.1, and answers the network discovery request.
//
//   dotnet run --project stubs/DeviceStandIn -- --port 9100 [--mode direct|bgate] [--ids 10,40,110]
//        [--model SRP-350III] [--discovery-port 9000] [--mac 00:11:22:33:44:55]
//
// Standard input: "<id>:<text>" sends text as data from device <id>; "drop:<id>" takes <id> off the
// plug-and-play list; "status:<8 hex digits>" sets the printer's automatic status; "close" closes the
// connections. Every byte received is logged in hex.
using System.Globalization;

var options = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    options[args[i].TrimStart('-')] = args[i + 1];
}

var device = new DeviceStandIn.Devices(
    int.Parse(options.GetValueOrDefault("port", "9100")),
    options.GetValueOrDefault("mode", "direct") == "bgate",
    options.GetValueOrDefault("ids", "10,40,110").Split(',').Select(int.Parse),
    options.GetValueOrDefault("model", "SRP-350III"),
    int.Parse(options.GetValueOrDefault("discovery-port", "0")),
    options.GetValueOrDefault("mac", "00:11:22:33:44:55"));
device.Log = Console.WriteLine;
device.Start();
Console.WriteLine($"listening on 127.0.0.1:{device.Port}" + (device.DiscoveryPort > 0 ? $", discovery on udp {device.DiscoveryPort}" : ""));

string line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Split(':', 2);
    if (parts[0] == "close")
    {
        device.CloseConnections();
    }
    else if (parts[0] == "drop" && parts.Length == 2)
    {
        device.DropDevice(int.Parse(parts[1]));
    }
    else if (parts[0] == "status" && parts.Length == 2)
    {
        device.SetStatus(Convert.FromHexString(parts[1]));
    }
    else if (parts.Length == 2 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int id))
    {
        device.SendData(id, System.Text.Encoding.UTF8.GetBytes(parts[1]));
    }
}
await Task.Delay(Timeout.Infinite);
