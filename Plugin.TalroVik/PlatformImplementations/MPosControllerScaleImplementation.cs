/*
 * Wraps one scale reached through an IMPosConnection, storing the interface, address and command
 * mode later passed to the connection builder. selectInterface and selectCommandMode prepare these
 * before openService builds the connection, hooks its data, connect, disconnect and device-list
 * callbacks, and after a successful openAsync sends a read-mode command. closeService reverses the
 * hookup, clears subscribers and closes the connection. Reads for this DeviceID are passed to
 * dataEvent, and link changes are reported as STS_IDLE or STS_OFFLINE on statusUpdateEvent. Slave
 * mode also registers the device id with the builder while the service is open.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal class MPosControllerScaleImplementation : MPosControllerScale, MPosControllerDevices
    {
        /// <summary>
        /// Comes from the constructor and is overwritten by openService's deviceId when an open
        /// succeeds; used as the write target and as the filter for incoming reads.
        /// </summary>
        public int DeviceID { get; private set; }

        public MPosDeviceType DeviceType { get; private set; }

        public bool IsOpen { get; private set; }

        public MPosCommandMode CommandMode { get; private set; }


        /// <summary>
        /// Holds a connection only between a successful openService and closeService; otherwise
        /// null.
        /// </summary>
        public IMPosConnection _MPosConnection { get; private set; }

        /// <summary>
        /// Null until selectInterface accepts an interface type; handed to the builder without
        /// change.
        /// </summary>
        public string _ConnectionString { get; private set; }
        public Task<byte[]> getOccuredData()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Starts as None and changes only when selectInterface is given a defined
        /// MPosInterfaceType value.
        /// </summary>
        public MPosInterfaceType InterfaceType { get; private set; } = MPosInterfaceType.None;
        #region - MPosControllerDevice implementations -

        /// <summary>
        /// Stores the id and the unchecked cast of the device type; opening is left to openService.
        /// </summary>
        public MPosControllerScaleImplementation(int deviceType, int deviceId)
        {
            MPosDebug.WriteLine("ScaleImplementation Constructor : START");
            DeviceID = deviceId;
            DeviceType = (MPosDeviceType)deviceType;
            MPosDebug.WriteLine("ScaleImplementation Constructor : DeviceID = " + DeviceID.ToString());
            MPosDebug.WriteLine("ScaleImplementation Constructor : DeviceType = " + DeviceType.ToString());
            MPosDebug.WriteLine("ScaleImplementation Constructor : END");
        }

        /// <summary>
        /// Opens with the DeviceID from construction; the other overload's default deviceId of 0
        /// would replace it on success.
        /// </summary>
        public async Task<int> openService(uint timeout = 5)
        {
            if (IsOpen)
            {
                MPosDebug.WriteLine("ScaleImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine("ScaleImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }
            return await openService(DeviceID, timeout);
        }

        /// <summary>
        /// Reads InterfaceType, _ConnectionString and CommandMode, so the select methods must be
        /// called first. A successful openAsync sets IsOpen, adopts deviceId as DeviceID and sends
        /// the read-mode command; a false result or an exception leads to handler removal, a close
        /// and MPOS_FAIL_FAILURE.
        /// </summary>
        public async Task<int> openService(int deviceId = 0, uint timeout = 5)
        {
            MPosDebug.WriteLine("ScaleImplementation openService : START");
            MPosDebug.WriteLine("ScaleImplementation openService : ConnectionString = " + _ConnectionString);
            MPosDebug.WriteLine("ScaleImplementation openService : CommandMode = " + CommandMode.ToString());
            if (IsOpen)
            {
                MPosDebug.WriteLine("ScaleImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine("ScaleImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }

            // If the builder returns null, nothing has been attached yet, so the early return
            // needs no cleanup.
            _MPosConnection = MPosConnectionBuilderImplementation.Build(InterfaceType, _ConnectionString, (int)CommandMode);

            int ret = 0;
            if (_MPosConnection == null)
            {
                MPosDebug.WriteLine("ScaleImplementation openService : MPosConnectionBuilder.Current.Build failed.");
                MPosDebug.WriteLine("ScaleImplementation openService : END");
                return MPosResult.MPOS_FAIL_FAILURE;
            }

            try
            {
                // Attached ahead of the open attempt; the failure branch below removes each of the
                // four again.
                _MPosConnection.addDataReadEvent(onDataReadEvent);
                _MPosConnection.addDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.addConnectedEvent(onConnectedEvent);
                _MPosConnection.addDeviceListUpdateEvent(onDeviceListUpdateEvent);
                if (await _MPosConnection.openAsync(DeviceType, timeout))
                {
                    IsOpen = true;
                    DeviceID = deviceId;
                    // Called directly after the open; as an async void method it returns at its
                    // first await, so this method does not wait for the command write or the
                    // status event.
                    onConnectedEvent();
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine(
                    "ScaleImplementation openService : ex.Message = " + ex.Message);
                // Any exception from attaching or opening ends up on the same cleanup path as a
                // refused open.
                IsOpen = false;
            }

            if (!IsOpen)
            {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);
                // Cleanup close with a fixed timeout of 10, separate from the caller's timeout.
                await _MPosConnection.closeAsync(10);
                _MPosConnection = null;
                ret = MPosResult.MPOS_FAIL_FAILURE;
            }
            else
            {
                ret = MPosResult.MPOS_SUCCESS;
            }

            // Only a successful slave-mode open adds the device id to the builder; closeService
            // removes it.
            if (CommandMode == MPosCommandMode.MPOSCOMMANDMODE_SLAVE && ret == MPosResult.MPOS_SUCCESS)
            {
                MPosConnectionBuilderImplementation.AddDevice(DeviceID);
            }

            MPosDebug.WriteLine("ScaleImplementation openService : END");
            return ret;
        }

        /// <summary>
        /// Reports success even if no connection exists, so an unopened instance can still be
        /// closed.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine("ScaleImplementation closeService : START");
            if (CommandMode == MPosCommandMode.MPOSCOMMANDMODE_SLAVE)
            {
                MPosConnectionBuilderImplementation.RemoveDevice(DeviceID);
            }
            IsOpen = false;
            // Both subscriber lists are emptied, so handlers must be attached again after the next
            // open.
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
            MPosDebug.WriteLine("ScaleImplementation closeService : END");
            return MPosResult.MPOS_SUCCESS;
        }

        public bool isOpen()
        {
            return IsOpen;
        }

        /// <summary>
        /// No range check on the cast; the new mode matters only from the next openService onward
        /// and in closeService and onConnectedEvent.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine("ScaleImplementation selectCommandMode : START");
            MPosDebug.WriteLine("ScaleImplementation selectCommandMode : commandMode = " + commandMode.ToString());
            CommandMode = (MPosCommandMode)commandMode;
            MPosDebug.WriteLine("ScaleImplementation selectCommandMode : END");
            return MPosResult.MPOS_SUCCESS;
        }

        public int selectInterface(int interfaceType, string address)
        {
            MPosDebug.WriteLine("ScaleImplementation selectInterface : START");
            MPosDebug.WriteLine("ScaleImplementation selectInterface : interfaceType = " + interfaceType.ToString() + " address = " + address);
            // The number must equal a defined MPosInterfaceType value; otherwise nothing is stored
            // and MPOS_FAIL_INVALID_PARAMETER is returned. The address is stored unchecked.
            if (Enum.GetValues(typeof(MPosInterfaceType)).Cast<int>().Any(x => x == interfaceType))
            {
                InterfaceType = (MPosInterfaceType)interfaceType;
                _ConnectionString = address;
                MPosDebug.WriteLine("ScaleImplementation selectInterface : _ConnectionString = " + _ConnectionString);
                MPosDebug.WriteLine("ScaleImplementation selectInterface : END");
                return MPosResult.MPOS_SUCCESS;
            }
            MPosDebug.WriteLine("ScaleImplementation selectInterface : MPOS_FAIL_INVALID_PARAMETER");
            MPosDebug.WriteLine("ScaleImplementation selectInterface : END");
            return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
        }

        /// <summary>
        /// MPOS_FAIL_NO_SUPPORT for any mode, with no I/O.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode)
        {
            return MPosResult.MPOS_FAIL_NO_SUPPORT;
        }

        /// <summary>
        /// Requires an open service. A 3000 timeout write to DeviceID; null data leaves count at 0,
        /// which, like a write reporting zero or fewer bytes, yields MPOS_FAIL_HARDWARE_ERROR.
        /// </summary>
        public async Task<int> directIO(byte[] data)
        {
            MPosDebug.WriteLine("ScaleImplementation directIO : START");

            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("ScaleImplementation directIO : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("ScaleImplementation directIO : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int count = 0;

            if (data != null)
            {
                MPosDebug.WriteLine("ScaleImplementation directIO : data.Length = " + data.Length.ToString());

                count = await _MPosConnection.writeAsync(DeviceID, data, false, true, 3000);
                MPosDebug.WriteLine(
                    "ScaleImplementation directIO : written bytes = " + count.ToString());
            }

            MPosDebug.WriteLine("ScaleImplementation directIO : END");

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
        /// Sends the read-mode command, then fires STS_IDLE. Slave mode takes the command from
        /// MPosBgateCmdBuilder for DeviceID; other modes build a five-byte command whose fourth
        /// byte is DeviceID, only when the id is below 255 so the byte cast does not cut it.
        /// </summary>
        private async void onConnectedEvent()
        {
            MPosDebug.WriteLine("ScaleImplementation onConnectedEvent");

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
            // Awaited first, so STS_IDLE is raised only after the command write finishes.
            await _MPosConnection.writeAsync(DeviceID, cmd, false, false, 3000);

            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine("ScaleImplementation onConnectedEvent : statusUpdateEvent is null");
            }

            MPosDebug.WriteLine("ScaleImplementation onConnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.STS_IDLE);
        }

        private void onDisconnectedEvent()
        {
            MPosDebug.WriteLine(
                "ScaleImplementation onDisconnectedEvent");

            if (statusUpdateEvent == null)
            {
                MPosDebug.WriteLine("ScaleImplementation onDisconnectedEvent : statusUpdateEvent is null");
            }
            MPosDebug.WriteLine("ScaleImplementation onDisconnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.STS_OFFLINE);
        }

        /// <summary>
        /// Null data is ignored, as are reads for other ids; with DeviceID 2, a read tagged 7 is
        /// dropped.
        /// </summary>
        private void onDataReadEvent(int deviceId, byte[] data)
        {
            MPosDebug.WriteLine("ScaleImplementation onDataReadEvent : deviceId = " + deviceId.ToString() + ", DeviceID = " + DeviceID.ToString());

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
                MPosDebug.WriteLine("ScaleImplementation onDataReadEvent : dataEvent is null");
            }
            dataEvent?.Invoke(data);
        }

        /// <summary>
        /// An empty list or one without DeviceID yields STS_OFFLINE; a list containing it yields
        /// STS_IDLE.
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
