/*
 * Wraps a native USB-serial controller behind the plugin's USB-serial and device abstractions, and
 * adds a broadcast receiver for USB attach and permission results. The controller class follows an
 * open, poll and close cycle. A 0 from the native open marks it open and starts a thread pool loop
 * that reads buffered bytes about once a second and raises dataEvent with non-empty buffers, and
 * closeService stops and waits for that loop before closing the controller. When a device is
 * attached without permission, MPosUsbReceiver asks UsbManager for it through a pending broadcast
 * with the action "permission", which the same receiver filters on and answers with a toast.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Hardware.Usb;
using Com.Bixolon.Mpos;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// MposController Device USBSerial implementation
    /// </summary>
    internal class MPosDeviceUSBSerialImplementation : Plugin.TalroVik.Abstractions.MPosControllerUSBSerial, Plugin.TalroVik.Abstractions.MPosControllerDevices
    {
        /// <summary>
        /// mPosUSBSerial
        /// </summary>
        public Com.Bixolon.Mpos.MPosControllerUSBSerial mPosUSBSerial;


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
        /// MPosDeviceUSBSerialImplementation
        /// </summary>
        /// <param name="deviceType"></param>
        public MPosDeviceUSBSerialImplementation(MPosDeviceType deviceType)
        {
            // The instance starts closed, with DeviceID -1 and an invalid interface type;
            // DeviceID, InterfaceType, ConnectionString and MPosConnection are set nowhere else in
            // this class.
            this.IsOpen = false;
            this.AsbEnable = false;

            this.DeviceID = -1;
            this.DeviceType = deviceType;
            this.InterfaceType = MPosInterfaceType.MPOS_INTERFACE_INVALID;

            this.ConnectionString = "";
            this.MPosConnection = null;

            // The controller is made once per instance; every method null-checks it and then
            // returns 0, false or null instead of calling the device.
            mPosUSBSerial = new Com.Bixolon.Mpos.MPosControllerUSBSerial();
        }

        /// <summary>
        /// MPosDeviceService open
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<int> openService(int deviceId, UInt32 timeout = 10)
        {
            MPosDebug.WriteLine("USBSerialImplementation openService : START");

            long result = 0;

            if(mPosUSBSerial != null)
            {
                try
                {                    
                    // The uint timeout, 10 by default, is cast to int, and values above
                    // int.MaxValue turn negative in the default unchecked context.
                    result = mPosUSBSerial.OpenService(deviceId, (int) timeout, Android.App.Application.Context);
                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("MposLookupImplementation requestPairing : ex = " + ex);
                    // A thrown exception is mapped to MPOS_FAIL_OPEN, a non-zero code, so neither
                    // IsOpen nor polling is switched on.
                    result = MPosResult.MPOS_FAIL_OPEN;
                }

                MPosDebug.WriteLine("USBSerialImplementation openService : END");

                // Success means a result of exactly 0; enableDataEvent then shuts down a loop left
                // by an earlier open before starting the new one.
                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(true);
                }
            }
            else
            {
                // With no controller the initial 0 comes back, identical to a successful open, and
                // IsOpen is left unchanged.
                MPosDebug.WriteLine("mPosUSBSerial == null");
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
            MPosDebug.WriteLine("USBSerialImplementation openService : START");

            long result = 0;

            if (mPosUSBSerial != null)
            {
                try
                {
                    // The timeout argument of this overload is not forwarded; the native open
                    // receives only the application context.
                    result = mPosUSBSerial.OpenService(Android.App.Application.Context);
                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("USBSerialImplementation openService : ex = " + ex);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }

                MPosDebug.WriteLine("USBSerialImplementation openService : END");

                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(true);
                }
            }
            else
            {
                MPosDebug.WriteLine("mPosUSBSerial == null");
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
            MPosDebug.WriteLine("USBSerialImplementation closeService : START");

            long result = 0;

            try
            {
                // Clearing the delegate removes every statusUpdateEvent handler before the close
                // is even tried; dataEvent handlers are kept for a later reopen.
                this.statusUpdateEvent = null;

                if (mPosUSBSerial != null)
                {
                    // The polling loop is stopped before the native close so no read overlaps the
                    // close; the call blocks until the loop's current pass, delay included, is
                    // over.
                    enableDataEvent(false);

                    result = mPosUSBSerial.CloseService((int)closeTimeout);
                    // The flag is refreshed from the controller rather than forced to false, so a
                    // close that left the device open keeps IsOpen true.
                    IsOpen = isOpen();
                }
                else
                {
                    MPosDebug.WriteLine("mPosUSBSerial == null");
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("USBSerialImplementation CloseService : ex = " + ex.Message);
                // A close that throws yields MPOS_FAIL, and IsOpen is not refreshed.
                result = MPosResult.MPOS_FAIL;
            }

            MPosDebug.WriteLine("USBSerialImplementation CloseService : END");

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
                // Any existing loop is torn down whether enabling or disabling, so at most one
                // loop follows each call. Because the method contains no await, it finishes
                // synchronously on the calling thread, blocking wait included.
                CancelDataEventTask();
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation enableDataEvent : ex = " + ex.Message);
            }

            if (enable == true)
            {
                MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation enableDataEvent : START");

                // A new token source is made for each loop; the local copy of the token keeps the
                // loop tied to it after the field is nulled.
                _dataEventCts = new CancellationTokenSource();
                CancellationToken token = _dataEventCts.Token;

                // Because Task.Run unwraps the returned task, _dataEventTask stays incomplete
                // until DataEventTask exits, and the loop and its dataEvent handlers run on the
                // thread pool.
                _dataEventTask = Task.Run(() => DataEventTask(token));
            }
        }

        /// <summary>
        /// CancelDataEventTask
        /// </summary>
        private void CancelDataEventTask()
        {
            MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation CancelDataEventTask : START");

            try
            {
                if (_dataEventCts is not null)
                {
                    // Cancel only raises the flag, which the loop checks after each delay and
                    // read, so the wait below may last about a second plus one read.
                    _dataEventCts.Cancel();
                }
                if (_dataEventTask is not null)
                {
                    // The loop catches its own exceptions, so this blocking Wait does not normally
                    // throw.
                    _dataEventTask.Wait();
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation CancelDataEventTask : ex = " + ex.Message);
            }
            finally
            {
                // Clearing both fields in finally makes repeated cancels harmless and gives the
                // next enable a clean start, even after a failed wait.
                _dataEventCts = null;
                _dataEventTask = null;
            }

            MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation CancelDataEventTask : END");
        }

        /// <summary>
        /// DataEventTask
        /// </summary>
        /// <param name="token"></param>
        private async Task DataEventTask(CancellationToken token)
        {
            MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation dataEvent : START");

            try
            {
                do
                {
                    // The token is not passed to the delay, and the condition is tested at the
                    // bottom, so a loop cancelled before it starts still waits one second and
                    // reads once.
                    await Task.Delay(1000);


                    byte[] receivedData = await getOccuredData();

                    if (receivedData != null)
                    {
                       // A handler that throws ends the loop via the catch below, and no more data
                       // is delivered until openService succeeds again.
                       dataEvent?.Invoke(receivedData);
                    }

                }
                while (token.IsCancellationRequested == false);

                MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation printer dataEvent : token.IsCancellationRequested");
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation dataEvent : ex = " + ex.Message);
            }

            MPosDebug.WriteLine("MPosDeviceUSBSerialImplementation dataEvent : END");
        }

        /// <summary>
        /// isOpen
        /// </summary>
        /// <returns></returns>
        public bool isOpen()
        {
            bool result = false;

            if (mPosUSBSerial != null)
            {
                // This reads the controller's own state, which may differ from the IsOpen property
                // set by open and close; it is false when no controller exists.
                result = mPosUSBSerial.IsOpen;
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
            MPosDebug.WriteLine("USBSerialImplementation selectCommandMode : START");

            MPosDebug.WriteLine("commandMode : " + commandMode);

            long result = 0;

            if (mPosUSBSerial != null)
            {
                // No try/catch here: an exception from the native call propagates to the caller,
                // unlike in open and close.
                result = mPosUSBSerial.SelectCommandMode(commandMode);
            }
            else
            {
                MPosDebug.WriteLine("mPosUSBSerial == null");
            }

            MPosDebug.WriteLine("USBSerialImplementation selectCommandMode : END");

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
            MPosDebug.WriteLine("USBSerialImplementation selectInterface : START");

            MPosDebug.WriteLine("interfaceType : " + interfaceType + " , address : " + address);

            long result = 0;

            if (mPosUSBSerial != null)
            {
                // The interface code and address go to the controller unchanged; the result is its
                // code, or 0 when there is no controller.
                result = mPosUSBSerial.SelectInterface(interfaceType, address);
            }
            else
            {
                MPosDebug.WriteLine("mPosUSBSerial == null");
            }

            MPosDebug.WriteLine("USBSerialImplementation selectInterface : END");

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

            if (mPosUSBSerial != null)
            {
               // There is no await in this async method, so the write happens synchronously and
               // the caller gets a task that is already finished.
               result = mPosUSBSerial.DirectIO(data);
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

            if (mPosUSBSerial != null)
            {
                // The mode value is forwarded as given, and the long result is narrowed to int
                // without a range check.
                result = mPosUSBSerial.SetTransaction(transactionMode);
            }

            return (int)result;
        }


        /// <summary>
        /// getOccuredData
        /// </summary>
        /// <returns></returns>

        private async Task<byte[]> getOccuredData()
        {

            if (mPosUSBSerial != null)
            {
                // The returned buffer holds what the controller has collected since the last read;
                // null and zero-length buffers both map to null, so the loop skips them.
                Byte[] dataBuffer = mPosUSBSerial.GetOccuredData();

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

    /// <summary>
    /// UsbReceiver : BroadcastReceiver implementation
    /// </summary>
    [Android.Content.BroadcastReceiver(Enabled = true, Exported = false)]
    [Android.App.IntentFilter(new string[] { UsbManager.ActionUsbDeviceAttached, UsbManager.ActionUsbDeviceDetached, "permission" })]
    public class MPosUsbReceiver : Android.Content.BroadcastReceiver
    {
        /// <summary>
        /// OnReceive
        /// </summary>
        /// <param name="context"></param>
        /// <param name="intent"></param>
        public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
        {
            // Three actions come through the intent filter: attach may request permission, detach
            // is ignored, and a "permission" result shows a toast; other actions do nothing.
            string action = intent.Action;
            if (UsbManager.ActionUsbDeviceAttached.Equals(action))
            {
                // The attached device is read from the standard ExtraDevice extra, and nothing is
                // requested when that extra is missing.
                UsbDevice device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);

                if (device != null)
                {
                    UsbManager manager = (UsbManager)context.GetSystemService(Android.Content.Context.UsbService);

                    // The pending intent carries the "permission" action and this app's package,
                    // so the system's answer returns to this receiver. Mutable lets the system add
                    // the device and grant extras, and Android 12 and later require a mutability
                    // flag to be set.
                    Android.App.PendingIntent permissionIntent = Android.App.PendingIntent.GetBroadcast(context, 0, new Android.Content.Intent("permission").SetPackage(context.PackageName), Android.App.PendingIntentFlags.Mutable);

                    // Permission is requested only when it is not already held, so a device that
                    // already has permission brings up no dialog and no toast.
                    if (!manager.HasPermission(device))
                    {
                        manager.RequestPermission(device, permissionIntent);
                    }
                }
            }
            else
            {
                if (UsbManager.ActionUsbDeviceDetached.Equals(action))
                {
                }
                else
                {
                    if ("permission".Equals(action))
                    {
                        UsbDevice device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);

                        const bool defaultValue = true;
                        // Because the default is true, a "permission" broadcast that lacks the
                        // grant extra is treated as granted and shows the connected toast.
                        bool permissionRes = intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, defaultValue);

                        if (permissionRes)
                        {
                            // Only a toast is shown here; opening the device is left to
                            // openService.
                            Android.Widget.Toast.MakeText(context, "USB device connected", Android.Widget.ToastLength.Short).Show();
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(context, "Permission denied for USB device", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                }
            }

        }
    }
}
