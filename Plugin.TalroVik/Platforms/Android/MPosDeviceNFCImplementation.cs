/*
 * Wraps the native MPosControllerNFC controller behind the plugin's MPosControllerNFC and
 * MPosControllerDevices interfaces. Each device call goes through the native MPosControllerDevices
 * interface, and its long status is returned as int. When openService gets status 0, the object is
 * marked open and a background loop starts. That loop reads the controller roughly every second
 * and raises dataEvent for each non-empty read. closeService halts the loop before closing the
 * native service, and enableDataEvent and CancelDataEventTask share the
 * _dataEventCts/_dataEventTask pair so that one loop runs at a time.
 */
using Plugin.TalroVik.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal class MPosDeviceNFCImplementation : MPosControllerNFC, MPosControllerDevices
    {
        private Task _statusTask;
        private CancellationTokenSource _statusEventCts;

        /// <summary>
        /// Token source and task of the polling loop. enableDataEvent assigns both, and
        /// CancelDataEventTask resets both to null in its finally block.
        /// </summary>
        private Task _dataEventTask;
        private CancellationTokenSource _dataEventCts;

        /// <summary>
        /// Built in the constructor. Every method that uses it checks it for null and casts it to
        /// the native MPosControllerDevices interface.
        /// </summary>
        public Com.Bixolon.Mpos.MPosControllerNFC mPosNFC;

        public int DeviceID
        {
            get;
            private set;
        }

        public MPosDeviceType DeviceType
        {
            get;
            private set;
        }

        public MPosInterfaceType InterfaceType
        {
            get;
            private set;
        }

        public bool IsOpen
        {
            get;
            private set;
        }

        public bool AsbEnable
        {
            get;
            private set;
        }

        public bool PageModeInOut
        {
            get;
            private set;
        }

        public bool TransactionModeInOut
        {
            get;
            private set;
        }

        public MPosCommandMode CommandMode
        {
            get;
            private set;
        }

        public string ConnectionString
        {
            get;
            private set;
        }

        public IMPosConnection MPosConnection
        {
            get;
            private set;
        }

        /// <summary>
        /// dataEvent is raised on a thread-pool thread by DataEventTask. statusUpdateEvent is not
        /// raised in this class, and closeService clears its subscribers.
        /// </summary>
        public event Action<byte[]> dataEvent;
        public event Action<uint> statusUpdateEvent;

        /// <summary>
        /// DeviceID stays -1, InterfaceType NONE and ConnectionString empty, because openService
        /// and selectInterface leave these properties alone.
        /// </summary>
        public MPosDeviceNFCImplementation(MPosDeviceType deviceType)
        {
            IsOpen = false;
            AsbEnable = false;
            DeviceID = -1;
            DeviceType = deviceType;
            InterfaceType = MPosInterfaceType.NONE;
            ConnectionString = "";
            MPosConnection = null;
            mPosNFC = new Com.Bixolon.Mpos.MPosControllerNFC();
        }

        /// <summary>
        /// Contains no await, so it completes synchronously. An exception is mapped to
        /// MPOS_FAIL_OPEN. Only status 0 sets IsOpen and starts polling, and enableDataEvent
        /// cancels any earlier loop first, so reopening swaps the poller rather than adding one.
        /// </summary>
        public async Task<int> openService(int deviceId, uint timeout = 10)
        {
            MPosDebug.WriteLine("NFCImplementation openService : START");
            long result = 0;
            if (mPosNFC != null)
            {
                try
                {
                    result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).OpenService(deviceId, (int)timeout, Android.App.Application.Context);
                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("MposLookupImplementation requestPairing : ex = " + ex);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }
                MPosDebug.WriteLine("NFCImplementation openService : END");
                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(enable: true);
                }
            }
            else
            {
                MPosDebug.WriteLine("mPosNFC == null");
            }
            return (int)result;
        }

        /// <summary>
        /// Same flow as the overload above, except that the native open gets only the application
        /// context and the timeout is not passed on.
        /// </summary>
        public async Task<int> openService(uint timeout = 10)
        {
            MPosDebug.WriteLine("NFCImplementation openService : START");
            long result = 0;
            if (mPosNFC != null)
            {
                try
                {
                    result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).OpenService(Android.App.Application.Context);
                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("NFCImplementation openService : ex = " + ex);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }
                MPosDebug.WriteLine("NFCImplementation openService : END");
                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(enable: true);
                }
            }
            else
            {
                MPosDebug.WriteLine("mPosNFC == null");
            }
            return (int)result;
        }

        /// <summary>
        /// statusUpdateEvent subscribers are cleared, and the polling loop is stopped and awaited
        /// before the native close, so no read overlaps it. IsOpen is then read back from the
        /// controller instead of forced to false, and an exception yields MPOS_FAIL.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine("NFCImplementation closeService : START");
            long result = 0;
            try
            {
                statusUpdateEvent = null;
                if (mPosNFC != null)
                {
                    enableDataEvent(enable: false);
                    result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).CloseService((int)closeTimeout);
                    IsOpen = isOpen();
                }
                else
                {
                    MPosDebug.WriteLine("mPosNFC == null");
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("NFCImplementation CloseService : ex = " + ex.Message);
                result = MPosResult.MPOS_FAIL;
            }
            MPosDebug.WriteLine("NFCImplementation CloseService : END");
            return (int)result;
        }

        /// <summary>
        /// Always stops the current loop first. If enable is true it starts a replacement loop with
        /// a new token; if false it only stops. As an async void with no await, it completes before
        /// returning.
        /// </summary>
        private async void enableDataEvent(bool enable)
        {
            try
            {
                CancelDataEventTask();
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceNFCImplementation enableDataEvent : ex = " + ex.Message);
            }
            if (enable)
            {
                MPosDebug.WriteLine("MPosDeviceNFCImplementation enableDataEvent : START");
                _dataEventCts = new CancellationTokenSource();
                CancellationToken token = _dataEventCts.Token;
                // Task.Run unwraps the returned task, so _dataEventTask ends only when the loop
                // inside DataEventTask ends, and that is what CancelDataEventTask blocks on.
                _dataEventTask = Task.Run(() =>
                {
                    return DataEventTask(token);
                });
            }
        }

        /// <summary>
        /// Requests cancellation and then blocks until the loop finishes. The one-second delay does
        /// not observe the token, so a call can block for about a second plus one read. Exceptions
        /// are logged only.
        /// </summary>
        private void CancelDataEventTask()
        {
            MPosDebug.WriteLine("MPosDeviceNFCImplementation CancelDataEventTask : START");
            try
            {
                if (_dataEventCts != null)
                {
                    _dataEventCts.Cancel();
                }
                if (_dataEventTask != null)
                {
                    _dataEventTask.Wait();
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceNFCImplementation CancelDataEventTask : ex = " + ex.Message);
            }
            finally
            {
                _dataEventCts = null;
                _dataEventTask = null;
            }
            MPosDebug.WriteLine("MPosDeviceNFCImplementation CancelDataEventTask : END");
        }

        /// <summary>
        /// Being a do-while, it performs at least one read, and the token is tested only after each
        /// delay, read and event. A null read raises nothing. Any exception, including one thrown
        /// by a dataEvent handler, ends the loop until the next enableDataEvent(true).
        /// </summary>
        private async Task DataEventTask(CancellationToken token)
        {
            MPosDebug.WriteLine("MPosDeviceNFCImplementation dataEvent : START");
            try
            {
                do
                {
                    await Task.Delay(1000);
                    byte[] result = await getOccuredData();
                    if (result != null)
                    {
                        dataEvent?.Invoke(result);
                    }
                }
                while (!token.IsCancellationRequested);
                MPosDebug.WriteLine("MPosDeviceNFCImplementation printer dataEvent : token.IsCancellationRequested");
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceNFCImplementation dataEvent : ex = " + ex.Message);
            }
            MPosDebug.WriteLine("MPosDeviceNFCImplementation dataEvent : END");
        }

        /// <summary>
        /// Asks the native controller instead of the cached IsOpen property, and treats a null
        /// controller as closed.
        /// </summary>
        public bool isOpen()
        {
            if (mPosNFC != null && ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).IsOpen)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the native status, or 0 when the controller is null. CommandMode is not updated.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine("NFCImplementation selectCommandMode : START");
            MPosDebug.WriteLine("commandMode : " + commandMode);
            long result = 0;
            if (mPosNFC != null)
            {
                result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).SelectCommandMode(commandMode);
            }
            else
            {
                MPosDebug.WriteLine("mPosNFC == null");
            }
            MPosDebug.WriteLine("NFCImplementation selectCommandMode : END");
            return (int)result;
        }

        /// <summary>
        /// Forwards the arguments unchanged, and InterfaceType and ConnectionString keep their
        /// constructor values.
        /// </summary>
        public int selectInterface(int interfaceType, string address)
        {
            MPosDebug.WriteLine("NFCImplementation selectInterface : START");
            MPosDebug.WriteLine("interfaceType : " + interfaceType + " , address : " + address);
            long result = 0;
            if (mPosNFC != null)
            {
                result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).SelectInterface(interfaceType, address);
            }
            else
            {
                MPosDebug.WriteLine("mPosNFC == null");
            }
            MPosDebug.WriteLine("NFCImplementation selectInterface : END");
            return (int)result;
        }

        /// <summary>
        /// Runs synchronously and returns the native status, or 0 for a null controller, with no
        /// logging.
        /// </summary>
        public async Task<int> directIO(byte[] data)
        {
            long result = 0;
            if (mPosNFC != null)
            {
                result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).DirectIO(data);
            }
            return (int)result;
        }

        /// <summary>
        /// TransactionModeInOut is left unchanged, and a null controller gives 0.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode)
        {
            long result = 0;
            if (mPosNFC != null)
            {
                result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).SetTransaction(transactionMode);
            }
            return (int)result;
        }

        /// <summary>
        /// Maps both a null and a zero-length native result to null, leaving DataEventTask one
        /// condition to test. For example, 0 bytes gives null and 8 bytes are returned as is.
        /// </summary>
        private async Task<byte[]> getOccuredData()
        {
            if (mPosNFC != null)
            {
                byte[] result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosNFC).GetOccuredData();
                if (result != null && result.Length > 0)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
