/*
 * Wraps one RFID reader reached through an IMPosConnection, keeping the interface, address and
 * command mode that the connection builder needs. Callers set these with selectInterface and
 * selectCommandMode before openService, which builds the connection, attaches four connection
 * handlers and, once openAsync succeeds, sends a read-mode command. closeService detaches the
 * handlers, drops all subscribers and closes the connection. Incoming bytes reach dataEvent only
 * when tagged with this DeviceID, while connect, disconnect and device-list changes surface as
 * STS_IDLE or STS_OFFLINE through statusUpdateEvent. In slave mode the device id is also
 * registered with the builder while open.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal class MPosControllerRFIDImplementation : MPosControllerRFID, MPosControllerDevices
    {
        /// <summary>
        /// Set by the constructor and replaced by the deviceId passed to openService on a
        /// successful open; writes target it and incoming reads are filtered by it.
        /// </summary>
        public int DeviceID { get; private set; }

        public MPosDeviceType DeviceType { get; private set; }

        public bool IsOpen { get; private set; }

        public MPosCommandMode CommandMode { get; private set; }

        /// <summary>
        /// Null until openService builds a connection, and set back to null by a failed open or by
        /// closeService.
        /// </summary>
        public IMPosConnection _MPosConnection { get; private set; }

        /// <summary>
        /// Stays null until selectInterface accepts an interface type, then is passed unchanged to
        /// the connection builder.
        /// </summary>
        public string _ConnectionString { get; private set; }

        public Task<byte[]> getOccuredData()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Remains None until selectInterface stores a defined value; openService hands it to the
        /// builder as is.
        /// </summary>
        public MPosInterfaceType InterfaceType { get; private set; } = MPosInterfaceType.None;
        #region - MPosControllerDevice implementations -

        /// <summary>
        /// Only records the id and casts the raw type without checking it; no connection is made
        /// until openService.
        /// </summary>
        public MPosControllerRFIDImplementation(int deviceType, int deviceId)
        {
            MPosDebug.WriteLine("RFIDImplementation Constructor : START");
            DeviceID = deviceId;
            DeviceType = (MPosDeviceType)deviceType;
            MPosDebug.WriteLine("RFIDImplementation Constructor : DeviceID = " + DeviceID.ToString());
            MPosDebug.WriteLine("RFIDImplementation Constructor : DeviceType = " + DeviceType.ToString());
            MPosDebug.WriteLine("RFIDImplementation Constructor : END");
        }

        /// <summary>
        /// Reuses the DeviceID given at construction, so a successful open keeps that id instead of
        /// replacing it with the other overload's default of 0.
        /// </summary>
        public async Task<int> openService(uint timeout = 5)
        {
            if (IsOpen)
            {
                MPosDebug.WriteLine("RFIDImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine("RFIDImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }
            return await openService(DeviceID, timeout);
        }

        /// <summary>
        /// Depends on selectInterface and selectCommandMode having run, since InterfaceType,
        /// _ConnectionString and CommandMode feed the builder. On success IsOpen becomes true,
        /// DeviceID takes deviceId and the read-mode command is sent; if openAsync returns false or
        /// throws, the handlers are detached, the connection is closed and dropped, and
        /// MPOS_FAIL_FAILURE comes back.
        /// </summary>
        public async Task<int> openService(int deviceId = 0,uint timeout = 5)
        {
            MPosDebug.WriteLine("RFIDImplementation openService : START");
            MPosDebug.WriteLine("RFIDImplementation openService : ConnectionString = " + _ConnectionString);
            MPosDebug.WriteLine("RFIDImplementation openService : CommandMode = " + CommandMode.ToString());
            if (IsOpen)
            {
                MPosDebug.WriteLine("RFIDImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine("RFIDImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }

            // A null result returns at once; no handlers are attached yet, so nothing needs
            // undoing.
            _MPosConnection = MPosConnectionBuilderImplementation.Build(InterfaceType, _ConnectionString, (int)CommandMode);

            int ret = 0;
            if (_MPosConnection == null)
            {
                MPosDebug.WriteLine("RFIDImplementation openService : MPosConnectionBuilder.Current.Build failed.");
                MPosDebug.WriteLine("RFIDImplementation openService : END");
                return MPosResult.MPOS_FAIL_FAILURE;
            }
            try
            {
                // Handlers go on before the open attempt, which is why the failure path below has
                // to remove all four again.
                _MPosConnection.addDataReadEvent(onDataReadEvent);
                _MPosConnection.addDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.addConnectedEvent(onConnectedEvent);
                _MPosConnection.addDeviceListUpdateEvent(onDeviceListUpdateEvent);
                if(await _MPosConnection.openAsync(DeviceType, timeout))
                {
                    IsOpen = true;
                    DeviceID = deviceId;
                    // Invoked directly after the open; being async void, it returns at its first
                    // await, so openService does not wait for the read-mode write or the STS_IDLE
                    // notice.
                    onConnectedEvent();
                }
            }
            catch(Exception ex)
            {
                MPosDebug.WriteLine(
                    "RFIDImplementation openService : ex.Message = " + ex.Message);
                // An exception from attaching or opening is logged and treated like a false result
                // from openAsync, so the cleanup below still runs.
                IsOpen = false;
            }

            if (!IsOpen)
            {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);
                // This cleanup close uses a fixed timeout of 10 rather than the caller's timeout.
                await _MPosConnection.closeAsync(10);
                _MPosConnection = null;
                ret = MPosResult.MPOS_FAIL_FAILURE;
            }
            else
            {
                ret = MPosResult.MPOS_SUCCESS;
            }

            // Registration with the builder happens only in slave mode and only after success;
            // closeService removes it again.
            if (CommandMode == MPosCommandMode.MPOSCOMMANDMODE_SLAVE && ret == MPosResult.MPOS_SUCCESS)
            {
                MPosConnectionBuilderImplementation.AddDevice(DeviceID);
            }

            MPosDebug.WriteLine("RFIDImplementation openService : END");
            return ret;
        }

        /// <summary>
        /// Returns MPOS_SUCCESS even when no connection exists, so it can be called on an instance
        /// that never opened.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine("RFIDImplementation closeService : START");
            if (CommandMode == MPosCommandMode.MPOSCOMMANDMODE_SLAVE)
            {
                MPosConnectionBuilderImplementation.RemoveDevice(DeviceID);
            }
            IsOpen = false;
            // Subscribers are cleared here, so callers must subscribe to statusUpdateEvent and
            // dataEvent again after reopening.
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
            MPosDebug.WriteLine("RFIDImplementation closeService : END");
            return MPosResult.MPOS_SUCCESS;
        }

        public bool isOpen()
        {
            return IsOpen;
        }

        /// <summary>
        /// The cast value is not checked against MPosCommandMode; it takes effect at the next
        /// openService and also steers closeService and onConnectedEvent.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine("RFIDImplementation selectCommandMode : START");
            MPosDebug.WriteLine("RFIDImplementation selectCommandMode : commandMode = " + commandMode.ToString());
            CommandMode = (MPosCommandMode)commandMode;
            MPosDebug.WriteLine("RFIDImplementation selectCommandMode : END");
            return MPosResult.MPOS_SUCCESS;
        }

        public int selectInterface(int interfaceType, string address)
        {
            MPosDebug.WriteLine("RFIDImplementation selectInterface : START");
            MPosDebug.WriteLine("RFIDImplementation selectInterface : interfaceType = " + interfaceType.ToString() + " address = " + address);
            // Accepts the number only if it equals a defined MPosInterfaceType value; anything
            // else leaves InterfaceType and _ConnectionString unchanged and returns
            // MPOS_FAIL_INVALID_PARAMETER. The address itself is not checked.
            if (Enum.GetValues(typeof(MPosInterfaceType)).Cast<int>().Any(x => x == interfaceType))
            {
                InterfaceType = (MPosInterfaceType)interfaceType;
                _ConnectionString = address;
                MPosDebug.WriteLine("RFIDImplementation selectInterface : _ConnectionString = " + _ConnectionString);
                MPosDebug.WriteLine("RFIDImplementation selectInterface : END");
                return MPosResult.MPOS_SUCCESS;
            }
            MPosDebug.WriteLine("RFIDImplementation selectInterface : MPOS_FAIL_INVALID_PARAMETER");
            MPosDebug.WriteLine("RFIDImplementation selectInterface : END");
            return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
        }

        /// <summary>
        /// Reports MPOS_FAIL_NO_SUPPORT for every mode without touching the connection.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode)
        {
            return MPosResult.MPOS_FAIL_NO_SUPPORT;
        }

        /// <summary>
        /// Writes the bytes to DeviceID with a 3000 timeout. Null data skips the write and leaves
        /// count at 0, so the result is MPOS_FAIL_HARDWARE_ERROR, the same as a write that reports
        /// zero or fewer bytes.
        /// </summary>
        public async Task<int> directIO(byte[] data)
        {
            MPosDebug.WriteLine("RFIDImplementation directIO : START");

            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("RFIDImplementation directIO : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("RFIDImplementation directIO : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int count = 0;

            if (data != null)
            {
                MPosDebug.WriteLine("RFIDImplementation directIO : data.Length = " + data.Length.ToString());

                count = await _MPosConnection.writeAsync(DeviceID, data, false, true, 3000);
                MPosDebug.WriteLine(
                    "RFIDImplementation directIO : written bytes = " + count.ToString());
            }

            MPosDebug.WriteLine("RFIDImplementation directIO : END");

            if (count <= 0)
            {
                return MPosResult.MPOS_FAIL_HARDWARE_ERROR;
            }

            return MPosResult.MPOS_SUCCESS;
        }

        public event Action<byte[]> dataEvent;

        public event Action<uint> statusUpdateEvent;

        #endregion

        #region - Event -

        /// <summary>
        /// Sends the read-mode command, then reports STS_IDLE. In slave mode MPosBgateCmdBuilder
        /// builds the command for this DeviceID; otherwise a five-byte command carrying DeviceID as
        /// its fourth byte is built only for ids below 255, so the byte cast keeps the id intact.
        /// </summary>
        private async void onConnectedEvent()
        {
            MPosDebug.WriteLine("RFIDImplementation onConnectedEvent");

            byte[] cmd = null;
            if (CommandMode == MPosCommandMode.MPOSCOMMANDMODE_SLAVE)
            {
                cmd = MPosBgateCmdBuilder.getReadModeCmd((uint)DeviceID, BgateDeviceReadMode.MPOS_BGATE_DEVICE_READ_MODE_ON);
            }
            else
            {
                if (DeviceID < 255)
                {
                    cmd = new byte[] { 0x08, 0x7E, 0x52, (byte)(DeviceID), 0x01 };
                }
            }
            // The write is awaited before the status fires, so subscribers see STS_IDLE only after
            // the command has been sent.
            await _MPosConnection.writeAsync(DeviceID, cmd, false, false, 3000);

            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine("RFIDImplementation onConnectedEvent : statusUpdateEvent is null");
            }

            MPosDebug.WriteLine("RFIDImplementation onConnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.STS_IDLE);
        }

        private void onDisconnectedEvent()
        {
            MPosDebug.WriteLine(
                "RFIDImplementation onDisconnectedEvent");

            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine("RFIDImplementation onDisconnectedEvent : statusUpdateEvent is null");
            }
            MPosDebug.WriteLine("RFIDImplementation onDisconnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.STS_OFFLINE);
        }

        /// <summary>
        /// Null data and reads tagged with another device id are dropped; for example, with
        /// DeviceID 3 a read for device 5 never reaches dataEvent.
        /// </summary>
        private void onDataReadEvent(int deviceId, byte[] data)
        {
            MPosDebug.WriteLine("RFIDImplementation onDataReadEvent : deviceId = " + deviceId.ToString() + ", DeviceID = " + DeviceID.ToString());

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
                MPosDebug.WriteLine("RFIDImplementation onDataReadEvent : dataEvent is null");
            }

            dataEvent?.Invoke(data);
        }

        /// <summary>
        /// STS_OFFLINE when DeviceID is missing from the list, an empty list included; STS_IDLE
        /// when it is present.
        /// </summary>
        private void onDeviceListUpdateEvent(int[] devList)
        {
            if (!devList.Any(x => x == DeviceID))
            {
                statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.STS_OFFLINE);
                return;
            }
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.STS_IDLE);
        }

        #endregion
    }
}
