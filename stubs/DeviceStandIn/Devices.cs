// Stand-in for the point-of-sale devices: the protocol side of the stand-in program.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// Direct mode: frames 08 7E 64 id len32le payload (and 08 7E 52 id mode) in, printer answers raw and
    /// input data framed 08 7E 44 id len32le payload out. B-gate mode: 'B' 'X' 'L' id lenHi lenLo payload
    /// both ways; channel 0x00 commands, 0xFF plug-and-play.
    /// </summary>
    public sealed class Devices : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly UdpClient _discovery;
        private readonly bool _bgate;
        private readonly List<int> _ids;
        private readonly string _model;
        private readonly byte[] _mac;
        private readonly List<NetworkStream> _clients = new List<NetworkStream>();
        private readonly object _locker = new object();
        private byte[] _status = { 0x10, 0x00, 0x00, 0x00 };
        private bool _asbEnabled;
        private readonly MemoryStream _received = new MemoryStream();

        public Devices(int port, bool bgate, IEnumerable<int> ids, string model, int discoveryPort = 0, string mac = "00:11:22:33:44:55")
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _bgate = bgate;
            _ids = ids.ToList();
            _model = model;
            _mac = mac.Split(':').Select(x => Convert.ToByte(x, 16)).ToArray();
            if (discoveryPort != 0)
            {
                _discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, discoveryPort < 0 ? 0 : discoveryPort));
            }
        }

        public Action<string> Log { get; set; } = _ => { };
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
        public int DiscoveryPort => _discovery == null ? 0 : ((IPEndPoint)_discovery.Client.LocalEndPoint).Port;
        public string FirmwareVersion { get; set; } = "V02.01";
        public string CodePageName { get; set; } = "PC437";
        public byte BatteryLevel { get; set; } = 0x31;

        /// <summary>
        /// Every byte received so far, in order.
        /// </summary>
        public byte[] Received
        {
            get { lock (_locker) { return _received.ToArray(); } }
        }

        public void ClearReceived()
        {
            lock (_locker) { _received.SetLength(0); }
        }

        public void Start()
        {
            _listener.Start();
            _ = acceptLoop();
            if (_discovery != null)
            {
                _ = discoveryLoop();
            }
        }

        /// <summary>
        /// Sends each piece as one frame from the device, all frames in one write.
        /// </summary>
        public void SendData(int deviceId, params byte[][] pieces)
        {
            send(pieces.SelectMany(data => _bgate ? bgateFrame(deviceId, data) : concat(new byte[] { 0x08, 0x7E, 0x44, (byte)deviceId }, BitConverter.GetBytes(data.Length), data)).ToArray());
        }

        public void DropDevice(int deviceId)
        {
            lock (_locker) { _ids.Remove(deviceId); }
            send(deviceList());
        }

        public void SetStatus(byte[] status)
        {
            _status = status;
            if (_asbEnabled)
            {
                sendPrinter(_ids.FirstOrDefault(x => x >= 10 && x < 20), _status);
            }
        }

        public void CloseConnections()
        {
            lock (_locker)
            {
                foreach (var client in _clients)
                {
                    client.Socket.Close();
                }
                _clients.Clear();
            }
        }

        public void Dispose()
        {
            CloseConnections();
            _listener.Stop();
            _discovery?.Dispose();
        }

        private async Task acceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var stream = client.GetStream();
                lock (_locker) { _clients.Add(stream); }
                Log("connected");
                _ = readLoop(stream);
            }
        }

        private async Task readLoop(NetworkStream stream)
        {
            var buffer = new byte[4096];
            var pending = new List<byte>();
            while (true)
            {
                int count;
                try
                {
                    count = await stream.ReadAsync(buffer);
                }
                catch (Exception)
                {
                    count = 0;
                }
                if (count == 0)
                {
                    lock (_locker) { _clients.Remove(stream); }
                    Log("disconnected");
                    return;
                }
                Log("RX " + Convert.ToHexString(buffer, 0, count));
                pending.AddRange(buffer.Take(count));
                if (_bgate) parseBgate(pending); else parseDirect(pending);
                lock (_locker) { _received.Write(buffer, 0, count); }
            }
        }

        private void parseDirect(List<byte> pending)
        {
            while (pending.Count > 0)
            {
                if (pending.Count >= 8 && pending[0] == 0x08 && pending[1] == 0x7E && pending[2] == 0x64)
                {
                    int length = BitConverter.ToInt32(pending.GetRange(4, 4).ToArray());
                    if (pending.Count < 8 + length) return;
                    deviceCommand(pending[3], pending.GetRange(8, length).ToArray());
                    pending.RemoveRange(0, 8 + length);
                }
                else if (pending.Count >= 5 && pending[0] == 0x08 && pending[1] == 0x7E && pending[2] == 0x52)
                {
                    pending.RemoveRange(0, 5);
                }
                else if (pending.Count < 8 && pending[0] == 0x08)
                {
                    return;
                }
                else
                {
                    pending.RemoveAt(0);
                }
            }
        }

        private void parseBgate(List<byte> pending)
        {
            while (pending.Count >= 6 && pending[0] == 'B' && pending[1] == 'X' && pending[2] == 'L')
            {
                int length = pending[4] * 256 + pending[5];
                if (pending.Count < 6 + length) return;
                int id = pending[3];
                byte[] payload = pending.GetRange(6, length).ToArray();
                pending.RemoveRange(0, 6 + length);
                if (id == 0xFF)
                {
                    if (payload.Length > 0 && payload[0] == 0x01) send(deviceList());
                }
                else if (id != 0x00)
                {
                    deviceCommand(id, payload);
                }
            }
            if (pending.Count >= 3 && !(pending[0] == 'B' && pending[1] == 'X' && pending[2] == 'L'))
            {
                pending.Clear();
            }
        }

        /// <summary>
        /// The printer's answers: GS I queries (terminated by NUL), GS a (automatic status back).
        /// </summary>
        private void deviceCommand(int deviceId, byte[] payload)
        {
            for (int i = 0; i + 2 < payload.Length; i++)
            {
                if (payload[i] != 0x1D) continue;
                byte command = payload[i + 1], n = payload[i + 2];
                if (command == 0x49)
                {
                    string answer = n switch { 0x43 => _model, 0x41 => FirmwareVersion, 0x45 => CodePageName, _ => null };
                    if (answer != null) sendPrinter(deviceId, concat(Encoding.ASCII.GetBytes(answer), new byte[] { 0x00 }));
                    if (n == 0x62) sendPrinter(deviceId, new byte[] { 0x37, 0x45, BatteryLevel, 0x00 });
                }
                else if (command == 0x61)
                {
                    // Any nonzero n turns automatic status on here, and the bits are not read; in
                    // ESC/POS the bits of n pick which status changes the printer reports.
                    _asbEnabled = n != 0;
                    if (_asbEnabled) sendPrinter(deviceId, _status);
                }
            }
        }

        private void sendPrinter(int deviceId, byte[] data)
        {
            send(_bgate ? bgateFrame(deviceId, data) : data);
        }

        private byte[] deviceList()
        {
            byte[] ids;
            lock (_locker) { ids = _ids.Select(x => (byte)x).ToArray(); }
            return _bgate ? bgateFrame(0xFF, ids) : concat(new byte[] { 0x08, 0x7E, 0x50, 0x00, (byte)ids.Length }, ids);
        }

        private static byte[] bgateFrame(int deviceId, byte[] data)
        {
            return concat(new byte[] { (byte)'B', (byte)'X', (byte)'L', (byte)deviceId, (byte)(data.Length / 256), (byte)(data.Length % 256) }, data);
        }

        private void send(byte[] data)
        {
            List<NetworkStream> clients;
            lock (_locker) { clients = _clients.ToList(); }
            foreach (var client in clients)
            {
                try
                {
                    client.Write(data);
                    Log("TX " + Convert.ToHexString(data));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Answers "MPOSFIND" + kind with an Ethernet (kind 1) or WiFi (kind 2, the model as system name) record of this device.
        /// </summary>
        private async Task discoveryLoop()
        {
            while (true)
            {
                UdpReceiveResult request;
                try
                {
                    request = await _discovery.ReceiveAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Log("DISCOVERY " + Convert.ToHexString(request.Buffer));
                if (request.Buffer.Length < 9 || Encoding.ASCII.GetString(request.Buffer, 0, 8) != "MPOSFIND") continue;

                byte[] address = concat(_mac, IPAddress.Loopback.GetAddressBytes(), new byte[] { 255, 0, 0, 0 }, new byte[] { 127, 0, 0, 1 },
                    new byte[] { (byte)(Port / 256), (byte)(Port % 256), 0x09, 0x02, 0x01, 0x00, 0x00, 0x3C });
                byte[] record = request.Buffer[8] == 0x01
                    ? concat(Encoding.ASCII.GetBytes("BXLE"), address, new byte[] { 0x00 })
                    : concat(Encoding.ASCII.GetBytes("BXLWIFI").Concat(new byte[11]).ToArray(), address, new byte[] { 0x00, 0x80, 0x00 }, Encoding.ASCII.GetBytes(_model.PadRight(64, '\0')));
                await _discovery.SendAsync(record, record.Length, request.RemoteEndPoint);
            }
        }

        private static byte[] concat(params byte[][] arrays)
        {
            return arrays.SelectMany(x => x).ToArray();
        }
    }
}
