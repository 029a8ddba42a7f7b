using DeviceStandIn;
using Xunit;

namespace Plugin.TalroVik.Tests
{
    /// <summary>
    /// The device stand-in on 127.0.0.1, and what it received, split into frames.
    /// </summary>
    internal static class Peer
    {
        public static Devices Start(bool bgate = false, string model = "SRP-350III", params int[] ids)
        {
            var devices = new Devices(0, bgate, ids.Length > 0 ? ids : new[] { 10, 40, 110 }, model);
            devices.Start();
            return devices;
        }

        public static string Address(this Devices devices) => "127.0.0.1:" + devices.Port;

        /// <summary>
        /// A loopback address where nothing listens.
        /// </summary>
        public static string DeadAddress()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "127.0.0.1:" + port;
        }

        public static async Task Until(Func<bool> condition, int timeoutMs = 5000)
        {
            var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition() && DateTime.Now < deadline)
            {
                await Task.Delay(20);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Direct frames 08 7E 64 id len32le payload: (id, payload) in order.
        /// </summary>
        public static List<(int Id, byte[] Payload)> DirectFrames(byte[] received)
        {
            var frames = new List<(int, byte[])>();
            for (int i = 0; i + 8 <= received.Length;)
            {
                if (received[i] == 0x08 && received[i + 1] == 0x7E && received[i + 2] == 0x64)
                {
                    int length = BitConverter.ToInt32(received, i + 4);
                    frames.Add((received[i + 3], received.Skip(i + 8).Take(length).ToArray()));
                    i += 8 + length;
                }
                else
                {
                    i++;
                }
            }
            return frames;
        }

        /// <summary>
        /// B-gate frames 'B' 'X' 'L' id lenHi lenLo payload: (id, payload) in order.
        /// </summary>
        public static List<(int Id, byte[] Payload)> BgateFrames(byte[] received)
        {
            var frames = new List<(int, byte[])>();
            for (int i = 0; i + 6 <= received.Length;)
            {
                int length = received[i + 4] * 256 + received[i + 5];
                frames.Add((received[i + 3], received.Skip(i + 6).Take(length).ToArray()));
                i += 6 + length;
            }
            return frames;
        }

        /// <summary>
        /// The payload bytes sent to one device, in order.
        /// </summary>
        public static byte[] To(this Devices devices, int deviceId, bool bgate = false)
        {
            return (bgate ? BgateFrames(devices.Received) : DirectFrames(devices.Received)).Where(x => x.Id == deviceId).SelectMany(x => x.Payload).ToArray();
        }
    }
}
