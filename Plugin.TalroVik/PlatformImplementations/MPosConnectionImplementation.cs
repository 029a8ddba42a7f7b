/*
 * Manages one socket connection to a device, either TCP over Ethernet or Wi-Fi or Bluetooth
 * RFCOMM, using the Windows StreamSocket API. openAsync parses the connection info and connects
 * while holding a process-wide semaphore. startReadTask then sends a first command and launches a
 * background loop that reads incoming bytes into a data parser and reconnects when the connected
 * flag drops. The parser is built with the two queue handlers as callbacks, and those handlers
 * raise data, status and device-list events to subscribers; the device list also feeds the device
 * id lookups. Writes go out in chunks of at most 1024 bytes with an optional per-device header, or
 * are buffered in page or transaction mode until clearBufferStored sends them.
 */
using Plugin.TalroVik.Abstractions;
using System.Net.Sockets;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth.Rfcomm;
using System.Diagnostics;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// One instance owns one socket, one background read task and one stored-data buffer;
    /// subscribers are attached through the add and remove event methods rather than directly.
    /// </summary>
    class MPosConnectionImplementation : IMPosConnection
    {
        private string _DebugId;

        /// <summary>
        /// Static, so it is shared by every instance: only one connection in the process can be
        /// inside openAsync's connect step or closeSocket's teardown at a time.
        /// </summary>
        private static SemaphoreSlim _SocketSemaphore = new SemaphoreSlim(1, 1);

        private MPosDeviceType _DeviceType { get; set; }

        /// <summary>
        /// Stays null unless the constructor's command mode is BGATEWAY or STAR_IMPACT; readAsync
        /// and the queue handlers dereference it.
        /// </summary>
        public MPosDataParser _DataParser { get; private set; } = null;
        public MPosInterfaceType _ConnectionType { get; private set; } = MPosInterfaceType.TYPE_UNKNOWN;

        /// <summary>
        /// Sorted ascending and replaced as a whole whenever a PNP_COMMAND packet arrives, so
        /// First() is the lowest id; it stays empty until the first such packet.
        /// </summary>
        private List<int> _DeviceIdList = new List<int>();

        /// <summary>
        /// These events are private; callers subscribe through the add methods, which first remove
        /// the delegate so the same handler is never attached twice.
        /// </summary>
        private event Action<int[]> _DevListUpdateEvent = null;
        private event Action<int, byte[]> _StatusUpdateEvent = null;
        private event Action<int, byte[]> _DataEvent = null;
        private event Action _DisconnectedEvent = null;
        private event Action _ConnectedEvent = null;

        /// <summary>
        /// Chooses the header format in writeSocketAsync, the first command in startReadTask and
        /// the shared-device check in closeAsync.
        /// </summary>
        public MPosCommandMode _CommandMode { get; set; }

        /// <summary>
        /// Filled by openAsync from the connection info and reused by the read loop when it
        /// reconnects.
        /// </summary>
        private string _HostAddress { get; set; }
        private string _ServiceName { get; set; }
        public string _ConnectionInfo { get; set; }

        private StreamSocket _Streamsocket { get; set; } = null;
        private bool _IsConnected { get; set; } = false;
        /// <summary>
        /// Set for the whole duration of a chunked write; connectableStateTask skips its probe
        /// while it is true.
        /// </summary>
        private bool _WritingInProgress { get; set; } = false;
        /// <summary>
        /// When either of these flags is set, writeAsync appends data to _DataStored instead of
        /// sending it, until clearBufferStored flushes the buffer.
        /// </summary>
        public bool _PageModeInOut { get; set; } = false;
        public bool _TransactionModeInOut { get; set; } = false;

        /// <summary>
        /// The background read task and its cancellation source; startReadTask creates them and
        /// cancelAllTasks cancels them, waits for the task and clears both.
        /// </summary>
        Task _StatusEventTask = null;
        CancellationTokenSource _StatusEventCts = null;

        /// <summary>
        /// commandMode arrives as an int and is cast to MPosCommandMode without a range check; a
        /// null or empty connectionInfo leaves _ConnectionInfo unset, and openAsync then reads it.
        /// </summary>
        public MPosConnectionImplementation(MPosInterfaceType connectionType, string connectionInfo, int commandMode)
        {
            // DebugId
            _DebugId = DebugHelper.GetId(this);
            _ConnectionType = connectionType;
            _CommandMode = (MPosCommandMode)commandMode;

            if (!string.IsNullOrEmpty(connectionInfo))
            {
                _ConnectionInfo = connectionInfo;
            }

            // BGATEWAY gets its own parser subclass; STAR_IMPACT gets the base parser. Both
            // receive the status and normal queue handlers of this class as callbacks, and any
            // other mode leaves _DataParser null.
            switch ((MPosCommandMode)commandMode)
            {
                case MPosCommandMode.BGATEWAY:
                    _DataParser = new MPosBgateDataParser(onStatusDataQueueUpdateEvent, onNormalDataQueueUpdateEvent);
                    break;
                case MPosCommandMode.STAR_IMPACT:
                    _DataParser = new MPosDataParser(onStatusDataQueueUpdateEvent, onNormalDataQueueUpdateEvent);
                    break;
                default:
                    break;
            }
        }

        public bool isConnected()
        {
            return _IsConnected;
        }

        /// <summary>
        /// Returns true when already connected, without reconnecting. Otherwise it connects, sends
        /// the first command and starts the read loop, and reports success only when both steps
        /// work. timeout is in seconds and is turned into milliseconds in connectSocketAsync.
        /// </summary>
        public async Task<bool> openAsync(MPosDeviceType deviceType, uint timeout = 3)
        {
            int result = (int)MPosErrorCode.ERR_FAILURE;

            _DeviceType = deviceType;

            MPosDebug.WriteLine("ConnectionImplementation openAsync : START", _DebugId);
            MPosDebug.WriteLine("ConnectionImplementation openAsync : _IsConnected = " + _IsConnected.ToString(), _DebugId);

            // The early return also skips recording the host and service, so a second open reuses
            // the state of the first one.
            if (_IsConnected) 
            {
                MPosDebug.WriteLine("ConnectionImplementation openAsync : END", _DebugId);
                return _IsConnected;
            }

            switch (_ConnectionType)
            {
                // Ethernet and Wi-Fi accept "host" or "host:port". For example, "host:9200" gives
                // host "host" and service "9200", and a plain "host" falls back to service "9100".
                // Split keeps only the first two parts, so any text after a second colon is
                // dropped.
                case MPosInterfaceType.TYPE_ETHERNET: 
                case MPosInterfaceType.TYPE_WIFI:
                    _HostAddress = _ConnectionInfo;
                    _ServiceName = "9100";
                    
                    if (_ConnectionInfo.Contains(":"))
                    {
                        string[] addressAndService = _ConnectionInfo.Split(':');
                        _HostAddress = addressAndService[0];
                        _ServiceName = addressAndService[1];
                    }
                    break;
                // For RFCOMM the connection info is the Bluetooth address, and service "1" is used
                // only if connectSocketAsync cannot resolve the serial-port service. Other
                // interface types leave host and service as they were.
                case MPosInterfaceType.TYPE_BLUETOOTH_RFCOMM:
                    _HostAddress = _ConnectionInfo;
                    _ServiceName = "1";
                    break;
            }

            MPosDebug.WriteLine("ConnectionImplementation openAsync : _HostAddress = " + _HostAddress, _DebugId);
            MPosDebug.WriteLine("ConnectionImplementation openAsync : _ServiceName = " + _ServiceName, _DebugId);

            try
            {
                // The static semaphore serialises this connect against closeSocket and against any
                // other instance opening at the same time. connectSocketAsync does not take the
                // semaphore itself.
                await _SocketSemaphore.WaitAsync();

                result = await connectSocketAsync(_HostAddress, _ServiceName, timeout);

                if (result == (int)MPosErrorCode.SUCCESS)
                {
                    // connectSocketAsync has already set _IsConnected to true through
                    // fireConnectedEvent, so this step overrides that flag with the outcome of
                    // sending the first command and starting the read loop.
                    if (await startReadTask(deviceType))
                    {
                        _IsConnected = true;
                    }
                    else
                    {
                        _IsConnected = false;
                    }
                }
                else
                {
                    MPosDebug.WriteLine("ConnectionImplementation openAsync : connectSocketAsync failed. result = " + result.ToString(), _DebugId);
                }
            }
            finally
            {
                _SocketSemaphore.Release();
            }

            // On any failure the half-started read task is cancelled and the socket is released,
            // so a later openAsync starts from a clean state.
            if (!_IsConnected)
            {
                cancelAllTasks();

                await closeSocket();
            }

            MPosDebug.WriteLine("ConnectionImplementation openAsync : _IsConnected = " + _IsConnected.ToString(), _DebugId);
            MPosDebug.WriteLine("ConnectionImplementation openAsync : END", _DebugId);

            return _IsConnected;
        }
        /// <summary>
        /// Returns an MPosErrorCode as an int: SUCCESS, ERR_NOT_PERMISSION when the Bluetooth
        /// permission check returns false, or ERR_FAILURE when any connect step throws. An
        /// exception thrown by the permission check is only logged, and the connection attempt goes
        /// ahead.
        /// </summary>
        private async Task<int> connectSocketAsync(string hostName, string serviceName, uint timeout)
        {
            int result = (int)MPosErrorCode.ERR_FAILURE;

            MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : START");
            MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : hostName = " + hostName + ", serviceName = " + serviceName);

            try
            {
                if (_ConnectionType == MPosInterfaceType.TYPE_BLUETOOTH_RFCOMM)
                {
                    bool checkPermission = await MPosRfcommBluetoothHelper.checkBluetoothPermission(hostName);

                    if (checkPermission == false)
                    {
                        MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : NO PERMISSION", _DebugId);
                        MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : END", _DebugId);
                        return (int)MPosErrorCode.ERR_NOT_PERMISSION;
                    }
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : ex = " + ex.Message, _DebugId);
            }

            try
            {
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : SocketSemaphore BEFORE ENTER", _DebugId);

                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : SocketSemaphore ENTERED", _DebugId);

                // Any previous socket is disposed before a new one is created, so the field holds
                // at most one live socket.
                if (_Streamsocket != null)
                {
                    _Streamsocket.Dispose();
                }

                _Streamsocket = new StreamSocket();
                // 1024 bytes matches the largest payload chunk that writeSocketAsync sends in one
                // StoreAsync.
                _Streamsocket.Control.OutboundBufferSizeInBytes = 1024;

                RfcommDeviceService rfservice = null;

                // Resolves the RFCOMM id and takes the first SerialPort service from an uncached
                // lookup. When the id lookup returns null, rfservice stays null and the raw
                // address with serviceName is used below. An empty service list throws on the
                // index, which the catch turns into ERR_FAILURE.
                if (_ConnectionType == MPosInterfaceType.TYPE_BLUETOOTH_RFCOMM)
                {
                    var rfcommId = await MPosRfcommBluetoothHelper.getRfcommId(hostName);

                    if (rfcommId != null)
                    {
                        var device = await BluetoothDevice.FromIdAsync(rfcommId);
                        var rfcommServices = await device.GetRfcommServicesForIdAsync(RfcommServiceId.SerialPort, BluetoothCacheMode.Uncached);
                        rfservice = rfcommServices.Services[0];
                    }
                }

                using (var cts = new CancellationTokenSource())
                {
                    // timeout is in seconds; for example, 3 cancels the connect after 3000 ms, and
                    // the cancellation surfaces as an exception in the catch below.
                    cts.CancelAfter((int)timeout * 1000);

                    MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : ConnectAsync-1", _DebugId);
                    if (_ConnectionType == MPosInterfaceType.TYPE_BLUETOOTH_RFCOMM)
                    {
                        if (rfservice == null)
                        {
                            await _Streamsocket.ConnectAsync(new HostName(hostName), serviceName).AsTask(cts.Token);
                        }
                        else
                        {
                            await _Streamsocket.ConnectAsync(rfservice.ConnectionHostName, rfservice.ConnectionServiceName).AsTask(cts.Token);
                        }
                    }
                    else
                    {
                        await _Streamsocket.ConnectAsync(new HostName(hostName), serviceName).AsTask(cts.Token);
                    }

                    MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : ConnectAsync-2", _DebugId);
                }

                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : Information.LocalAddress = " + _Streamsocket.Information.LocalAddress, _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : Information.LocalPort = " + _Streamsocket.Information.LocalPort, _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : Information.RemoteHostName = " + _Streamsocket.Information.RemoteHostName, _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : Information.RemoteAddress = " + _Streamsocket.Information.RemoteAddress, _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : Information.RemotePort = " + _Streamsocket.Information.RemotePort, _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : Information.RemoteServiceName = " + _Streamsocket.Information.RemoteServiceName, _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : OutboundBufferSizeInBytes = " + _Streamsocket.Control.OutboundBufferSizeInBytes.ToString(), _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : NoDelay = " + _Streamsocket.Control.NoDelay.ToString(), _DebugId);

                // A short pause after connecting. fireConnectedEvent then sets _IsConnected to
                // true and notifies Connected subscribers before the caller has sent any command.
                await Task.Delay(100);

                fireConnectedEvent();

                result = (int)MPosErrorCode.SUCCESS;

                rfservice = null;
            }
            catch (Exception ex)
            {
                // A failed connect disposes the socket and sets it to null, so readAsync and
                // writeAsync return early until a reconnect succeeds.
                result = (int)MPosErrorCode.ERR_FAILURE;

                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : ex = " + ex.Message + ", ex.HResult = " + ex.HResult, _DebugId);

                if (_Streamsocket != null)
                {
                    _Streamsocket.Dispose();
                }
                _Streamsocket = null;
            }
            finally
            {
                MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : SocketSemaphore LEAVE", _DebugId);
            }

            MPosDebug.WriteLine("ConnectionImplementation connectSocketAsync : END", _DebugId);

            return result;
        }

        /// <summary>
        /// In BGATEWAY mode, if the connection builder still reports a device count above zero, the
        /// socket is left open and true is returned. Otherwise the read task is cancelled first, so
        /// the loop cannot reconnect, and the socket is then closed.
        /// </summary>
        public async Task<bool> closeAsync(uint timeout = 3)
        {
            MPosDebug.WriteLine("ConnectionImplementation closeAsync : START");

            if (_CommandMode == MPosCommandMode.BGATEWAY) {
                if (MPosConnectionBuilderImplementation.GetDeviceCount() > 0)
                {
                    MPosDebug.WriteLine("ConnectionImplementation closeAsync : END");
                    return true;
                } else {
                    MPosDebug.WriteLine("ConnectionImplementation closeAsync : other device is using, count = " + MPosConnectionBuilderImplementation.GetDeviceCount().ToString());
                }
            }

            cancelAllTasks();

            // closeSocket is started here and awaited only at the return, so it runs after the log
            // line.
            var result = closeSocket();

            MPosDebug.WriteLine("ConnectionImplementation closeAsync : END");

            return await result;
        }
        /// <summary>
        /// Always returns true. It waits 250 ms before taking the shared semaphore and 250 ms
        /// before releasing it, clears any stored page or transaction data, and resets the
        /// connected flag. It does not raise the Disconnected event.
        /// </summary>
        private async Task<bool> closeSocket()
        {
            MPosDebug.WriteLine("ConnectionImplementation closeSocket : START", _DebugId);

            try
            {
                await Task.Delay(250);

                await _SocketSemaphore.WaitAsync();

                _DataStored = null;

                _IsConnected = false;

                MPosDebug.WriteLine("ConnectionImplementation closeSocket : Semaphore ENTER", _DebugId);

                if (_Streamsocket != null)
                {
                    MPosDebug.WriteLine("ConnectionImplementation closeSocket : _streamsocket Dispose", _DebugId);
                    _Streamsocket.Dispose();
                    _Streamsocket = null;
                }
            }
            finally
            {
                MPosDebug.WriteLine("ConnectionImplementation closeSocket : Semaphore LEAVE", _DebugId);

                await Task.Delay(250);

                _SocketSemaphore.Release();
            }

            MPosDebug.WriteLine("ConnectionImplementation closeSocket : END", _DebugId);

            return true;
        }

        /// <summary>
        /// Returns null when there is no socket or nothing was read; otherwise returns a copy of
        /// the bytes from one read. The copy is also queued into the data parser, and label
        /// printers pass isBusy as true. A timeout of 0 waits with no limit, which is how the read
        /// loop calls it.
        /// </summary>
        public async Task<byte[]> readAsync(uint timeoutInmilliseconds = 3000)
        {
            byte[] readResult = null;

            MPosDebug.WriteLine("ConnectionImplementation readAsync : START", _DebugId);

            if (_Streamsocket == null)
            {
                MPosDebug.WriteLine("ConnectionImplementation readAsync : Socket is null", _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation readAsync : END", _DebugId);
                return null;
            }

            await readSocketAsync((readData) =>
            {
                readResult = new byte[readData.Length];
                System.Buffer.BlockCopy(readData, 0, readResult, 0, readData.Length);

                bool isBusy = false;
                if (_DeviceType == MPosDeviceType.TYPE_LABEL_PRINTER)
                {
                    isBusy = true;
                }

                // This is the point where received bytes enter the parser, whose two queues are
                // drained by the status and normal queue handlers of this class.
                _DataParser.dataEnqueue(readResult, isBusy);
            }, timeoutInmilliseconds);

            MPosDebug.WriteLine("ConnectionImplementation readAsync : END", _DebugId);

            return readResult;
        }
        /// <summary>
        /// Performs at most one load of up to 4096 bytes and returns how many were handed to
        /// resultAction, or 0 on no socket, no data or an error. A read error is passed to
        /// onReadWriteErrorEvent, which may mark the connection as lost.
        /// </summary>
        private async Task<int> readSocketAsync(Action<byte[]> resultAction, uint timeoutInmilliseconds = 3000)
        {
            int readByteCount = 0;

            MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : START", _DebugId);
            MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : timeoutInmilliseconds = " + timeoutInmilliseconds.ToString(), _DebugId);

            if (_Streamsocket == null)
            {
                MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : _streamsocket is null", _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : END", _DebugId);
                return 0;
            }

            // A 100 ms pause before each read; together with the loop's 20 ms delay, this limits
            // how fast the read loop can spin.
            await Task.Delay(100);

            using (DataReader reader = new DataReader(_Streamsocket.InputStream))
            {
                // Partial lets LoadAsync finish as soon as any bytes arrive instead of waiting for
                // all 4096.
                reader.InputStreamOptions = InputStreamOptions.Partial;

                using (var cts = new CancellationTokenSource())
                {
                    if (timeoutInmilliseconds > 0)
                    {
                        cts.CancelAfter((int)timeoutInmilliseconds);
                    }

                    try
                    {
                        MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : LoadAsync-1", _DebugId);

                        uint inBufferCnt = 0;

                        // With a timeout of 0 no token is attached, so LoadAsync waits until data
                        // arrives or the stream fails.
                        if (timeoutInmilliseconds > 0)
                        {
                            inBufferCnt = await reader.LoadAsync(4096).AsTask(cts.Token);
                        }
                        else
                        {
                            inBufferCnt = await reader.LoadAsync(4096);
                        }

                        MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : LoadAsync-2", _DebugId);

                        MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : inBufferCnt = " + inBufferCnt.ToString(), _DebugId);

                        if (inBufferCnt > 0)
                        {
                            byte[] retData = new byte[inBufferCnt];

                            MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : ReadBytes-1", _DebugId);

                            reader.ReadBytes(retData);

                            MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : ReadBytes-2", _DebugId);

                            MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : hexaString = " + MPosByteArrayHelper.hexaString(retData), _DebugId);

                            resultAction(retData);

                            readByteCount = retData.Length;
                        }
                    }
                    catch (Exception e)
                    {
                        MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : onReadWriteErrorEvent");

                        onReadWriteErrorEvent((uint)e.HResult, e.Message);

                        reader.DetachStream();

                        if (e is System.Threading.Tasks.TaskCanceledException)
                        {
                            MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : System.Threading.Tasks.TaskCanceledException");
                        }
                    }
                }

                // Detaching before the reader is disposed keeps the socket's input stream open for
                // the next read.
                reader.DetachStream();
            }

            MPosDebug.WriteLine("ConnectionImplementation readSocketAsync : END", _DebugId);

            return readByteCount;
        }

        /// <summary>
        /// Returns the number of payload bytes accepted, or 0 when there is no socket or data is
        /// null. For example, in page mode with 10 bytes already stored, a 5-byte call stores 15
        /// bytes and returns 5 without sending anything. storeData set to false forces a direct
        /// send even in those modes.
        /// </summary>
        public async Task<int> writeAsync(int deviceId, byte[] data, bool storeData = true, bool addHeader = true, uint timeoutInmilliseconds = 3000)
        {
            MPosDebug.WriteLine("ConnectionImplementation writeAsync : START", _DebugId);

            if (_Streamsocket == null || data == null)
            {
                MPosDebug.WriteLine("ConnectionImplementation writeAsync : Socket is null or data is null", _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation writeAsync : END", _DebugId);
                return 0;
            }

            MPosDebug.WriteLine("ConnectionImplementation writeAsync : data.length = " + data.Length.ToString(), _DebugId);
            MPosDebug.WriteLine("ConnectionImplementation writeAsync : _CommandMode = " + _CommandMode.ToString(), _DebugId);
            MPosDebug.WriteLine("ConnectionImplementation writeAsync : _PageModeInOut = " + _PageModeInOut.ToString() + " _TransactionModeInOut = " + _TransactionModeInOut.ToString(), _DebugId);

            if ((_TransactionModeInOut && storeData) || (_PageModeInOut && storeData))
            {
                if (_DataStored != null)
                {
                    byte[] result = new byte[_DataStored.Length + data.Length];
                    System.Buffer.BlockCopy(_DataStored, 0, result, 0, _DataStored.Length);
                    System.Buffer.BlockCopy(data, 0, result, _DataStored.Length, data.Length);
                    _DataStored = result;
                }
                else
                {
                    _DataStored = data;
                }

                MPosDebug.WriteLine("ConnectionImplementation writeAsync : Data size to add  (" + data.Length.ToString() + ") bytes", _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation writeAsync : stored data size to add  (" + _DataStored.Length.ToString() + ") bytes", _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation writeAsync : END", _DebugId);
                return data.Length;
            }
            else
            {
                int bytesWritten = await writeSocketAsync(deviceId, data, addHeader, timeoutInmilliseconds);

                MPosDebug.WriteLine("ConnectionImplementation writeAsync : bytesWritten = " + bytesWritten.ToString(), _DebugId);

                MPosDebug.WriteLine("ConnectionImplementation writeAsync : END", _DebugId);

                return bytesWritten;
            }
        }
        /// <summary>
        /// Sends data in chunks of at most 1024 bytes and returns the total payload bytes written.
        /// For example, 2500 bytes go out as 1024, 1024 and 452. When addHeader is set and deviceId
        /// is below 255, each chunk is wrapped in a device header. The first write error ends the
        /// loop.
        /// </summary>
        private async Task<int> writeSocketAsync(int deviceId, byte[] data, bool addHeader, uint timeoutInmilliseconds)
        {
            int writtenCount = 0;
            int restWriteCount = 0;
            int writeCount = 0;

            MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : START", _DebugId);
            MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : timeoutInmilliseconds = " + timeoutInmilliseconds.ToString(), _DebugId);

            if (_Streamsocket == null || data == null)
            {
                MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : _Streamsocket is null or data is null", _DebugId);
                MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : END", _DebugId);
                return 0;
            }

            restWriteCount = data.Length;

            int mPosheaderLength = 0;

            _WritingInProgress = true;

            while (restWriteCount > 0)
            {
                byte[] cmdToWrite = null;

                int packetLength = 0;

                MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : nRestCount = " + restWriteCount.ToString(), _DebugId);

                if (restWriteCount > 1024)
                {
                    packetLength = 1024;
                }
                else
                {
                    packetLength = restWriteCount;
                }

                // writtenCount is the offset into the original data, so each pass takes the next
                // unsent slice.
                cmdToWrite = data.Skip(writtenCount).Take(packetLength).ToArray();

                if (addHeader && deviceId < 255)
                {
                    // BGATEWAY wraps the chunk in page-start and page-end commands around the
                    // header-wrapped data, all built by MPosBgateCmdBuilder.
                    if (_CommandMode == MPosCommandMode.BGATEWAY)
                    {
                        cmdToWrite = MPosByteArrayHelper.concat(new byte[][] {
                            MPosBgateCmdBuilder.getPageStartEndCmd((uint)deviceId, BgateMultiConnectionPage.START),
                            MPosBgateCmdBuilder.addMPosHeaderData((uint)deviceId, cmdToWrite),
                            MPosBgateCmdBuilder.getPageStartEndCmd((uint)deviceId, BgateMultiConnectionPage.END)
                            });
                    }
                    else
                    {

                        // The direct-mode header is three fixed bytes, the device id and the chunk
                        // length as four bytes, least significant first. For example, 1024 gives
                        // uHigh 0, uMiddle 0, uLow 4 and uLowest 0, so the length bytes are 00 04
                        // 00 00.
                        int writeCnt = cmdToWrite.Length;
                        int uHigh = writeCnt / (256 * 256 * 256);
                        int uBuf = writeCnt % (256 * 256 * 256);
                        int uMiddle = uBuf / (256 * 256);
                        int uBuf2 = uBuf % (256 * 256);
                        int uLow = uBuf2 / 256;
                        int uLowest = uBuf2 % 256;

                        byte[] header = { 0x08, 0x7E, 0x64, (byte)deviceId, (byte)uLowest, (byte)uLow, (byte)uMiddle, (byte)uHigh };

                        cmdToWrite = MPosByteArrayHelper.concat(new byte[][] { header, cmdToWrite });
                    }
                }

                // A fresh DataWriter is created for each chunk and detached afterwards, so
                // disposing it does not close the socket's output stream.
                using (DataWriter writer = new DataWriter(_Streamsocket.OutputStream))
                {
                    writer.WriteBytes(cmdToWrite);

                    using (var cts = new CancellationTokenSource())
                    {
                        if (timeoutInmilliseconds > 0)
                        {
                            cts.CancelAfter((int)timeoutInmilliseconds);
                        }

                        try
                        {
                            // The token bounds only StoreAsync; FlushAsync is awaited without a
                            // timeout.
                            writeCount = (int)await writer.StoreAsync().AsTask(cts.Token);

                            await writer.FlushAsync();

                            MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : writtenBytes = " + writeCount.ToString(), _DebugId);

                            // the header added in BGATEWAY mode is 22 bytes, in direct mode 8.
                            if (addHeader && deviceId < 255 && writeCount == cmdToWrite.Length)
                            {
                                // Subtracting the header length only when the whole wrapped chunk
                                // was stored makes writeCount count payload bytes, so the offset
                                // and the remaining count advance by the chunk size.
                                writeCount = writeCount - (_CommandMode == MPosCommandMode.BGATEWAY ? 22 : 8);
                            }
                        }
                        catch (Exception e)
                        {
                            MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : onReadWriteErrorEvent");

                            onReadWriteErrorEvent((uint)e.HResult, e.Message);

                            writer.DetachStream();

                            MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : ex = " + e.Message + ", ex.HResult = " + e.HResult.ToString("X2"), _DebugId);

                            // Setting both counts to zero ends the while loop after this pass, and
                            // writtenCount keeps only the bytes sent before the error.
                            restWriteCount = 0;
                            writeCount = 0;
                        }
                    }

                    writer.DetachStream();
                }

                writtenCount += writeCount;

                restWriteCount -= writeCount;
            }

            _WritingInProgress = false;

            MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : total writtenBytes = " + writtenCount.ToString() + ", mPosHeaderLength = " + mPosheaderLength.ToString(), _DebugId);

            MPosDebug.WriteLine("ConnectionImplementation writeSocketAsync : END", _DebugId);

            return writtenCount;
        }

        /// <summary>
        /// Polls every 10 ms until the device id list is non-empty and returns its count, or 0 once
        /// more than timeout milliseconds have passed. The stopwatch is stopped for each check and
        /// restarted afterwards, so it measures the time spent in the delays.
        /// </summary>
        private async Task<int> waitForDeviceIdToBeAdded(uint timeout = 1000)
        {
            if (_DeviceIdList.Count == 0)
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                while (_DeviceIdList.Count == 0)
                {
                    await Task.Delay(10);
                    stopWatch.Stop();
                    if (stopWatch.ElapsedMilliseconds > timeout)
                    {
                        MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : TIME-OUT", _DebugId);
                        return 0;
                    }
                    stopWatch.Start();
                }
            }
            return _DeviceIdList.Count;
        }

        public int[] getAllDeviceId()
        {
            return _DeviceIdList.ToArray();
        }

        /// <summary>
        /// With no deviceType it returns the first, and therefore lowest, id in the sorted list.
        /// With a printer, scanner or BCD object it returns the lowest id in [10,20), [40,50) or
        /// [110,120) respectively. For example, list {11,15,42} with a printer gives 11. A timeout
        /// or an unmatched type gives -1.
        /// </summary>
        public async Task<int> getLowestDeviceId(uint timeout = 1500, object deviceType = null)
        {
            MPosDebug.WriteLine("ConnectionImplementation getLowestDeviceId : START");

            int result = (int)MPosErrorCode.ERR_FAILURE;

            if (deviceType == null)
            {
                if (await waitForDeviceIdToBeAdded(timeout) > 0)
                {
                    int lowestId = _DeviceIdList.First();
                    MPosDebug.WriteLine("ConnectionImplementation getLowestDeviceId : id = " + lowestId.ToString());
                    MPosDebug.WriteLine("ConnectionImplementation getLowestDeviceId : END");
                    return lowestId;
                }
            }

            // Reached also when deviceType is null and the first wait timed out; the second wait
            // then runs the full timeout again, and the zero-width range 0..0 yields -1.
            result = -1;

            int startIndex = 0;
            int endIndex = 0;

            if (await waitForDeviceIdToBeAdded(timeout) > 0)
            {
                if (deviceType is MPosDevicePrinterImplementation)
                {
                    startIndex = 10;
                    endIndex = 20;
                }
                else if (deviceType is MPosControllerScannerImplementation)
                {
                    startIndex = 40;
                    endIndex = 50;
                }
                else if (deviceType is MPosControllerBCDImplementation)
                {
                    startIndex = 110;
                    endIndex = 120;
                }
            }

            // With startIndex and endIndex both 0, as for an unknown type or a timed-out wait, no
            // id can match and the result is -1.
            var ids = _DeviceIdList.Where(x => (x >= startIndex && x < endIndex));
            result = ids.Count() > 0 ? ids.First() : -1;

            MPosDebug.WriteLine("ConnectionImplementation getLowestDeviceId : devId = " + result.ToString());

            MPosDebug.WriteLine("ConnectionImplementation getLowestDeviceId : END");

            return result;
        }

        /// <summary>
        /// True only when deviceId is in a known range, deviceType is the matching implementation
        /// class and the id is in the current list. For example, 42 with a scanner object and 42 in
        /// the list gives true. Ids 0 and 255 or above are rejected before waiting for the list.
        /// </summary>
        public async Task<bool> isAvailableDeviceId(object deviceType, uint deviceId, uint timeout = 1000)
        {
            MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : START", _DebugId);
            MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : deviceId = " + deviceId.ToString(), _DebugId);

            bool result = false;

            if (deviceId == 0 || deviceId >= 255)
            {
                MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : END", _DebugId);
                return result;
            }

            if (await waitForDeviceIdToBeAdded(timeout) > 0)
            {
                if (deviceId >= 10 && deviceId <= 19)
                {
                    MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : POS Printer, deviceId = " + deviceId.ToString(), _DebugId);

                    var printer = deviceType as MPosDevicePrinterImplementation;
                    result = printer != null ? _DeviceIdList.Any(x => x == deviceId) : false;
                }
                else if (deviceId >= 40 && deviceId <= 49)
                {
                    MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : Barcode Scanner, deviceId = " + deviceId.ToString(), _DebugId);
                    var controller = deviceType as MPosControllerScannerImplementation;
                    result = controller != null ? _DeviceIdList.Any(x => x == deviceId) : false;
                }
                else if (deviceId >= 110 && deviceId <= 119)
                {
                    MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : BCD, deviceId = " + deviceId.ToString(), _DebugId);
                    var controller = deviceType as MPosControllerBCDImplementation;
                    result = controller != null ? _DeviceIdList.Any(x => x == deviceId) : false;
                }
            }

            MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : result = " + result.ToString(), _DebugId);

            MPosDebug.WriteLine("ConnectionImplementation isAvailableDeviceId : END", _DebugId);

            return result;
        }

        public void addDataReadEvent(Action<int, byte[]> dataDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation addDataReadEvent", _DebugId);

            // Removing first makes adding the same delegate twice leave a single subscription; the
            // same pattern is used by every add method below.
            removeDataReadEvent(dataDelegate);

            _DataEvent += dataDelegate;
        }
        public void removeDataReadEvent(Action<int, byte[]> dataDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation removeDataReadEvent", _DebugId);

            if (_DataEvent != null)
            {
                _DataEvent -= dataDelegate;
            }
        }
        public void removeDisconnectedEvent(Action disconnectedDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation removeDisconnectedEvent", _DebugId);

            if (_DisconnectedEvent != null)
            {
                _DisconnectedEvent -= disconnectedDelegate;
            }
        }

        public void addDisconnectedEvent(Action disconnectedDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation addDisconnectedEvent", _DebugId);

            removeDisconnectedEvent(disconnectedDelegate);

            _DisconnectedEvent += disconnectedDelegate;
        }
        public void addStatusUpdateEvent(Action<int, byte[]> statusDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation addStatusUpdateEvent", _DebugId);

            removeStatusUpdateEvent(statusDelegate);

            _StatusUpdateEvent += statusDelegate;
        }

        public void addDeviceListUpdateEvent(Action<int[]> devListDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation addDeviceListUpdateEvent");

            removeDeviceListUpdateEvent(devListDelegate);

            _DevListUpdateEvent += devListDelegate;
        }

        public void addConnectedEvent(Action connectedDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation addConnectedEvent");

            removeConnectedEvent(connectedDelegate);

            _ConnectedEvent += connectedDelegate;
        }
        public void removeConnectedEvent(Action connectedDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation removeStatusUpdateEvent");

            if (_ConnectedEvent != null)
            {
                _ConnectedEvent -= connectedDelegate;
            }
        }

        public void removeStatusUpdateEvent(Action<int, byte[]> statusDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation removeStatusUpdateEvent");

            if (_StatusUpdateEvent != null)
            {
                _StatusUpdateEvent -= statusDelegate;
            }
        }
        public void removeDeviceListUpdateEvent(Action<int[]> devListDelegate)
        {
            MPosDebug.WriteLine("ConnectionImplementation removeDeviceListUpdateEvent");

            if (_DevListUpdateEvent != null)
            {
                _DevListUpdateEvent -= devListDelegate;
            }
        }

        /// <summary>
        /// Sets the connected flag before notifying, so handlers that call isConnected see true.
        /// </summary>
        private void fireConnectedEvent()
        {
            _IsConnected = true;

            MPosDebug.WriteLine("ConnectionImplementation fireConnectedEvent : _IsConnected = " + _IsConnected.ToString(), _DebugId);

            _ConnectedEvent?.Invoke();
        }

        private void fireDisconnectedEvent()
        {
            _IsConnected = false;

            MPosDebug.WriteLine("ConnectionImplementation fireDisconnectedEvent : _IsConnected = " + _IsConnected.ToString(), _DebugId);

            _DisconnectedEvent?.Invoke();
        }

        /// <summary>
        /// Only the three listed HRESULT values are treated as a lost connection and raise
        /// Disconnected; any other read or write error is just logged. Clearing _IsConnected this
        /// way makes the read loop close and reconnect on its next pass.
        /// </summary>
        private void onReadWriteErrorEvent(uint exceptionResult, string message)
        {
            MPosDebug.WriteLine("ConnectionImplementation onReadWriteErrorEvent : message = " + message + " (0x" + exceptionResult.ToString("x2") + ")", _DebugId);

            if (exceptionResult == 0x80000013 || exceptionResult == 0x800703E3 || exceptionResult == 0x80072745)
            {
                fireDisconnectedEvent();
            }
        }

        /// <summary>
        /// Drains the whole normal-data queue into one array and routes it by deviceId. COMMAND and
        /// unlisted ids go to Data subscribers with their id. PNP_COMMAND is taken as the current
        /// set of attached device ids.
        /// </summary>
        private void onNormalDataQueueUpdateEvent(int deviceId)
        {
            MPosDebug.WriteLine("ConnectionImplementation onNormalDataQueueUpdateEvent : _dataQueue.Count =" + _DataParser._dataQueue.Count, _DebugId);

            if (_DataParser._dataQueue.Count == 0)
            {
                return;
            }

            byte[] received = new byte[_DataParser._dataQueue.Count];

            for (int i = 0; i < received.Length; i++)
            {
                received[i] = _DataParser._dataQueue.Dequeue();
            }

            switch (deviceId)
            {
                case (int)BgateDeviceId.COMMAND:
                    MPosDebug.WriteLine("ConnectionImplementation onNormalDataQueueUpdateEvent : BgateDeviceId.COMMAND");

                    if (_DataEvent == null)
                    {
                        MPosDebug.WriteLine("ConnectionImplementation onNormalDataQueueUpdateEvent : _DataEvent is null");
                    }

                    _DataEvent?.Invoke(deviceId, received);

                    break;
                case (int)BgateDeviceId.PNP_COMMAND:
                    MPosDebug.WriteLine("ConnectionImplementation onNormalDataQueueUpdateEvent : BgateDeviceId.PNP_COMMAND");

                    var deviceIdList = new List<int>();

                    // Each byte is one device id, sorted ascending. For example, received bytes
                    // {42,11} become the list [11,42]. The new list replaces the old one instead
                    // of being merged with it.
                    foreach (byte each in received.OrderBy(x => x).ToArray())
                    {
                        deviceIdList.Add(each);
                    }
                    _DeviceIdList = deviceIdList;

                    // getAllDeviceId returns an array copy, so subscribers cannot change the
                    // stored list.
                    _DevListUpdateEvent?.Invoke(getAllDeviceId());
                    break;
                default:
                    MPosDebug.WriteLine("ConnectionImplementation onNormalDataQueueUpdateEvent : deviceId = " + deviceId.ToString());

                    _DataEvent?.Invoke(deviceId, received);
                    break;
            }
        }

        /// <summary>
        /// Status packets are four bytes: the handler fires only once at least four are queued,
        /// takes exactly four, and leaves any extra bytes for the next call.
        /// </summary>
        private void onStatusDataQueueUpdateEvent(int deviceId)
        {
            MPosDebug.WriteLine("ConnectionImplementation onStatusDataQueueUpdateEvent : deviceId = " + deviceId.ToString() + ", _statusQueue.Count =" + _DataParser._statusQueue.Count.ToString(), _DebugId);

            if (_DataParser._statusQueue.Count >= 4)
            {
                byte[] queued = new byte[4];

                for (int i = 0; i < 4; i++)
                {
                    queued[i] = _DataParser._statusQueue.Dequeue();
                }

                _StatusUpdateEvent?.Invoke(deviceId, queued);
            }
        }

        /// <summary>
        /// Any previous read task is cancelled first. The first command is then sent directly, with
        /// no storing and no header: the PnP enable command in BGATEWAY mode, the security code for
        /// printers, or an empty array otherwise. An empty array writes 0 bytes, which equals its
        /// length, so the read loop still starts.
        /// </summary>
        private async Task<bool> startReadTask(MPosDeviceType deviceType)
        {
            bool result = true;

            MPosDebug.WriteLine("ConnectionImplementation startReadTask : START");

            cancelAllTasks();

            byte[] commandToWrite;

            if (_CommandMode == MPosCommandMode.BGATEWAY)
            {
                commandToWrite = MPosBgateCmdBuilder.getPnpEnableDisableCmd(true);
            }
            else
            {
                if (deviceType == MPosDeviceType.TYPE_PRINTER) 
                {
                    commandToWrite = MPosEscPosCmdBuilder.getSecurityCode();
                } else {
                    commandToWrite = new byte[] { };
                }
            }

            if (await writeAsync((int)BgateDeviceId.PNP_COMMAND, commandToWrite, false, false) == commandToWrite.Length)
            {
                _StatusEventCts = new CancellationTokenSource();
                // The task runs dataReadTask with the same token that cancelAllTasks cancels.
                _StatusEventTask = Task.Factory.StartNew(() => { dataReadTask(_StatusEventCts.Token); }, _StatusEventCts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
            else
            {
                MPosDebug.WriteLine("ConnectionImplementation startReadTask : failed to start read-task");
                result = false;
            }

            MPosDebug.WriteLine("ConnectionImplementation startReadTask : END");

            return result;
        }

        /// <summary>
        /// Cancels and waits for the read task. Any exception from the wait is swallowed, and both
        /// fields are cleared in every case, so calling it with nothing running is harmless.
        /// </summary>
        private void cancelAllTasks()
        {
            MPosDebug.WriteLine("ConnectionImplementation cancelAllTasks : START");

            try
            {
                if (_StatusEventCts != null)
                {
                    _StatusEventCts.Cancel();
                }

                if (_StatusEventTask != null)
                {
                    _StatusEventTask.Wait();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _StatusEventCts = null;
                _StatusEventTask = null;
            }

            MPosDebug.WriteLine("ConnectionImplementation cancelAllTasks : END");
        }

        /// <summary>
        /// Loops until the token is cancelled, pausing 20 ms per pass. While connected it blocks on
        /// readAsync(0) for the next data. When the connected flag has been cleared, it closes the
        /// socket and retries a 3-second connect on each pass. Exceptions are logged and the loop
        /// continues.
        /// </summary>
        private async void dataReadTask(CancellationToken token)
        {
            MPosDebug.WriteLine("ConnectionImplementation dataReadTask : START");

            while (true)
            {
                if (token.IsCancellationRequested)
                {
                    MPosDebug.WriteLine("ConnectionImplementation dataReadTask : token.IsCancellationRequested");
                    MPosDebug.WriteLine("ConnectionImplementation dataReadTask : END");
                    break;
                }

                await Task.Delay(20);

                try
                {
                    MPosDebug.WriteLine("ConnectionImplementation dataReadTask : _IsConnected = " + _IsConnected.ToString(), _DebugId);

                    if (!_IsConnected)
                    {
                        // closeSocket takes the shared semaphore, so this reconnect waits for any
                        // open or close that is in progress. connectSocketAsync then sets
                        // _IsConnected again on success.
                        await closeSocket();
                        var result = await connectSocketAsync(_HostAddress, _ServiceName, 3);

                        if (result == (int)MPosErrorCode.SUCCESS)
                        {
                            await Task.Delay(100);
                        }

                        continue;
                    }

                    MPosDebug.WriteLine("ConnectionImplementation dataReadTask : readAsync-1");

                    byte[] received = await readAsync(0);

                    if (received == null)
                    {
                        MPosDebug.WriteLine("ConnectionImplementation dataReadTask : no data read");
                    }

                    MPosDebug.WriteLine("ConnectionImplementation dataReadTask : readAsync-2");
                }
                catch (Exception e)
                {
                    MPosDebug.WriteLine("ConnectionImplementation dataReadTask : " + e.Message);
                }
            }

            MPosDebug.WriteLine("ConnectionImplementation dataReadTask : END");
        }

        /// <summary>
        /// For Ethernet and Wi-Fi only: while connected and not writing, every 500 ms it opens a
        /// separate probe connection to port 80 of the same host with a 2.5 s limit. If the probe
        /// fails with any HResult other than the excluded one, the main socket is disposed so that
        /// later reads and writes fail.
        /// </summary>
        private async void connectableStateTask(CancellationToken token)
        {
            MPosDebug.WriteLine("ConnectionImplementation connectableStateTask : START");

            while (true)
            {
                if (token.IsCancellationRequested)
                {
                    MPosDebug.WriteLine("ConnectionImplementation connectableStateTask : token.IsCancellationRequested");
                    MPosDebug.WriteLine("ConnectionImplementation connectableStateTask : END");
                    return;
                }

                if (_ConnectionType != MPosInterfaceType.TYPE_ETHERNET && _ConnectionType != MPosInterfaceType.TYPE_WIFI)
                {
                    MPosDebug.WriteLine("ConnectionImplementation connectableStateTask : END");
                    return;
                }

                if (_IsConnected)
                {
                    if (!_WritingInProgress)
                    {
                        await Task.Delay(500);

                        try
                        {
                            using (var tcpClient = new StreamSocket())
                            {
                                using (var cts = new CancellationTokenSource())
                                {
                                    cts.CancelAfter(2500);

                                    MPosDebug.WriteLine("ConnectionImplementation connectableStateTask : ConnectAsync-1, _HostAddress = " + _HostAddress);

                                    await tcpClient.ConnectAsync(new Windows.Networking.HostName(_HostAddress), "80", Windows.Networking.Sockets.SocketProtectionLevel.PlainSocket).AsTask(cts.Token);

                                    MPosDebug.WriteLine("ConnectionImplementation connectableStateTask : ConnectAsync-2");

                                    tcpClient.Dispose();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MPosDebug.WriteLine("ConnectionImplementation connectableStateTask : message = " + ex.Message + " (0x" + ex.HResult.ToString("x2") + ")", _DebugId);
                            if (_Streamsocket != null && ex.HResult != (-2147014835))
                            {
                                MPosDebug.WriteLine("ConnectionImplementation connectableStateTask : _streamsocket Dispose", _DebugId);
                                _Streamsocket.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds page or transaction data until clearBufferStored sends it; closeSocket and
        /// clearBufferStored set it to null.
        /// </summary>
        private byte[] _DataStored { get; set; }
        /// <summary>
        /// Appends data to the stored buffer, or starts a new buffer when it is empty. A null data
        /// argument leaves the buffer unchanged. For example, 8 stored bytes plus 4 new bytes give
        /// 12.
        /// </summary>
        public void setBufferStored(byte[] data, bool addHeader = true)
        {
            if (_DataStored != null)
            {
                MPosDebug.WriteLine("setBufferStored : old buffer size = " + _DataStored.Length.ToString(), _DebugId);
            }
            if (data != null)
            {
                MPosDebug.WriteLine("setBufferStored : buffer size to add= " + data.Length.ToString(), _DebugId);
            }

            if (_DataStored != null && data != null)
            {
                byte[] result = new byte[_DataStored.Length + data.Length];
                System.Buffer.BlockCopy(_DataStored, 0, result, 0, _DataStored.Length);
                System.Buffer.BlockCopy(data, 0, result, _DataStored.Length, data.Length);
                _DataStored = result;
            }
            else if (data != null)
            {
                _DataStored = data;
            }

            MPosDebug.WriteLine("setBufferStored : current buffer size = " + (_DataStored?.Length ?? 0).ToString(), _DebugId);
        }
        public byte[] getBufferStored()
        {
            return _DataStored;
        }

        /// <summary>
        /// Sends the stored buffer through writeAsync with default options. It returns 0 when
        /// everything was written or nothing was stored, and ERR_FAILURE when the written count
        /// differs from the buffer length. The buffer is cleared in both cases, so a failed send is
        /// not retried.
        /// </summary>
        public async Task<int> clearBufferStored(int deviceId)
        {
            MPosDebug.WriteLine("MPosConnectionImplementation clearBufferStored : START", _DebugId);

            int result = 0;
            if (_DataStored != null)
            {
                int writeCount = await writeAsync(deviceId, _DataStored);
                if (writeCount != _DataStored.Length)
                {
                    result = (int)MPosErrorCode.ERR_FAILURE;
                }

                MPosDebug.WriteLine("MPosConnectionImplementation clearBufferStored : _DataStored = " + _DataStored.Length.ToString() + ", writtenBytes = " + writeCount.ToString(), _DebugId);
            }
            _DataStored = null;

            MPosDebug.WriteLine("MPosConnectionImplementation clearBufferStored : END", _DebugId);

            return result;
        }
    }
}
