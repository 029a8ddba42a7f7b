/*
 * Implements the printer's settings, page-mode and transaction-mode calls on an open connection.
 * Each public method checks the open state (IsOpen and _MPosConnection), validates its arguments
 * and builds a byte command. printBox, setCharacterset and setInternationalCharacterset write
 * their command at once through writeAsync. The page-mode helpers queue theirs with
 * setBufferStored. Page mode and transaction mode are flags kept both on this object and on the
 * shared connection: setPagemode and setTransaction refuse to enter either mode while one is
 * active, and leaving either mode awaits clearBufferStored and returns its result. Both PDF entry
 * points return MPOS_FAIL_INVALID_DEVICE whatever they are given.
 */
using Plugin.TalroVik.Abstractions;
using Windows.Devices.Enumeration;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal partial class MPosDevicePrinterImplementation : MPosControllerPrinter, MPosControllerDevices
    {
        /// <summary>
        /// Draws a box in page mode. The connection must be open and its _PageModeInOut flag set,
        /// or a failure code comes back before anything is built. Unlike the other page-mode
        /// helpers, this method writes at once instead of queuing, and it reports being outside
        /// page mode with MPOS_FAIL instead of throwing.
        /// </summary>
        public async Task<int> printBox(int x1, int y1, int x2, int y2, int thickness)
        {
            MPosDebug.WriteLine("PrinterImplementation printBox : START", _DebugId);
            // OPEN CHECK
            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation printBox : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation printBox : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            // PAGE MODE CHECK
            if (!_MPosConnection._PageModeInOut)
            {
                MPosDebug.WriteLine("PrinterImplementation printBox : MPOS_FAIL");
                MPosDebug.WriteLine("PrinterImplementation printBox : END");
                return MPosResult.MPOS_FAIL;
            }

            // Starts at zero so that an exception inside the try leaves it at zero, which the
            // check at the end turns into MPOS_FAIL.
            int writtenBytes = 0;
            // The first five bytes are a fixed header. Bytes 5 to 13 are placeholders overwritten
            // below with the two corners and the thickness.
            byte[] printCmd = { 0x1C, 0x44, 0x42, 0x4F, 0x58, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            try
            {
                // Negative inputs are clamped to zero rather than rejected, so for example x1 = -5
                // draws from column 0.
                if (x1 < 0)
                {
                    x1 = 0;
                }
                if (y1 < 0)
                {
                    y1 = 0;
                }
                if (x2 < 0)
                {
                    x2 = 0;
                }
                if (y2 < 0)
                {
                    y2 = 0;
                }
                if (thickness < 0)
                {
                    thickness = 0;
                }
                // Thickness is capped at 16, so a request of 40 is sent as 16.
                if (thickness >= 16)
                {
                    thickness = 16;
                }
                //Set the start coordinates
                printCmd[5] = (byte)(x1 % 256);
                // Each coordinate goes out as two bytes, low then high. For example x1 = 300 gives
                // byte 5 = 44 and byte 6 = 1, since 1*256 + 44 = 300. Two bytes hold 0 to 65535.
                printCmd[6] = (byte)(x1 / 256);
                printCmd[7] = (byte)(y1 % 256);
                printCmd[8] = (byte)(y1 / 256);
                //Set the end coordinates
                printCmd[9] = (byte)(x2 % 256);
                printCmd[10] = (byte)(x2 / 256);
                printCmd[11] = (byte)(y2 % 256);
                printCmd[12] = (byte)(y2 / 256);
                //Set the thickness
                printCmd[13] = (byte)(thickness);

                // Sent directly, not through setBufferStored, so it does not join the commands
                // queued by the other page-mode calls.
                writtenBytes = await _MPosConnection.writeAsync(DeviceID, printCmd, true, true, 3000);
            }
            catch (Exception e)
            {
                MPosDebug.WriteLine("PrinterImplementation printBox : Exception = " + e.Message);
            }
            MPosDebug.WriteLine("PrinterImplementation printBox : written bytes = " + writtenBytes.ToString());
            MPosDebug.WriteLine("PrinterImplementation printBox : END");

            // A zero or negative count counts as failure, and this includes the case where
            // writeAsync threw and was only logged.
            if (writtenBytes <= 0)
            {
                return MPosResult.MPOS_FAIL;
            }

            return MPosResult.MPOS_SUCCESS;
        }
        /// <summary>
        /// Ignores the key and returns MPOS_FAIL_INVALID_DEVICE. Having no await, it completes
        /// synchronously.
        /// </summary>
        public async Task<int> setPDFLicenseKey(string key)
        {
            return ((int)MPosResult.MPOS_FAIL_INVALID_DEVICE);
        }

        /// <summary>
        /// Adapts the integer options: a nonzero ditheringType or compressType becomes true.
        /// threshold is dropped and a brightness of 50 is passed instead. The overload it calls
        /// returns MPOS_FAIL_INVALID_DEVICE, so this one does too.
        /// </summary>
        public async Task<int> printPdfFile(string filePath, int startPage, int endPage, int width, int alignment, int threshold, int ditheringType, int compressType)
        {
            return (await printPdfFile(filePath, startPage, endPage, width, alignment, 50, ditheringType == 0 ? false : true, compressType == 0 ? false : true));
        }

        private async Task<int> printPdfFile(string filePath, int startPage, int endPage, int width, int alignment, int brightness, bool isDithering, bool isCompress)
        {
            // PDF printing needs the PDF licence, and setPDFLicenseKey accepts none
            return ((int)MPosResult.MPOS_FAIL_INVALID_DEVICE);
        }

        /// <summary>
        /// Validation runs before the open check, so a bad value gives MPOS_FAIL_INVALID_PARAMETER
        /// even on a closed connection. A value passes if it is a member of MPosCodePage or of
        /// MPosEastAsiaCodePage, or lies in 0 to 100.
        /// </summary>
        public async Task<int> setCharacterset(int characterset)
        {
            MPosDebug.WriteLine("PrinterImplementation setCharacterset : START", _DebugId);

            bool isValidValue = false;
            isValidValue = Enum.GetValues(typeof(MPosCodePage)).Cast<int>().Any(x => x == characterset);
            isValidValue |= Enum.GetValues(typeof(MPosEastAsiaCodePage)).Cast<int>().Any(x => x == characterset);

            // The 0 to 100 range is accepted whether or not an enum defines the value, so 57
            // passes even if no member equals 57.
            if (characterset >= 0 && characterset <= 100)
            {
                isValidValue = true;
            }
            if (!isValidValue)
            {
                MPosDebug.WriteLine("PrinterImplementation setCharacterset : END", _DebugId);
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation setCharacterset : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation setCharacterset : END", _DebugId);
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            // getCharactersetCmd may return null, and that case is handled: nothing is written,
            // yet the method still succeeds and stores the value.
            byte[] command = getCharactersetCmd(characterset);
            int writtenBytes = 0;
            if (command != null)
            {
                writtenBytes = await _MPosConnection.writeAsync(DeviceID, command, true, true, 3000);
            }
            MPosDebug.WriteLine("PrinterImplementation setCharacterset : written bytes = " + writtenBytes.ToString(), _DebugId);
            MPosDebug.WriteLine("PrinterImplementation setCharacterset : END", _DebugId);

            // Failure needs both conditions, a command that existed and no bytes written. A null
            // command never fails here.
            if ((command != null) && (writtenBytes <= 0))
            {
                return MPosResult.MPOS_FAIL;
            }

            // Reached only on success, so a failed write leaves the previous _TextEncoding in
            // place.
            _TextEncoding = characterset;

            return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Synchronous, and it sends nothing to the device; it only records the encoding. Besides
        /// MPosCodePage and MPosEastAsiaCodePage it also accepts MPosUnicodeCodePage members, but
        /// it has no 0 to 100 range, and a rejection returns MPOS_FAIL_INVALID_TEXT_ENCODING. As in
        /// setCharacterset, validation happens before the open check.
        /// </summary>
        public int setTextEncoding(int textEncoding)
        {
            MPosDebug.WriteLine("PrinterImplementation setTextEncoding : START", _DebugId);
            bool isValidValue = Enum.GetValues(typeof(MPosCodePage)).Cast<int>().Any(x => x == textEncoding);
            isValidValue |= Enum.GetValues(typeof(MPosEastAsiaCodePage)).Cast<int>().Any(x => x == textEncoding);
            isValidValue |= Enum.GetValues(typeof(MPosUnicodeCodePage)).Cast<int>().Any(x => x == textEncoding);

            if (!isValidValue)
            {
                MPosDebug.WriteLine("PrinterImplementation setTextEncoding : END", _DebugId);
                return MPosResult.MPOS_FAIL_INVALID_TEXT_ENCODING;
            }

            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation setTextEncoding : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation setTextEncoding : END", _DebugId);
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            // Shares _TextEncoding with setCharacterset, so whichever of the two succeeded last
            // decides the stored value.
            _TextEncoding = textEncoding;
            MPosDebug.WriteLine("PrinterImplementation setTextEncoding : TextEncoding = " + _TextEncoding.ToString(), _DebugId);
            MPosDebug.WriteLine("PrinterImplementation setTextEncoding : END", _DebugId);

            return MPosResult.MPOS_SUCCESS;
        }

        /// Set the printer international character set
        /// Parameters : International character set :
        ///MPosICS.USA : <b>United States</b> 
        ///MPosICS.UnitedKingdom : <b>United Kingdom</b> 
        ///MPosICS.France : <b>France</b> 
        ///MPosICS.Germany : <b>Germany</b> 
        ///MPosICS.Denmark : <b>Denmark</b>
        ///MPosICS.Sweden : <b>Sweden</b> 
        ///MPosICS.Italy : <b>Italy</b> 
        ///MPosICS.Spain1 : <b>Spain1</b> 
        ///MPosICS.Japan : <b>Japan</b> 
        ///MPosICS.Norway : <b>Norway</b> 
        ///MPosICS.Denmark2 : <b>Denmark2</b> 
        ///MPosICS.Spain2 : <b>Spain2</b> 
        ///MPosICS.LATIN_AMERICA : <b>Latin America</b>
        ///MPosICS.Netherlands : <b>Netherlands</b> 
        ///MPosICS.Portugal : <b>Portugal</b> 
        ///MPosICS.Belgium : <b>Belgium</b>
        ///MPosICS.Germany2 : <b>Germany2</b>

        public async Task<int> setInternationalCharacterset(int internationalCharacterset)
        {
            // Only members of MPosICS are accepted, and the check again comes before the open
            // check. The command is written immediately with the same writeAsync arguments as
            // setCharacterset.
            MPosDebug.WriteLine("PrinterImplementation setInternationalCharacterset : START", _DebugId);

            bool isValidValue = false;
            isValidValue = Enum.GetValues(typeof(MPosICS)).Cast<int>().Any(x => x == internationalCharacterset);
            if (!isValidValue)
            {
                MPosDebug.WriteLine("PrinterImplementation setInternationalCharacterset : END", _DebugId);
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation setInternationalCharacterset : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation setInternationalCharacterset : END", _DebugId);
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            byte[] cmd = { 0x1B, 0x52, 0x00 };
            // The enum value itself is placed in the third byte; the cast keeps its low 8 bits.
            cmd[2] = (byte)internationalCharacterset;
            int writtenBytes = await _MPosConnection.writeAsync(DeviceID, cmd, true, true, 3000);
            MPosDebug.WriteLine("PrinterImplementation setInternationalCharacterset : written bytes = " + writtenBytes.ToString(), _DebugId);
            MPosDebug.WriteLine("PrinterImplementation setInternationalCharacterset : END", _DebugId);
            if (writtenBytes <= 0)
            {
                return MPosResult.MPOS_FAIL;
            }

            return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Unlike the setters above, this method checks the open state first and only then
        /// validates the mode. Entering the mode while either mode is already active throws an
        /// exception instead of returning a code.
        /// </summary>
        public async Task<int> setPagemode(int pageMode)
        {
            MPosDebug.WriteLine("PrinterImplementation setPagemode : START");

            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemode : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation setPagemode : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            MPosDebug.WriteLine("PrinterImplementation setPagemode : setPagemode = " + pageMode.ToString());
            if (!(Enum.GetValues(typeof(MPosPageMode)).Cast<int>().Any(x => x == pageMode)))
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemode : MPOS_FAIL_INVALID_PARAMETER");
                MPosDebug.WriteLine("PrinterImplementation setPagemode : END");
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            // Convert.ToBoolean on an int gives false for 0 and true for any other value, so any
            // valid nonzero mode means enter.
            bool newState = Convert.ToBoolean(pageMode);

            // Both guards apply only when entering. Leaving is allowed even if page mode was never
            // entered, and it then still runs the leave path below.
            if (newState && _MPosConnection._TransactionModeInOut)
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemode : MPOS_TRANSACTION_ALREADY_IN");
                MPosDebug.WriteLine("PrinterImplementation setPagemode : END");
                throw new Exception("TRANSACTION_MODE_ALREADY_IN");
            }
            if (newState && _MPosConnection._PageModeInOut)
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemode : MPOS_PAGEMODE_ALREADY_IN");
                MPosDebug.WriteLine("PrinterImplementation setPagemode : END");
                throw new Exception("PAGE_MODE_ALREADY_IN");
            }

            // Both copies are updated because the page-mode helpers and printBox read the
            // connection's flag, not this object's.
            _PageModeInOut = newState;
            _MPosConnection._PageModeInOut = newState;
            if (_MPosConnection._PageModeInOut)
            {
                // Entering only queues the two opening bytes. The area, direction and position
                // calls then append after them through the same setBufferStored.
                _MPosConnection.setBufferStored(new byte[] { 0x1B, 0x4C }, true);
                MPosDebug.WriteLine("PrinterImplementation setPagemode : END");
                return MPosResult.MPOS_SUCCESS;
            }
            else
            {
                // On leaving, 0x0C is appended before clearBufferStored is awaited. The int that
                // call returns becomes this method's result unchanged.
                _MPosConnection.setBufferStored(new byte[] { 0x0C }, true);
                int error = await _MPosConnection.clearBufferStored(DeviceID);
                MPosDebug.WriteLine("PrinterImplementation setPagemode : END");
                return (error);
            }

        }

        /// <summary>
        /// Synchronous. It throws when page mode is off instead of returning a code. It queues a
        /// 10-byte command: two fixed bytes, then x, y, width and height, each as a low byte
        /// followed by a high byte. For example width = 512 gives cmd[6] = 0 and cmd[7] = 2. No
        /// argument is range-checked.
        /// </summary>
        public int setPagemodePrintArea(int x, int y, int width, int height)
        {
            MPosDebug.WriteLine("PrinterImplementation setPagemodePrintArea : START");
            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemodePrintArea : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation setPagemodePrintArea : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            if (!(_MPosConnection._PageModeInOut))
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemodePrintArea : MPOS_FAIL");
                MPosDebug.WriteLine("PrinterImplementation setPagemodePrintArea : END");
                throw new Exception("NOT IN PAGE MODE");
            }

            byte[] cmd = new byte[10];

            cmd[0] = 27;
            cmd[1] = 87;
            cmd[2] = (byte)(x % 256);
            cmd[3] = (byte)(x / 256);
            cmd[4] = (byte)(y % 256);
            cmd[5] = (byte)(y / 256);
            cmd[6] = (byte)(width % 256);
            cmd[7] = (byte)(width / 256);
            cmd[8] = (byte)(height % 256);
            cmd[9] = (byte)(height / 256);

            // Only stored for later, so MPOS_SUCCESS here does not mean the device received
            // anything.
            _MPosConnection.setBufferStored(cmd, true);

            MPosDebug.WriteLine("PrinterImplementation setPagemodePrintArea : END");

            return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// The page-mode check runs before the direction is examined, so an invalid direction
        /// outside page mode throws rather than returning MPOS_FAIL_INVALID_PARAMETER.
        /// </summary>
        public int setPagemodeDirection(int direction)
        {
            MPosDebug.WriteLine("PrinterImplementation setPagemodeDirection : START");
            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemodeDirection : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation setPagemodeDirection : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            if (!(_MPosConnection._PageModeInOut))
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemodeDirection : MPOS_FAIL");
                MPosDebug.WriteLine("PrinterImplementation setPagemodeDirection : END");
                throw new Exception("NOT IN PAGE MODE");
            }

            byte[] cmd = { 0x1B, 0x54, 0x00 };
            // Casting an int to an enum accepts any value, so the default branch below is what
            // rejects values outside the four listed directions.
            MPosPageModeDirection pageModeDirection = (MPosPageModeDirection)direction;
            switch (pageModeDirection)
            {
                case MPosPageModeDirection.MPOS_PMD_NORMAL:
                case MPosPageModeDirection.MPOS_PMD_ROTATE_90:
                case MPosPageModeDirection.MPOS_PMD_ROTATE_180:
                case MPosPageModeDirection.MPOS_PMD_ROTATE_270:
                    // The raw integer, which has just been matched to one of the four cases,
                    // becomes the third byte.
                    cmd[2] = (byte)direction;
                    _MPosConnection.setBufferStored(cmd, true);
                    break;
                default:
                    MPosDebug.WriteLine("PrinterImplementation setPagemodeDirection : END");
                    return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            MPosDebug.WriteLine("PrinterImplementation setPagemodeDirection : END");

            return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Queues two commands in one buffer: the first carries x and the second carries y, each as
        /// two bytes, low then high. Neither value is range-checked, and the connection must be in
        /// page mode or the method throws.
        /// </summary>
        public int setPagemodePosition(int x, int y)
        {
            MPosDebug.WriteLine("PrinterImplementation setPagemodePosition : START");
            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemodePosition : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation setPagemodePosition : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            if (!(_MPosConnection._PageModeInOut))
            {
                MPosDebug.WriteLine("PrinterImplementation setPagemodePosition : MPOS_FAIL");
                MPosDebug.WriteLine("PrinterImplementation setPagemodePosition : END");
                throw new Exception("NOT IN PAGE MODE");
            }

            byte[] cmd = { 0x1B, 0x24, 0x00, 0x00, 0x1D, 0x24, 0x00, 0x00 };

            cmd[2] = (byte)(x % 256);
            cmd[3] = (byte)(x / 256);
            // y is doubled before encoding. For example y = 150 becomes 300, giving cmd[6] = 44
            // and cmd[7] = 1.
            cmd[6] = (byte)((y * 2) % 256);
            cmd[7] = (byte)((y * 2) / 256);

            _MPosConnection.setBufferStored(cmd, true);
            MPosDebug.WriteLine("PrinterImplementation setPagemodePosition : END");

            return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Mirrors setPagemode: the open check comes first, then validation against
        /// MPosTransactionMode. Entering while page mode or transaction mode is active throws.
        /// Entering writes nothing and only sets the flags.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode)
        {
            MPosDebug.WriteLine("PrinterImplementation setTransaction : START", _DebugId);

            if (!IsOpen || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation setTransaction : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation setTransaction : END", _DebugId);
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            MPosDebug.WriteLine("PrinterImplementation setTransaction : transactionMode = " + transactionMode.ToString(), _DebugId);
            if (!(Enum.GetValues(typeof(MPosTransactionMode)).Cast<int>().Any(x => x == transactionMode)))
            {
                MPosDebug.WriteLine("PrinterImplementation setTransaction : MPOS_FAIL_INVALID_PARAMETER", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation setTransaction : END", _DebugId);
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            bool newState = Convert.ToBoolean(transactionMode);
            if (newState && _MPosConnection._PageModeInOut)
            {
                MPosDebug.WriteLine("PrinterImplementation setTransaction : MPOS_PAGEMODE_ALREADY_IN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation setTransaction : END", _DebugId);
                throw new Exception("PAGEMODE_ALREADY_IN");
            }
            if (newState && _MPosConnection._TransactionModeInOut)
            {
                MPosDebug.WriteLine("PrinterImplementation transactionMode : MPOS_TRANSACTION_ALREADY_IN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation transactionMode : END", _DebugId);
                throw new Exception("TRANSACTION MODE ALREADY IN");
            }

            // Both copies are set so that setPagemode, which reads the connection's flag, refuses
            // to start while a transaction is active.
            _TransactionModeInOut = newState;
            _MPosConnection._TransactionModeInOut = newState;
            if (_MPosConnection._TransactionModeInOut)
            {
                MPosDebug.WriteLine("PrinterImplementation setTransaction : END", _DebugId);
                return MPosResult.MPOS_SUCCESS;
            }
            else
            {
                // Leaving awaits clearBufferStored for this device and returns its result as is.
                // As with page mode, this path also runs when no transaction was active.
                int error = await _MPosConnection.clearBufferStored(DeviceID);
                MPosDebug.WriteLine("PrinterImplementation transactionMode : END", _DebugId);
                return error;
            }
        }
    }
}
