// Stand-in for Windows.Devices.Bluetooth, .Bluetooth.Rfcomm and .Enumeration (Windows Runtime).
// This machine has no Bluetooth radio: the paired devices are the ones that the setting
// TALROVIK_BLUETOOTH_PAIRED names, as "name|AA:BB:CC:DD:EE:FF|host:port" entries separated by ';',
// and the RFCOMM serial port service of each is carried over TCP to host:port.
using Windows.Foundation;
using Windows.Networking;

namespace Windows.Devices.Enumeration
{
    public enum DeviceInformationKind
    {
        AssociationEndpoint = 5,
    }

    public enum DeviceWatcherStatus
    {
        Created = 0,
        Started = 1,
        EnumerationCompleted = 2,
        Stopping = 3,
        Stopped = 4,
        Aborted = 5,
    }

    public enum DeviceAccessStatus
    {
        Unspecified = 0,
        Allowed = 1,
        DeniedByUser = 2,
        DeniedBySystem = 3,
    }

    public sealed class DeviceInformation
    {
        internal DeviceInformation(string id, string name, IReadOnlyDictionary<string, object> properties)
        {
            Id = id;
            Name = name;
            Properties = properties;
        }

        public string Id { get; }
        public string Name { get; }
        public IReadOnlyDictionary<string, object> Properties { get; }

        /// <summary>
        /// The filter, the extra properties and the kind are all ignored here, so the watcher lists
        /// every device in the setting, whereas Windows lists only the devices that match the AQS
        /// filter.
        /// </summary>
        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties, DeviceInformationKind kind)
        {
            return new DeviceWatcher();
        }

        public static IAsyncOperation<DeviceInformation> CreateFromIdAsync(string deviceId, IEnumerable<string> additionalProperties)
        {
            return new AsyncOperation<DeviceInformation>(token => Task.FromResult(Bluetooth.PairedDevices.Find(deviceId)?.Information));
        }
    }

    public sealed class DeviceInformationUpdate
    {
        public string Id { get; internal set; }
    }

    public sealed class DeviceAccessInformation
    {
        public DeviceAccessStatus CurrentStatus { get; private set; }

        public static DeviceAccessInformation CreateFromId(string deviceId)
        {
            // Access is always reported as Allowed in this stub, unlike Windows, which gives the
            // current user or system consent state.
            return new DeviceAccessInformation { CurrentStatus = DeviceAccessStatus.Allowed };
        }
    }

    /// <summary>
    /// Lists the paired devices when started, then reports the enumeration complete.
    /// </summary>
    public sealed class DeviceWatcher
    {
        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;
        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        public DeviceWatcherStatus Status { get; private set; } = DeviceWatcherStatus.Created;

        /// <summary>
        /// Added and EnumerationCompleted are raised on the calling thread before Start returns,
        /// and Removed is never raised, unlike Windows, which raises these events asynchronously
        /// after Start returns.
        /// </summary>
        public void Start()
        {
            Status = DeviceWatcherStatus.Started;
            foreach (var device in Bluetooth.PairedDevices.All())
            {
                Added?.Invoke(this, device.Information);
            }
            Status = DeviceWatcherStatus.EnumerationCompleted;
            EnumerationCompleted?.Invoke(this, null);
        }

        public void Stop()
        {
            Status = DeviceWatcherStatus.Stopped;
            Stopped?.Invoke(this, null);
        }
    }
}

namespace Windows.Devices.Bluetooth
{
    using Windows.Devices.Bluetooth.Rfcomm;
    using Windows.Devices.Enumeration;

    public enum BluetoothConnectionStatus
    {
        Disconnected = 0,
        Connected = 1,
    }

    public enum BluetoothCacheMode
    {
        Cached = 0,
        Uncached = 1,
    }

    public sealed class BluetoothDevice : IDisposable
    {
        internal BluetoothDevice(string name, string macAddress, string serviceHost, string servicePort)
        {
            Name = name;
            DeviceId = "Bluetooth#Bluetooth" + macAddress.ToLowerInvariant();
            HostName = new HostName("(" + macAddress.ToUpperInvariant() + ")");
            Information = new DeviceInformation(DeviceId, name, new Dictionary<string, object>
            {
                { "System.Devices.Aep.DeviceAddress", macAddress },
                { "System.Devices.Aep.IsConnected", false },
            });
            ServiceHost = serviceHost;
            ServicePort = servicePort;
        }

        public string Name { get; }
        public string DeviceId { get; }
        public HostName HostName { get; }
        public uint ClassOfDevice => 0;
        public ulong BluetoothAddress => Convert.ToUInt64(HostName.RawName.Trim('(', ')').Replace(":", ""), 16);
        /// <summary>
        /// This is always Disconnected in this stub, unlike Windows, which reports the device's
        /// current link state.
        /// </summary>
        public BluetoothConnectionStatus ConnectionStatus => BluetoothConnectionStatus.Disconnected;
        internal DeviceInformation Information { get; }
        internal string ServiceHost { get; }
        internal string ServicePort { get; }

        /// <summary>
        /// No radio handle is held here, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        public static string GetDeviceSelectorFromPairingState(bool pairingState)
        {
            return "System.Devices.Aep.ProtocolId:=\"{e0cbf06c-cd8b-4647-bb8a-263b43f0f974}\" AND System.Devices.Aep.IsPaired:=" + pairingState;
        }

        public static IAsyncOperation<BluetoothDevice> FromIdAsync(string deviceId)
        {
            return new AsyncOperation<BluetoothDevice>(token => Task.FromResult(PairedDevices.Find(deviceId)));
        }

        /// <summary>
        /// The cache mode is ignored, and the service's host is the TCP host from the setting
        /// rather than the device's Bluetooth address, as Windows would give.
        /// </summary>
        public IAsyncOperation<RfcommDeviceServicesResult> GetRfcommServicesForIdAsync(RfcommServiceId serviceId, BluetoothCacheMode cacheMode)
        {
            var services = new List<RfcommDeviceService>();
            if (serviceId == RfcommServiceId.SerialPort)
            {
                services.Add(new RfcommDeviceService(new HostName(ServiceHost), ServicePort));
            }
            return new AsyncOperation<RfcommDeviceServicesResult>(token => Task.FromResult(new RfcommDeviceServicesResult(services)));
        }
    }

    /// <summary>
    /// The paired devices that the setting names.
    /// </summary>
    internal static class PairedDevices
    {
        public static List<BluetoothDevice> All()
        {
            var devices = new List<BluetoothDevice>();
            var setting = Environment.GetEnvironmentVariable("TALROVIK_BLUETOOTH_PAIRED") ?? "";
            foreach (var entry in setting.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = entry.Split('|');
                var endpoint = parts.Length > 2 ? parts[2].Split(':') : new[] { "127.0.0.1", "9100" };
                devices.Add(new BluetoothDevice(parts[0], parts[1], endpoint[0], endpoint[1]));
            }
            return devices;
        }

        public static BluetoothDevice Find(string deviceId)
        {
            return All().FirstOrDefault(x => x.DeviceId == deviceId);
        }
    }
}

namespace Windows.Devices.Bluetooth.Rfcomm
{
    public sealed class RfcommServiceId
    {
        private readonly Guid _uuid;

        private RfcommServiceId(Guid uuid)
        {
            _uuid = uuid;
        }

        public static RfcommServiceId SerialPort { get; } = new RfcommServiceId(new Guid("00001101-0000-1000-8000-00805F9B34FB"));
    }

    public sealed class RfcommDeviceService
    {
        internal RfcommDeviceService(HostName connectionHostName, string connectionServiceName)
        {
            ConnectionHostName = connectionHostName;
            ConnectionServiceName = connectionServiceName;
        }

        public HostName ConnectionHostName { get; }
        public string ConnectionServiceName { get; }
    }

    public sealed class RfcommDeviceServicesResult
    {
        internal RfcommDeviceServicesResult(IReadOnlyList<RfcommDeviceService> services)
        {
            Services = services;
        }

        public IReadOnlyList<RfcommDeviceService> Services { get; }
    }
}
