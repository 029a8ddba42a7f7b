/*
 * Finds printers on the local network over UDP. startDiscover sends one request and collects
 * replies until a timeout. addDevice turns each reply into an MposConnectionInformation in the
 * static networkDeviceCollection. A reply is parsed by MPosEthernetInfo or MPosWifiInfo, chosen by
 * the interface type given to the constructor. Both read fixed byte offsets and leave every field
 * null when the reply is too short, which addDevice uses to drop the reply. The collection is
 * static and cleared at the start of each discovery, so readers see only the latest run.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Text;
using System.Net.Sockets;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// ethernet infomation class
    /// </summary>
    class MPosEthernetInfo
    {
        /// <summary>
        /// MAC Address
        /// </summary>
        public byte[] MacAddr { get; set; }
        /// <summary>
        /// IP Address
        /// </summary>
        public byte[] Ip { get; set; }
        /// <summary>
        /// Default subnet mask
        /// </summary>
        public byte[] Subnet { get; set; }
        /// <summary>
        /// Default gateway
        /// </summary>
        public byte[] Gateway { get; set; }
        /// <summary>
        /// TCP port number
        /// </summary>
        public byte[] Port { get; set; }
        /// <summary>
        /// RS485 baudrate value
        /// </summary>
        public byte Baudrate { get; set; }
        /// <summary>
        /// Firmware version
        /// </summary>
        public byte[] FwVer { get; set; }
        /// <summary>
        /// DHCP (for printer)
        /// </summary>
        public byte Dhcp { get; set; }
        /// <summary>
        /// Inactivity Time 
        /// </summary>
        public byte[] InactivityTime { get; set; }
        /// <summary>
        /// Http
        /// </summary>
        public byte Http { get; set; }

        /// <summary>
        /// MPosEthernetInfo
        /// </summary>
        /// <param name="data"></param>
        public MPosEthernetInfo(byte[] data)
        {
            // A reply needs at least 30 bytes to reach the end of InactivityTime (offsets 0 to
            // 29). Shorter or null data leaves every array property null.
            if ((data == null) || (data.Length < 30))
            {
                return;
            }

            MacAddr = new byte[6];
            Ip = new byte[4];
            Subnet = new byte[4];
            Gateway = new byte[4];
            Port = new byte[2];
            FwVer = new byte[2];
            InactivityTime = new byte[2];

            // The first 4 bytes are skipped. The fields then follow back to back: MAC at 4–9, IP
            // 10–13, subnet 14–17, gateway 18–21, port 22–23, baud rate 24, firmware 25–26, DHCP
            // 27 and inactivity time 28–29.
            int cnt = 4;

            Buffer.BlockCopy(data, cnt, MacAddr, 0, 6); cnt += 6;
            Buffer.BlockCopy(data, cnt, Ip, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Subnet, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Gateway, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Port, 0, 2); cnt += 2;

            Baudrate = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, FwVer, 0, 2); cnt += 2;

            Dhcp = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, InactivityTime, 0, 2); cnt += 2;

            // Http sits at offset 30, so it is read only when the reply is longer than the 30-byte
            // minimum; otherwise it stays 0.
            if (data.Length > 30)
            {
                Http = data[cnt];
            }

        }
    }

    /// <summary>
    /// WiFi Information class
    /// </summary>
    class MPosWifiInfo
    {
        /// <summary>
        /// MAC Address
        /// </summary>
        public byte[] MacAddr { get; set; }
        /// <summary>
        /// IP Address
        /// </summary>
        public byte[] Ip { get; set; }
        /// <summary>
        /// Default subnet mask
        /// </summary>
        public byte[] Subnet { get; set; }
        /// <summary>
        /// Default gateway
        /// </summary>
        public byte[] Gateway { get; set; }
        /// <summary>
        /// TCP port number
        /// </summary>
        public byte[] Port { get; set; }
        /// <summary>
        /// RS485 baudrate value
        /// </summary>
        public byte Baudrate { get; set; }
        /// <summary>
        /// Firmware version
        /// </summary>
        public byte[] FwVer { get; set; }
        /// <summary>
        /// DHCP (for printer)
        /// </summary>
        public byte Dhcp { get; set; }
        /// <summary>
        /// Inactivity Time 
        /// </summary>
        public byte[] InactivityTime { get; set; }
        /// <summary>
        /// Http
        /// </summary>
        public byte Http { get; set; }
        /// <summary>
        /// Mask
        /// </summary>
        public byte[] Mask { get; set; }
        /// <summary>
        /// SystemName
        /// </summary>
        public byte[] SystemName { get; set; }

        /// <summary>
        /// MPosWifiInfo
        /// </summary>
        /// <param name="data"></param>
        public MPosWifiInfo(byte[] data)
        {
            // 47 bytes is the minimum that reaches the end of Mask (offset 46). Shorter or null
            // data leaves every property null.
            if ((data == null) || (data.Length < 47))
            {
                return;
            }

            MacAddr = new byte[6];
            Ip = new byte[4];
            Subnet = new byte[4];
            Gateway = new byte[4];
            Port = new byte[2];
            FwVer = new byte[2];
            InactivityTime = new byte[2];
            Mask = new byte[2];
            SystemName = new byte[64];

            // The first 18 bytes are skipped. The Ethernet layout follows, shifted by 14 (MAC
            // 18–23 through inactivity time 42–43), then Http at 44 and Mask at 45–46, which
            // leaves cnt at 47.
            int cnt = 18;

            Buffer.BlockCopy(data, cnt, MacAddr, 0, 6); cnt += 6;
            Buffer.BlockCopy(data, cnt, Ip, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Subnet, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Gateway, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Port, 0, 2); cnt += 2;

            Baudrate = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, FwVer, 0, 2); cnt += 2;

            Dhcp = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, InactivityTime, 0, 2); cnt += 2;

            Http = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, Mask, 0, 2); cnt += 2;

            // The system name occupies offsets 47 to 110. It is copied only when the high bit of
            // Mask's first byte is set and the reply holds at least 111 bytes. Otherwise
            // SystemName is null and addDevice names the device by its IP address.
            if (((Mask[0] & 0x80) != 0) && (data.Length >= 111))
            {
                Buffer.BlockCopy(data, cnt, SystemName, 0, 64);
            }
            else
            {
                SystemName = null;
            }
        }
    }
    /// <summary>
    /// Network device discovery: a request sent by UDP to the discovery address (setting
    /// TALROVIK_DISCOVERY_ADDRESS, broadcast by default) and port (TALROVIK_DISCOVERY_PORT), then every
    /// reply until the timeout, read as an Ethernet record (TYPE_ETHERNET) or a WiFi record (IF_TYPE_TCPIP).
    /// </summary>
    class MPosNetworkDeviceDiscovery
    {
        /// <summary>
        /// This collection is shared by all instances. It is cleared at the start of every
        /// startDiscover and read directly by MposLookupImplementation once discovery returns.
        /// </summary>
        public static ObservableCollection<MposConnectionInformation> networkDeviceCollection { get; } = new ObservableCollection<MposConnectionInformation>();

        private readonly MPosInterfaceType _InterfaceType;
        private readonly int _Timeout;

        public MPosNetworkDeviceDiscovery(MPosInterfaceType interfaceType, int timeout)
        {
            _InterfaceType = interfaceType;
            // Timeout is in seconds; startDiscover multiplies it by 1000 for the cancellation
            // token.
            _Timeout = timeout;
        }

        /// <summary>
        /// The request: "MPOSFIND" and the record kind (0x01 Ethernet, 0x02 WiFi).
        /// </summary>
        public async Task startDiscover()
        {
            networkDeviceCollection.Clear();

            string address = Environment.GetEnvironmentVariable("TALROVIK_DISCOVERY_ADDRESS") ?? IPAddress.Broadcast.ToString();
            // int.Parse throws on a non-numeric TALROVIK_DISCOVERY_PORT value, and that exception
            // propagates to the caller.
            int port = int.Parse(Environment.GetEnvironmentVariable("TALROVIK_DISCOVERY_PORT") ?? "9000");
            byte[] request = MPosByteArrayHelper.concat(new byte[][] { Encoding.ASCII.GetBytes("MPOSFIND"), new byte[] { (byte)(_InterfaceType == MPosInterfaceType.TYPE_ETHERNET ? 0x01 : 0x02) } });

            // EnableBroadcast allows the default broadcast address. The token's timer starts when
            // the source is created, so the time spent sending counts against the timeout.
            using (var udp = new UdpClient(AddressFamily.InterNetwork) { EnableBroadcast = true })
            using (var cts = new CancellationTokenSource(_Timeout * 1000))
            {
                await udp.SendAsync(request, request.Length, address, port);
                try
                {
                    // The loop ends only by exception. Cancellation at the timeout is the normal
                    // exit and is swallowed. A socket error is logged and ends discovery with
                    // whatever devices were already added.
                    while (true)
                    {
                        var reply = await udp.ReceiveAsync(cts.Token);
                        addDevice(reply.Buffer);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (SocketException ex)
                {
                    MPosDebug.WriteLine("MPosNetworkDeviceDiscovery startDiscover : ex = " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Parses one reply with the record type that matches _InterfaceType. It adds a device
        /// unless the reply was too short or its MAC is already listed.
        /// </summary>
        private void addDevice(byte[] data)
        {
            byte[] mac, ip, port, systemName = null;
            if (_InterfaceType == MPosInterfaceType.TYPE_ETHERNET)
            {
                var info = new MPosEthernetInfo(data);
                (mac, ip, port) = (info.MacAddr, info.Ip, info.Port);
            }
            else
            {
                var info = new MPosWifiInfo(data);
                (mac, ip, port, systemName) = (info.MacAddr, info.Ip, info.Port, info.SystemName);
            }
            // A null MAC means the record constructor rejected a short or null reply, in which
            // case ip and port are null too.
            if (mac == null)
            {
                return;
            }

            // For example, MAC bytes 00 1A 2B 3C 4D 5E become "00:1A:2B:3C:4D:5E". Duplicate
            // replies are detected by comparing this string.
            string macAddress = BitConverter.ToString(mac).Replace("-", ":");
            if (networkDeviceCollection.Any(x => x.MacAddress == macAddress))
            {
                return;
            }

            string ipAddress = new IPAddress(ip).ToString();
            // The port is big-endian: bytes 0x23 and 0x8C give 35 * 256 + 140 = 9100. The name is
            // the system name with trailing NUL padding removed.
            networkDeviceCollection.Add(new MposConnectionInformation
            {
                IntefaceType = _InterfaceType,
                Name = systemName != null ? Encoding.ASCII.GetString(systemName).TrimEnd('\0') : ipAddress,
                MacAddress = macAddress,
                IpAddress = ipAddress,
                PortNumber = (port[0] * 256 + port[1]).ToString(),
            });
        }
    }
}
