/*
 * Wraps one device behind a shared connection and exposes it through open, close, raw write and
 * two events. selectInterface and selectCommandMode only store settings, and openService later
 * passes them to MPosConnectionBuilderImplementation.Build, so they must be called before opening.
 * openService subscribes four private handlers to the connection and opens it; on success it sends
 * a read-mode command and reports ONLINE, while closeService unsubscribes the handlers and
 * releases the connection. Connection events are filtered by DeviceID and raised as dataEvent and
 * statusUpdateEvent. In MODE_BGATE the ID is also added to the builder's device list on open and
 * removed from it on close.
 */
using Plugin.TalroVik.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal class MPosControllerMSRImplementation : MPosControllerMSR, MPosControllerDevices
    {
        #region implementations for MPosControllerDevices
        /// <summary>
        /// Every command is written with this ID, and incoming data and device-list updates are
        /// matched against it. It starts as the constructor value and is replaced by openService's
        /// deviceId argument only when the open succeeds.
        /// </summary>
        public int DeviceID { get; private set; }
        public MPosDeviceType DeviceType { get; private set; }
        public bool IsOpen { get; private set; } = false;
        public MPosCommandMode CommandMode { get; private set; }
        /// <summary>
        /// Holds a connection only between a successful openService and closeService; a failed open
        /// resets it to null.
        /// </summary>
        public IMPosConnection? _MPosConnection { get; private set; } = null;
        public string? _ConnectionString { get; private set; } = null;
        /// <summary>
        /// This device does not support it, and every call throws NotSupportedException.
        /// </summary>
        public Task<byte[]?> getOccuredData()
        {
            throw new NotSupportedException();
        }
        #endregion implementations for MPosControllerDevices

        #region Constructor
        /// <summary>
        /// openService uses this default when selectInterface has never succeeded.
        /// </summary>
        public MPosInterfaceType InterfaceType { get; private set; } = MPosInterfaceType.INTERFACE_TYPE_USB;

        /// <summary>
        /// deviceType is cast to MPosDeviceType without a range check; the constructor only stores
        /// and logs the values and makes no connection.
        /// </summary>
        public MPosControllerMSRImplementation(int deviceType,int deviceId)
        {
            MPosDebug.WriteLine("MSRImplementation Constructor : START");

            DeviceID = deviceId;
            DeviceType = (MPosDeviceType)deviceType;

            MPosDebug.WriteLine("MSRImplementation Constructor : DeviceID = " + DeviceID.ToString());
            MPosDebug.WriteLine("MSRImplementation Constructor : DeviceType = " + DeviceType.ToString());

            MPosDebug.WriteLine("MSRImplementation Constructor : END");
        }
        #endregion Constructor

        #region Open, close and interface selection
        /// <summary>
        /// Reopens with the current DeviceID; the overload repeats the IsOpen check, so this early
        /// return only skips the delegation.
        /// </summary>
        public async Task<int> openService(uint timeout = 5)
        {
            if (IsOpen)
            {
                MPosDebug.WriteLine("MSRImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine("MSRImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }

            return await openService(DeviceID, timeout);
        }
        /// <summary>
        /// Returns MPOS_SUCCESS, MPOS_ALREADY_OPEN or MPOS_FAIL_OPEN. InterfaceType,
        /// _ConnectionString and CommandMode are read only here, so changing them while open
        /// affects only the next open.
        /// </summary>
        public async Task<int> openService(int deviceId = 0,uint timeout = 5)
        {
            int result = MPosResult.MPOS_SUCCESS;

            MPosDebug.WriteLine("MSRImplementation openService : START");
            MPosDebug.WriteLine("MSRImplementation openService : ConnectionString = " + _ConnectionString);
            MPosDebug.WriteLine("MSRImplementation openService : CommandMode = " + CommandMode.ToString());

            if (IsOpen)
            {
                MPosDebug.WriteLine("MSRImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine("MSRImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }

            // A null connection returns before any handler is attached, so no cleanup is needed.
            _MPosConnection = MPosConnectionBuilderImplementation.Build(InterfaceType, _ConnectionString, (int)CommandMode);

            if (_MPosConnection == null)
            {
                MPosDebug.WriteLine("MSRImplementation openService : MPosConnectionBuilder.Current.Build failed.");
                MPosDebug.WriteLine("MSRImplementation openService : END");
                return MPosResult.MPOS_FAIL_OPEN;
            }

            try
            {
                // Handlers are attached before openAsync so that events raised during opening
                // reach this object; an exception from any of these calls or from openAsync is
                // logged and treated as a failed open.
                _MPosConnection.addDataReadEvent(onDataReadEvent);
                _MPosConnection.addDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.addConnectedEvent(onConnectedEvent);
                _MPosConnection.addDeviceListUpdateEvent(onDeviceListUpdateEvent);

                // DeviceID changes only after a successful open, so a failed attempt keeps the
                // previous ID. onConnectedEvent is async void and not awaited, so openService can
                // return before its read-mode command is written.
                if (await _MPosConnection.openAsync(DeviceType, timeout) == true)
                {
                    IsOpen = true;
                    DeviceID = deviceId;
                    onConnectedEvent();
                }
            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("MSRImplementation openService : ex.Message = " + e.Message);
                IsOpen = false;
            }

            // Removes every subscription and closes with a fixed timeout of 10, which leaves
            // _MPosConnection null so that a later openService can start over.
            if (IsOpen == false)
            {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);
                await _MPosConnection.closeAsync(10);
                _MPosConnection = null;
                result = MPosResult.MPOS_FAIL_OPEN;
            }
            else
            {
                result = MPosResult.MPOS_SUCCESS;
            }

            // Uses the just-updated ID; for example, openService(4) in MODE_BGATE registers 4, not
            // the constructor value.
            if (CommandMode == MPosCommandMode.MODE_BGATE && result == MPosResult.MPOS_SUCCESS)
            {
                MPosConnectionBuilderImplementation.AddDevice(DeviceID);
            }

            MPosDebug.WriteLine("MSRImplementation openService : END");

            return result;
        }
        /// <summary>
        /// Returns MPOS_SUCCESS even when nothing was open. Setting both events to null drops every
        /// subscriber, so callers must subscribe again after reopening.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine("MSRImplementation closeService : START");

            // This runs whenever the mode is MODE_BGATE, whatever the value of IsOpen.
            if (CommandMode == MPosCommandMode.MODE_BGATE)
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

                await _MPosConnection.closeAsync(closeTimeout);
                _MPosConnection = null;
            }

            MPosDebug.WriteLine("MSRImplementation closeService : END");

            return MPosResult.MPOS_SUCCESS;
        }
        public bool isOpen()
        {
            return IsOpen;    
        }
        /// <summary>
        /// Any integer is cast without validation. The mode takes effect at the next openService
        /// and also decides which read-mode command onConnectedEvent builds.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine("MSRImplementation selectCommandMode : START");
            MPosDebug.WriteLine("MSRImplementation selectCommandMode : commandMode = " + commandMode.ToString());

            CommandMode = (MPosCommandMode)commandMode;

            MPosDebug.WriteLine("MSRImplementation selectCommandMode : END");

            return MPosResult.MPOS_SUCCESS;
        }
        /// <summary>
        /// interfaceType must be a defined MPosInterfaceType value. Any other value returns
        /// MPOS_FAIL_INVALID_PARAMETER and leaves both settings unchanged, and the address is
        /// stored unchecked.
        /// </summary>
        public int selectInterface(int interfaceType,string address)
        {
            MPosDebug.WriteLine("MSRImplementation selectInterface : START");
            MPosDebug.WriteLine("MSRImplementation selectInterface : interfaceType = " + interfaceType.ToString() + " address = " + address);

            bool validInterfaceType = Enum.GetValues(typeof(MPosInterfaceType))
                                    .Cast<int>()
                                    .Any(x => x == interfaceType);

            if (validInterfaceType == true)
            {
                InterfaceType = (MPosInterfaceType)interfaceType;
                _ConnectionString = address;

                MPosDebug.WriteLine("MSRImplementation selectInterface : _ConnectionString = " + _ConnectionString);
                MPosDebug.WriteLine("MSRImplementation selectInterface : END");

                return MPosResult.MPOS_SUCCESS;
            }

            MPosDebug.WriteLine("MSRImplementation selectInterface : MPOS_FAIL_INVALID_PARAMETER");
            MPosDebug.WriteLine("MSRImplementation selectInterface : END");

            return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
        }
        #endregion

        #region IO API
        /// <summary>
        /// Every call returns MPOS_FAIL_ILLEGAL without using the connection.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode)
        {
            return MPosResult.MPOS_FAIL_ILLEGAL;
        }
        /// <summary>
        /// Sends raw bytes to DeviceID, with a header added by the connection and a timeout of
        /// 3000. Null data skips the write, so writtenLength stays 0 and the method returns
        /// MPOS_FAIL.
        /// </summary>
        public async Task<int> directIO(byte[]? data)
        {
            MPosDebug.WriteLine("MSRImplementation directIO : START");

            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("MSRImplementation directIO : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("MSRImplementation directIO : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int writtenLength = 0;

            if (data != null)
            {
                MPosDebug.WriteLine("MSRImplementation directIO : data.Length = " + data.Length.ToString());

                writtenLength = await _MPosConnection.writeAsync(DeviceID, data, storeData: false, addHeader: true, 3000);

                MPosDebug.WriteLine("MSRImplementation directIO : written bytes = " + writtenLength.ToString());
            }

            MPosDebug.WriteLine("MSRImplementation directIO : END");

            // Any positive count is success, even when it is less than data.Length.
            if (writtenLength <= 0)
            {
                return MPosResult.MPOS_FAIL;
            }

            return MPosResult.MPOS_SUCCESS;
        }
        #endregion IO API

        #region Event API
        public event Action<byte[]>? dataEvent;
        /// <summary>
        /// Carries MPosStatusUpdateEvent values cast to uint: ONLINE on connect or when the ID is
        /// in an updated device list, OFFLINE on disconnect or when the ID is missing from that
        /// list.
        /// </summary>
        public event Action<uint>? statusUpdateEvent;
        #endregion Event API

        #region Handle event from lower layer

        /// <summary>
        /// Runs both when openService calls it directly and when the connection raises its
        /// connected event; each time it writes a single-read-mode command and then raises ONLINE.
        /// </summary>
        private async void onConnectedEvent()
        {
            MPosDebug.WriteLine("MSRImplementation onConnectedEvent");

            byte[]? readModeCmd = null;

            if (CommandMode == MPosCommandMode.MODE_BGATE)
            {
                readModeCmd = MPosBgateCmdBuilder.getReadModeCmd((uint)DeviceID, BgateDeviceReadMode.MODE_SINGLE);
            }
            else
            {
                // The fixed five-byte command carries the ID in its fourth byte, so it is built
                // only for IDs below 255; DeviceID 3, for example, gives { 0x08, 0x7E, 0x52, 0x03,
                // 0x01 }. For larger IDs readModeCmd stays null and is still passed to writeAsync.
                if (DeviceID < 255)
                {
                    readModeCmd = new byte[] { 0x08, 0x7E, 0x52, (byte)DeviceID, 0x01 };
                }
            }

            await _MPosConnection.writeAsync(DeviceID, readModeCmd, false, false, 3000);

            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine("MSRImplementation onConnectedEvent : statusUpdateEvent is null");
            }

            MPosDebug.WriteLine("MSRImplementation onConnectedEvent : fireStatusUpdateEvent");

            // The writeAsync result is not checked, so ONLINE is raised whatever it returned.
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STATUS_ONLINE);
        }
        private void onDisconnectedEvent()
        {
            MPosDebug.WriteLine("MSRImplementation onDisconnectedEvent");

            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine("MSRImplementation onDisconnectedEvent : statusUpdateEvent is null");
            }

            MPosDebug.WriteLine("MSRImplementation onDisconnectedEvent : fireStatusUpdateEvent");

            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STATUS_OFFLINE);
        }
        /// <summary>
        /// The connection can carry data for other IDs, so payloads for another device are dropped
        /// here, and null payloads are dropped as well.
        /// </summary>
        private void onDataReadEvent(int deviceId, byte[]? data)
        {
            MPosDebug.WriteLine("MSRImplementation onDataReadEvent : deviceId = " + deviceId.ToString() + ", DeviceID = "+ DeviceID.ToString());

            if (data == null)
            {
                return;
            }

            if (deviceId != DeviceID)
            {
                return;
            }

            if (dataEvent == null)
            {
                MPosDebug.WriteLine("MSRImplementation onDataReadEvent : dataEvent is null");
            }

            dataEvent?.Invoke(data);
        }
        /// <summary>
        /// Raises a status on every list update, even when nothing changed; with DeviceID 2, the
        /// list { 1, 2 } raises ONLINE and the list { 1 } raises OFFLINE.
        /// </summary>
        private void onDeviceListUpdateEvent(int[] devList)
        {
            bool deviceExist = devList.Any(x => x == DeviceID) ;

            if (deviceExist == false)
            {
                statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STATUS_OFFLINE);
            }
            else
            {
                statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STATUS_ONLINE);
            }
        }

        #endregion Handle event from lower layer
    }
}
