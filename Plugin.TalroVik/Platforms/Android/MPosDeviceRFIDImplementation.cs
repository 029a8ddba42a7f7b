/*
 * Wraps the native RFID controller on Android. A successful open starts a background loop that
 * polls the controller about once a second and raises dataEvent with any non-empty byte array it
 * returns. Closing stops that loop before the native service is closed. The other methods forward
 * to the native controller and return its result code narrowed from long to int, where 0 is
 * treated as success. The loop's task and cancellation source are shared fields that
 * enableDataEvent always tears down before starting a new loop, and the public async methods await
 * nothing, so they run synchronously.
 */
using Android.App;
using Com.Bixolon.Mpos;
using Plugin.TalroVik.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Plugin.TalroVik.PlatformImplementations
{

    internal class MPosDeviceRFIDImplementation : Abstractions.MPosControllerRFID, Abstractions.MPosControllerDevices
    {
        /// <summary>
        /// Within this class only IsOpen changes after construction; the other properties keep
        /// their constructor or default values.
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
        /// Raised from the thread-pool polling loop, not the caller's thread. An exception thrown
        /// by a handler ends the loop.
        /// </summary>
        public event Action<byte[]> dataEvent;
        public event Action<uint> statusUpdateEvent;

        /// <summary>
        /// Every call forwards to this controller. Being a public field it can be replaced or
        /// nulled from outside, which is why each method checks it before use.
        /// </summary>
        public Com.Bixolon.Mpos.MPosControllerRFID mPosRFID = null;


        public MPosDeviceRFIDImplementation(MPosDeviceType deviceType)
        {
            IsOpen = false;
            AsbEnable = false;
            DeviceID = -1;
            DeviceType = deviceType;
            InterfaceType = MPosInterfaceType.Undefined;
            ConnectionString = "";
            MPosConnection = null;

            // Created here, so the null checks below only fail if the field is reassigned.
            mPosRFID = new Com.Bixolon.Mpos.MPosControllerRFID();
        }


        /// <summary>
        /// Opens the device by id through the native overload taking id, timeout and the
        /// application context. Result 0 marks the wrapper open and starts polling, and any
        /// exception becomes MPOS_FAIL_OPEN instead of propagating.
        /// </summary>
        public async Task<int> openService(int deviceId, uint timeout = 10)
        {
            MPosDebug.WriteLine("RFIDImplementation openService : START");

            long result = 0;
            if (mPosRFID != null)
            {
                try
                {
                    result = mPosRFID.OpenService(deviceId, (int)timeout, Application.Context);

                }
                catch (Exception e)
                {
                    MPosDebug.WriteLine("MposLookupImplementation requestPairing : ex = " + e);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }

                MPosDebug.WriteLine("RFIDImplementation openService : END");


                // Polling starts only on result 0; a failed open leaves any existing loop as it
                // was.
                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(true);
                }

            }
            else
            {
                MPosDebug.WriteLine("mPosRFID == null");
            }

            return (int)result;

        }


        /// <summary>
        /// Same flow as the overload above, but calls the native OpenService that takes only the
        /// application context.
        /// </summary>
        public async Task<int> openService(uint timeout = 10)
        {
            MPosDebug.WriteLine("RFIDImplementation openService : START");

            long result = 0;
            if (mPosRFID != null)
            {
                try
                {
                    result = mPosRFID.OpenService(Application.Context);
                }
                catch (Exception e)
                {
                    MPosDebug.WriteLine("RFIDImplementation openService : ex = " + e);
                    result = MPosResult.MPOS_FAIL_OPEN;
                }

                MPosDebug.WriteLine("RFIDImplementation openService : END");


                if (result == 0)
                {
                    IsOpen = true;
                    enableDataEvent(true);
                }

            }
            else
            {
                MPosDebug.WriteLine("mPosRFID == null");
            }

            return (int)result;

        }


        /// <summary>
        /// Stops polling, closes the native service with the timeout cast to int, then re-reads
        /// IsOpen from the controller so the flag stays true if the close did not take effect.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            MPosDebug.WriteLine("RFIDImplementation closeService : START");

            long result = 0;

            try
            {

                // Assigning null to the event inside its own class drops every subscriber at once.
                statusUpdateEvent = null;


                if (mPosRFID != null)
                {
                    // enableDataEvent contains no await, so it runs to completion here: the
                    // polling task is cancelled and waited for before CloseService runs.
                    enableDataEvent(false);

                    result = mPosRFID.CloseService((int)closeTimeout);
                    IsOpen = isOpen();
                }
                else
                {
                    MPosDebug.WriteLine("mPosRFID == null");
                }

            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("RFIDImplementation CloseService : ex = " + e.Message);
                result = MPosResult.MPOS_FAIL;
            }

            MPosDebug.WriteLine("RFIDImplementation CloseService : END");

            return (int)result;
        }



        /// <summary>
        /// Always cancels the current loop first, so enabling twice leaves one poller and passing
        /// false only stops it. Being async void without awaits, it runs synchronously on the
        /// caller's thread.
        /// </summary>
        async void enableDataEvent(bool enable)
        {
            try
            {
                CancelDataEventTask();
            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("MPosDeviceRFIDImplementation enableDataEvent : ex = " + e.Message);
            }


            if (enable)
            {
                MPosDebug.WriteLine("MPosDeviceRFIDImplementation enableDataEvent : START");
                // A new source is needed each time because CancelDataEventTask nulls the old one,
                // and a cancelled source cannot be reused.
                _dataEventCts = new CancellationTokenSource();
                CancellationToken token = _dataEventCts.Token;
                _dataEventTask = Task.Run(() => DataEventTask(token));
            }
        }


        /// <summary>
        /// Wait blocks until the loop checks its token, which happens only after each delay and
        /// poll, so this can block for about a second. The finally block clears both fields so the
        /// next enable starts from nothing.
        /// </summary>
        void CancelDataEventTask()
        {
            MPosDebug.WriteLine("MPosDeviceRFIDImplementation CancelDataEventTask : START");


            try
            {
                if (_dataEventCts != null)
                    _dataEventCts.Cancel();

                if (_dataEventTask != null)
                    _dataEventTask.Wait();

            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("MPosDeviceRFIDImplementation CancelDataEventTask : ex = " + e.Message);

            }
            finally
            {
                _dataEventCts = null;
                _dataEventTask = null;
            }

            MPosDebug.WriteLine("MPosDeviceRFIDImplementation CancelDataEventTask : END");
        }

        /// <summary>
        /// Each pass waits one second, fetches data, raises dataEvent if any arrived, then checks
        /// the token. Since the check comes last, at least one poll runs even if cancellation came
        /// first. Any exception ends the loop until it is enabled again.
        /// </summary>
        async Task DataEventTask(CancellationToken token)
        {
            MPosDebug.WriteLine("MPosDeviceRFIDImplementation dataEvent : START");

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

                MPosDebug.WriteLine("MPosDeviceRFIDImplementation  dataEvent : token.IsCancellationRequested");
            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("MPosDeviceRFIDImplementation dataEvent : ex = " + e.Message);
            }

            MPosDebug.WriteLine("MPosDeviceRFIDImplementation dataEvent : END");
        }

        /// <summary>
        /// Reads the native controller's state rather than the cached IsOpen property.
        /// </summary>
        public bool isOpen()
        {
            return mPosRFID != null && mPosRFID.IsOpen;
        }

        /// <summary>
        /// Returns the native result code, or 0 without any call when the controller is null.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            MPosDebug.WriteLine("RFIDImplementation selectCommandMode : START");
            MPosDebug.WriteLine("commandMode : " + commandMode.ToString());

            long result = 0;

            if (mPosRFID != null)
            {
                result = mPosRFID.SelectCommandMode(commandMode);
            }
            else
            {
                MPosDebug.WriteLine("mPosRFID == null");
            }

            MPosDebug.WriteLine("RFIDImplementation selectCommandMode : END");

            return (int)result;
        }


        public int selectInterface(int interfaceType, string address)
        {
            MPosDebug.WriteLine("RFIDImplementation selectInterface : START");
            MPosDebug.WriteLine("interfaceType : " + interfaceType.ToString() + " , address : " + address);

            long result = 0;

            if (mPosRFID != null)
            {
                result = mPosRFID.SelectInterface(interfaceType, address);
            }
            else
            {
                MPosDebug.WriteLine("mPosRFID == null");
            }

            MPosDebug.WriteLine("RFIDImplementation selectInterface : END");


            return (int)result;
        }

        /// <summary>
        /// Has no try block or logging, so a native exception is captured in the returned task and
        /// surfaces when it is awaited.
        /// </summary>
        public async Task<int> directIO(byte[] data)
        {
            long result = 0;

            if (mPosRFID != null)
            {
                result = mPosRFID.DirectIO(data);
            }

            return (int)result;
        }

        public async Task<int> setTransaction(int transactionMode)
        {
            long result = 0;

            if (mPosRFID != null)
            {
                result = mPosRFID.SetTransaction(transactionMode);
            }

            return (int)result;
        }

        /// <summary>
        /// Maps both null and a zero-length native array to null, so the loop raises dataEvent only
        /// for payloads of at least one byte.
        /// </summary>
        async Task<byte[]> getOccuredData()
        {
            if (mPosRFID != null)
            {
                var data = mPosRFID.GetOccuredData();
                if (data != null && data.Length > 0)
                {
                    return data;
                }
            }

            return null;
        }
    }
}
