/*
 * Exposes one device reached through an IMPosConnection as a controller that is opened, used and
 * closed through calls returning MPosResult codes. The order of calls matters: selectInterface and
 * selectCommandMode store the interface, address and mode, and openService later passes them to
 * MPosConnectionBuilderImplementation.Build. While open, four private handlers receive connection
 * callbacks. They forward matching data through dataEvent and online/offline codes through
 * statusUpdateEvent. BGATE mode also adds the device ID to the builder after opening and removes
 * it on close, and closeService tears down the handlers, subscribers and connection.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal class MPosControllerUSBSerialImplementation : MPosControllerUSBSerial, MPosControllerDevices
    {
        /// <summary>
        /// Comes from the constructor and is replaced by the deviceId given to a successful
        /// openService; writes use it and incoming data is matched against it.
        /// </summary>
        public int DeviceID { get; private set; }
        /// <summary>
        /// Defaults to SerialNumber; only selectInterface with a defined MPosInterfaceType value
        /// changes it.
        /// </summary>
        public MPosInterfaceType InterfaceType { get; private set; } = MPosInterfaceType.SerialNumber;
        public MPosDeviceType DeviceType { get; private set; }
        public bool IsOpen { get; private set; }
        public MPosCommandMode CommandMode { get; private set; }
        /// <summary>
        /// Holds the open connection; it is null before openService, after a failed open and after
        /// closeService.
        /// </summary>
        public IMPosConnection _MPosConnection { get; private set; }
        public string _ConnectionString { get; private set; }

        public Task<byte[]> getOccuredData()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The int deviceType becomes an MPosDeviceType by a plain cast, and openAsync later
        /// receives it.
        /// </summary>
        public MPosControllerUSBSerialImplementation(int deviceType, int deviceId)
        {
            MPosDebug.WriteLine($"USBSerialImplementation Constructor : START");
            DeviceID = deviceId;
            DeviceType = (MPosDeviceType)deviceType;
            MPosDebug.WriteLine($"USBSerialImplementation Constructor : DeviceID = {DeviceID}");
            MPosDebug.WriteLine($"USBSerialImplementation Constructor : DeviceType = {DeviceType}");
            MPosDebug.WriteLine($"USBSerialImplementation Constructor : END");
        }
        /// <summary>
        /// Already-open controllers get MPOS_ALREADY_OPEN; otherwise the call forwards the existing
        /// DeviceID to the overload below.
        /// </summary>
        public async Task<int> openService(uint timeout = 5)
        {
            if (IsOpen == true)
            {
                //already open.
                MPosDebug.WriteLine($"USBSerialImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine($"USBSerialImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }

            return await openService(DeviceID, timeout);
        }

        /// <summary>
        /// Builds and opens a connection, wiring handlers first and rolling everything back if the
        /// open fails or throws. Result is MPOS_SUCCESS, MPOS_ALREADY_OPEN or MPOS_FAIL_OPEN.
        /// </summary>
        public async Task<int> openService(int deviceId = 0, uint timeout = 5)
        {
            int ret = 0;

            MPosDebug.WriteLine($"USBSerialImplementation openService : START");
            MPosDebug.WriteLine($"USBSerialImplementation openService : ConnectionString = {_ConnectionString}");
            MPosDebug.WriteLine($"USBSerialImplementation openService : CommandMode = {CommandMode}");
            if (IsOpen == true)
            {
                //already open.
                MPosDebug.WriteLine($"USBSerialImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine($"USBSerialImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }

            // Uses the values from selectInterface and selectCommandMode; a null connection ends
            // the call before any handler is attached.
            _MPosConnection = MPosConnectionBuilderImplementation.Build(InterfaceType, _ConnectionString, (int)CommandMode);
            if (_MPosConnection == null)
            {
                //connection failed
                MPosDebug.WriteLine($"USBSerialImplementation openService : MPosConnectionBuilder.Current.Build failed.");
                MPosDebug.WriteLine($"USBSerialImplementation openService : END");
                return MPosResult.MPOS_FAIL_OPEN;
            }

            try
            {
                // Subscribing ahead of openAsync lets callbacks raised during the open reach these
                // handlers.
                _MPosConnection.addDataReadEvent(onDataReadEvent);
                _MPosConnection.addDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.addConnectedEvent(onConnectedEvent);
                _MPosConnection.addDeviceListUpdateEvent(onDeviceListUpdateEvent);
                // IsOpen becomes true only for a true result; false or an exception leads to the
                // rollback below.
                if (await _MPosConnection.openAsync(DeviceType, timeout) == true)
                {
                    IsOpen = true;
                    // DeviceID changes to the requested value only after the open succeeds.
                    DeviceID = deviceId;
                    // Runs without being awaited because the method is async void; the read-mode
                    // write and ONLINE status may finish after openService returns.
                    onConnectedEvent();
                }
            }
            catch(Exception e)
            {
                // The exception is logged and then dropped; callers only receive MPOS_FAIL_OPEN.
                MPosDebug.WriteLine($"USBSerialImplementation openService : ex.Message = {e.Message}");
                IsOpen = false;
            }


            // Rollback path: detaches all four handlers, closes with a timeout of 10 and clears
            // the connection reference.
            if (IsOpen == false)
            {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);
                await _MPosConnection.closeAsync(10);
                _MPosConnection = null;
                ret = MPosResult.MPOS_FAIL_OPEN;
            }
            else
            {
                ret = MPosResult.MPOS_SUCCESS;
            }

            // Registration with the builder happens only for a successful open in BGATE mode, and
            // closeService reverses it.
            if ((CommandMode == MPosCommandMode.BGATE) && (ret == MPosResult.MPOS_SUCCESS))
            {
                MPosConnectionBuilderImplementation.AddDevice(DeviceID);
            }

            MPosDebug.WriteLine($"USBSerialImplementation openService : END");
            return ret;
        }

        /// <summary>
        /// MPOS_SUCCESS is returned even when nothing was open. Both public events are set to null,
        /// so any subscriber has to attach again after the next openService.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine($"USBSerialImplementation closeService : START");
            // Runs for BGATE mode whether or not an open had succeeded.
            if (CommandMode == MPosCommandMode.BGATE)
            {
                MPosConnectionBuilderImplementation.RemoveDevice(DeviceID);
            }

            IsOpen = false;
            statusUpdateEvent = null;
            dataEvent = null;

            if (_MPosConnection != null)
            {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);

                // Uses the caller's closeTimeout, 0 by default, rather than the 10 used when a
                // failed open is undone.
                await _MPosConnection.closeAsync(closeTimeout);
                _MPosConnection = null;
            }

            MPosDebug.WriteLine($"USBSerialImplementation closeService : END");
            return MPosResult.MPOS_SUCCESS;
        }

        public bool isOpen()
        {
            return IsOpen;
        }

        /// <summary>
        /// Stores any integer as MPosCommandMode; the value is read by later calls to openService,
        /// closeService and onConnectedEvent.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine($"USBSerialImplementation selectCommandMode : START");
            MPosDebug.WriteLine($"USBSerialImplementation selectCommandMode : commandMode = {commandMode}");
            CommandMode = (MPosCommandMode)commandMode;
            MPosDebug.WriteLine($"USBSerialImplementation selectCommandMode : END");
            return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Checks interfaceType against the defined MPosInterfaceType values. A match stores the
        /// type and address, and a non-match returns MPOS_FAIL_INVALID_PARAMETER with nothing
        /// changed.
        /// </summary>
        public int selectInterface(int interfaceType, string address)
        {
            MPosDebug.WriteLine($"USBSerialImplementation selectInterface : START");
            MPosDebug.WriteLine($"USBSerialImplementation selectInterface : interfaceType = {interfaceType} address = {address}");

            if (Enum.GetValues(typeof(MPosInterfaceType)).Cast<int>().Any(x => x == interfaceType))
            {
                InterfaceType = (MPosInterfaceType)interfaceType;
                _ConnectionString = address;
                MPosDebug.WriteLine($"USBSerialImplementation selectInterface : _ConnectionString = {_ConnectionString}");
                MPosDebug.WriteLine($"USBSerialImplementation selectInterface : END");
                return MPosResult.MPOS_SUCCESS;
            }
            else
            {
                MPosDebug.WriteLine($"USBSerialImplementation selectInterface : MPOS_FAIL_INVALID_PARAMETER");
                MPosDebug.WriteLine($"USBSerialImplementation selectInterface : END");
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }
        }

        /// <summary>
        /// Answers MPOS_FAIL_NO_SUPPORT whatever transactionMode is.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode)
        {
            return MPosResult.MPOS_FAIL_NO_SUPPORT;
        }

        /// <summary>
        /// Needs an open connection, otherwise MPOS_FAIL_NO_OPEN. Success depends on the count from
        /// writeAsync: a 4-byte array reported as 4 written gives MPOS_SUCCESS, while a count of 0
        /// or a null array gives MPOS_FAIL.
        /// </summary>
        public async Task<int> directIO(byte[] data)
        {
            MPosDebug.WriteLine($"USBSerialImplementation directIO : START");

            if ((IsOpen == false) || (_MPosConnection == null))
            {
                MPosDebug.WriteLine($"USBSerialImplementation directIO : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine($"USBSerialImplementation directIO : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int ret = 0;
            if (data != null)
            {
                MPosDebug.WriteLine($"USBSerialImplementation directIO : data.Length = {data.Length}");
                ret = await _MPosConnection.writeAsync(DeviceID, data, false, true, 3000);
                MPosDebug.WriteLine($"USBSerialImplementation directIO : written bytes = {ret}");
            }

            MPosDebug.WriteLine($"USBSerialImplementation directIO : END");
            return ret > 0 ? MPosResult.MPOS_SUCCESS : MPosResult.MPOS_FAIL;
        }

        // Event handlers for Connection
        public event Action<byte[]> dataEvent;
        /// <summary>
        /// Fires uint MPosStatusUpdateEvent codes: ONLINE on connect or when DeviceID appears in a
        /// device list, OFFLINE on disconnect or when it is absent.
        /// </summary>
        public event Action<uint> statusUpdateEvent;

        /// <summary>
        /// Sends a read-mode command and then reports ONLINE. BGATE mode uses MPosBgateCmdBuilder.
        /// Other modes use a five-byte array whose fourth byte is DeviceID (0x07 for DeviceID 7),
        /// built only when DeviceID is below 255.
        /// </summary>
        private async void onConnectedEvent()
        {
            MPosDebug.WriteLine($"USBSerialImplementation onConnectedEvent");
            byte[] cmd = null;
            if (CommandMode == MPosCommandMode.BGATE)
            {
                cmd = MPosBgateCmdBuilder.getReadModeCmd((uint)DeviceID, 
                        BgateDeviceReadMode.MPOS_BGATE_DEVICE_READ_MODE_ON);
            }
            else if (DeviceID < 255)
            {
                cmd = new byte[] { 0x08, 0x7E, 0x52, (byte)DeviceID, 0x01 };
            }
            await _MPosConnection.writeAsync(DeviceID, cmd, false, false, 3000);
            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine($"USBSerialImplementation onConnectedEvent : statusUpdateEvent is null");
            }
            MPosDebug.WriteLine($"USBSerialImplementation onConnectedEvent : fireStatusUpdateEvent");
            // Subscribers hear ONLINE only after the command write has been awaited.
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STATUS_ONLINE);
        }

        private void onDisconnectedEvent()
        {
            MPosDebug.WriteLine($"USBSerialImplementation onDisconnectedEvent");
            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine($"USBSerialImplementation onDisconnectedEvent : statusUpdateEvent is null");
            }
            MPosDebug.WriteLine($"USBSerialImplementation onDisconnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STATUS_OFFLINE);
        }

        /// <summary>
        /// Forwards data only when it is non-null and tagged with this controller's ID. With
        /// DeviceID 4, deviceId 4 reaches dataEvent and deviceId 9 is discarded.
        /// </summary>
        private void onDataReadEvent(int deviceId, byte[] data)
        {
            MPosDebug.WriteLine($"USBSerialImplementation onDataReadEvent : deviceId = {deviceId}, DeviceID = {DeviceID}");
            if (data == null)
            {
                return;
            }
            if (deviceId != DeviceID)
            {
                return;
            }
            if(dataEvent == null)
            {
                MPosDebug.WriteLine($"USBSerialImplementation onDataReadEvent : dataEvent is null");
            }
            dataEvent?.Invoke(data);
        }

        /// <summary>
        /// Membership decides status: with DeviceID 5, the list {5, 6} fires ONLINE, {6} fires
        /// OFFLINE, and an empty list fires OFFLINE.
        /// </summary>
        private void onDeviceListUpdateEvent(int[] devList)
        {
            if(devList.Any(x => x == DeviceID) == false)
            {
                statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STATUS_OFFLINE);
                return;
            }
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STATUS_ONLINE);
        }
    }
}
