/*
 * Collects paired Bluetooth devices through a Windows DeviceWatcher held in static state.
 * getRfcommDeviceCollection starts a fresh watcher, polls every 100 ms until the watcher leaves
 * the Started state, then stops it and returns the static result list. The Added and Removed
 * handlers keep that list in step with the watcher under a lock on the list. The list is cleared
 * before each start and returned by reference, so every call refills the same object the previous
 * caller received.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal class MposRfcommDeviceWatcher
    {
        private static DeviceWatcher _deviceWatcher = null;
        private static ObservableCollection<MPosRfcommDevice> _resultCollection = new ObservableCollection<MPosRfcommDevice>();

        /// <summary>
        /// getRfcommDeviceCollection
        /// </summary>
        /// <returns></returns>
        public static async Task<ObservableCollection<MPosRfcommDevice>> getRfcommDeviceCollection()
        {
            startDeviceWatcher();
            // The loop waits at least one 100 ms delay. It exits once the initial enumeration ends
            // and the status moves on, or at once if no watcher was created, because the
            // null-conditional then compares null.
            do
            {
                await Task.Delay(100);
            } while (_deviceWatcher?.Status == DeviceWatcherStatus.Started);
            stopDeviceWatcher();

            return _resultCollection;
        }

        /// <summary>
        /// getCurrentDeviceCount
        /// </summary>
        /// <returns></returns>
        public static int getCurrentDeviceCount()
        {
            if (_resultCollection == null)
            {
                return 0;
            }

            MPosDebug.WriteLine("getCurrentDeviceCount : Count = " + _resultCollection.Count);

            return _resultCollection.Count;
        }

        /// <summary>
        /// stopDeviceWatcher
        /// </summary>
        private static void stopDeviceWatcher()
        {
            MPosDebug.WriteLine("stopDeviceWatcher : START");

            if (_deviceWatcher != null)
            {
                // Stop is valid only in these two states; in any other state the watcher is simply
                // dropped.
                if (DeviceWatcherStatus.Started == _deviceWatcher.Status
                    || DeviceWatcherStatus.EnumerationCompleted == _deviceWatcher.Status)
                {
                    _deviceWatcher.Stop();
                }
                _deviceWatcher = null;
            }

            MPosDebug.WriteLine("stopDeviceWatcher : END");
        }

        /// <summary>
        /// startDeviceWatcher
        /// </summary>
        private static void startDeviceWatcher()
        {
            MPosDebug.WriteLine("startDeviceWatcher : START");

            // A leftover watcher is stopped first, so that only one watcher feeds the shared list.
            if (_deviceWatcher != null)
            {
                stopDeviceWatcher();
            }

            // The selector limits the watcher to paired Bluetooth devices, enumerated as
            // association endpoints together with their address and connection state.
            string[] requestedProperties = { "System.Devices.Aep.DeviceAddress", "System.Devices.Aep.IsConnected" };
            _deviceWatcher = DeviceInformation.CreateWatcher(
                               BluetoothDevice.GetDeviceSelectorFromPairingState(true),
                               requestedProperties,
                               DeviceInformationKind.AssociationEndpoint);

            if (_deviceWatcher == null)
            {
                MPosDebug.WriteLine("startDeviceWatcher : deviceWatcher is null");
                MPosDebug.WriteLine("startDeviceWatcher : END");
                return;
            }

            // Register event handlers before starting the watcher.
            _deviceWatcher.Added += async (watcher, deviceInfo) => 
            {
                await Task.Factory.StartNew(() =>
                {
                    // Devices with an empty name are never recorded.
                    if (deviceInfo.Name != String.Empty)
                    {
                        lock (_resultCollection)
                        {
                            _resultCollection.Add(new MPosRfcommDevice(deviceInfo));
                        }
                        MPosDebug.WriteLine("MposRfcommDeviceWatcher : deviceWatcher.Added, id = " + deviceInfo.Id);
                    }

                    return;
                }
                );
            };

            _deviceWatcher.EnumerationCompleted += async (watcher, obj) =>
            {
                await Task.Factory.StartNew(() => 
                {
                    MPosDebug.WriteLine("startDeviceWatcher : Enumeration completed. ");

                    return;
                }
                );
            };

            _deviceWatcher.Removed += async (watcher, deviceInfoUpdate) => 
            {
                await Task.Factory.StartNew(() => 
                {
                    lock (_resultCollection)
                    {
                        // The break after Remove is required, because continuing a foreach over a
                        // modified collection would throw. Only the first entry with the matching
                        // Id is removed.
                        foreach (MPosRfcommDevice rfcommInfoDisp in _resultCollection)
                        {
                            MPosDebug.WriteLine("startDeviceWatcher : deviceWatcher.Removed, rfcommInfoDisp.Id = " + rfcommInfoDisp.Id);
                            if (rfcommInfoDisp.Id == deviceInfoUpdate.Id)
                            {
                                MPosDebug.WriteLine("startDeviceWatcher : deviceWatcher.Removed, deviceInfoUpdate.Id = " + deviceInfoUpdate.Id);
                                _resultCollection.Remove(rfcommInfoDisp);
                                break;
                            }
                        }
                    }
                }
                );
            };

            _deviceWatcher.Stopped += async (watcher, obj) => 
            {
                await Task.Factory.StartNew(() => 
                {
                    MPosDebug.WriteLine("startDeviceWatcher : deviceWatcher.Stopped");
                    return;
                }
                );
            };

            // The list is cleared before Start so it holds only this run's devices. Clearing
            // afterwards could discard entries the Added handler had already stored.
            lock (_resultCollection)
            {
                _resultCollection.Clear();
            }
            _deviceWatcher.Start();

            MPosDebug.WriteLine("startDeviceWatcher : END");
        }
    }
}
