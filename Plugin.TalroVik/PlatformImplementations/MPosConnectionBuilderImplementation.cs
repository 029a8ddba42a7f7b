using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// Gives the connection for an address. Controllers that name the same address share one connection,
    /// so that the devices behind one B-gateway share its socket; AddDevice / RemoveDevice count the devices
    /// open through the gateway, and the socket closes when none is left.
    /// </summary>
    internal static class MPosConnectionBuilderImplementation
    {
        private static readonly object _Locker = new object();
        private static readonly Dictionary<string, IMPosConnection> _Connections = new Dictionary<string, IMPosConnection>();
        private static readonly List<int> _OpenDeviceIds = new List<int>();

        /// <summary>
        /// Returns null for a null or empty connection string. The key joins interface type,
        /// connection string and command mode, so the same address in another mode gets its own
        /// connection. The lock keeps the lookup and the insert together, so two callers never
        /// create two connections for one key.
        /// </summary>
        public static IMPosConnection Build(MPosInterfaceType interfaceType, string connectionString, int commandMode)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return null;
            }

            lock (_Locker)
            {
                string key = interfaceType + "|" + connectionString + "|" + commandMode;
                if (!_Connections.TryGetValue(key, out IMPosConnection connection))
                {
                    connection = new MPosConnectionImplementation(interfaceType, connectionString, commandMode);
                    _Connections[key] = connection;
                }
                return connection;
            }
        }

        public static void AddDevice(int deviceId)
        {
            lock (_Locker)
            {
                // A list, not a set: an id added twice counts twice, and each RemoveDevice drops
                // only one occurrence. Removing an id that is not present changes nothing.
                _OpenDeviceIds.Add(deviceId);
            }
        }

        public static void RemoveDevice(int deviceId)
        {
            lock (_Locker)
            {
                _OpenDeviceIds.Remove(deviceId);
            }
        }

        public static int GetDeviceCount()
        {
            lock (_Locker)
            {
                // Counts ids across every connection in the process, not per gateway.
                return _OpenDeviceIds.Count;
            }
        }
    }

    /// <summary>
    /// Commands to the B-gateway. Every frame is 'B' 'X' 'L' deviceId lenHi lenLo payload, the framing
    /// that MPosBgateDataParser reads; channel 0x00 carries gateway commands, 0xFF plug-and-play.
    /// </summary>
    internal static class MPosBgateCmdBuilder
    {
        /// <summary>
        /// The length goes high byte first; 300 bytes give 0x01 0x2C. Only the low byte of deviceId
        /// is sent, and a payload over 65535 bytes does not fit the two length bytes.
        /// </summary>
        public static byte[] addMPosHeaderData(uint deviceId, byte[] data)
        {
            return MPosByteArrayHelper.concat(new byte[][] {
                new byte[] { (byte)'B', (byte)'X', (byte)'L', (byte)deviceId, (byte)(data.Length / 256), (byte)(data.Length % 256) },
                data
            });
        }

        public static byte[] getPnpEnableDisableCmd(bool enable)
        {
            return addMPosHeaderData((uint)BgateDeviceId.PNP_COMMAND, new byte[] { (byte)(enable ? 0x01 : 0x00) });
        }

        public static byte[] getPageStartEndCmd(uint deviceId, BgateMultiConnectionPage page)
        {
            // Payload is the page marker then the device id, so the whole frame is 8 bytes. Two of
            // these frames make 16 of the 22 header bytes that writeSocketAsync subtracts.
            return addMPosHeaderData((uint)BgateDeviceId.COMMAND, new byte[] { (byte)page, (byte)deviceId });
        }

        public static byte[] getReadModeCmd(uint deviceId, BgateDeviceReadMode readMode)
        {
            return addMPosHeaderData((uint)BgateDeviceId.COMMAND, new byte[] { 0x08, 0x7E, 0x52, (byte)deviceId, (byte)readMode });
        }
    }

    internal static class DebugHelper
    {
        public static string GetId(object instance)
        {
            // RuntimeHelpers.GetHashCode ignores any GetHashCode override, so the id follows the
            // instance, not its value.
            return instance.GetType().Name + "#" + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(instance).ToString("X8");
        }
    }

    /// <summary>
    /// A paired Bluetooth device that the device watcher found.
    /// </summary>
    internal class MPosRfcommDevice
    {
        public MPosRfcommDevice(Windows.Devices.Enumeration.DeviceInformation deviceInformation)
        {
            DeviceInformation = deviceInformation;
        }

        public Windows.Devices.Enumeration.DeviceInformation DeviceInformation { get; }
        public string Id => DeviceInformation.Id;
        public string Name => DeviceInformation.Name;
    }
}
