/*
 * Implements MposLookup as a process-wide singleton that discovers printers and hands back lists
 * of them. Callers first run refreshDevicesList for one interface type, which validates the type,
 * dispatches to a Bluetooth or network refresh and returns a status code. They then call
 * getDeviceList with the same type to fetch the results. Bluetooth results live in this instance's
 * _pairedDeviceCollection, built from the paired devices reported by MposRfcommDeviceWatcher.
 * Ethernet and WiFi results live in the static collection of MPosNetworkDeviceDiscovery, which
 * holds only the latest network search of either kind. The getters return these live collections,
 * or null when nothing matches.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Networking;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// MposLookupImplementation
    /// </summary>
    public sealed class MposLookupImplementation: MposLookup
    {
        /// <summary>
        /// Created on the first access to Instance, under a lock on syncRoot, so concurrent callers
        /// share one object.
        /// </summary>
        private static MposLookupImplementation instance;
        private static object syncRoot = new Object();
        /// <summary>
        /// Holds the Bluetooth results. Each refresh that gets a device list clears and refills it
        /// in place, so a collection returned earlier by getBluetoothDevicesList changes along with
        /// it.
        /// </summary>
        ObservableCollection<MposConnectionInformation> _pairedDeviceCollection = new ObservableCollection<MposConnectionInformation>();
        ObservableCollection<MposConnectionInformation> _networkDeviceCollection = new ObservableCollection<MposConnectionInformation>();

        /// <summary>
        /// MposLookupImplementation
        /// </summary>
        MposLookupImplementation()
        {

        }

        /// <summary>
        /// Instance
        /// </summary>
        public static MposLookupImplementation Instance
        {
            get
            {
                lock(syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new MposLookupImplementation();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// requestPairing
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="pinCode"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<int> requestPairing(string printerName, string pinCode, int timeout = 5)
        {
            return MPosResult.MPOS_FAIL;
        }

        /// <summary>
        /// refreshBluetoothDevicesList
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private async Task<int> refreshBluetoothDevicesList(int timeout = 3)
        {
            ObservableCollection<MPosRfcommDevice> resultCollection = null;

            MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList : START");

            // Waits until the watcher's enumeration of paired devices ends. A null result returns
            // 0 and leaves the previous list untouched, because the Clear below is never reached.
            resultCollection = await MposRfcommDeviceWatcher.getRfcommDeviceCollection();

            if (resultCollection == null)
            {
                MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList : resultCollection is null");
                MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList : END");
                return 0;
            }

            _pairedDeviceCollection.Clear();

            foreach (MPosRfcommDevice rfcommInfoDisp in resultCollection)
            {
                try
                {
                    if (rfcommInfoDisp == null)
                    {
                        continue;
                    }

                    // An entry without an Id cannot be resolved to a BluetoothDevice, so it is
                    // skipped.
                    if (rfcommInfoDisp.Id.Length <= 0)
                    {
                        continue;
                    }

                    MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList: rfcommInfoDisp.Id = " + rfcommInfoDisp.Id);

                    using BluetoothDevice device = await BluetoothDevice.FromIdAsync(rfcommInfoDisp.Id);

                    // A device that is null or has no HostName is skipped. The device is disposed
                    // when each iteration's try block ends.
                    if (device == null)
                    {
                        continue;
                    }

                    if (device.HostName == null)
                    {
                        continue;
                    }

                    MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList: HostName = " + device.HostName);
                    string macAddress = device.HostName.ToString();

                    // When the host name text contains both parentheses, its first and last
                    // characters are dropped, so "(00:11:22:33:44:55)" becomes
                    // "00:11:22:33:44:55". This string is the key that keeps a device from being
                    // listed twice.
                    if ((macAddress.Contains("(")) && (macAddress.Contains(")")))
                    {
                        macAddress = macAddress.Substring(1, macAddress.Length - 2);
                    }

                    // The add runs on a thread-pool thread but is awaited before the next device,
                    // so additions still happen one at a time.
                    await Task.Run(() =>
                    {
                        if (!_pairedDeviceCollection.Any(o => o.MacAddress.Equals(macAddress)))
                        {
                            _pairedDeviceCollection.Add(new MposConnectionInformation
                            {
                                IntefaceType = MPosInterfaceType.IF_TYPE_BLUETOOTH,
                                Name = device.Name,
                                BluetoohDeviceId = device.DeviceId,
                                MacAddress = macAddress
                            });
                        }
                    }
                   );

                    MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList: HostName = " + device.HostName
                                        + ", Name = " + device.Name);
                    MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList: BluetoothAddress = " + device.BluetoothAddress.ToString()
                                        + ", ClassOfDevice = " + device.ClassOfDevice);
                    MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList: ConnectionStatus = " + device.ConnectionStatus
                                        + ", DeviceId = " + device.DeviceId);
                }
                catch (Exception ex)
                {
                    // A failure on one device is logged and skips only that device; the remaining
                    // devices are still processed.
                    MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList : ex = " + ex.Message);
                    continue;
                }
            }

            MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList : Count = " + _pairedDeviceCollection.Count);
            MPosDebug.WriteLine("MposLookupImplementation refreshBluetoothDevicesList : END");

            // Returns a device count rather than a status; refreshDevicesList maps it to one.
            return _pairedDeviceCollection.Count;
        }

        /// <summary>
        /// refreshWifiDevicesList
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private async Task<int> refreshWifiDevicesList(int timeout = 2)
        {
            MPosDebug.WriteLine("MposLookupImplementation refreshWifiDevicesList : START");

            _networkDeviceCollection.Clear();

            MPosNetworkDeviceDiscovery networkDeviceDiscovery = new MPosNetworkDeviceDiscovery(MPosInterfaceType.IF_TYPE_TCPIP, timeout);
            await networkDeviceDiscovery.startDiscover();

            MPosDebug.WriteLine("MposLookupImplementation refreshWifiDevicesList : Count = "
                                + MPosNetworkDeviceDiscovery.networkDeviceCollection.Count);
            MPosDebug.WriteLine("MposLookupImplementation refreshWifiDevicesList : END");

            return MPosNetworkDeviceDiscovery.networkDeviceCollection.Count;
        }

        /// <summary>
        /// refreshEthernetDevicesList
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private async Task<int> refreshEthernetDevicesList(int timeout = 2)
        {
            MPosDebug.WriteLine("MposLookupImplementation refreshEthernetDevicesList : START");

            _networkDeviceCollection.Clear();

            MPosNetworkDeviceDiscovery networkDeviceDiscovery = new MPosNetworkDeviceDiscovery(MPosInterfaceType.TYPE_ETHERNET, timeout);
            await networkDeviceDiscovery.startDiscover();

            MPosDebug.WriteLine("MposLookupImplementation refreshEthernetDevicesList : Count = "
                                + MPosNetworkDeviceDiscovery.networkDeviceCollection.Count);
            MPosDebug.WriteLine("MposLookupImplementation refreshEthernetDevicesList : END");

            return MPosNetworkDeviceDiscovery.networkDeviceCollection.Count;
        }

        /// <summary>
        /// refreshDevicesList
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<int> refreshDevicesList(int interfaceType, int timeout = 3)
        {
            int countRefresh = 0;

            MPosDebug.WriteLine("MposLookupImplementation refreshDevicesList : START");

            // interfaceType must equal one of the MPosInterfaceType values. Any other number
            // returns 1001 without touching either collection.
            if (!Enum.GetValues(typeof(MPosInterfaceType)).Cast<int>().Any(x => (x == interfaceType)))
            {
                MPosDebug.WriteLine("MposLookupImplementation refreshDevicesList : END");
                return 1001;
            }

            // A negative timeout is raised to 0; for a network search that cancels the receive
            // loop at once.
            if (timeout < 0)
            {
                timeout = 0;
            }

            try
            {
                // A valid enum value without a case here leaves countRefresh at 0 and so yields
                // 5000.
                switch ((MPosInterfaceType)interfaceType)
                {
                    case MPosInterfaceType.IF_TYPE_BLUETOOTH:
                        countRefresh = await refreshBluetoothDevicesList(timeout);
                        break;
                    case MPosInterfaceType.TYPE_ETHERNET:
                        countRefresh = await refreshEthernetDevicesList(timeout);
                        break;
                    case MPosInterfaceType.IF_TYPE_TCPIP:
                        countRefresh = await refreshWifiDevicesList(timeout);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception from any refresh, such as an unparsable discovery port, is logged
                // and counts as finding nothing.
                MPosDebug.WriteLine("MposLookupImplementation refreshDevicesList : ex = " + ex.Message);
            }

            MPosDebug.WriteLine("MposLookupImplementation refreshDevicesList : count = " + countRefresh);
            MPosDebug.WriteLine("MposLookupImplementation refreshDevicesList : END");

            // Maps the count to a status: 0 when at least one device was found, and 5000 when none
            // were, including after an exception.
            if (countRefresh > 0)
            {
                return 0;
            }
            else
            {
                return 5000;
            }
        }

        /// <summary>
        /// getBluetoothDevicesList
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<MposConnectionInformation> getBluetoothDevicesList()
        {
            MPosDebug.WriteLine("MposLookupImplementation getBluetoothDevicesList : START");
            MPosDebug.WriteLine("MposLookupImplementation getBluetoothDevicesList : Count = " + _pairedDeviceCollection.Count);
            MPosDebug.WriteLine("MposLookupImplementation getBluetoothDevicesList : END");

            // An empty list is reported as null rather than as an empty collection.
            if (_pairedDeviceCollection.Count > 0)
            {
                return _pairedDeviceCollection;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// getEthernetDeviceList
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<MposConnectionInformation> getEthernetDeviceList()
        {
            MPosDebug.WriteLine("MposLookupImplementation getEthernetDeviceList : START");
            MPosDebug.WriteLine("MposLookupImplementation getEthernetDeviceList : Count = " + MPosNetworkDeviceDiscovery.networkDeviceCollection.Count);
            MPosDebug.WriteLine("MposLookupImplementation getEthernetDeviceList : END");

            // Ethernet and WiFi searches share this collection. addDevice stamps every entry of
            // one run with that run's interface type, so the first entry shows which search filled
            // it last. A list from the other kind of search is reported as null.
            if (MPosNetworkDeviceDiscovery.networkDeviceCollection.Count <= 0)
            {
                return null;
            }
            else if (MPosNetworkDeviceDiscovery.networkDeviceCollection[0].IntefaceType != MPosInterfaceType.TYPE_ETHERNET)
            {
                return null;
            }

            return MPosNetworkDeviceDiscovery.networkDeviceCollection;
        }

        /// <summary>
        /// getWifiDevicesList
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<MposConnectionInformation> getWifiDevicesList()
        {
            MPosDebug.WriteLine("MposLookupImplementation getWifiDevicesList : START");
            MPosDebug.WriteLine("MposLookupImplementation getWifiDevicesList : Count = " + MPosNetworkDeviceDiscovery.networkDeviceCollection.Count);
            MPosDebug.WriteLine("MposLookupImplementation getWifiDevicesList : END");

            // This is the same shared-collection check as in getEthernetDeviceList, here requiring
            // IF_TYPE_TCPIP entries.
            if (MPosNetworkDeviceDiscovery.networkDeviceCollection.Count <= 0)
            {
                return null;
            }
            else if (MPosNetworkDeviceDiscovery.networkDeviceCollection[0].IntefaceType != MPosInterfaceType.IF_TYPE_TCPIP)
            {
                return null;
            }

            return MPosNetworkDeviceDiscovery.networkDeviceCollection;
        }

        /// <summary>
        /// getDeviceList
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <returns></returns>
        public ObservableCollection<MposConnectionInformation> getDeviceList(int interfaceType)
        {
            ObservableCollection<MposConnectionInformation> resultCollection = null;

            MPosDebug.WriteLine("MposLookupImplementation getDeviceList : START");

            // Numbers outside MPosInterfaceType yield null, as do empty or mismatched lists.
            if (!Enum.GetValues(typeof(MPosInterfaceType)).Cast<int>().Any(x => (x == interfaceType)))
            {
                MPosDebug.WriteLine("MposLookupImplementation getDeviceList : END");
                return null;
            }

            switch ((MPosInterfaceType)interfaceType)
            {
                case MPosInterfaceType.IF_TYPE_BLUETOOTH:
                    resultCollection = getBluetoothDevicesList();
                    break;
                case MPosInterfaceType.TYPE_ETHERNET:
                    resultCollection = getEthernetDeviceList();
                    break;
                case MPosInterfaceType.IF_TYPE_TCPIP:
                    resultCollection = getWifiDevicesList();
                    break;
                default:
                    break;
            }

            MPosDebug.WriteLine("MposLookupImplementation getDeviceList : END");

            // Only reads what the last refreshDevicesList call stored; it starts no discovery
            // itself.
            return resultCollection;
        }
    }
}
