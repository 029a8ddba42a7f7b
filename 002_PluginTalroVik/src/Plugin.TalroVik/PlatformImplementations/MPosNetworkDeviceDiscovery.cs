using System;
using System.Net.Sockets;
using Microsoft.UI.Xaml;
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
        public byte[] I_activeTime { get; set; }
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
            I_activeTime = new byte[2];

            int cnt = 4;

            Buffer.BlockCopy(data, cnt, MacAddr, 0, 6); cnt += 6;
            Buffer.BlockCopy(data, cnt, Ip, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Subnet, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Gateway, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Port, 0, 2); cnt += 2;

            Baudrate = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, FwVer, 0, 2); cnt += 2;

            Dhcp = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, I_activeTime, 0, 2); cnt += 2;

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
        public byte[] I_activeTime { get; set; }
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
            I_activeTime = new byte[2];
            Mask = new byte[2];
            SystemName = new byte[64];

            int cnt = 18;

            Buffer.BlockCopy(data, cnt, MacAddr, 0, 6); cnt += 6;
            Buffer.BlockCopy(data, cnt, Ip, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Subnet, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Gateway, 0, 4); cnt += 4;
            Buffer.BlockCopy(data, cnt, Port, 0, 2); cnt += 2;

            Baudrate = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, FwVer, 0, 2); cnt += 2;

            Dhcp = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, I_activeTime, 0, 2); cnt += 2;

            Http = data[cnt]; cnt++;

            Buffer.BlockCopy(data, cnt, Mask, 0, 2); cnt += 2;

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
}
