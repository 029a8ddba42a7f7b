/*
 * Drives a printer through a connection object built from the interface type, connection string
 * and command mode chosen beforehand with selectInterface and selectCommandMode. openService
 * builds and opens that connection and registers four event handlers on it. It then confirms the
 * device by reading a model name, and tears everything down again if any step fails; closeService
 * reverses the same steps. directIO writes raw bytes and, for certain byte patterns, passes the
 * device's reply to _dataEvent. The private helpers turn escape codes, font attributes, Code128
 * data and character set numbers into byte commands for the other parts of this partial class.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading.Tasks;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal partial class MPosDevicePrinterImplementation : Abstractions.MPosControllerPrinter, Abstractions.MPosControllerDevices
    {
        string _DebugId;
        const uint TIMEOUT_3000 = 3000;
        /// <summary>
        /// Starts at zero and is not read or written anywhere else in this part of the class.
        /// </summary>
        uint _lastStatus = 0;

        public Abstractions.MPosDeviceType DeviceType { get; private set; }
        public string _ModelName { get; private set; }
        public string _FirmwareVersion { get; private set; }
        public string _CodePageName { get; private set; }
        /// <summary>
        /// The default is the WPC1252 code page value; this part of the class never reassigns it.
        /// </summary>
        public int _TextEncoding { get; private set; } = (int)Abstractions.MPosCodePage.MPOS_PAGE_WPC1252;
        public int DeviceID { get; private set; }
        public Abstractions.MPosCommandMode CommandMode { get; private set; }
        public bool IsOpen { get; private set; }
        public bool _AsbEnable { get; private set; }
        public bool _PageModeInOut { get; private set; }
        public bool _TransactionModeInOut { get; private set; }
        public string _ConnectionString { get; private set; }
        public Abstractions.IMPosConnection _MPosConnection { get; private set; }
        /// <summary>
        /// Read by openService when building the connection; selectInterface changes it, and the
        /// change only takes effect at the next open.
        /// </summary>
        public Abstractions.MPosInterfaceType InterfaceType { get; private set; } = Abstractions.MPosInterfaceType.MPOS_INTERFACE_USB;
        /// <summary>
        /// Created once per instance and reused across open and close cycles. openService
        /// reinitialises its stream and closeService clears it, so replies left over from one
        /// session do not carry into the next.
        /// </summary>
        private MPosDeviceDataProcessor _DeviceDataProcessor = new MPosDeviceDataProcessor();

        /// <summary>
        /// Only records the type and ID and derives a debug ID; no connection exists until
        /// openService runs.
        /// </summary>
        public MPosDevicePrinterImplementation(Abstractions.MPosDeviceType deviceType, int deviceId)
        {
            Abstractions.MPosDebug.WriteLine("DevicePrinterImplementation Constructor : START", _DebugId);

            DeviceID = deviceId;
            DeviceType = deviceType;
            _DebugId = DebugHelper.GetId(this);

            Abstractions.MPosDebug.WriteLine("DevicePrinterImplementation Constructor : DeviceID = " + DeviceID.ToString(), _DebugId);
            Abstractions.MPosDebug.WriteLine("DevicePrinterImplementation Constructor : DeviceType = " + DeviceType.ToString(), _DebugId);
            Abstractions.MPosDebug.WriteLine("DevicePrinterImplementation Constructor : END", _DebugId);
        }

        /// <summary>
        /// Returns SUCCESS only when the connection opened, the device ID was accepted in STP103
        /// mode, and a model name containing one of four accepted substrings was read. Every other
        /// path ends in MPOS_FAIL_OPEN, except a call while already open, which returns
        /// MPOS_ALREADY_OPEN and changes nothing. IsOpen acts as the single success flag: each
        /// check below may clear it, and the cleanup block at the end keys off it.
        /// </summary>
        public async Task<int> openService(int deviceId = 0, uint timeout = 3)
        {
            int ret = Abstractions.MPosResult.SUCCESS;

            Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : START", _DebugId);
            Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : deviceId = " + deviceId.ToString() + ", timeout = " + timeout.ToString(), _DebugId);
            Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : InterfaceType = " + InterfaceType.ToString() + ", _ConnectionString = " + _ConnectionString, _DebugId);
            Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : CommandMode = " + CommandMode.ToString(), _DebugId);

            if (this.IsOpen)
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : MPOS_ALREADY_OPEN", _DebugId);
                Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : END", _DebugId);
                return Abstractions.MPosResult.MPOS_ALREADY_OPEN;
            }

            // The builder reads the InterfaceType, _ConnectionString and CommandMode values set by
            // the select methods, so those must be called before opening.
            this._MPosConnection = MPosConnectionBuilderImplementation.Build(this.InterfaceType, this._ConnectionString, (int)this.CommandMode);

            if (this._MPosConnection == null)
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : MPosConnectionBuilder.Current.Build failed.", _DebugId);
                Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : END", _DebugId);
                return Abstractions.MPosResult.MPOS_FAIL_OPEN;
            }

            try
            {
                // Resets the reply buffer before any handler can deliver data into it.
                this._DeviceDataProcessor.initDataStream();

                // The handlers are attached before openAsync so that events raised during the open
                // itself are not missed. The cleanup block removes all four if opening fails.
                this._MPosConnection.addDataReadEvent(this.onDataReadEvent);
                this._MPosConnection.addDisconnectedEvent(this.onDisconnectedEvent);
                this._MPosConnection.addConnectedEvent(this.onConnectedEvent);
                this._MPosConnection.addStatusUpdateEvent(this.onStatusUpdateEvent);

                if (await this._MPosConnection.openAsync(this.DeviceType, timeout))
                {
                    this.IsOpen = true;

                    // In STP103 mode the ID is checked against the connection; in any other mode
                    // the caller's value is stored as it is.
                    if (this.CommandMode == Abstractions.MPosCommandMode.MPOS_STP103_MODE)
                    {
                        // Only 1 to 254 is kept as given. For example, 0, a negative number or 300
                        // makes the connection look up the lowest ID, waiting up to 1500 ms.
                        if (deviceId <= 0 || deviceId >= 255)
                        {
                            deviceId = await this._MPosConnection.getLowestDeviceId(1500, this);
                        }

                        // A rejected ID clears IsOpen, which skips the model check and sends
                        // control to the cleanup block with DeviceID left unchanged.
                        if (!await this._MPosConnection.isAvailableDeviceId(this, (uint)deviceId,  1000))
                        {
                            this.IsOpen = false;
                        }
                        else
                        {
                            this.DeviceID = deviceId;
                        }
                    }
                    else
                    {
                        this.DeviceID = deviceId;
                    }

                    // Invoked by hand here in addition to being registered on the connection, so
                    // the connected handling runs once the open has finished.
                    onConnectedEvent();

                    if (this.IsOpen)
                    {
                        _ModelName = "";

                        // _ModelName is cleared first so that the Contains checks below never see
                        // a value from an earlier session if getModelName does not set it.
                        if (await getModelName(null) == Abstractions.MPosResult.SUCCESS)
                        {
                            Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : _ModelName = " + _ModelName, _DebugId);

                            // The check is plain substring matching. A name such as "XSRP" passes,
                            // and a name containing none of the four substrings fails the open
                            // even though the link itself is up.
                            if (_ModelName.Contains("SRP") || _ModelName.Contains("SPP") || _ModelName.Contains("STP") || _ModelName.Contains("BGT"))
                            {
                                this.IsOpen = true;
                            }
                            else
                            {
                                this.IsOpen = false;
                            }
                        }
                        else
                        {
                            this.IsOpen = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the stream setup, handler registration, open, ID lookup or
                // model read is logged and turned into a failed open.
                Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : ex.Message = " + ex.Message, _DebugId);
                this.IsOpen = false;
            }

            // The teardown mirrors closeService: handlers are removed before closing, so no
            // callbacks reach this instance afterwards. The connection is then dropped so that
            // directIO sees it as null.
            if (!this.IsOpen)
            {
                this._MPosConnection.removeDataReadEvent(this.onDataReadEvent);
                this._MPosConnection.removeDisconnectedEvent(this.onDisconnectedEvent);
                this._MPosConnection.removeConnectedEvent(this.onConnectedEvent);
                this._MPosConnection.removeStatusUpdateEvent(this.onStatusUpdateEvent);
                await this._MPosConnection.closeAsync(10);
                this._MPosConnection = null;

                ret = Abstractions.MPosResult.MPOS_FAIL_OPEN;
            }
            else
            {
                ret = Abstractions.MPosResult.SUCCESS;
            }

            // Registering the ID with the builder only on success pairs with the RemoveDevice call
            // in closeService.
            if (this.CommandMode == Abstractions.MPosCommandMode.MPOS_STP103_MODE && ret == Abstractions.MPosResult.SUCCESS)
            {
                MPosConnectionBuilderImplementation.AddDevice(this.DeviceID);
            }

            Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : END", _DebugId);

            return ret;
        }

        /// <summary>
        /// Reuses the stored DeviceID, which is the ID accepted or looked up by an earlier open, or
        /// the constructor value.
        /// </summary>
        public async Task<int> openService(uint timeout = 3)
        {
            if (this.IsOpen)
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : MPOS_ALREADY_OPEN", _DebugId);
                Abstractions.MPosDebug.WriteLine("PrinterImplementation openService : END", _DebugId);
                return Abstractions.MPosResult.MPOS_ALREADY_OPEN;
            }

            return await openService(this.DeviceID, timeout);
        }

        /// <summary>
        /// Always returns SUCCESS, even when nothing is open. A second call finds _MPosConnection
        /// null and skips the close, though in STP103 mode it still calls RemoveDevice.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0)
        {
            Abstractions.MPosDebug.WriteLine("PrinterImplementation closeService : START", _DebugId);

            if (this.CommandMode == Abstractions.MPosCommandMode.MPOS_STP103_MODE)
            {
                MPosConnectionBuilderImplementation.RemoveDevice(this.DeviceID);
            }

            // Flags are cleared before the connection is closed, so any code checking IsOpen
            // during the close already sees the service as closed.
            this.IsOpen = false;
            this._AsbEnable = false;

            // Dropping these subscribers means that handlers attached by callers must be attached
            // again after the next open.
            this._statusUpdateEvent = null;
            this._dataEvent = null;

            this._DeviceDataProcessor.clearDataStream();

            // Handlers are detached before closeAsync so that the disconnect raised by the close
            // itself is not delivered here.
            if (this._MPosConnection != null)
            {
                this._MPosConnection.removeStatusUpdateEvent(this.onStatusUpdateEvent);
                this._MPosConnection.removeDataReadEvent(this.onDataReadEvent);
                this._MPosConnection.removeDisconnectedEvent(this.onDisconnectedEvent);
                this._MPosConnection.removeConnectedEvent(this.onConnectedEvent);

                await this._MPosConnection.closeAsync(closeTimeout);

                this._MPosConnection = null;
            }

            Abstractions.MPosDebug.WriteLine("PrinterImplementation closeService : END", _DebugId);

            return Abstractions.MPosResult.SUCCESS;
        }

        /// <summary>
        /// Accepts only integers that equal a defined MPosInterfaceType value, and stores the
        /// address without checking it. A null address throws at the log call below before any
        /// validation.
        /// </summary>
        public int selectInterface(int interfaceType, string address)
        {
            Abstractions.MPosDebug.WriteLine("PrinterImplementation selectInterface : START", _DebugId);
            Abstractions.MPosDebug.WriteLine("PrinterImplementation selectInterface : interfaceType = " + interfaceType.ToString(), _DebugId);
            Abstractions.MPosDebug.WriteLine("PrinterImplementation selectInterface : address = " + address.ToString(), _DebugId);

            // Enum values are compared as ints, so an undefined number such as 99 is rejected
            // instead of being cast blindly.
            if (Enum.GetValues(typeof(Abstractions.MPosInterfaceType)).Cast<int>().Any(x => x == interfaceType))
            {
                this.InterfaceType = (Abstractions.MPosInterfaceType)interfaceType;
                this._ConnectionString = address;

                Abstractions.MPosDebug.WriteLine("PrinterImplementation selectInterface : END", _DebugId);

                return Abstractions.MPosResult.SUCCESS;
            }
            else
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation selectInterface : MPOS_FAIL_INVALID_PARAMETER", _DebugId);
                Abstractions.MPosDebug.WriteLine("PrinterImplementation selectInterface : END", _DebugId);

                return Abstractions.MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }
        }

        /// <summary>
        /// Validated the same way as selectInterface. The mode decides the device-ID handling in
        /// openService and the device bookkeeping in closeService.
        /// </summary>
        public int selectCommandMode(int commandMode)
        {
            Abstractions.MPosDebug.WriteLine("PrinterImplementation selectCommandMode : START", _DebugId);
            Abstractions.MPosDebug.WriteLine("PrinterImplementation selectCommandMode : commandMode = " + commandMode.ToString(), _DebugId);

            if (Enum.GetValues(typeof(Abstractions.MPosCommandMode)).Cast<int>().Any(x => x == commandMode))
            {
                CommandMode = (Abstractions.MPosCommandMode)commandMode;

                Abstractions.MPosDebug.WriteLine("PrinterImplementation selectCommandMode : END", _DebugId);

                return Abstractions.MPosResult.SUCCESS;
            }
            else
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation selectCommandMode : MPOS_FAIL_INVALID_PARAMETER", _DebugId);
                Abstractions.MPosDebug.WriteLine("PrinterImplementation selectCommandMode : END", _DebugId);

                return Abstractions.MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }
        }

        public bool isOpen()
        {
            return IsOpen;
        }

        /// <summary>
        /// Returns MPOS_FAIL_NO_OPEN if not open, SUCCESS if writeAsync reports more than zero
        /// bytes written, and MPOS_FAIL otherwise, including for null data, which is never written.
        /// </summary>
        public async Task<int> directIO(byte[] data)
        {
            Abstractions.MPosDebug.WriteLine("PrinterImplementation directIO : START", _DebugId);

            if (!this.IsOpen || this._MPosConnection == null)
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation directIO : MPOS_FAIL_NO_OPEN", _DebugId);
                Abstractions.MPosDebug.WriteLine("PrinterImplementation directIO : END", _DebugId);
                return Abstractions.MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int retWriteBytes = 0;

            if (data != null)
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation directIO : data.Length = " + data.Length.ToString(), _DebugId);

                // Sent to the current DeviceID with a 3000 ms timeout; the two boolean arguments
                // are passed through to the connection unchanged.
                retWriteBytes = await _MPosConnection.writeAsync(this.DeviceID, data, true, true, 3000);

                Abstractions.MPosDebug.WriteLine("PrinterImplementation directIO : written bytes = " + retWriteBytes.ToString(), _DebugId);

                // Counts every occurrence of either two-byte pattern in the outgoing data. A
                // single match in either pattern is enough to wait for a reply.
                if (Abstractions.MPosByteArrayHelper.searchBytePattern(new byte[] { 0x1D, 0x49 }, data).Count
                    + Abstractions.MPosByteArrayHelper.searchBytePattern(new byte[] { 0x10, 0x04 }, data).Count > 0)
                {
                    // Waits up to 1500 ms for buffered reply bytes and hands them to any
                    // _dataEvent subscriber. This runs after the write, so the reply can only
                    // follow the request.
                    this._DeviceDataProcessor.getDataFromMemoryStream(0, (dataArray) =>
                    {
                        this._dataEvent?.Invoke(dataArray);
                    }, 1500);
                }
            }

            Abstractions.MPosDebug.WriteLine("PrinterImplementation directIO : END", _DebugId);

            return retWriteBytes > 0 ? Abstractions.MPosResult.SUCCESS : Abstractions.MPosResult.MPOS_FAIL;
        }

        /// <summary>
        /// Decodes one escape code at the start of data and advances the caller's string past it
        /// through ref, so repeated calls consume a string code by code. Returns null with data
        /// unchanged when nothing matches. Codes that begin with a count are tried first, with
        /// two-letter codes before one-letter ones, and then the fixed prefix table.
        /// </summary>
        private byte[] getEscapeCharCmd(ref string data)
        {
            Abstractions.MPosDebug.WriteLine("PrinterImplementation getEscapeCharCmd : data = " + data + ", length = " + data.Length.ToString(), this._DebugId);

            // Needs a leading digit and at least one more character. A string holding only a
            // single digit skips straight to the prefix table, and no prefix there starts with a
            // digit.
            if (data.Length >= 2 && Char.IsDigit(data[0]) == true)
            {
                // Because data[0] is a digit, the first run of digits is the leading count. For
                // "3lFHello" this gives "3"; a digit run too large for int makes the int.Parse
                // calls below throw OverflowException.
                string strSubCmdLen = Regex.Match(data, @"\d+").Value;
                int subIdx;

                if (data.Length >= strSubCmdLen.Length + 2)
                {
                    string strCmd = data.Substring(strSubCmdLen.Length, 2);

                    // For example, with "3lFHello" the code is "lF": data becomes "Hello" and
                    // three 0x0A bytes are returned. If the two characters match no case, control
                    // falls through to the one-letter check.
                    switch (strCmd)
                    {
                        case "lF":
                            data = data.Substring(strSubCmdLen.Length + 2, data.Length - (strSubCmdLen.Length + 2));

                            byte[] cmdLineFeed = new byte[int.Parse(strSubCmdLen)];

                            for (int iter = 0; iter < cmdLineFeed.Length; ++iter)
                            {
                                cmdLineFeed[iter] = 0x0A;
                            }

                            return cmdLineFeed;

                        case "fP":
                            data = data.Substring(strSubCmdLen.Length + 2, data.Length - (strSubCmdLen.Length + 2));

                            return new byte[] { 0x1D, 0x56, 0x42, 0x00 };

                        case "fT":
                            data = data.Substring(strSubCmdLen.Length + 2, data.Length - (strSubCmdLen.Length + 2));

                            // Counts 1 and 2 select distinct byte sequences, and any other count,
                            // including 0, falls back to the default sequence.
                            subIdx = int.Parse(strSubCmdLen);

                            switch (subIdx)
                            {
                                case 1:
                                    return new byte[] { 0x08, 0x4D, 0x00, 0x42 };

                                case 2:
                                    return new byte[] { 0x08, 0x4D, 0x00, 0x43 };

                                default:
                                    return new byte[] { 0x08, 0x4D, 0x00, 0x41 };
                            }

                        case "hC":
                            data = data.Substring(strSubCmdLen.Length + 2, data.Length - (strSubCmdLen.Length + 2));

                            subIdx = int.Parse(strSubCmdLen);

                            // The count goes into the upper four bits: 1 to 8 give 0x00 to 0x70,
                            // so "2hC" yields 0x10, and anything outside that range yields 0.
                            return new byte[] { 0x1D, 0x21, (byte)(subIdx >= 1 && subIdx <= 8 ? (subIdx - 1) << 4 : 0) };

                        case "vC":
                            data = data.Substring(strSubCmdLen.Length + 2, data.Length - (strSubCmdLen.Length + 2));

                            subIdx = int.Parse(strSubCmdLen);

                            // Same range rule as hC, but the value goes into the lower four bits,
                            // so "2vC" yields 0x01. The two codes write the same command byte with
                            // different halves set.
                            return new byte[] { 0x1D, 0x21, (byte)(subIdx >= 1 && subIdx <= 8 ? subIdx - 1 : 0) };

                        case "uC":
                            data = data.Substring(strSubCmdLen.Length + 2, data.Length - (strSubCmdLen.Length + 2));

                            subIdx = int.Parse(strSubCmdLen);

                            // Only a count of 2 selects 2; every other count, including 0, selects
                            // 1.
                            return new byte[] { 0x1B, 0x2D, (byte)(subIdx == 2 ? 2 : 1) };
                    }
                }

                // Reached when the two-letter check failed or the string was too short for it. For
                // example, "2C" has only one character after the count and so is handled here.
                if (data.Length >= strSubCmdLen.Length + 1)
                {
                    string strCmd = data.Substring(strSubCmdLen.Length, 1);

                    switch (strCmd)
                    {
                        case "P":
                            data = data.Substring(strSubCmdLen.Length + 1, data.Length - (strSubCmdLen.Length + 1));

                            return new byte[] { 0x1D, 0x56, 0x31 };

                        case "C":
                            data = data.Substring(strSubCmdLen.Length + 1, data.Length - (strSubCmdLen.Length + 1));

                            // Counts 2, 3 and 4 give 0x10, 0x01 and 0x11, which matches the high
                            // and low nibble layout used by hC and vC. Any other count gives 0x00.
                            subIdx = int.Parse(strSubCmdLen);

                            switch (subIdx)
                            {
                                case 2:
                                    return new byte[] { 0x1D, 0x21, 0x10 };

                                case 3:
                                    return new byte[] { 0x1D, 0x21, 0x01 };

                                case 4:
                                    return new byte[] { 0x1D, 0x21, 0x11 };

                                default:
                                    return new byte[] { 0x1D, 0x21, 0x00 };
                            }
                    }
                }
            }

            // Each prefix selects the command at the same index in escapeCommands, so the two
            // arrays must stay the same length and in the same order. No prefix here is a leading
            // part of another, so the first match is also the only one.
            string[] escapePrefixes = { "!rvC", "!uC", "!bC", "rvC", "lA", "cA", "rA", "bC", "N" };
            byte[][] escapeCommands =
            {
                new byte[] { 0x1D, 0x42, 0x00 },
                new byte[] { 0x1B, 0x2D, 0x00 },
                new byte[] { 0x1B, 0x45, 0x00 },
                new byte[] { 0x1D, 0x42, 0x01 },
                new byte[] { 0x1B, 0x61, 0x00 },
                new byte[] { 0x1B, 0x61, 0x01 },
                new byte[] { 0x1B, 0x61, 0x02 },
                new byte[] { 0x1B, 0x45, 0x01 },
                new byte[] { 0x08, 0x4D, 0x00, 0x41, 0x1B, 0x61, 0x00, 0x1B, 0x45, 0x00, 0x1D, 0x42, 0x00, 0x1B, 0x2D, 0x00, 0x1D, 0x21, 0x00 }
            };

            for (int iter = 0; iter < escapePrefixes.Length; ++iter)
            {
                string prefix = escapePrefixes[iter];

                // Compares the first prefix.Length characters, or the whole string when it is
                // shorter. An empty data string therefore matches nothing, and the method returns
                // null.
                if (data.Substring(0, data.Length >= prefix.Length ? prefix.Length : data.Length).CompareTo(prefix) == 0)
                {
                    // Advances the caller's string past the matched prefix, leaving an empty
                    // string when the prefix was the whole input.
                    data = data.Length == prefix.Length ? "" : data.Substring(prefix.Length, data.Length - prefix.Length);

                    return escapeCommands[iter];
                }
            }

            Abstractions.MPosDebug.WriteLine("PrinterImplementation getEscapeCharCmd : NO MATCH", _DebugId);

            return null;
        }

        /// <summary>
        /// When data is "{C" followed by digits and has an even total length, each pair of digits
        /// after the header is packed into one byte. The packed length is then written into
        /// attributeCmd[18], so attributeCmd must hold at least 19 bytes. Any other input is
        /// returned as plain ASCII, and attributeCmd is left untouched.
        /// </summary>
        private byte[] getCode128SubsetData(string data, byte[] attributeCmd)
        {
            int valCode = 0;
            int idxParsed = 2;

            byte[] byteCodeData = null;
            byte[] parsedCodeData = null;

            // The even-length test ensures that the digits after the two-character header form
            // whole pairs. For example, "{C123" has length 5 and is sent unpacked.
            if (data.Length >= 2
                && data.Substring(0, 2).CompareTo("{C") == 0
                && System.Numerics.BigInteger.TryParse(data.Substring(2, data.Length - 2), out _)
                && data.Length % 2 == 0)
            {
                byteCodeData = Encoding.ASCII.GetBytes(data);

                // The two header bytes plus one byte per digit pair: "{C1234" has length 6, so the
                // array has 6/2+1 = 4 bytes.
                parsedCodeData = new byte[byteCodeData.Length / 2 + 1];

                Buffer.BlockCopy(byteCodeData, 0, parsedCodeData, 0, 2);

                for (int iter = 2; iter < data.Length; iter += 2)
                {
                    // Converts two ASCII digits into one value: '1' (49) times 10 minus 480 gives
                    // 10, and adding '2' (50) minus 48 gives 12. "{C1234" therefore becomes '{',
                    // 'C', 12, 34.
                    valCode = byteCodeData[iter] * 10 - 480;
                    valCode += byteCodeData[iter + 1] - 48;

                    parsedCodeData[idxParsed++] = (byte)valCode;
                }

                Abstractions.MPosDebug.WriteLine("PrinterImplementation getCode128SubsetData : parsedCodeData.Length = " + parsedCodeData.Length.ToString());

                attributeCmd[18] = (byte)parsedCodeData.Length;
            }
            else
            {
                parsedCodeData = Encoding.ASCII.GetBytes(data);
            }

            return parsedCodeData;
        }

        /// <summary>
        /// Builds a fixed 18-byte sequence of six three-byte commands and fills in the third byte
        /// of each from the attribute (indices 2, 5, 8, 11, 14 and 17). Unset options keep their
        /// zero value, and a null attribute returns null.
        /// </summary>
        private byte[] getFontAttributeCommand(Abstractions.MPosFontAttribute attribute)
        {
            if (attribute == null)
            {
                return null;
            }

            byte[] cmdFontAttribute = { 0x1B, 0x61, 0x00,
                                        0x1B, 0x4D, 0x00,
                                        0x1B, 0x45, 0x00,
                                        0x1B, 0x2D, 0x00,
                                        0x1D, 0x42, 0x00,
                                        0x1D, 0x21, 0x00
                                      };

            switch (attribute.Alignment)
            {
                case Abstractions.MPosAlignment.MPOS_AL_LEFT:
                    cmdFontAttribute[2] = 0;
                    break;

                case Abstractions.MPosAlignment.MPOS_AL_CENTER:
                    cmdFontAttribute[2] = 1;
                    break;

                case Abstractions.MPosAlignment.MPOS_AL_RIGHT:
                    cmdFontAttribute[2] = 2;
                    break;

                // An alignment value outside the three cases zeroes the first two bytes, so the
                // first triple becomes 0, 0, 0 instead of an alignment command; the other five
                // commands are still sent.
                default:
                    cmdFontAttribute[0] = 0;
                    cmdFontAttribute[1] = 0;
                    break;
            }

            // Unlisted font types keep the zero parameter byte already in the sequence.
            switch (attribute.FontType)
            {
                case Abstractions.MPosFontType.MPOS_FT_FONT_A:
                    cmdFontAttribute[5] = 0;
                    break;

                case Abstractions.MPosFontType.MPOS_FT_FONT_B:
                    cmdFontAttribute[5] = 1;
                    break;

                case Abstractions.MPosFontType.MPOS_FT_FONT_C:
                    cmdFontAttribute[5] = 2;
                    break;

                default:
                    break;
            }

            if (attribute.Bold == true)
            {
                cmdFontAttribute[8] = 1;
            }

            switch (attribute.Underline)
            {
                case Abstractions.MPosFontUnderline.MPOS_FU_THIN:
                    cmdFontAttribute[11] = 1;
                    break;

                case Abstractions.MPosFontUnderline.MPOS_FU_THICK:
                    cmdFontAttribute[11] = 2;
                    break;

                default:
                    break;
            }

            if (attribute.Reverse == true)
            {
                cmdFontAttribute[14] = 1;
            }

            // Width and Height are converted to ints and OR'ed into one byte. For example, a width
            // of 0x10 and a height of 0x01 would give 0x11, matching the nibble layout that the hC
            // and vC escape codes build.
            cmdFontAttribute[17] = (byte)(Convert.ToInt32(attribute.Width) | Convert.ToInt32(attribute.Height));

            return cmdFontAttribute;
        }

        /// <summary>
        /// Maps a code page number to a three-byte selection command, or returns null when the
        /// number is rejected or maps to one of three East Asian pages. Callers must handle null.
        /// </summary>
        private byte[] getCharactersetCmd(int characterset)
        {
            Abstractions.MPosDebug.WriteLine("PrinterImplementation getCharactersetCmd : START", _DebugId);
            Abstractions.MPosDebug.WriteLine("PrinterImplementation getCharactersetCmd : characterset = " + characterset.ToString(), _DebugId);

            bool isValid = Enum.GetValues(typeof(Abstractions.MPosCodePage)).Cast<int>().Any(x => x == characterset);
            isValid |= Enum.GetValues(typeof(Abstractions.MPosEastAsiaCodePage)).Cast<int>().Any(x => x == characterset);

            // Any number from 0 to 100 is accepted even if it is in neither enum, and then goes
            // through the default case below.
            if ((characterset >= 0 && characterset <= 100))
            {
                isValid = true;
            }

            if (isValid == false)
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation getCharactersetCmd : END", _DebugId);

                return null;
            }

            byte[] cmd = { 0x1B, 0x74, 0 };

            // The number is cast to MPosCodePage whichever enum it came from, so the first switch
            // runs for every accepted value.
            Abstractions.MPosCodePage codepage = (Abstractions.MPosCodePage)characterset;

            switch (codepage)
            {
                case Abstractions.MPosCodePage.MPOS_PAGE_PC437:
                    cmd[2] = 0;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC850:
                    cmd[2] = 2;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC860:
                    cmd[2] = 3;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC863:
                    cmd[2] = 4;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC865:
                    cmd[2] = 5;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1252:
                    cmd[2] = 16;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC866:
                    cmd[2] = 17;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC852:
                    cmd[2] = 18;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC858:
                    cmd[2] = 19;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC862:
                    cmd[2] = 21;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC864:
                    cmd[2] = 22;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1253:
                    cmd[2] = 24;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1254:
                    cmd[2] = 25;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1257:
                    cmd[2] = 26;
                    break;

                case Abstractions.MPosCodePage.MPOS_CODEPAGE_FARSI:
                case Abstractions.MPosCodePage.MPOS_CODEPAGE_FARSI_II:
                case Abstractions.MPosCodePage.MPOS_PAGE_PC720:
                    cmd[2] = 27;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC1125:
                    cmd[2] = 27;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1251:
                    cmd[2] = 28;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC737:
                    cmd[2] = 29;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC775:
                    cmd[2] = 30;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1255:
                    cmd[2] = 33;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC855:
                    cmd[2] = 36;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC857:
                    cmd[2] = 37;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC928:
                    cmd[2] = 38;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1256:
                    cmd[2] = 40;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1258:
                    cmd[2] = 41;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_WPC1250:
                    cmd[2] = 47;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_ISO885915:
                    cmd[2] = 48;
                    break;

                case Abstractions.MPosCodePage.MPOS_CODEPAGE_TCVN:
                case Abstractions.MPosCodePage.MPOS_PAGE_TIS11:
                    cmd[2] = 49;
                    break;

                case Abstractions.MPosCodePage.MPOS_CODEPAGE_TCVN_CAPTIAL:
                case Abstractions.MPosCodePage.MPOS_PAGE_TIS18:
                    cmd[2] = 50;
                    break;

                case Abstractions.MPosCodePage.MPOS_CODEPAGE_VISCII:
                case Abstractions.MPosCodePage.MPOS_PAGE_TIS17:
                    cmd[2] = 51;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC861:
                    cmd[2] = 23;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC774:
                    cmd[2] = 31;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC853:
                    cmd[2] = 34;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC857_TURKISH:
                    cmd[2] = 35;
                    break;

                case Abstractions.MPosCodePage.MPOS_PAGE_PC855_RUSSIAN:
                    cmd[2] = 39;
                    break;

                // Numbers not named above are sent as the raw table index; a value above 255 would
                // be truncated by the byte cast.
                default:
                    cmd[2] = (byte)characterset;
                    break;
            }

            // Runs after the first switch and overrides its result, so a number that is also an
            // East Asia code page value ends up as 1 or null whichever code page case it matched
            // first.
            switch ((Abstractions.MPosEastAsiaCodePage)characterset)
            {
                case Abstractions.MPosEastAsiaCodePage.MPOS_CODEPAGE_SHIFTJIS:
                    cmd[2] = 1;
                    break;

                case Abstractions.MPosEastAsiaCodePage.MPOS_CODEPAGE_GB2312:
                case Abstractions.MPosEastAsiaCodePage.MPOS_CODEPAGE_KSC5601:
                case Abstractions.MPosEastAsiaCodePage.MPOS_CODEPAGE_BIG5:
                    cmd = null;
                    break;

                default:
                    break;
            }

            // cmd is null here only when the East Asia switch cleared it.
            if(cmd != null)
            {
                Abstractions.MPosDebug.WriteLine("PrinterImplementation getCharactersetCmd : command[2] = " + cmd[2].ToString(), _DebugId);
            }

            Abstractions.MPosDebug.WriteLine("PrinterImplementation getCharactersetCmd : END", _DebugId);

            return cmd;
        }
    }
}
