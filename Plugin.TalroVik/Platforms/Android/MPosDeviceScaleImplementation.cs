/*
 * Wraps the native scale controller on Android behind the plugin's scale and device interfaces. A
 * successful open starts a background task that asks the controller for pending data roughly every
 * second and passes any non-empty byte array to dataEvent subscribers. Closing cancels and waits
 * for that task before the native service is closed. The remaining methods forward their arguments
 * to the native controller and return its result code cast to int. The polling task and its
 * cancellation source are shared fields that enableDataEvent replaces as a pair, so repeated opens
 * don't stack pollers.
 */
using Android.App;
using Com.Bixolon.Mpos;
using Plugin.TalroVik.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Plugin.TalroVik.PlatformImplementations
{

    internal class MPosDeviceScaleImplementation : Abstractions.MPosControllerScale, Abstractions.MPosControllerDevices
    {
        /// <summary>
        /// IsOpen is the only property this class updates after construction; the rest keep what
        /// the constructor or default initialisation gave them.
        /// </summary>
        public int DeviceID { get; private set; }
        public MPosDeviceType DeviceType { get; private set; }
        public MPosInterfaceType InterfaceType { get; private set; }
        public bool IsOpen { get; private set; }
        public bool AsbEnable { get; private set; }
        public bool PageModeInOut { get; private set; }
        public bool TransactionModeInOut { get; private set; }
        public MPosCommandMode CommandMode { get; private set; }
        public string ConnectionString { get; private set; }
        public IMPosConnection MPosConnection { get; private set; }



        //Task for StatusUpdateEvent
        Task _statusTask = null;
        CancellationTokenSource _statusEventCts = null;

        //Task for DataEvent
        Task _dataEventTask = null;
        CancellationTokenSource _dataEventCts = null;


        /// <summary>
        /// Invoked on a thread-pool thread by the polling loop. A throwing handler stops polling
        /// until the service is reopened.
        /// </summary>
        public event Action<byte[]> dataEvent;
        public event Action<uint> statusUpdateEvent;

        /// <summary>
        /// Target of every forwarded call. As a public field it may be swapped or nulled by outside
        /// code, hence the null check in each method.
        /// </summary>
        public Com.Bixolon.Mpos.MPosControllerScale mPosScale = null;


        public MPosDeviceScaleImplementation(MPosDeviceType deviceType)
        {
            IsOpen = false;
            AsbEnable = false;
            DeviceID = -1;
            DeviceType = deviceType;
            InterfaceType = MPosInterfaceType.Undefined;
            ConnectionString = "";
            MPosConnection = null;


            // Built up front, so the null checks below only fail if the field is later reassigned.
            mPosScale = new Com.Bixolon.Mpos.MPosControllerScale();
        }


        /// <summary>
        /// Calls the native open with the device id, the timeout cast to int and the application
        /// context. Result 0 sets IsOpen and starts polling, and exceptions are logged and turned
        /// into MPOS_FAIL_OPEN.
        /// </summary>
        public async Task<int> openService(int deviceId, uint timeout = 10)
        {
            MPosDebug.WriteLine("ScaleImplementation openService : START");

            long result = 0;
            if (mPosScale != null)
            {
                try
                {
                    result = mPosScale.OpenService(deviceId, (int)timeout, Application.Context);

                }
                catch (Exception e)
                {
                    MPosDebug.WriteLine("MposLookupImplementation requestPairing : ex = " + e);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }

                MPosDebug.WriteLine("ScaleImplementation openService : END");


                // A nonzero result skips enableDataEvent, so no new poller is started after a
                // failed open.
                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(true);
                }

            }
            else
            {
                MPosDebug.WriteLine("mPosScale == null");
            }

            return (int)result;

        }


        /// <summary>
        /// Identical to the id-based overload except that it uses the native OpenService taking
        /// just the application context.
        /// </summary>
        public async Task<int> openService(uint timeout = 10)
        {
            MPosDebug.WriteLine("ScaleImplementation openService : START");

            long result = 0;
            if (mPosScale != null)
            {
                try
                {
                    result = mPosScale.OpenService(Application.Context);
                }
                catch (Exception e)
                {
                    MPosDebug.WriteLine("ScaleImplementation openService : ex = " + e);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }

                MPosDebug.WriteLine("ScaleImplementation openService : END");


                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(true);
                }

            }
            else
            {
                MPosDebug.WriteLine("mPosScale == null");
            }

            return (int)result;

        }


        /// <summary>
        /// Polling is stopped before the native CloseService call. IsOpen is then taken from the
        /// controller itself rather than forced to false.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine("ScaleImplementation closeService : START");

            long result = 0;

            try
            {

                // Clears all statusUpdateEvent subscribers in one assignment.
                statusUpdateEvent = null;


                if (mPosScale != null)
                {
                    // This returns only after the polling task has finished, because
                    // enableDataEvent never awaits and CancelDataEventTask waits on the task.
                    enableDataEvent(false);

                    result = mPosScale.CloseService((int)closeTimeout);
                    IsOpen = isOpen();
                }
                else
                {
                    MPosDebug.WriteLine("mPosScale == null");
                }

            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("ScaleImplementation CloseService : ex = " + e.Message);
                result = MPosResult.MPOS_FAIL;
            }

            MPosDebug.WriteLine("ScaleImplementation CloseService : END");

            return (int)result;
        }



        /// <summary>
        /// Cancels any running loop before optionally starting a new one, so true restarts polling
        /// and false just stops it. It runs synchronously despite async void, since nothing is
        /// awaited.
        /// </summary>
        async void enableDataEvent(bool enable)
        {
            try
            {
                CancelDataEventTask();
            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("MPosDeviceScaleImplementation enableDataEvent : ex = " + e.Message);
            }


            if (enable)
            {
                MPosDebug.WriteLine("MPosDeviceScaleImplementation enableDataEvent : START");
                // A fresh source replaces the one CancelDataEventTask set to null; cancelled
                // sources can't be reset.
                _dataEventCts = new CancellationTokenSource();
                CancellationToken token = _dataEventCts.Token;
                _dataEventTask = Task.Run(() => DataEventTask(token));
            }
        }


        /// <summary>
        /// Cancel only sets the token; Wait then blocks the caller until the loop's next
        /// end-of-pass check, up to about one delay plus one poll. Both fields are nulled in
        /// finally even if waiting throws.
        /// </summary>
        void CancelDataEventTask()
        {
            MPosDebug.WriteLine("MPosDeviceScaleImplementation CancelDataEventTask : START");


            try
            {
                if (_dataEventCts != null)
                    _dataEventCts.Cancel();

                if (_dataEventTask != null)
                    _dataEventTask.Wait();

            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("MPosDeviceScaleImplementation CancelDataEventTask : ex = " + e.Message);

            }
            finally
            {
                _dataEventCts = null;
                _dataEventTask = null;
            }

            MPosDebug.WriteLine("MPosDeviceScaleImplementation CancelDataEventTask : END");
        }

        /// <summary>
        /// Do-while loop: sleep one second, poll, raise dataEvent on a non-null result, then test
        /// the token. At least one poll always runs, and any exception leaves the loop and ends
        /// polling.
        /// </summary>
        async Task DataEventTask(CancellationToken token)
        {
            MPosDebug.WriteLine("MPosDeviceScaleImplementation dataEvent : START");

            try
            {
                do
                {

                    await Task.Delay(1000);

                    //but, we have no event listener ..  so..
                    //we request data by function , so every sec,,
                    //the function gets data and triggers DataEvent
                    byte[] data = await getOccuredData();
                    if (data != null)
                    {
                        dataEvent?.Invoke(data);
                    }

                }
                while (!token.IsCancellationRequested);

                MPosDebug.WriteLine("MPosDeviceScaleImplementation dataEvent : token.IsCancellationRequested");
            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("MPosDeviceScaleImplementation dataEvent : ex = " + e.Message);
            }

            MPosDebug.WriteLine("MPosDeviceScaleImplementation dataEvent : END");
        }

        /// <summary>
        /// Live state from the native controller, independent of the IsOpen property.
        /// </summary>
        public bool isOpen()
        {
            return mPosScale != null && mPosScale.IsOpen;
        }

        /// <summary>
        /// Forwards the mode unchanged and returns the native code, or 0 when the controller is
        /// null.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine("ScaleImplementation selectCommandMode : START");
            MPosDebug.WriteLine("commandMode : " + commandMode.ToString());

            long result = 0;

            if (mPosScale != null)
            {
                result = mPosScale.SelectCommandMode(commandMode);
            }
            else
            {
                MPosDebug.WriteLine("mPosScale == null");
            }

            MPosDebug.WriteLine("ScaleImplementation selectCommandMode : END");

            return (int)result;
        }


        /// <summary>
        /// Passes interface type and address as given; the long result is narrowed to int.
        /// </summary>
        public int selectInterface(int interfaceType, string address)
        {
            MPosDebug.WriteLine("ScaleImplementation selectInterface : START");
            MPosDebug.WriteLine("interfaceType : " + interfaceType.ToString() + " , address : " + address);

            long result = 0;

            if (mPosScale != null)
            {
                result = mPosScale.SelectInterface(interfaceType, address);
            }
            else
            {
                MPosDebug.WriteLine("mPosScale == null");
            }

            MPosDebug.WriteLine("ScaleImplementation selectInterface : END");


            return (int)result;
        }

        /// <summary>
        /// Without a try block, native exceptions are stored in the returned task rather than
        /// thrown at the call site.
        /// </summary>
        public async Task<int> directIO(byte[] data)
        {
            long result = 0;

            if (mPosScale != null)
            {
                result = mPosScale.DirectIO(data);
            }

            return (int)result;
        }

        /// <summary>
        /// Same pattern as directIO: forward, narrow the result, no logging.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode)
        {
            long result = 0;

            if (mPosScale != null)
            {
                result = mPosScale.SetTransaction(transactionMode);
            }

            return (int)result;
        }

        /// <summary>
        /// Returns null for a null or empty native array, which the polling loop treats as nothing
        /// to report.
        /// </summary>
        async Task<byte[]> getOccuredData()
        {
            if (mPosScale != null)
            {
                var data = mPosScale.GetOccuredData();
                if (data != null && data.Length > 0)
                {
                    return data;
                }
            }

            return null;
        }
    }
}
