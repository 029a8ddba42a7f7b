/*
 * Drives one device through a connection object built on demand. selectInterface and
 * selectCommandMode record how to connect, and openService builds the connection from them,
 * attaches its data, connect, disconnect and device-list callbacks, and opens it. After a
 * successful open, directIO writes raw bytes tagged with DeviceID; reads carrying that ID are
 * passed to dataEvent, and status changes go out through statusUpdateEvent. IsOpen and
 * _MPosConnection gate the other operations. closeService releases the callbacks and the
 * connection and empties both events; in tunnel mode the ID is also added to and removed from the
 * connection builder.
 */
using System;
using Plugin.TalroVik.Abstractions;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// Exposed as both the device-specific interface and the common device interface, with one
    /// connection at most held in _MPosConnection.
    /// </summary>
    internal class MPosControllerHIDImplementation : MPosControllerHID, MPosControllerDevices
    {
        /// <summary>
        /// Fired by onDataReadEvent with each read whose ID matches DeviceID; closeService empties
        /// it, so handlers must be added again after a close.
        /// </summary>
        public event Action<byte[]> dataEvent;
        /// <summary>
        /// Delivers MPosStatusUpdateEvent values as uint: ONLINE on connect or when a device list
        /// contains the ID, OFFLINE on disconnect or when it does not; also emptied by
        /// closeService.
        /// </summary>
        public event Action<uint> statusUpdateEvent;

        /// <summary>
        /// Device ID
        /// </summary>
        public int DeviceID
        {
            get; private set;
        }
        /// <summary>
        /// Device Type
        /// </summary>
        public MPosDeviceType DeviceType
        {
            get; private set;
        }
        /// <summary>
        /// Connection Status
        /// </summary>
        public bool IsOpen
        {
            // True only after openAsync succeeds; a failed open or closeService sets it false, and
            // directIO will not write while it is false.
            get; private set;
        }
        /// <summary>
        /// Command Mode
        /// </summary>
        public MPosCommandMode CommandMode
        {
            get; private set;
        }
        /// <summary>
        /// MPos Connection Interface
        /// </summary>
        public IMPosConnection _MPosConnection
        {
            // Replaced on every open attempt and nulled after a failed open or a close, so null
            // means no live connection.
            get; private set;
        }
        /// <summary>
        /// Connection String
        /// </summary>
        public string _ConnectionString
        {
            // Written only by selectInterface and null before that; read once per open by the
            // connection builder.
            get; private set;
        }
        /// <summary>
        /// Interface Type
        /// </summary>
        public MPosInterfaceType InterfaceType
        {
            // Remains BLE until selectInterface accepts another value, and openService uses it
            // even without a selectInterface call.
            get; private set;
        } = MPosInterfaceType.MPOS_BLUETOOTH_LE;

        /// <summary>
        /// Keeps the ID and casts the number to MPosDeviceType without validation; no connection is
        /// made here.
        /// </summary>
        public MPosControllerHIDImplementation(int deviceType, int deviceId)
        {
            MPosDebug.WriteLine($"HIDImplementation Constructor : START");
            DeviceID = deviceId;
            DeviceType = (MPosDeviceType)deviceType;
            MPosDebug.WriteLine($"HIDImplementation Constructor : DeviceID = {DeviceID}");
            MPosDebug.WriteLine($"HIDImplementation Constructor : DeviceType = {DeviceType}");
            MPosDebug.WriteLine($"HIDImplementation Constructor : END");
        }

        /// <summary>
        /// Open Service
        /// </summary>
        /// <param name="timeout">Open Timeout</param>
        /// <returns>Method Execution Result</returns>
        public async Task<int> openService(uint timeout = 5)
        {
            // Stops a second open, then forwards the current DeviceID, so this overload leaves the
            // ID unchanged.
            if (IsOpen == true)
            {
                MPosDebug.WriteLine($"HIDImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine($"HIDImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }
            // Binds to the (int, uint) overload since DeviceID is an int.
            return await openService(DeviceID, timeout);
        }
        /// <summary>
        /// Open Service
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <param name="timeout">Open Timeout</param>
        /// <returns>Method Execution Result</returns>
        public async Task<int> openService(int deviceId = 0, uint timeout = 5)
        {
            int openResult = MPosResult.MPOS_SUCCESS;

            MPosDebug.WriteLine($"HIDImplementation openService : START");
            MPosDebug.WriteLine($"HIDImplementation openService : ConnectionString = {_ConnectionString}");
            MPosDebug.WriteLine($"HIDImplementation openService : CommandMode = {CommandMode}");

            // Same guard for callers who use this overload directly.
            if (IsOpen == true)
            {
                MPosDebug.WriteLine($"HIDImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine($"HIDImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }

            // The builder reads interface, connection string and command mode only here, so they
            // must be chosen before opening; later changes take effect at the next open.
            _MPosConnection = MPosConnectionBuilderImplementation.Build(InterfaceType, _ConnectionString, (int)CommandMode);
            if (_MPosConnection == null)
            {
                MPosDebug.WriteLine($"HIDImplementation openService : MPosConnectionBuilder.Current.Build failed.");
                MPosDebug.WriteLine($"HIDImplementation openService : END");
                return MPosResult.MPOS_INVALID_PARAMETER;
            }
            try
            {
                // Attached before openAsync is awaited, so the callbacks are in place for
                // notifications raised during opening.
                _MPosConnection.addDataReadEvent(onDataReadEvent);
                _MPosConnection.addDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.addConnectedEvent(onConnectedEvent);
                _MPosConnection.addDeviceListUpdateEvent(onDeviceListUpdateEvent);

                if (await _MPosConnection.openAsync(DeviceType, timeout) == true)
                {
                    IsOpen = true;
                    // The ID changes only on success; with the default deviceId 0, a successful
                    // open sets DeviceID to 0.
                    DeviceID = deviceId;
                    // Invoked directly so the mode command and ONLINE follow this open, besides
                    // being registered as the connected callback.
                    onConnectedEvent();
                }
            }
            catch (Exception ex)
            {
                // Any exception from attaching callbacks or opening is treated as a failed open
                // and handled by the cleanup below.
                MPosDebug.WriteLine($"HIDImplementation openService : ex.Message = {ex.Message}");
                IsOpen = false;
            }
            // On failure, all four callbacks are removed, the connection is closed with a timeout
            // of 10 and dropped, and MPOS_INVALID_PARAMETER is returned, leaving IsOpen false and
            // _MPosConnection null.
            if (IsOpen == false)
            {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);
                await _MPosConnection.closeAsync(10);
                _MPosConnection = null;
                openResult = MPosResult.MPOS_INVALID_PARAMETER;
            }
            else
            {
                openResult = MPosResult.MPOS_SUCCESS;
            }
            // A successful tunnel-mode open adds DeviceID to the builder's devices; closeService
            // removes it.
            if (CommandMode == MPosCommandMode.TUNNEL_MODE && openResult == MPosResult.MPOS_SUCCESS)
            {
                MPosConnectionBuilderImplementation.AddDevice(DeviceID);
            }
            MPosDebug.WriteLine($"HIDImplementation openService : END");
            return openResult;
        }
        /// <summary>
        /// Close Service
        /// </summary>
        /// <param name="closeTimeout">Close Timeout</param>
        /// <returns>Method Execution Result</returns>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine($"HIDImplementation closeService : START");
            // The tunnel-mode removal happens even if no open ever succeeded.
            if (CommandMode == MPosCommandMode.TUNNEL_MODE)
            {
                MPosConnectionBuilderImplementation.RemoveDevice(DeviceID);
            }
            // IsOpen drops before the awaited close, so isOpen and directIO report closed while
            // closeAsync is still running.
            IsOpen = false;
            // Removing every subscriber means later notifications reach no one until callers
            // subscribe again before reopening.
            statusUpdateEvent = null;
            dataEvent = null;
            if (_MPosConnection != null)
            {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);

                // The caller's timeout applies here, default 0, where the failure path in
                // openService uses 10.
                await _MPosConnection.closeAsync(closeTimeout);
                _MPosConnection = null;
            }
            MPosDebug.WriteLine($"HIDImplementation closeService : END");
            // Always MPOS_SUCCESS, even when nothing was open.
            return MPosResult.MPOS_SUCCESS;
        }
        /// <summary>
        /// Check Open Status
        /// </summary>
        /// <returns>Device Open : true, otherwise : false.</returns>
        public bool isOpen()
        {
            return IsOpen;
        }
        /// <summary>
        /// Select Command Mode
        /// </summary>
        /// <param name="commandMode">Command Mode</param>
        /// <returns>Method Execution Result</returns>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine($"HIDImplementation selectCommandMode : START");
            MPosDebug.WriteLine($"HIDImplementation selectCommandMode : commandMode = {commandMode}");
            // The integer is cast unchecked; it is read at the next openService and in
            // onConnectedEvent.
            CommandMode = (MPosCommandMode)commandMode;
            MPosDebug.WriteLine($"HIDImplementation selectCommandMode : END");
            return MPosResult.MPOS_SUCCESS;
        }
        /// <summary>
        /// Select Interface Type
        /// </summary>
        /// <param name="interfaceType">Interface Type</param>
        /// <param name="address">Bluetooth Address</param>
        /// <returns>Method Execution Result</returns>
        public int selectInterface(int interfaceType, string address)
        {
            MPosDebug.WriteLine($"HIDImplementation selectInterface : START");
            MPosDebug.WriteLine($"HIDImplementation selectInterface : interfaceType = {interfaceType} address = {address}");
            // Only values matching a defined MPosInterfaceType member are taken; any other value
            // leaves InterfaceType and the connection string as they were.
            if (Enum.GetValues(typeof(MPosInterfaceType)).Cast<int>().ToList().Any(x => x == interfaceType))
            {
                InterfaceType = (MPosInterfaceType)interfaceType;
                _ConnectionString = address;
                MPosDebug.WriteLine($"HIDImplementation selectInterface : _ConnectionString = {_ConnectionString}");
                MPosDebug.WriteLine($"HIDImplementation selectInterface : END");
                return MPosResult.MPOS_SUCCESS;
            }
            else
            {
                MPosDebug.WriteLine($"HIDImplementation selectInterface : MPOS_FAIL_INVALID_PARAMETER");
            }
            MPosDebug.WriteLine($"HIDImplementation selectInterface : END");
            return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
        }
        /// <summary>
        /// Set Transaction
        /// </summary>
        /// <param name="transactionMode">Transaction Mode</param>
        /// <returns>Method Execution Result</returns>
        public async Task<int> setTransaction(int transactionMode)
        {
            // Always reports no support and changes no state.
            return MPosResult.MPOS_FAIL_NO_SUPPORT;
        }
        /// <summary>
        /// Send Data
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Method Execution Result</returns>
        public async Task<int> directIO(byte[] data)
        {
            MPosDebug.WriteLine($"HIDImplementation directIO : START");
            // Fails with MPOS_FAIL_NO_OPEN before the first open and after closeService.
            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine($"HIDImplementation directIO : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine($"HIDImplementation directIO : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            int writeResult = 0;
            // For a null array no write happens and writeResult stays 0, giving MPOS_FAIL.
            if (data != null)
            {
                MPosDebug.WriteLine($"HIDImplementation directIO : data.Length = {data.Length}");
                // Written with DeviceID and a timeout of 3000; a positive count means success, so
                // 8 bytes written gives MPOS_SUCCESS and 0 gives MPOS_FAIL.
                writeResult = await _MPosConnection.writeAsync(DeviceID, data, false, true, 3000);
                MPosDebug.WriteLine($"HIDImplementation directIO : written bytes = {writeResult}");
            }
            MPosDebug.WriteLine($"HIDImplementation directIO : END");
            if (writeResult <= 0)
            {
                return MPosResult.MPOS_FAIL;
            }
            return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// On Device Connected
        /// </summary>
        private async void onConnectedEvent()
        {
            MPosDebug.WriteLine($"HIDImplementation onConnectedEvent");
            byte[] modeCmd = null;
            // Selects the connect command: tunnel mode gets a full read mode command for this ID
            // from the builder, and other modes use a fixed five-byte command.
            if (CommandMode == MPosCommandMode.TUNNEL_MODE)
            {
                modeCmd = MPosBgateCmdBuilder.getReadModeCmd((uint)DeviceID, BgateDeviceReadMode.BGATE_DEVICE_FULL_READ_MODE);
            }
            else if (DeviceID < 255)
            {
                // Reached only for IDs below 255, so the byte cast keeps the ID intact; ID 7 gives
                // 0x08, 0x7e, 0x52, 0x07, 0x01.
                modeCmd = new byte[5] { 0x08, 0x7e, 0x52, (byte)DeviceID, 0x01 };
            }
            // This method returns void, so openService does not wait for the write; ONLINE is
            // raised after the write finishes.
            await _MPosConnection.writeAsync(DeviceID, modeCmd, false, false, 3000);
            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine($"HIDImplementation onConnectedEvent : statusUpdateEvent is null");
            }
            MPosDebug.WriteLine($"HIDImplementation onConnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.BGATE_DEVICE_ONLINE);
        }
        /// <summary>
        /// On Device Disconnected
        /// </summary>
        private void onDisconnectedEvent()
        {
            // Only reports OFFLINE and leaves IsOpen and the connection untouched, so closeService
            // is still needed to release them.
            MPosDebug.WriteLine($"HIDImplementation onDisconnectedEvent");
            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine($"HIDImplementation onDisconnectedEvent : statusUpdateEvent is null");
            }
            MPosDebug.WriteLine($"HIDImplementation onDisconnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.BGATE_DEVICE_OFFLINE);
        }
        /// <summary>
        /// On Data Read Event. Read data should be filtered by device ID.
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <param name="data">Bluetooth Read Data</param>
        private void onDataReadEvent(int deviceId, byte[] data)
        {
            MPosDebug.WriteLine($"HIDImplementation onDataReadEvent : deviceId = {deviceId}, DeviceID = {DeviceID}");
            // Null reads are discarded before the ID is compared.
            if (data == null)
            {
                return;
            }
            // Reads tagged with another ID are ignored: with DeviceID 4, data from ID 4 reaches
            // dataEvent and data from ID 9 does not.
            if (deviceId != DeviceID)
            {
                return;
            }
            if (dataEvent == null)
            {
                MPosDebug.WriteLine($"HIDImplementation onDataReadEvent : dataEvent is null");
            }
            dataEvent?.Invoke(data);
        }
        /// <summary>
        /// Calls "statusUpdateEvent" with online status if its own device is in the list, otherwise with offline status.
        /// </summary>
        /// <param name="devList">Current Connected Devices</param>
        private void onDeviceListUpdateEvent(int[] devList)
        {
            // With DeviceID 5, the list {5, 6} raises ONLINE and the list {6} raises OFFLINE.
            if (devList.Any(x => x == DeviceID) == true)
            {
                statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.BGATE_DEVICE_ONLINE);
            }
            else
            {
                statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.BGATE_DEVICE_OFFLINE);
            }
        }
    }
}
