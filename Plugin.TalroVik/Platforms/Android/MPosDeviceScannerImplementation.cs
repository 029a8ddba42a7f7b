/*
 * Wraps a native scanner controller on Android behind the plugin's scanner and device
 * abstractions, and turns its polled input into a .NET event. The constructor creates the
 * controller. openService opens it with the application context; only when the native call returns
 * 0 does it mark the instance open and start a background loop. That loop reads buffered bytes
 * about once a second and raises dataEvent with each non-empty buffer. closeService clears
 * statusUpdateEvent, stops and waits for the loop, then closes the controller and rereads its open
 * state, while the other calls mostly pass straight to the controller and return its code narrowed
 * to int.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Com.Bixolon.Mpos;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// MposController Device Scanner implementation
    /// </summary>
    internal class MPosDeviceScannerImplementation : Plugin.TalroVik.Abstractions.MPosControllerScanner, Plugin.TalroVik.Abstractions.MPosControllerDevices
    {
        /// <summary>
        /// mPosScanner
        /// </summary>
        public Com.Bixolon.Mpos.MPosControllerScanner mPosScanner;


        /// <summary>
        /// _statusTask
        /// </summary>
        private Task _statusTask;

        /// <summary>
        /// _statusEventCts
        /// </summary>
        private CancellationTokenSource _statusEventCts;

        /// <summary>
        /// _dataEventTask
        /// </summary>
        private Task _dataEventTask;

        /// <summary>
        /// _dataEventCts
        /// </summary>
        private CancellationTokenSource _dataEventCts;

        /// <summary>
        /// DeviceID
        /// </summary>
        public int DeviceID { get; private set; }

        /// <summary>
        /// DeviceType
        /// </summary>
        public MPosDeviceType DeviceType { get; private set; }

        /// <summary>
        /// InterfaceType
        /// </summary>
        public MPosInterfaceType InterfaceType { get; private set; }

        /// <summary>
        /// IsOpen
        /// </summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// AsbEnable
        /// </summary>
        public bool AsbEnable { get; private set; }

        /// <summary>
        /// PageModeInOut
        /// </summary>
        public bool PageModeInOut { get; private set; }

        /// <summary>
        /// TransactionModeInOut
        /// </summary>
        public bool TransactionModeInOut { get; private set; }

        /// <summary>
        /// CommandMode
        /// </summary>
        public MPosCommandMode CommandMode { get; private set; }

        /// <summary>
        /// ConnectionString
        /// </summary>
        public String ConnectionString { get; private set; }

        /// <summary>
        /// MPosConnection
        /// </summary>
        public IMPosConnection MPosConnection { get; private set; }
        /// <summary>
        /// dataEvent
        /// </summary>
        public event Action<Byte[]> dataEvent;

        /// <summary>
        /// statusUpdateEvent
        /// </summary>
        public event Action<UInt32> statusUpdateEvent;

        /// <summary>
        /// MPosDeviceScannerImplementation
        /// </summary>
        /// <param name="deviceType"></param>
        public MPosDeviceScannerImplementation(MPosDeviceType deviceType)
        {
            // The instance starts closed, with DeviceID -1 and an invalid interface; nothing in
            // this class changes DeviceID, InterfaceType, ConnectionString or MPosConnection after
            // this point.
            this.IsOpen = false;
            this.AsbEnable = false;

            this.DeviceID = -1;
            this.DeviceType = deviceType;
            this.InterfaceType = MPosInterfaceType.MPOS_INTERFACE_INVALID;

            this.ConnectionString = "";
            this.MPosConnection = null;

            // The controller is created once here; the methods check it for null and then return
            // 0, false or null without touching the device.
            mPosScanner = new Com.Bixolon.Mpos.MPosControllerScanner();
        }

        /// <summary>
        /// MPosDeviceService open
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<int> openService(int deviceId, UInt32 timeout = 10)
        {
            MPosDebug.WriteLine("ScannerImplementation openService : START");

            long result = 0;

            if(mPosScanner != null)
            {
                try
                {
                    // The timeout (default 10) is cast to int; in the default unchecked context a
                    // uint above int.MaxValue becomes negative.
                    result = mPosScanner.OpenService(deviceId, (int) timeout, Android.App.Application.Context);
                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("MposLookupImplementation requestPairing : ex = " + ex);
                    // Any exception from the native open becomes MPOS_FAIL_OPEN, which is
                    // non-zero, so the instance is not marked open and no polling starts.
                    result = MPosResult.MPOS_FAIL_OPEN;
                }

                MPosDebug.WriteLine("ScannerImplementation openService : END");

                // Only an exact 0 counts as success; enableDataEvent then stops any loop left from
                // an earlier open before starting a new one.
                if(result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(true);
                }
            }
            else
            {
                // With no controller the untouched 0 is returned, the same value as a successful
                // open, and IsOpen keeps its old value.
                MPosDebug.WriteLine("mPosScanner == null");
            }

            return (int)result;
        }

        /// <summary>
        /// MPosDeviceService open
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<int> openService(uint timeout = 10)
        {
            MPosDebug.WriteLine("ScannerImplementation openService : START");

            long result = 0;

            if (mPosScanner != null)
            {
                try
                {
                    // This overload does not pass its timeout on; only the application context
                    // goes to the native open.
                    result = mPosScanner.OpenService(Android.App.Application.Context);
                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("ScannerImplementation openService : ex = " + ex);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }

                MPosDebug.WriteLine("ScannerImplementation openService : END");

                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(true);
                }
            }
            else
            {
                MPosDebug.WriteLine("mPosScanner == null");
            }

            return (int)result;
        }

        /// <summary>
        /// MPosDeviceService close
        /// </summary>
        /// <param name="closeTimeout"></param>
        /// <returns></returns>
        public async Task<int> closeService(UInt32 closeTimeout = 0)
        {
            MPosDebug.WriteLine("ScannerImplementation closeService : START");

            long result = 0;

            try
            {
                // All statusUpdateEvent subscribers are dropped even if the close later fails;
                // dataEvent subscribers stay and are notified again after a reopen.
                this.statusUpdateEvent = null;

                if (mPosScanner != null)
                {
                    // Polling is stopped before the native close so no read runs against a closing
                    // controller; this blocks until the loop's current pass, which can include its
                    // one-second delay, ends.
                    enableDataEvent(false);

                    result = mPosScanner.CloseService((int)closeTimeout);
                    // IsOpen is reread from the controller rather than set to false, so it stays
                    // true if the native close did not take effect.
                    IsOpen = isOpen();
                }
                else
                {
                    MPosDebug.WriteLine("mPosScanner == null");
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("ScannerImplementation CloseService : ex = " + ex.Message);
                // When the close throws, the result becomes MPOS_FAIL and IsOpen is left as it
                // was.
                result = MPosResult.MPOS_FAIL;
            }

            MPosDebug.WriteLine("ScannerImplementation CloseService : END");

            return (int)result;
        }

        /// <summary>
        /// <para> Enables or disables event handlers for MPosControllerDevices.DataEvent. </para>
        /// </summary>
        /// <param name="enable"></param>
        private async void enableDataEvent(bool enable)
        {
            try
            {
                // The running loop is stopped first in both cases, so enable(true) replaces it and
                // enable(false) only stops it. With no await, this method runs to completion on
                // the caller's thread, including the blocking wait.
                CancelDataEventTask();
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceScannerImplementation enableDataEvent : ex = " + ex.Message);
            }

            if (enable == true)
            {
                MPosDebug.WriteLine("MPosDeviceScannerImplementation enableDataEvent : START");

                // Each loop gets a new token source; the token is copied to a local so the loop
                // keeps it after CancelDataEventTask clears the field.
                _dataEventCts = new CancellationTokenSource();
                CancellationToken token = _dataEventCts.Token;

                // Task.Run unwraps the async lambda, so _dataEventTask completes only when
                // DataEventTask returns, and the loop runs on the thread pool rather than the
                // caller's thread.
                _dataEventTask = Task.Run(() => DataEventTask(token));
            }
        }

        /// <summary>
        /// CancelDataEventTask
        /// </summary>
        private void CancelDataEventTask()
        {
            MPosDebug.WriteLine("MPosDeviceScannerImplementation CancelDataEventTask : START");

            try
            {
                if (_dataEventCts is not null)
                {
                    // Cancel only sets the flag; the loop sees it at its next condition check, so
                    // the Wait below can block for about one second plus one read.
                    _dataEventCts.Cancel();
                }
                if (_dataEventTask is not null)
                {
                    // Exceptions inside the loop are caught there, so this Wait normally returns
                    // without throwing.
                    _dataEventTask.Wait();
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceScannerImplementation CancelDataEventTask : ex = " + ex.Message);
            }
            finally
            {
                // Both fields are cleared even when cancelling or waiting threw, so a later cancel
                // does nothing and a later enable starts fresh.
                _dataEventCts = null;
                _dataEventTask = null;
            }

            MPosDebug.WriteLine("MPosDeviceScannerImplementation CancelDataEventTask : END");
        }

        /// <summary>
        /// DataEventTask
        /// </summary>
        /// <param name="token"></param>
        private async Task DataEventTask(CancellationToken token)
        {
            MPosDebug.WriteLine("MPosDeviceScannerImplementation dataEvent : START");

            try
            {
                do
                {
                    // The delay ignores the token, and the do-while tests cancellation only after
                    // a read, so every loop reads at least once, even if cancelled before it
                    // starts.
                    await Task.Delay(1000);


                    byte[] receivedData = await getOccuredData();

                    if (receivedData != null)
                    {
                       // Handlers run on a thread pool thread; an exception thrown by a handler
                       // ends the loop through the catch below, and polling stays stopped until
                       // the next successful open.
                       dataEvent?.Invoke(receivedData);
                    }

                }
                while (token.IsCancellationRequested == false);

                MPosDebug.WriteLine("MPosDeviceScannerImplementation printer dataEvent : token.IsCancellationRequested");
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceScannerImplementation dataEvent : ex = " + ex.Message);
            }

            MPosDebug.WriteLine("MPosDeviceScannerImplementation dataEvent : END");
        }

        /// <summary>
        /// isOpen
        /// </summary>
        /// <returns></returns>
        public bool isOpen()
        {
            bool result = false;

            if (mPosScanner != null)
            {
                // This is the controller's live state, which can differ from the IsOpen property
                // between opens and closes; without a controller it is false.
                result = mPosScanner.IsOpen;
            }

            return result;
        }

        /// <summary>
        /// selectCommandMode
        /// </summary>
        /// <param name="commandMode"></param>
        /// <returns></returns>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine("ScannerImplementation selectCommandMode : START");

            MPosDebug.WriteLine("commandMode : " + commandMode);

            long result = 0;

            if (mPosScanner != null)
            {
                // Unlike open and close, exceptions from this native call are not caught and reach
                // the caller.
                result = mPosScanner.SelectCommandMode(commandMode);
            }
            else
            {
                MPosDebug.WriteLine("mPosScanner == null");
            }

            MPosDebug.WriteLine("ScannerImplementation selectCommandMode : END");

            return (int)result;
        }

        /// <summary>
        /// selectInterface
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public int selectInterface(int interfaceType, String address)
        {
            MPosDebug.WriteLine("ScannerImplementation selectInterface : START");

            MPosDebug.WriteLine("interfaceType : " + interfaceType + " , address : " + address);

            long result = 0;

            if (mPosScanner != null)
            {
                result = mPosScanner.SelectInterface(interfaceType, address);
            }
            else
            {
                MPosDebug.WriteLine("mPosScanner == null");
            }

            MPosDebug.WriteLine("ScannerImplementation selectInterface : END");

            return (int)result;
        }

        /// <summary>
        /// directIO
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<int> directIO(Byte[] data)
        {
            long result = 0;

            if (mPosScanner != null)
            {
               // Although declared async, this method has no await, so the native write runs
               // synchronously and the returned task is already complete; with no controller it
               // returns 0.
               result = mPosScanner.DirectIO(data);
            }

            return (int)result;
        }

        /// <summary>
        /// setTransaction
        /// </summary>
        /// <param name="transactionMode"></param>
        /// <returns></returns>
        public async Task<int> setTransaction(int transactionMode)
        {
            long result = 0;

            if (mPosScanner != null)
            {
                result = mPosScanner.SetTransaction(transactionMode);
            }

            return (int)result;
        }


        /// <summary>
        /// getOccuredData
        /// </summary>
        /// <returns></returns>

        private async Task<byte[]> getOccuredData()
        {

            if (mPosScanner != null)
            {
                // The controller hands over whatever it has buffered; null and empty arrays both
                // become null, so the loop raises dataEvent only for buffers of at least one byte.
                Byte[] dataBuffer = mPosScanner.GetOccuredData();

                if(dataBuffer != null)
                {
                    if(dataBuffer.Length > 0)
                    {
                        return dataBuffer;
                    }
                }
            }

            return null;
        }
    }
}
