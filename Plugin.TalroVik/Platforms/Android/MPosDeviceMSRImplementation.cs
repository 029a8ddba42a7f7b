/*
 * Wraps the native MPosControllerMSR controller behind the plugin's MPosControllerMSR and
 * MPosControllerDevices interfaces. Open, close, mode, interface, transaction and raw I/O calls go
 * through the native MPosControllerDevices interface, and its long status codes are returned cast
 * to int. An openService that returns 0 marks the object open and starts a background loop. That
 * loop reads the controller about once a second and raises dataEvent for each non-empty read.
 * closeService stops the loop before closing, and enableDataEvent and CancelDataEventTask share
 * the _dataEventCts/_dataEventTask pair so that one loop runs at a time.
 */
using Plugin.TalroVik.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal class MPosDeviceMSRImplementation : MPosControllerMSR, MPosControllerDevices
    {
        private Task _statusTask;
        private CancellationTokenSource _statusEventCts;

        /// <summary>
        /// Cancellation source and task of the polling loop. enableDataEvent sets both, and
        /// CancelDataEventTask nulls both even when cancelling or waiting throws.
        /// </summary>
        private Task _dataEventTask;
        private CancellationTokenSource _dataEventCts;

        /// <summary>
        /// Created in the constructor. Each method that calls into it null-checks it and casts it
        /// to the native MPosControllerDevices interface first.
        /// </summary>
        public Com.Bixolon.Mpos.MPosControllerMSR mPosMSR;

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
        /// dataEvent fires on a thread-pool thread from DataEventTask. statusUpdateEvent is not
        /// raised anywhere in this class, and closeService drops its subscribers.
        /// </summary>
        public event Action<byte[]> dataEvent;
        public event Action<uint> statusUpdateEvent;

        /// <summary>
        /// DeviceID, InterfaceType and ConnectionString keep these starting values, since neither
        /// openService nor selectInterface writes them.
        /// </summary>
        public MPosDeviceMSRImplementation(MPosDeviceType deviceType)
        {
            IsOpen = false;
            AsbEnable = false;
            DeviceID = -1;
            DeviceType = deviceType;
            InterfaceType = MPosInterfaceType.NONE;
            ConnectionString = "";
            MPosConnection = null;
            mPosMSR = new Com.Bixolon.Mpos.MPosControllerMSR();
        }

        /// <summary>
        /// With no await inside, the method runs synchronously and returns an already completed
        /// task. A thrown exception becomes MPOS_FAIL_OPEN. Only a status of 0 sets IsOpen and
        /// starts polling, and enableDataEvent stops any earlier loop first, so reopening replaces
        /// the poller instead of adding a second one.
        /// </summary>
        public async Task<int> openService(int deviceId, uint timeout = 10)
        {
            MPosDebug.WriteLine("MSRImplementation openService : START");
            long result = 0;
            if (mPosMSR != null)
            {
                try
                {
                    result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).OpenService(deviceId, (int)timeout, Android.App.Application.Context);
                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("MposLookupImplementation requestPairing : ex = " + ex);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }
                MPosDebug.WriteLine("MSRImplementation openService : END");
                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(enable: true);
                }
            }
            else
            {
                MPosDebug.WriteLine("mPosMSR == null");
            }
            return (int)result;
        }

        /// <summary>
        /// Same flow as the overload above, but the native open receives only the application
        /// context; timeout is not passed on.
        /// </summary>
        public async Task<int> openService(uint timeout = 10)
        {
            MPosDebug.WriteLine("MSRImplementation openService : START");
            long result = 0;
            if (mPosMSR != null)
            {
                try
                {
                    result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).OpenService(Android.App.Application.Context);
                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("MSRImplementation openService : ex = " + ex);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }
                MPosDebug.WriteLine("MSRImplementation openService : END");
                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(enable: true);
                }
            }
            else
            {
                MPosDebug.WriteLine("mPosMSR == null");
            }
            return (int)result;
        }

        /// <summary>
        /// Subscribers of statusUpdateEvent are dropped, and polling is stopped and awaited before
        /// the native close, so no read overlaps it. IsOpen is then re-read from the controller
        /// rather than set to false, and any exception yields MPOS_FAIL.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine("MSRImplementation closeService : START");
            long result = 0;
            try
            {
                statusUpdateEvent = null;
                if (mPosMSR != null)
                {
                    enableDataEvent(enable: false);
                    result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).CloseService((int)closeTimeout);
                    IsOpen = isOpen();
                }
                else
                {
                    MPosDebug.WriteLine("mPosMSR == null");
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MSRImplementation CloseService : ex = " + ex.Message);
                result = MPosResult.MPOS_FAIL;
            }
            MPosDebug.WriteLine("MSRImplementation CloseService : END");
            return (int)result;
        }

        /// <summary>
        /// Stops any running loop first. With enable true it then starts a new loop under a fresh
        /// token; with false it only stops. Being async void with no await, it finishes before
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
                MPosDebug.WriteLine("MPosDeviceMSRImplementation enableDataEvent : ex = " + ex.Message);
            }
            if (enable)
            {
                MPosDebug.WriteLine("MPosDeviceMSRImplementation enableDataEvent : START");
                _dataEventCts = new CancellationTokenSource();
                CancellationToken token = _dataEventCts.Token;
                // Task.Run unwraps the async loop, so _dataEventTask completes only when
                // DataEventTask itself ends, which is what CancelDataEventTask waits for.
                _dataEventTask = Task.Run(() =>
                {
                    return DataEventTask(token);
                });
            }
        }

        /// <summary>
        /// Cancels and then blocks the caller until the loop ends. The loop's delay ignores the
        /// token, so this can take about one second plus one read. Errors are only logged.
        /// </summary>
        private void CancelDataEventTask()
        {
            MPosDebug.WriteLine("MPosDeviceMSRImplementation CancelDataEventTask : START");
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
                MPosDebug.WriteLine("MPosDeviceMSRImplementation CancelDataEventTask : ex = " + ex.Message);
            }
            finally
            {
                _dataEventCts = null;
                _dataEventTask = null;
            }
            MPosDebug.WriteLine("MPosDeviceMSRImplementation CancelDataEventTask : END");
        }

        /// <summary>
        /// The do-while reads at least once, and the token is checked only after each delay, read
        /// and event. Reads that yield null raise nothing. Any exception, including one from a
        /// dataEvent handler, ends the loop, and polling resumes only on the next
        /// enableDataEvent(true).
        /// </summary>
        private async Task DataEventTask(CancellationToken token)
        {
            MPosDebug.WriteLine("MPosDeviceMSRImplementation dataEvent : START");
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
                MPosDebug.WriteLine("MPosDeviceMSRImplementation printer dataEvent : token.IsCancellationRequested");
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceMSRImplementation dataEvent : ex = " + ex.Message);
            }
            MPosDebug.WriteLine("MPosDeviceMSRImplementation dataEvent : END");
        }

        /// <summary>
        /// Queries the native controller rather than the cached IsOpen property; a null controller
        /// counts as closed.
        /// </summary>
        public bool isOpen()
        {
            if (mPosMSR != null && ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).IsOpen)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the native status, or 0 when the controller is null. The CommandMode property is
        /// not updated.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine("MSRImplementation selectCommandMode : START");
            MPosDebug.WriteLine("commandMode : " + commandMode);
            long result = 0;
            if (mPosMSR != null)
            {
                result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).SelectCommandMode(commandMode);
            }
            else
            {
                MPosDebug.WriteLine("mPosMSR == null");
            }
            MPosDebug.WriteLine("MSRImplementation selectCommandMode : END");
            return (int)result;
        }

        /// <summary>
        /// Arguments pass through unchanged, and InterfaceType and ConnectionString keep the values
        /// the constructor set.
        /// </summary>
        public int selectInterface(int interfaceType, string address)
        {
            MPosDebug.WriteLine("MSRImplementation selectInterface : START");
            MPosDebug.WriteLine("interfaceType : " + interfaceType + " , address : " + address);
            long result = 0;
            if (mPosMSR != null)
            {
                result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).SelectInterface(interfaceType, address);
            }
            else
            {
                MPosDebug.WriteLine("mPosMSR == null");
            }
            MPosDebug.WriteLine("MSRImplementation selectInterface : END");
            return (int)result;
        }

        /// <summary>
        /// Runs synchronously and returns the native status, or 0 for a null controller, without
        /// logging.
        /// </summary>
        public async Task<int> directIO(byte[] data)
        {
            long result = 0;
            if (mPosMSR != null)
            {
                result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).DirectIO(data);
            }
            return (int)result;
        }

        /// <summary>
        /// TransactionModeInOut is not updated, and a null controller gives 0.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode)
        {
            long result = 0;
            if (mPosMSR != null)
            {
                result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).SetTransaction(transactionMode);
            }
            return (int)result;
        }

        /// <summary>
        /// Folds a null or zero-length native result into null, so DataEventTask has one case to
        /// test. For example, a 0-byte array gives null and a 12-byte array is returned unchanged.
        /// </summary>
        private async Task<byte[]> getOccuredData()
        {
            if (mPosMSR != null)
            {
                byte[] result = ((Com.Bixolon.Mpos.MPosControllerDevices)mPosMSR).GetOccuredData();
                if (result != null && result.Length > 0)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
