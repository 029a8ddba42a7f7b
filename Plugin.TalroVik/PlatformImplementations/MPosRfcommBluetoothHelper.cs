/*
 * Looks up an RFCOMM device whose Windows device ID contains a given host name, then reports
 * whether it is connected, whether the user has denied access to it, or what its ID is. Each
 * static method fetches the device collection from MposRfcommDeviceWatcher on its own, copies it
 * to an array and takes the first entry whose ID contains the host name in all-lowercase or
 * all-uppercase form. The two boolean checks return true when the collection is null or nothing
 * matches.
 */
using Plugin.TalroVik.Abstractions;
using Microsoft.Maui.ApplicationModel;
using System.Collections.ObjectModel;
using Windows.Devices.Bluetooth.Rfcomm;

namespace Plugin.TalroVik.PlatformImplementations
{
    class MPosRfcommBluetoothHelper
    {
        /// <summary>
        /// Returns the device's "System.Devices.Aep.IsConnected" value for the first matching
        /// device, and true when there is no collection or no match.
        /// </summary>
        public static async Task<bool> checkRfcommConnection(string hostName)
         {
            MPosDebug.WriteLine("checkRfcommConnection : START");

            ObservableCollection<MPosRfcommDevice> resultCollection = null;
            resultCollection = await MposRfcommDeviceWatcher.getRfcommDeviceCollection();
            if (resultCollection == null)
            {
                MPosDebug.WriteLine("checkRfcommConnection : resultCollection is null");
                MPosDebug.WriteLine("checkRfcommConnection : END");
                return true;
            }

            // Querying a copy means the LINQ enumeration is not affected if the watcher's
            // observable collection changes meanwhile.
            var resultArray = resultCollection.ToArray<MPosRfcommDevice>(); //ReadOnly用
            // Only the fully lowercased and fully uppercased forms are tried: for "00:11:aA" the
            // filter looks for "00:11:aa" or "00:11:AA", so an ID containing only "00:11:aA" would
            // not match.
            var rfcommInfoDisp = resultArray.Where(c => c.DeviceInformation.Id.Contains(hostName.ToLower()) || c.DeviceInformation.Id.Contains(hostName.ToUpper())).FirstOrDefault();

            // Starting at true makes the no-match case report connected.
            bool isConnected = true;
            if (rfcommInfoDisp != null)
            {
                MPosDebug.WriteLine("checkRfcommConnection : rfcommInfoDisp.Id = " + rfcommInfoDisp.Id);
                // Only the IsConnected property is requested, so it is the one property looked up
                // in deviceInfo.Properties below.
                var deviceInfo = await Windows.Devices.Enumeration.DeviceInformation.CreateFromIdAsync(rfcommInfoDisp.Id, new List<string> { "System.Devices.Aep.IsConnected" });
                var pairingProperty = deviceInfo.Properties.FirstOrDefault(p => p.Key == "System.Devices.Aep.IsConnected");

                // The property value is unboxed directly to bool and becomes the method's result.
                isConnected = (bool)pairingProperty.Value;
            }
            MPosDebug.WriteLine("checkRfcommConnection : isConnected = " + isConnected);
            MPosDebug.WriteLine("checkRfcommConnection : END");
            return isConnected;
        }

        /// <summary>
        /// Returns false only when the matched device's access status is DeniedByUser; every other
        /// status, a null collection or no match returns true.
        /// </summary>
        public static async Task<bool> checkBluetoothPermission(string hostName)
        {
            MPosDebug.WriteLine("checkBluetoothPermission : START");

            ObservableCollection<MPosRfcommDevice> resultCollection = null;
            resultCollection = await MposRfcommDeviceWatcher.getRfcommDeviceCollection();
            if (resultCollection == null)
            {
                MPosDebug.WriteLine("checkBluetoothPermission : resultCollection is null");
                MPosDebug.WriteLine("checkBluetoothPermission : END");
                return true;
            }

            MPosDebug.WriteLine("checkBluetoothPermission : resultCollection.Count = " + resultCollection.Count);
            var resultArray = resultCollection.ToArray<MPosRfcommDevice>(); //ReadOnly用
            var rfcommInfoDisp = resultArray.Where(c => c.DeviceInformation.Id.Contains(hostName.ToLower()) || c.DeviceInformation.Id.Contains(hostName.ToUpper())).FirstOrDefault();

            if (rfcommInfoDisp != null)
            {
                // The current access status is read for the matched device's Id.
                var requestAccessResult = Windows.Devices.Enumeration.DeviceAccessInformation.CreateFromId(rfcommInfoDisp.Id);
                var access = requestAccessResult.CurrentStatus;
                MPosDebug.WriteLine("checkBluetoothPermission: accessStatus = " + access.ToString());
                switch (access)
                {
                    case Windows.Devices.Enumeration.DeviceAccessStatus.DeniedByUser:
                        MPosDebug.WriteLine("checkBluetoothPermission: DeviceAccessStatus.DeniedByUser");
                        MPosDebug.WriteLine("checkBluetoothPermission: END");
                        return false;

                    // DeniedBySystem is only logged and falls through to the final true.
                    case Windows.Devices.Enumeration.DeviceAccessStatus.DeniedBySystem:
                        MPosDebug.WriteLine("checkBluetoothPermission: DeviceAccessStatus.DeniedBySystem");
                        break;

                    case Windows.Devices.Enumeration.DeviceAccessStatus.Allowed:
                        MPosDebug.WriteLine("checkBluetoothPermission: DeviceAccessStatus.Allowed");
                        break;

                    case Windows.Devices.Enumeration.DeviceAccessStatus.Unspecified:
                        MPosDebug.WriteLine("checkBluetoothPermission: DeviceAccessStatus.Unspecified");
                        break;
                }
            }

            MPosDebug.WriteLine("checkBluetoothPermission : END");
            return true;
        }

        /// <summary>
        /// Returns the Id of the first device that matches the host name, or null when there is no
        /// collection or no match.
        /// </summary>
        public static async Task<string> getRfcommId(string hostName)
        {
            MPosDebug.WriteLine("getRfcommId : START");

            ObservableCollection<MPosRfcommDevice> resultCollection = null;
            string rfcommId = null;
            resultCollection = await MposRfcommDeviceWatcher.getRfcommDeviceCollection();
            if (resultCollection == null)
            {
                MPosDebug.WriteLine("getRfcommId : resultCollection is null");
                MPosDebug.WriteLine("getRfcommId : END");
                return rfcommId;
            }

            MPosDebug.WriteLine("getRfcommId : resultCollection.Count = " + resultCollection.Count);
            var resultArray = resultCollection.ToArray<MPosRfcommDevice>(); //ReadOnly用
            var rfcommInfoDisp = resultArray.Where(c => c.DeviceInformation.Id.Contains(hostName.ToLower()) || c.DeviceInformation.Id.Contains(hostName.ToUpper())).FirstOrDefault();

            if (rfcommInfoDisp != null)
            {
                // The Id is taken from the matched entry itself, while the filter tested
                // DeviceInformation.Id.
                rfcommId = rfcommInfoDisp.Id;
            }

            MPosDebug.WriteLine("getRfcommId : END");
            return rfcommId;
        }
    }
}
