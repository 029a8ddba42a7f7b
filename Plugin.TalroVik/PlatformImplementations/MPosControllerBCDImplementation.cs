/*
 * Sends text, stored images, cursor and screen-clear commands to a display device over an
 * IMPosConnection, building each command as bytes and writing it with the device ID. Callers must
 * choose the interface and address with selectInterface and the command mode with
 * selectCommandMode before openService, because openService builds the connection from those
 * values. openService then attaches four connection callbacks, opens the link and, on success,
 * marks IsOpen and raises the online status. Each output method checks IsOpen and the connection,
 * builds its bytes with the private helpers and maps a failed write to MPOS_FAIL_WRITE. Incoming
 * data and connect, disconnect and device-list changes are forwarded to the dataEvent and
 * statusUpdateEvent subscribers, which closeService clears.
 */
using System;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Graphics.Imaging;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Media.Imaging;
using Plugin.TalroVik.Abstractions;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Plugin.TalroVik.PlatformImplementations {
    /// <summary>
    /// Holds one device's state. The interface, address and command mode are set before opening,
    /// and IsOpen together with a non-null _MPosConnection is the condition every output method
    /// checks before it writes.
    /// </summary>
    internal class MPosControllerBCDImplementation : MPosControllerBCD, MPosControllerDevices {
        /// <summary>
        /// Per-instance tag from DebugHelper.GetId, passed as the second argument to some debug
        /// lines so output from different instances can be told apart.
        /// </summary>
        private string _DebugId;

        public int DeviceID { get; private set; }
        public MPosDeviceType DeviceType { get; private set; }
        public bool IsOpen { get; private set; }
        /// <summary>
        /// Stays BGATE until selectInterface stores another defined enum value.
        /// </summary>
        public MPosInterfaceType InterfaceType { get; private set; } = MPosInterfaceType.MPOS_INTERFACE_BGATE;
        public MPosCommandMode CommandMode { get; private set; }

        /// <summary>
        /// Null until openService builds it, and null again after a failed open or closeService;
        /// the output methods return MPOS_FAIL_NO_OPEN while it is null.
        /// </summary>
        public IMPosConnection _MPosConnection { get; private set; }
        /// <summary>
        /// Address handed to the connection builder; only selectInterface sets it, so it is null if
        /// that was never called.
        /// </summary>
        public String _ConnectionString { get; private set; }

        /// <summary>
        /// initDataStream is called on it at the start of each open attempt, before any read
        /// callback is attached.
        /// </summary>
        MPosDeviceDataProcessor _DeviceDataProcessor = new MPosDeviceDataProcessor();

        /// <summary>
        /// Only records the ID and type; no connection is made until openService. deviceType is
        /// cast to MPosDeviceType without a range check.
        /// </summary>
        public MPosControllerBCDImplementation(int deviceType, int deviceId) {
            MPosDebug.WriteLine("BCDImplementation Constructor : START");

            DeviceID = deviceId;
            DeviceType = (MPosDeviceType)deviceType;

            _DebugId = DebugHelper.GetId(this);

            MPosDebug.WriteLine("BCDImplementation Constructor : DeviceID = " + DeviceID.ToString());
            MPosDebug.WriteLine("BCDImplementation Constructor : DeviceType = " + DeviceType.ToString());
            MPosDebug.WriteLine("BCDImplementation Constructor : END", _DebugId);

            MPosDebug.WriteLine("BCDImplementation Constructor : END");
        }

        /// <summary>
        /// Reopens with the ID from the constructor or from the last successful open. The call
        /// passes two arguments, so it binds to the two-parameter overload rather than back to this
        /// one.
        /// </summary>
        public async Task<int> openService(uint timeout = 5) {
            if (IsOpen == true) {
                MPosDebug.WriteLine("BCDImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine("BCDImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }
            return await openService(DeviceID, timeout);
        }

        /// <summary>
        /// Builds the connection from InterfaceType, _ConnectionString and CommandMode. Returns
        /// MPOS_ALREADY_OPEN when already open, and MPOS_FAIL_NO_EXIST when the builder returns
        /// null or the open returns false or throws. Otherwise it returns MPOS_SUCCESS. deviceId
        /// replaces DeviceID only after a successful open.
        /// </summary>
        public async Task<int> openService(int deviceId = 0, uint timeout = 5) {
            int ret = MPosResult.MPOS_SUCCESS;

            MPosDebug.WriteLine("BCDImplementation openService : START");
            MPosDebug.WriteLine("BCDImplementation openService : ConnectionString = " + _ConnectionString);
            MPosDebug.WriteLine("BCDImplementation openService : CommandMode = " + CommandMode.ToString());

            if (IsOpen == true) {
                MPosDebug.WriteLine("BCDImplementation openService : MPOS_ALREADY_OPEN");
                MPosDebug.WriteLine("BCDImplementation openService : END");
                return MPosResult.MPOS_ALREADY_OPEN;
            }

            _MPosConnection = MPosConnectionBuilderImplementation.Build(InterfaceType, _ConnectionString, (int)CommandMode);
            if (_MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation openService : MPosConnectionBuilder.Current.Build failed.");
                MPosDebug.WriteLine("BCDImplementation openService : END");
                return MPosResult.MPOS_FAIL_NO_EXIST;
            }

            try {
                // Called before the callbacks are attached, so it has already run when any read
                // data can arrive.
                _DeviceDataProcessor.initDataStream();

                // Callbacks are registered before openAsync so that events raised during or right
                // after the open reach this object; the failure path below removes them again.
                _MPosConnection.addDataReadEvent(onDataReadEvent);
                _MPosConnection.addDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.addConnectedEvent(onConnectedEvent);
                _MPosConnection.addDeviceListUpdateEvent(onDeviceListUpdateEvent);

                // A false result leaves IsOpen false and falls through to the same cleanup as an
                // exception.
                if (await _MPosConnection.openAsync(DeviceType, timeout) == true) {
                    IsOpen = true;
                    // DeviceID changes only here, on success, so a failed open keeps the previous
                    // ID for filtering in onDataReadEvent.
                    DeviceID = deviceId;

                    // Called directly as well as registered, so the read-mode command is sent and
                    // the online status is raised right after this open, whether or not the
                    // connection also raises its own connected event.
                    onConnectedEvent();
                }
            } catch (Exception ex) {
                MPosDebug.WriteLine("BCDImplementation openService : ex.Message = " + ex.Message);
                IsOpen = false;
            }

            // Failure path: detach all four callbacks, close with a fixed timeout of 10 and drop
            // the connection, so the next openService starts from a fresh Build.
            if (IsOpen == false) {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);
                await _MPosConnection.closeAsync(10);
                _MPosConnection = null;
                ret = MPosResult.MPOS_FAIL_NO_EXIST;
            }
            else {
                ret = MPosResult.MPOS_SUCCESS;
            }

            // In POS command mode a successful open registers DeviceID with the builder and
            // closeService removes it again, so opens and closes must be paired.
            if (CommandMode == MPosCommandMode.MPOS_CM_POS_COMMAND && ret == MPosResult.MPOS_SUCCESS) {
                MPosConnectionBuilderImplementation.AddDevice(DeviceID);
            }

            MPosDebug.WriteLine("BCDImplementation openService : END");
            return ret;
        }

        /// <summary>
        /// Always returns MPOS_SUCCESS, even when nothing was open. Steps run in this order:
        /// unregister the device in POS command mode, mark the device closed, drop subscribers,
        /// then detach callbacks and close the connection.
        /// </summary>
        public async Task<int> closeService(uint closeTimeout = 0) {
            int ret = MPosResult.MPOS_SUCCESS;

            MPosDebug.WriteLine("BCDImplementation closeService : START");

            if (CommandMode == MPosCommandMode.MPOS_CM_POS_COMMAND) {
                MPosConnectionBuilderImplementation.RemoveDevice(DeviceID);
            }

            IsOpen = false;

            // Subscribers are cleared here, so a caller that reopens must subscribe to
            // statusUpdateEvent and dataEvent again.
            statusUpdateEvent = null;
            dataEvent = null;

            if (_MPosConnection != null) {
                _MPosConnection.removeDataReadEvent(onDataReadEvent);
                _MPosConnection.removeDisconnectedEvent(onDisconnectedEvent);
                _MPosConnection.removeConnectedEvent(onConnectedEvent);
                _MPosConnection.removeDeviceListUpdateEvent(onDeviceListUpdateEvent);

                await _MPosConnection.closeAsync(closeTimeout);
                _MPosConnection = null;
            }

            MPosDebug.WriteLine("BCDImplementation closeService : END");
            return ret;
        }

        public bool isOpen() {
            return IsOpen;
        }

        /// <summary>
        /// Any int is accepted and cast without a check. It only takes effect at the next
        /// openService, where it goes to the builder and decides the POS command path.
        /// </summary>
        public int selectCommandMode(int commandMode) {
            MPosDebug.WriteLine("BCDImplementation selectCommandMode : START");
            MPosDebug.WriteLine("BCDImplementation selectCommandMode : commandMode = " + commandMode.ToString());

            CommandMode = (MPosCommandMode)commandMode;

            MPosDebug.WriteLine("ScannerImplementation selectCommandMode : END");
            return MPosResult.MPOS_SUCCESS;
        }

        public int selectInterface(int interfaceType, String address) {
            MPosDebug.WriteLine("BCDImplementation selectInterface : START");
            MPosDebug.WriteLine("BCDImplementation selectInterface : interfaceType = " + interfaceType.ToString() + " address = " + address);

            // interfaceType is accepted only if it equals one of MPosInterfaceType's defined
            // values. Otherwise neither the interface nor the address changes.
            if (Enum.GetValues(typeof(MPosInterfaceType)).Cast<int>().Any(x => x == interfaceType) == true) {
                InterfaceType = (MPosInterfaceType)interfaceType;
                _ConnectionString = address;
                MPosDebug.WriteLine("BCDImplementation selectInterface : _ConnectionString = " + _ConnectionString);
                MPosDebug.WriteLine("BCDImplementation selectInterface : END");
                return MPosResult.MPOS_SUCCESS;
            }

            MPosDebug.WriteLine("BCDImplementation selectInterface : MPOS_FAIL_INVALID_PARAMETER");
            MPosDebug.WriteLine("BCDImplementation selectInterface : END");
            return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
        }

        /// <summary>
        /// transactionMode is ignored and the result is always MPOS_NO_SUPPORT.
        /// </summary>
        public async Task<int> setTransaction(int transactionMode) {
            return MPosResult.MPOS_NO_SUPPORT;
        }

        /// <summary>
        /// Writes data unchanged. A null array writes nothing and leaves writelen at 0, so the
        /// result is MPOS_FAIL_WRITE; any positive written count counts as success, even one
        /// shorter than data.Length.
        /// </summary>
        public async Task<int> directIO(byte[] data) {
            MPosDebug.WriteLine("BCDImplementation directIO : START");

            if (!IsOpen || _MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation directIO : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("BCDImplementation directIO : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int writelen = 0;
            if (data != null) {
                MPosDebug.WriteLine("BCDImplementation directIO : data.Length = " + data.Length.ToString());

                writelen = await _MPosConnection.writeAsync(DeviceID, data, false, true);
                MPosDebug.WriteLine("BCDImplementation directIO : written bytes = " + writelen.ToString());
            }

            MPosDebug.WriteLine("BCDImplementation directIO : END");
            if (writelen <= 0) {
                return MPosResult.MPOS_FAIL_WRITE;
            }
            return MPosResult.MPOS_SUCCESS;
        }

        public async Task<int> displayString(string data, int codePage, int internationalCharacterSet, int line) {
            MPosDebug.WriteLine("BCDImplementation displayString : START", _DebugId);

            if (!IsOpen || _MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation displayString : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("BCDImplementation displayString : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            List<byte> writeData = new List<byte>();

            writeData.AddRange(getMoveCursorPosCmd(1, (byte)line));
            writeData.AddRange(getInternationalCharSetCmd(internationalCharacterSet));
            // Returns null for an empty string, and then only the cursor and character set
            // commands are sent. data must not be null, because getEncodedTextData reads
            // data.Length first.
            byte[] textData = getEncodedTextData(data, codePage);
            if (textData != null) {
                writeData.AddRange(textData);
            }

            int ret = MPosResult.MPOS_SUCCESS;

            if (writeData.Count > 0) {
                int writelen = await _MPosConnection.writeAsync(DeviceID, writeData.ToArray(), true, true);
                MPosDebug.WriteLine("BCDImplementation displayString : written bytes = " + writelen.ToString());

                if (writelen <= 0) {
                    ret = MPosResult.MPOS_FAIL_WRITE;
                }
            }

            MPosDebug.WriteLine("BCDImplementation displayString : END");
            return ret;
        }

        /// <summary>
        /// Encodes data for codepage and puts the select command from getCharactersetCmd in front
        /// when that returns one. Farsi and Vietnamese pages go through MPosCharacterEncoder, and
        /// the two Arabic pages send a fixed notice instead of data. GREEK_B text uses the
        /// LATIN_GREEK encoding, and every other value is treated as a .NET code page number.
        /// </summary>
        private byte[] getEncodedTextData(string data, int codepage) {
            if (data.Length <= 0) {
                return null;
            }
            // Registering CodePagesEncodingProvider makes the legacy code pages available to
            // Encoding.GetEncoding on .NET; without it the default branch throws for most
            // non-Unicode pages.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            byte[] charsetCmd = null;
            charsetCmd = getCharactersetCmd(codepage);

            byte[] encData = null;

            switch ((MPosCodePage)codepage) {
                case MPosCodePage.CODE_PAGE_FARSI_ISIR:
                case MPosCodePage.CODE_PAGE_FARSI_DIES:
                    encData = MPosCharacterEncoder.getFarsiEncodingData(data, (MPosCodePage)codepage);
                    break;

                case MPosCodePage.CODE_PAGE_VIETNAM_ISIR:
                case MPosCodePage.CODE_PAGE_VIETNAM_DIES:
                case MPosCodePage.CODE_PAGE_VIETNAM:
                    encData = MPosCharacterEncoder.getVietnamEncodingData(data, (MPosCodePage)codepage);
                    break;

                case MPosCodePage.CODE_PAGE_LATIN_ARABIC:
                case MPosCodePage.CODE_PAGE_ARABIC:
                    // The caller's text is dropped: the literal notice is encoded with
                    // CODE_PAGE_USA's value as the code page and is still preceded by that Arabic
                    // page's select command.
                    encData = System.Text.Encoding.GetEncoding((int)MPosCodePage.CODE_PAGE_USA).GetBytes("NOT SUPPORTED CODEPAGE");
                    break;
                case MPosCodePage.CODE_PAGE_GREEK_B:
                    // The select command still carries GREEK_B's own byte from getCharactersetCmd;
                    // only the text bytes come from the LATIN_GREEK encoding.
                    encData = System.Text.Encoding.GetEncoding((int)MPosCodePage.CODE_PAGE_LATIN_GREEK).GetBytes(data);
                    break;
                default:
                    // The value must be a code page number that Encoding.GetEncoding knows; an
                    // unknown number throws, and nothing on this path catches it.
                    encData = System.Text.Encoding.GetEncoding(codepage).GetBytes(data);
                    break;
            }

            // Example: a 3-byte command and 5 encoded bytes give an 8-byte array, with the command
            // at offsets 0 to 2 and the text at 3 to 7.
            if (charsetCmd != null) {
                byte[] sendData = new byte[(charsetCmd.Length + encData.Length)];
                System.Buffer.BlockCopy(charsetCmd, 0, sendData, 0, charsetCmd.Length);
                System.Buffer.BlockCopy(encData, 0, sendData, charsetCmd.Length, encData.Length);

                return sendData;
            }


            return encData;
        }

        /// <summary>
        /// Accepts a WriteableBitmap, converted in memory, or a BitmapImage, which is handed to
        /// storeImageFile by its source. An exception during conversion is logged and reported as
        /// MPOS_FAIL_WRITE, and success requires every byte of the command to be written.
        /// </summary>
        public async Task<int> storeImage(object platformImage, int width, int imageNumber) {
            MPosDebug.WriteLine("BCDImplementation storeImage : START");
            MPosDebug.WriteLine("BCDImplementation storeImage : width = " + width.ToString() + ", imageNumber = " + imageNumber.ToString());

            if (!IsOpen || _MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation storeImage : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("BCDImplementation storeImage : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            if (width == 0) {
                MPosDebug.WriteLine("BCDImplementation storeImage : MPOS_FAIL_INVALID_PARAMETER");
                MPosDebug.WriteLine("BCDImplementation storeImage : END");
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            // Any other type, including null, is rejected before conversion.
            if(platformImage as BitmapImage == null && platformImage as WriteableBitmap == null) {
                MPosDebug.WriteLine("BCDImplementation storeImage : Type not supported");
                MPosDebug.WriteLine("BCDImplementation storeImage : END");
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            int writtenBytes = 0;
            byte[] imgData = null;

            try {
                if( platformImage as WriteableBitmap != null) {
                    imgData = await getPrintImageData(platformImage as WriteableBitmap, width, imageNumber);
                } else {
                    // a BitmapImage gives no pixels: it is stored from the file it was loaded from
                    Uri source = (platformImage as BitmapImage).UriSource;
                    return await storeImageFile(source.IsFile ? source.LocalPath : source.OriginalString, width, imageNumber);
                }
            }
            catch (Exception ex) {
                MPosDebug.WriteLine("BCDImplementation storeImage : Exception = " + ex.ToString());
            }


            if( imgData != null ) {
                writtenBytes = await _MPosConnection.writeAsync(DeviceID, imgData, true, true);
            }
            MPosDebug.WriteLine("BCDImplementation storeImage : written bytes = " + writtenBytes.ToString());

            MPosDebug.WriteLine("BCDImplementation storeImage : END");
            // A short write counts as failure; for example, 1,000 of 1,024 bytes written returns
            // MPOS_FAIL_WRITE.
            if (imgData == null || writtenBytes != imgData.Length) {
                return MPosResult.MPOS_FAIL_WRITE;
            }
            return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Opens the file, decodes it with a decoder chosen by extension and writes the resulting
        /// stored-image command. Unlike the other failures, an unrecognised extension throws
        /// instead of returning a code, and it is checked before width.
        /// </summary>
        public async Task<int> storeImageFile(string filePath, int width, int imageNumber) {

            MPosDebug.WriteLine("BCDImplementation storeImageFile : START");
            MPosDebug.WriteLine("BCDImplementation storeImageFile : filePath = " + filePath + ", width = " + width.ToString() + ", imageNumber = " + imageNumber.ToString());

            if (!IsOpen || _MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation storeImageFile : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("BCDImplementation storeImageFile : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }
            MPosDebug.WriteLine("BCDImplementation storeImageFile : filePath = " + filePath);
            MPosDebug.WriteLine("BCDImplementation storeImageFile : width = " + width.ToString());

            Guid decoderId;
            // Extensions are searched anywhere in the upper-cased path, in the order JPG, JPEG,
            // GIF, PNG, BMP, and the first match picks the decoder.
            string upperFilePath = filePath.ToUpper();
            if (upperFilePath.Contains(".JPG")) {
                decoderId = BitmapDecoder.JpegDecoderId;
            } else if( upperFilePath.Contains(".JPEG")) {
                decoderId = BitmapDecoder.JpegDecoderId;
            } else if( upperFilePath.Contains(".GIF")) {
                decoderId = BitmapDecoder.GifDecoderId;
            } else if( upperFilePath.Contains(".PNG")) {
                decoderId = BitmapDecoder.PngDecoderId;
            } else if( upperFilePath.Contains(".BMP")) {
                decoderId = BitmapDecoder.BmpDecoderId;
            } else {
                MPosDebug.WriteLine("BCDImplementation storeImageFile : MPOS_FAIL_NOT_SUPPORTED_IMAGE_TYPE");
                MPosDebug.WriteLine("BCDImplementation storeImageFile : END");
                throw new System.Exception("NOT SUPPORTED IMAGE TYPE");
            }

            // width 0 is rejected; -2 keeps the file's own size, and any other value sets the
            // scaled width in getPrintImageData.
            if (width == 0) {
                MPosDebug.WriteLine("BCDImplementation storeImageFile : MPOS_FAIL_INVALID_PARAMETER");
                MPosDebug.WriteLine("BCDImplementation storeImageFile : END");
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            // Starts as a write failure so that an exception not mapped below still reports
            // MPOS_FAIL_WRITE.
            int ret = MPosResult.MPOS_FAIL_WRITE;
            int writtenBytes = 0;
            byte[] imgData = null;

            try {

                StorageFile file = null;
                // Paths containing an application URI scheme are resolved through
                // GetFileFromApplicationUriAsync, and all others are treated as file system paths.
                if( filePath.Contains("ms-appx:///") || filePath.Contains("ms-appdata:///") || filePath.Contains("ms-appx-web:///")) {
                    file = await StorageFile.GetFileFromApplicationUriAsync(new Uri(filePath));
                }
                else {
                    file = await StorageFile.GetFileFromPathAsync(filePath);
                }
                
                IRandomAccessStream iStream = await file.OpenAsync(FileAccessMode.Read);
                
                // The inner finally disposes the stream even when decoding or writing throws, and
                // the exception then reaches the outer catch.
                try {
                    var decoder = await BitmapDecoder.CreateAsync(decoderId, iStream);
                    imgData = await getPrintImageData(decoder, width, imageNumber);

                    if (imgData != null) {
                        writtenBytes = await _MPosConnection.writeAsync(DeviceID, imgData, true, true);
                    }
                } finally {
                    iStream.Dispose();
                }

                MPosDebug.WriteLine("BCDImplementation storeImageFile : written bytes = " + writtenBytes.ToString());
                ret = MPosResult.MPOS_SUCCESS;
                // Success means getPrintImageData produced a command and writeAsync reported its
                // full length.
                if (imgData == null || writtenBytes != imgData.Length) {
                    ret = MPosResult.MPOS_FAIL_WRITE;
                }
            } catch (Exception ex) {
                MPosDebug.WriteLine("BCDImplementation storeImageFile : Exception Code = 0x" + ex.HResult.ToString("X2"));
                MPosDebug.WriteLine("BCDImplementation storeImageFile : Exception = " + ex.ToString());
                MPosDebug.WriteLine("BCDImplementation storeImageFile : END");

                // Two HResults get their own codes: this one becomes MPOS_FAIL_UNAUTHORIZED and
                // the next becomes MPOS_FAIL_NO_EXIST. Any other exception keeps MPOS_FAIL_WRITE.
                if ( ex.HResult == unchecked((int)0x80070005)) {
                    ret = MPosResult.MPOS_FAIL_UNAUTHORIZED;
                    MPosDebug.WriteLine("BCDImplementation storeImageFile : UnauthorizedAccessException");
                }
                if (ex.HResult == unchecked((int)0x80070002)) {
                    MPosDebug.WriteLine("BCDImplementation storeImageFile : FileNotFoundException");
                    ret = MPosResult.MPOS_FAIL_NO_EXIST;

                }
            }

            MPosDebug.WriteLine("BCDImplementation storeImageFile : END");
            return ret;
        }

        /// <summary>
        /// Sends one 6-byte command from getImageDisplayCmd; the image number and both positions
        /// are each truncated to one byte.
        /// </summary>
        public async Task<int> displayImage(int imageNumber, int xPos, int yPos) {
            MPosDebug.WriteLine("BCDImplementation displayImage : START", _DebugId);

            if (!IsOpen || _MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation displayImage : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("BCDImplementation displayImage : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            List<byte> writeData = new List<byte>();

            writeData.AddRange(getImageDisplayCmd(imageNumber, xPos, yPos));

            int ret = MPosResult.MPOS_SUCCESS;

            if (writeData.Count > 0) {
                int writelen = await _MPosConnection.writeAsync(DeviceID, writeData.ToArray(), true, true);
                MPosDebug.WriteLine("BCDImplementation displayImage : written bytes = " + writelen.ToString());

                if (writelen <= 0) {
                    ret = MPosResult.MPOS_FAIL_WRITE;
                }
            }

            MPosDebug.WriteLine("BCDImplementation displayImage : END");
            return ret;
        }
        /// <summary>
        /// Sends the 4-byte clear command for imageNumber, truncated to a byte; any positive
        /// written count is success.
        /// </summary>
        public async Task<int> clearImage(int imageNumber) {
            MPosDebug.WriteLine("BCDImplementation clearImage : START", _DebugId);

            if (!IsOpen || _MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation clearImage : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("BCDImplementation clearImage : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int ret = MPosResult.MPOS_SUCCESS;

            int writelen = await _MPosConnection.writeAsync(DeviceID, getClearImageCmd(imageNumber), true, true);
            MPosDebug.WriteLine("BCDImplementation clearImage : written bytes = " + writelen.ToString());

            if (writelen <= 0) {
                ret = MPosResult.MPOS_FAIL_WRITE;
            }

            MPosDebug.WriteLine("BCDImplementation clearImage : END");
            return ret;
        }

        /// <summary>
        /// cursor is cast to byte and sent as the last byte of a 3-byte command, with no range
        /// check here.
        /// </summary>
        public async Task<int> showCursor(int cursor) {
            MPosDebug.WriteLine("BCDImplementation showCursor : START", _DebugId);

            if (!IsOpen || _MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation showCursor : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("BCDImplementation showCursor : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int ret = MPosResult.MPOS_SUCCESS;

            int writelen = await _MPosConnection.writeAsync(DeviceID, getShowCursorCmd(cursor), true, true);
            MPosDebug.WriteLine("BCDImplementation showCursor : written bytes = " + writelen.ToString());

            if (writelen <= 0) {
                ret = MPosResult.MPOS_FAIL_WRITE;
            }

            MPosDebug.WriteLine("BCDImplementation showCursor : END");
            return ret;
        }

        /// <summary>
        /// Sends the single-byte clear command; like the other display commands it needs only
        /// IsOpen and a live connection.
        /// </summary>
        public async Task<int> clearScreen() {
            MPosDebug.WriteLine("BCDImplementation clearScreen : START", _DebugId);

            if (!IsOpen || _MPosConnection == null) {
                MPosDebug.WriteLine("BCDImplementation clearScreen : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("BCDImplementation clearScreen : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int ret = MPosResult.MPOS_SUCCESS;

            int writelen = await _MPosConnection.writeAsync(DeviceID, getClearScreenCmd(), true, true);
            MPosDebug.WriteLine("BCDImplementation clearScreen : written bytes = " + writelen.ToString());

            if (writelen <= 0) {
                ret = MPosResult.MPOS_FAIL_WRITE;
            }

            MPosDebug.WriteLine("BCDImplementation clearScreen : END");
            return ret;
        }

        /// <summary>
        /// The method is not async, so the exception is thrown at the call rather than stored in a
        /// returned Task.
        /// </summary>
        public Task<byte[]> getOccuredData() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// closeService sets both events to null.
        /// </summary>
        public event Action<byte[]> dataEvent;
        public event Action<uint> statusUpdateEvent;


        /// <summary>
        /// Runs when the connection reports a connect, and once directly after a successful open.
        /// It sends a read-mode command, built by MPosBgateCmdBuilder in POS command mode or as a
        /// fixed 5-byte sequence otherwise, then raises MPOS_STS_DEVICE_ON_LINE. Because it is
        /// async void, its callers do not wait for the write.
        /// </summary>
        private async void onConnectedEvent() {
            MPosDebug.WriteLine("BCDImplementation onConnectedEvent");

            byte[] selectReadMode = null;
            if (CommandMode == MPosCommandMode.MPOS_CM_POS_COMMAND) {
                selectReadMode = MPosBgateCmdBuilder.getReadModeCmd((uint)DeviceID, BgateDeviceReadMode.MPOS_BGATE_DEVICE_READ_MODE_SBC);
            } else {
                // The 5-byte form is built only when DeviceID is below 255, with the ID as its
                // fourth byte.
                if (DeviceID < 255) {
                    selectReadMode = new byte[5] { 0x08, 0x7E, 0x52, (byte)DeviceID, 0x01 };
                } 
            }

            await _MPosConnection.writeAsync(DeviceID, selectReadMode, false, false);

            if (statusUpdateEvent == null) {
                MPosDebug.WriteLine("BCDImplementation onConnectedEvent : statusUpdateEvent is null");
            }

            MPosDebug.WriteLine("BCDImplementation onConnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STS_DEVICE_ON_LINE);
        }

        /// <summary>
        /// Raises MPOS_STS_DEVICE_OFF_LINE without changing IsOpen, so the output methods' open
        /// check still passes after a disconnect.
        /// </summary>
        private void onDisconnectedEvent() {
            MPosDebug.WriteLine("BCDImplementation onDisconnectedEvent");

            if (statusUpdateEvent == null) {
                MPosDebug.WriteLine("BCDImplementation onDisconnectedEvent : statusUpdateEvent is null");
            }

            MPosDebug.WriteLine("BCDImplementation onDisconnectedEvent : fireStatusUpdateEvent");
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STS_DEVICE_OFF_LINE);
        }

        /// <summary>
        /// Forwards a read chunk to dataEvent only if it is non-null and tagged with this object's
        /// DeviceID; for example, data for device 3 never reaches a controller opened for device 2.
        /// </summary>
        private void onDataReadEvent(int deviceId, byte[] data) {
            MPosDebug.WriteLine("BCDImplementation onDataReadEvent : deviceId = " + deviceId.ToString() + ", DeviceID = " + DeviceID.ToString());
            if (data == null) {
                return;
            }

            if (deviceId != DeviceID) {
                return;
            }

            if (dataEvent == null) {
                MPosDebug.WriteLine("BCDImplementation onDataReadEvent : dataEvent is null");
            }

            dataEvent?.Invoke(data);
        }

        /// <summary>
        /// 수신된 디바이스 목록이 요청 기기를 포함하고 있을 때 디바이스 온라인 상태를 전달 한다. 
        /// </summary>
        /// <param name="devList">디바이스 리스트; 현재 연결되어 수신된 디바이스 리스트</param>
        private void onDeviceListUpdateEvent(int[] devList) {
            // Each update raises exactly one status event: OFF_LINE when DeviceID is missing from
            // devList and ON_LINE when it is present, even if the state did not change.
            if (devList.Any(x => x == DeviceID) == false) {
                statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STS_DEVICE_OFF_LINE);
                return;
            }
            statusUpdateEvent?.Invoke((uint)MPosStatusUpdateEvent.MPOS_STS_DEVICE_ON_LINE);
        }

        #region PRIVATE METHODS

        /// <summary>
        /// posX and posY follow the two command bytes; displayString always passes column 1 and the
        /// requested line.
        /// </summary>
        private byte[] getMoveCursorPosCmd(byte posX, byte posY) {
            return new byte[4] { 0x1F, 0x24, posX, posY };
        }

        /// <summary>
        /// interCharSet is truncated to a byte; for example, 257 is sent as 1.
        /// </summary>
        private byte[] getInternationalCharSetCmd(int interCharSet) {
            return new byte[3] { 0x1B, 0x52, (byte)interCharSet };
        }


        private byte[] getClearScreenCmd() {
            return new byte[1] { 0x0C };
        }
        /// <summary>
        /// Shares its first two bytes with getImageDisplayCmd; the third byte tells clearing from
        /// displaying.
        /// </summary>
        private byte[] getClearImageCmd(int imageNumber) {
            return new byte[4] { 0x1B, 0x49, 0x01, (byte)imageNumber };
        }

        private byte[] getShowCursorCmd(int cursor) {
            return new byte[3] { 0x1F, 0x43, (byte)cursor };
        }

        /// <summary>
        /// Returns a 3-byte select command, or null when characterset is neither a defined
        /// MPosCodePage value nor within 0 to 100 (0x64). Values with a case get the byte from the
        /// table. Any other accepted value is sent as its own low byte; for example, 7 gives {0x1B,
        /// 0x74, 0x07} if no case equals 7.
        /// </summary>
        private byte[] getCharactersetCmd(int characterset) {

            MPosDebug.WriteLine("BCDImplementation getCharactersetCmd : START", _DebugId);
            MPosDebug.WriteLine("BCDImplementation getCharactersetCmd : characterset = " + characterset.ToString(), _DebugId);

            bool bInRange = Enum.GetValues(typeof(MPosCodePage)).Cast<int>().Any(x => x == characterset);
            if (characterset >= 0x00 && characterset <= 0x64) {
                bInRange = true;
            }

            if (bInRange == false) {
                MPosDebug.WriteLine("BCDImplementation getCharactersetCmd : END", _DebugId);
                return null;
            }

            byte[] command = new byte[] { 0x1B, 0x74, 0x00 };

            switch ((MPosCodePage)characterset) {
                case MPosCodePage.CODE_PAGE_USA:
                    command[2] = 0x00;
                    break;
                case MPosCodePage.CODE_PAGE_JAPAN:
                    command[2] = 0x01;
                    break;
                case MPosCodePage.CODE_PAGE_DOS_LATIN_1:
                    command[2] = 0x02;
                    break;
                case MPosCodePage.CODE_PAGE_PORTUGUES:
                    command[2] = 0x03;
                    break;
                case MPosCodePage.CODE_PAGE_CANADA:
                    command[2] = 0x04;
                    break;
                case MPosCodePage.CODE_PAGE_NORDIC:
                    command[2] = 0x05;
                    break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1252:
                    command[2] = 0x10;
                    break;
                case MPosCodePage.CODE_PAGE_CYRILLIC:
                    command[2] = 0x11;
                    break;
                case MPosCodePage.CODE_PAGE_LATIN_2:
                    command[2] = 0x12;
                    break;
                case MPosCodePage.CODE_PAGE_LATIN_1:
                    command[2] = 0x13;
                    break;
                case MPosCodePage.CODE_PAGE_LATIN_HEBREW:
                    command[2] = 0x15;
                    break;
                case MPosCodePage.CODE_PAGE_LATIN_ARABIC:
                    command[2] = 0x16;
                    break;
                case MPosCodePage.CODE_PAGE_LATIN_GREEK:
                    command[2] = 0x18;
                    break;
                case MPosCodePage.CODE_PAGE_TURKISH:
                    command[2] = 0x19;
                    break;
                case MPosCodePage.CODE_PAGE_WINDOWS_BALTIC_RIM:
                    command[2] = 0x1A;
                    break;
                // Both Farsi variants select the same page byte; the variant only changes how
                // MPosCharacterEncoder encodes the text.
                case MPosCodePage.CODE_PAGE_FARSI_ISIR:
                    command[2] = 0x1B;
                    break;
                case MPosCodePage.CODE_PAGE_FARSI_DIES:
                    command[2] = 0x1B;
                    break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1251:
                    command[2] = 0x1C;
                    break;
                case MPosCodePage.CODE_PAGE_GREEK_A:
                    command[2] = 0x1D;
                    break;
                case MPosCodePage.CODE_PAGE_BALTIC:
                    command[2] = 0x1E;
                    break;
                case MPosCodePage.CODE_PAGE_LATIN_HEBREW_ISRAEL:
                    command[2] = 0x21;
                    break;
                case MPosCodePage.CODE_PAGE_CYRILLIC_MAZED_CYRILLIC_LATIN:
                    command[2] = 0x24;
                    break;
                case MPosCodePage.CODE_PAGE_CYRILLIC_TURKISH_MAZED_LATIN:
                    command[2] = 0x25;
                    break;
                case MPosCodePage.CODE_PAGE_GREEK_B:
                    command[2] = 0x26;
                    break;
                case MPosCodePage.CODE_PAGE_ARABIC:
                    command[2] = 0x28;
                    break;
                case MPosCodePage.CODE_PAGE_WINDOWS_1258:
                    command[2] = 0x29;
                    break;
                case MPosCodePage.CODE_PAGE_WINDOWS_1250:
                    command[2] = 0x2F;
                    break;
                case MPosCodePage.CODE_PAGE_ISSO8859_15:
                    command[2] = 0x30;
                    break;
                case MPosCodePage.CODE_PAGE_VIETNAM_ISIR:
                    command[2] = 0x31;
                    break;
                case MPosCodePage.CODE_PAGE_VIETNAM_DIES:
                    command[2] = 0x32;
                    break;
                case MPosCodePage.CODE_PAGE_VIETNAM:
                    command[2] = 0x33;
                    break;
                case MPosCodePage.MPOS_CODEPAGE_THAI42:
                    command[2] = 0x17;
                    break;
                case MPosCodePage.MPOS_CODEPAGE_THAI14:
                    command[2] = 0x1F;
                    break;
                case MPosCodePage.MPOS_CODEPAGE_THAI11:
                    command[2] = 0x22;
                    break;
                case MPosCodePage.MPOS_CODEPAGE_THAI18:
                    command[2] = 0x23;
                    break;
                case MPosCodePage.MPOS_CODEPAGE_THAI16:
                    command[2] = 0x27;
                    break;
                default:
                    command[2] = (byte)characterset;
                    break;
            }
            if (command != null) {
                MPosDebug.WriteLine("BCDImplementation getCharactersetCmd : command[2] = " + command[2].ToString(), _DebugId);
            }
            MPosDebug.WriteLine("BCDImplementation getCharactersetCmd : END", _DebugId);
            return command;
        }

        /// <summary>
        /// Tries six formats in turn. Each pass writes the bitmap to a temporary file, reads back
        /// resized pixels, deletes the file and, if pixels came back, builds the stored-image
        /// command. The loop never stops early, so the result comes from the last format that
        /// produced pixels, or is null if none did.
        /// </summary>
        private async Task<byte[]> getPrintImageData(WriteableBitmap wb, int width, int num) {
            MPosDebug.WriteLine("BCDImplementation getPrintImageData : START");

            MPosDebug.WriteLine("BCDImplementation getPrintImageData : WriteableBitmap");
            UInt32[] imgSize = new UInt32[2];
            Byte[] pixelImgData = null;
            Byte[] imgPrintCmd = null;

            StorageFile tempImgFile = null;
            Guid encoderId = BitmapEncoder.BmpEncoderId;
            Guid decoderId = BitmapDecoder.BmpDecoderId;

            if (wb == null) {
                MPosDebug.WriteLine("BCDImplementation getPrintImageData : END");
                return null;
            }

            for (int i = 0; i < 6; i++) {
                switch (i) {
                    case 0:
                        encoderId = BitmapEncoder.BmpEncoderId;
                        decoderId = BitmapDecoder.BmpDecoderId;
                        break;
                    case 1:
                        encoderId = BitmapEncoder.PngEncoderId;
                        decoderId = BitmapDecoder.PngDecoderId;
                        break;
                    case 2:
                        encoderId = BitmapEncoder.JpegEncoderId;
                        decoderId = BitmapDecoder.JpegDecoderId;
                        break;
                    case 3:
                        encoderId = BitmapEncoder.GifEncoderId;
                        decoderId = BitmapDecoder.GifDecoderId;
                        break;
                    case 4:
                        encoderId = BitmapEncoder.TiffEncoderId;
                        decoderId = BitmapDecoder.TiffDecoderId;
                        break;
                    case 5:
                        encoderId = BitmapEncoder.JpegXREncoderId;
                        decoderId = BitmapDecoder.JpegXRDecoderId;
                        break;
                    default:
                        break;
                }

                tempImgFile = await MPosImagePrintCommand.writeableBitmapToStorageFile(wb, encoderId);

                if (tempImgFile != null) {
                    // getResizedPixelData receives imgSize, and its two entries are then used as
                    // width and height for getEscICmd.
                    pixelImgData = await MPosImagePrintCommand.getResizedPixelData(tempImgFile, decoderId, width, imgSize);
                    tempImgFile = null;

                    // delete temp image file
                    await MPosImagePrintCommand.deleteTempImageFile();
                }

                if (pixelImgData != null) {
                    imgPrintCmd = MPosImagePrintCommand.getEscICmd(pixelImgData, imgSize[0], imgSize[1], num, 50, 0, false, 128);
                }

                // Cleared so that a format failing on the next pass cannot reuse these pixels.
                pixelImgData = null;
            }

            MPosDebug.WriteLine("BCDImplementation getPrintImageData : END");
            return imgPrintCmd;
        }


        /// <summary>
        /// Decodes at width columns with the height scaled to keep the aspect ratio, or at native
        /// size when width is -2, then builds the command from the BGRA pixels. Exceptions are
        /// logged and give null. Example: a 640x480 image at width 320 gives height 480 * 320 / 640
        /// = 240, with integer division.
        /// </summary>
        private async Task<byte[]> getPrintImageData(BitmapDecoder decoder, int width, int imageNumber) {
            MPosDebug.WriteLine("BCDImplementation getPrintImageData : START");

            byte[] cmd = null;

            try {
                UInt32 decodeWidth = 0;
                UInt32 decodeHeight = 0;

                if (width == -2) {
                    decodeWidth = decoder.PixelWidth;
                    decodeHeight = decoder.PixelHeight;
                } else {
                    decodeWidth = (UInt32)width;
                    decodeHeight = decoder.PixelHeight * decodeWidth / decoder.PixelWidth;
                }

                BitmapTransform transform = new BitmapTransform() { ScaledWidth = decodeWidth, ScaledHeight = decodeHeight };
                var pixelDataProvider = await decoder.GetPixelDataAsync(
                BitmapPixelFormat.Bgra8, // WriteableBitmap uses BGRA format  
                BitmapAlphaMode.Straight,
                transform,
                ExifOrientationMode.IgnoreExifOrientation, // This sample ignores Exif orientation  
                ColorManagementMode.DoNotColorManage
            );

                // Four bytes per pixel in the BGRA order requested above; for example, 320 x 240
                // gives 307,200 bytes, which getEscICmd receives with the decoded size.
                byte[] rgbPixels = pixelDataProvider.DetachPixelData();

                cmd = MPosImagePrintCommand.getEscICmd(rgbPixels, decodeWidth, decodeHeight, imageNumber, 50, 0, false, 128);

            } catch (Exception ex) {
                MPosDebug.WriteLine("BCDImplementation getPrintImageData : ex = " + ex.Message);
            }

            MPosDebug.WriteLine("BCDImplementation getPrintImageData : END");
            return cmd;
        }

        /// <summary>
        /// The byte order differs from the parameter order: posX, posY, then the image number, each
        /// truncated to one byte; for example, posX 300 becomes 44.
        /// </summary>
        private byte[] getImageDisplayCmd(int nImageNumber, int posX, int posY) {
            return new byte[6] { 0x1B, 0x49, 0x03, (byte)posX, (byte)posY, (byte)nImageNumber };
        }

        #endregion
    }
}
