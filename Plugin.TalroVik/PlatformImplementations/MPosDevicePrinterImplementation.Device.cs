using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Windows.Foundation;
using System.Text;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Plugin.TalroVik.Abstractions;
using System.Runtime.InteropServices;

namespace Plugin.TalroVik.PlatformImplementations
{
    internal partial class MPosDevicePrinterImplementation : MPosControllerPrinter, MPosControllerDevices
    {

        /// <summary>
        /// Converts text into printer bytes for the code page taken from the attribute or, when no
        /// attribute is given, from the instance-wide _TextEncoding. The result is the
        /// character-set select command from getCharactersetCmd, when it returns one, followed by
        /// the encoded text. Example: with attribute null and _TextEncoding set to MPOS_CP_GREEK,
        /// the text is encoded with the WPC1253 page and prefixed by that page's select command.
        /// </summary>
        private byte[] getEncodedTextData(string data, MPosFontAttribute attribute = null)
        {

            byte[] encodedData = null;
            int textEncoding = 0;

            // Empty text returns null instead of a bare select command, so callers get nothing to
            // send.
            if (data.Length <= 0)
            {
                return null;
            }
            
            // Registering the code-pages provider makes legacy single-byte pages such as 874 and
            // 1253 available to Encoding.GetEncoding on .NET Core. This must happen before any
            // GetEncoding call below.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            byte[] desiredCodePage = null;
            if (attribute == null)
            {
                textEncoding = _TextEncoding;
            }
            else
            {
                textEncoding = attribute.CodePage;
            }
            // The select command is computed from the raw integer before the switch. Every branch,
            // including the unsupported-page notice, therefore gets the same prefix for the
            // requested page.
            desiredCodePage = getCharactersetCmd(textEncoding);
            // The switch sends the MPosCodePage values that need special handling to their own
            // encoders. Any other value is passed straight to Encoding.GetEncoding as a code page
            // number, which throws for numbers the runtime does not recognise.
            switch ((MPosCodePage)textEncoding)
            {
                case MPosCodePage.MPOS_CP_MULTILINGUAL:
                case MPosCodePage.MPOS_CP_MULTILINGUAL_V2:
                    // Both multilingual variants go through getFarsiEncodingData, which receives
                    // the exact page so it can tell the two apart.
                    encodedData = MPosCharacterEncoder.getFarsiEncodingData(data, (MPosCodePage)textEncoding);
                    break;
                case MPosCodePage.MPOS_CP_THAI:
                case MPosCodePage.MPOS_CP_THAI_CC11:
                case MPosCodePage.MPOS_CP_THAI_CC14:
                case MPosCodePage.MPOS_CP_THAI_CC16:
                case MPosCodePage.MPOS_CP_THAI_CC18:
                    // All Thai variants encode their text with code page 874, so the CC11 to CC18
                    // choice only changes the select prefix built from textEncoding.
                    encodedData = Encoding.GetEncoding(874).GetBytes(data);

                    // The model name is cached by getModelName. For models whose name contains
                    // SPP, the Thai bytes are wrapped in two 4-byte sequences, which grows the
                    // buffer by 8.
                    if (_ModelName.Contains("SPP"))
                    {
                        /* Thai SPP series, if we transfer Thai character data,  */
                        byte[] unicodeData = new byte[encodedData.Length + 8];
                        // Example: 3 encoded bytes become an 11-byte array, with the opening
                        // sequence at 0..3, the text at 4..6 and the closing sequence at 7..10.
                        // The two sequences differ only in their last byte, 1 then 0.
                        Buffer.BlockCopy(new byte[] { 0x1f, 0x1f, 0x09, 0x01 }, 0, unicodeData, 0, 4);
                        Buffer.BlockCopy(encodedData, 0, unicodeData, 4, encodedData.Length);
                        Buffer.BlockCopy(new byte[] { 0x1f, 0x1f, 0x09, 0x00 }, 0, unicodeData, 4 + encodedData.Length, 4);
                        encodedData = unicodeData;
                    }
                    break;
                case MPosCodePage.MPOS_CP_VIETNAM:
                case MPosCodePage.MPOS_CP_VIETNAM_TCVN3:
                case MPosCodePage.MPOS_CP_VIETNAM_TCVN3_CAPITAL:
                    encodedData = MPosCharacterEncoder.getVietnamEncodingData(data, (MPosCodePage)textEncoding);
                    break;
                case MPosCodePage.MPOS_CP_FARSI:
                case MPosCodePage.MPOS_CP_PC864_ARABIC:
                    // For Farsi and PC864 Arabic the input text is discarded. A fixed ASCII notice
                    // encoded with the PC437 page is printed instead, still preceded by the select
                    // command for the requested page.
                    encodedData = Encoding.GetEncoding((int)MPosCodePage.MPOS_PAGE_PC437).GetBytes("NOT SUPPORTED CODEPAGE");
                    break;
                case MPosCodePage.MPOS_CP_GREEK:
                    encodedData = Encoding.GetEncoding((int)MPosCodePage.MPOS_PAGE_WPC1253).GetBytes(data);
                    break;
                default:
                    // Here textEncoding is used directly as a .NET code page number, so enum
                    // values that reach this branch must equal real code page identifiers.
                    encodedData = Encoding.GetEncoding(textEncoding).GetBytes(data);
                    break;
            }

            // When getCharactersetCmd gives no command, the encoded text is returned without a
            // prefix.
            if (desiredCodePage != null)
            {
                // Example: a 3-byte select command and 5 encoded bytes give an 8-byte result, with
                // the command at 0..2 and the text at 3..7.
                byte[] data2 = new byte[desiredCodePage.Length + encodedData.Length];
                Buffer.BlockCopy(desiredCodePage, 0, data2, 0, desiredCodePage.Length);
                Buffer.BlockCopy(encodedData, 0, data2, desiredCodePage.Length, encodedData.Length);
                return data2;
            }
            return encodedData;
        }

        /// <summary>
        /// Turns a bitmap into a raster print command. The bitmap is written to a temporary image
        /// file, read back as pixel data resized to width, and packed into a command chosen by
        /// compressType: 1 gives RLE, 2 gives LZMA, and any other value gives GS v0. Brightness is
        /// fixed at 50 and threshold is passed through. Returns null for a null bitmap or when no
        /// format yields pixels.
        /// </summary>
        private async Task<byte[]> getPrintImageData(WriteableBitmap wb, int width, int alignment, int threshold, bool isDithering = true, int compressType = 1)
        {
            MPosDebug.WriteLine("PrinterImplementation getPrintImageData : START");
            MPosDebug.WriteLine("PrinterImplementation getPrintImageData : WriteableBitmap");

            // getResizedPixelData fills both entries of imgSize, and they are handed to the
            // command builder as the image dimensions.
            uint[] imgSize = new uint[2];
            byte[] pixelImgData = null;
            byte[] imgPrintCmd = null;
            StorageFile tempFile = null;
            Guid encoderId = BitmapEncoder.BmpEncoderId;
            Guid decoderId = BitmapDecoder.BmpDecoderId;

            if (wb == null)
            {
                MPosDebug.WriteLine("PrinterImplementation getPrintImageData : END");
                return null;
            }

            /* try each image format until the bitmap can be converted to pixel data */
            for (int formatIndex = 0; formatIndex < 6; formatIndex++)
            {
                switch (formatIndex)
                {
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
                }

                // A null file means this encoder failed, so pixelImgData stays null and the loop
                // moves to the next format.
                tempFile = await MPosImagePrintCommand.writeableBitmapToStorageFile(wb, encoderId);
                if (tempFile != null)
                {
                    pixelImgData = await MPosImagePrintCommand.getResizedPixelData(tempFile, decoderId, width, imgSize);
                    tempFile = null;
                    // The temporary file is deleted right after its pixels are read, whether or
                    // not decoding produced data.
                    await MPosImagePrintCommand.deleteTempImageFile();
                }

                // In page mode (_PageModeInOut) the uncompressed GS v0 command is used regardless
                // of the caller's compressType.
                if (_PageModeInOut)
                {
                    compressType = 0;
                }

                if (pixelImgData != null)
                {
                    // Example: compressType 1 gives getRleCmd, 2 gives getLZMACmd, and 0, or any
                    // value other than 1 and 2, gives getGSv0Cmd.
                    if (compressType == 1)
                    {
                        imgPrintCmd = MPosImagePrintCommand.getRleCmd(pixelImgData, imgSize[0], imgSize[1], 50, alignment, isDithering, threshold);
                    }
                    else if (compressType == 2)
                    {
                        imgPrintCmd = MPosImagePrintCommand.getLZMACmd(pixelImgData, imgSize[0], imgSize[1], 50, alignment, isDithering, threshold);
                    }
                    else
                    {
                        imgPrintCmd = MPosImagePrintCommand.getGSv0Cmd(pixelImgData, imgSize[0], imgSize[1], 50, alignment, isDithering, threshold);
                    }
                    break;
                }
                pixelImgData = null;
            }

            MPosDebug.WriteLine("PrinterImplementation getPrintImageData : END");
            return imgPrintCmd;
        }

        /// <summary>
        /// Overload with the same format search and temp-file handling as above. It takes a
        /// brightness and a bool compression switch, passes brightness where the other overload
        /// passes 50, fixes the threshold at 128, and can only choose RLE or GS v0.
        /// </summary>
        private async Task<byte[]> getPrintImageData(WriteableBitmap wb, int width, int alignment, int brightness, bool isDithering = true, bool isCompress = true)
        {
            MPosDebug.WriteLine("PrinterImplementation getPrintImageData : START");
            MPosDebug.WriteLine("PrinterImplementation getPrintImageData : WriteableBitmap");

            uint[] imgSize = new uint[2];
            byte[] pixelImgData = null;
            byte[] imgPrintCmd = null;
            StorageFile tempFile = null;
            Guid encoderId = BitmapEncoder.BmpEncoderId;
            Guid decoderId = BitmapDecoder.BmpDecoderId;

            if (wb == null)
            {
                MPosDebug.WriteLine("PrinterImplementation getPrintImageData : END");
                return null;
            }

            /* try each image format until the bitmap can be converted to pixel data */
            for (int formatIndex = 0; formatIndex < 6; formatIndex++)
            {
                switch (formatIndex)
                {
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
                }

                tempFile = await MPosImagePrintCommand.writeableBitmapToStorageFile(wb, encoderId);
                if (tempFile != null)
                {
                    pixelImgData = await MPosImagePrintCommand.getResizedPixelData(tempFile, decoderId, width, imgSize);
                    tempFile = null;
                    await MPosImagePrintCommand.deleteTempImageFile();
                }

                // As in the other overload, page mode turns compression off, so GS v0 is always
                // built.
                if (_PageModeInOut)
                {
                    isCompress = false;
                }

                if (pixelImgData != null)
                {
                    if (isCompress)
                    {
                        // brightness is cast to uint, so a negative value wraps around to a very
                        // large number.
                        imgPrintCmd = MPosImagePrintCommand.getRleCmd(pixelImgData, imgSize[0], imgSize[1], (uint)brightness, alignment, isDithering, 128);
                    }
                    else
                    {
                        imgPrintCmd = MPosImagePrintCommand.getGSv0Cmd(pixelImgData, imgSize[0], imgSize[1], (uint)brightness, alignment, isDithering, 128);
                    }
                    break;
                }
                pixelImgData = null;
            }

            MPosDebug.WriteLine("PrinterImplementation getPrintImageData : END");
            return imgPrintCmd;
        }

        /* events */

        /* Data and Status event handlers */
        private event Action<byte[]> _dataEvent;
        /// <summary>
        /// Backing delegates for the two public events below. Their add accessors write here only
        /// after an invocation-list check.
        /// </summary>
        private event Action<uint> _statusUpdateEvent;
        /// <summary>
        /// Subscribers receive raw byte arrays. Adding goes through isDataEventHandlerRegistered;
        /// removing is guarded only by the null check.
        /// </summary>
        public event Action<byte[]> dataEvent
        {
            add
            {
                if (!isDataEventHandlerRegistered(value))
                {        // make sure that any handlers are not 
                         // inadvertently and/or multiple times registered in the event source
                    _dataEvent += value;
                }
            }
            remove
            {
                // Subtracting a delegate that is not in the list leaves the list unchanged, so the
                // null check only skips work when nothing is stored.
                if (_dataEvent != null)
                {
                    _dataEvent -= value;
                }
            }
        }
        /// <summary>
        /// Carries status bit masks, raised by fireStatusUpdateEvent and checkPrinterStatus, with
        /// the same duplicate guard as dataEvent.
        /// </summary>
        public event Action<uint> statusUpdateEvent
        {
            add
            {
                if (!isStatusEventHandlerRegistered(value))     // make sure that any handlers are not 
                                                                // inadvertently and/or multiple times registered in the event source
                {
                    _statusUpdateEvent += value;
                }
            }
            remove
            {
                if (_statusUpdateEvent != null)
                {
                    _statusUpdateEvent -= value;
                }
            }
        }

        /// <summary>
        /// Delegate == compares target object and method, so the same method on the same instance
        /// is found even when it is wrapped in a new delegate object.
        /// </summary>
        private bool isDataEventHandlerRegistered(Delegate prospectiveHandler)
        {
            if (_dataEvent != null)
            {
                foreach (Delegate existingHandler in _dataEvent.GetInvocationList())
                {
                    if (existingHandler == prospectiveHandler)
                    {
                        return (true);
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Mirror of isDataEventHandlerRegistered for the status event.
        /// </summary>
        private bool isStatusEventHandlerRegistered(Delegate prospectiveHandler)
        {
            if (_statusUpdateEvent != null)
            {
                foreach (Delegate existingHandler in _statusUpdateEvent.GetInvocationList())
                {
                    if (existingHandler == prospectiveHandler)
                    {
                        return (true);
                    }
                }
            }
            return (false);
        }

        /* MPOS-A maintain */
        private uint interpreteStatusData(byte[] statusBufferArray)
        {
            // Decodes at least three status bytes into MPosPrinterStatus flags. Byte 0 bit 5 sets
            // cover-close; byte 1 bit 5 sets overheat and bit 0 low battery; byte 2 bits 0..1 set
            // near-end and bit 3 sets paper empty. onStatusUpdateEvent guarantees the length by
            // rejecting packets under 4 bytes.
            uint rstatus = 0;

            // Shift binds tighter than &, so 2 << 4 is 0x20 and this tests bit 5 of byte 0.
            if ((statusBufferArray[0] & 2 << 4) > 0)
                rstatus |= (uint)MPosPrinterStatus.MPOS_STATUS_COVER_CLOSE;

            if ((statusBufferArray[1] & (0x1 << 5)) > 0)
                rstatus |= (uint)MPosPrinterStatus.MPOS_STATUS_OVERHEAT;

            if ((statusBufferArray[1] & (0x1 << 0)) > 0)
                rstatus |= (uint)MPosPrinterStatus.MPOS_STATUS_BATT_LOW;

            // Near-end is reported only when cover-close is clear. Paper-empty is tested only when
            // neither near-end bit is set, so the two paper flags never appear together. Example:
            // byte 2 = 0x09 sets near-end if cover-close is clear, sets nothing otherwise, and
            // never sets paper-empty.
            if ((statusBufferArray[2] & (0x3 << 0)) > 0)
            {
                if ((rstatus & (uint)MPosPrinterStatus.MPOS_STATUS_COVER_CLOSE) == 0)
                {
                    rstatus |= (uint)MPosPrinterStatus.MPOS_STATUS_PAPER_PRESENT_NEAR_END;
                }
            }
            else if ((statusBufferArray[2] & (0x1 << 3)) > 0)
            {
                rstatus |= (uint)MPosPrinterStatus.MPOS_STATUS_PAPER_EMPTY;
            }

            return rstatus;
        }
        /// <summary>
        /// For models whose name contains SPP, clears both cash-drawer flags from _lastStatus so
        /// those bits do not reach subscribers through fireStatusUpdateEvent. With no model name
        /// cached yet, the status is left unchanged.
        /// </summary>
        private void removeCashDrawerStatus()
        {
            if (!String.IsNullOrWhiteSpace(_ModelName))
            {
                if (_ModelName.Contains("SPP"))
                {
                    // remove CashDrawer status for SPP series
                    _lastStatus &= ~(uint)MPosPrinterStatus.MPOS_STATUS_CASH_DRAWER_1_OPEN;
                    _lastStatus &= ~(uint)MPosPrinterStatus.MPOS_STATUS_CASH_DRAWER_2_OPEN;
                }
            }
        }
        /// <summary>
        /// Stores status as _lastStatus, strips drawer bits, then notifies subscribers only when
        /// _AsbEnable is on or forceFireEvent is true. The stored value is updated even when no
        /// event is raised, so checkPrinterStatus and checkBattStatus still see it.
        /// </summary>
        private void fireStatusUpdateEvent(uint status, bool forceFireEvent = false)
        {
            MPosDebug.WriteLine("PrinterImplementation: status = " + status);
            _lastStatus = status;
            removeCashDrawerStatus();
            if (!_AsbEnable)
            {
                if (!forceFireEvent)
                {
                    return;
                }
            }

            // Only logs; the null-conditional invoke below already handles having no subscribers.
            if (_statusUpdateEvent == null)
            {
                MPosDebug.WriteLine("PrinterImplementation statusUpdateEvent is null");
            }

            MPosDebug.WriteLine("PrinterImplementation fireStatusUpdateEvent");
            _statusUpdateEvent?.Invoke(_lastStatus);
        }
        /// <summary>
        /// Handles incoming status packets. Null packets and packets shorter than 4 bytes are
        /// ignored, and in bgate mode so are packets for other device ids; the rest are decoded and
        /// reported only on change.
        /// </summary>
        private async void onStatusUpdateEvent(int deviceId, byte[] data)
        {
            MPosDebug.WriteLine("PrinterImplementation onStatusUpdateEvent : deviceId = " + deviceId + ", DeviceID = " + DeviceID);
            if (data == null)
            {
                return;
            }

            if (data.Length < 4)
            {
                return;
            }

            if (CommandMode == MPosCommandMode.MODE_01_BGATE_MODE_ENABLE)
            {
                if (deviceId != DeviceID)
                {
                    return;
                }
            }

            // Example: two consecutive packets decoding to the same flags raise the event once, on
            // the first packet.
            uint status = interpreteStatusData(data);

            /* Only fire statusUpdateEvent if there is difference between 2 consecutive statuses . */
            if (_lastStatus != status)
            {
                // Task.Run raises the event on a thread-pool thread, so handlers run off the
                // thread that delivered the packet.
                await Task.Run(() => fireStatusUpdateEvent(status));
            }



        }
        /// <summary>
        /// After a connection is made, sends a read-mode command in bgate mode. Otherwise, when
        /// DeviceID is below 255, it sends a 5-byte command carrying the device id. It then
        /// reapplies the stored _AsbEnable setting so status reporting resumes on the new link.
        /// </summary>
        private async void onConnectedEvent()
        {
            MPosDebug.WriteLine("PrinterImplementation onConnectedEvent");
            byte[] cmd = null;
            if (CommandMode == MPosCommandMode.MODE_01_BGATE_MODE_ENABLE)
            {
                cmd = MPosBgateCmdBuilder.getReadModeCmd((uint)DeviceID, BgateDeviceReadMode.DEV_READ_MODE_SAME_SRC_ONLY);
            }
            else
            {
                // The < 255 check keeps the (byte) cast from truncating the id. At 255 or above,
                // cmd stays null and null is what is passed to writeAsync.
                if (DeviceID < 255)
                {
                    cmd = new byte[5] { MPosCmd.CMND_KEYW, MPosCmd.CMND_PRINTID1, MPosCmd.CMND_PRINTID2, (byte)DeviceID, 0x01, };
                }
            }

            await _MPosConnection.writeAsync(DeviceID, cmd, false, false, TIMEOUT_3000);

            // asbEnable writes to the device only when the stored flag is true; when it is false,
            // it just stores false again.
            await asbEnable(_AsbEnable);
        }
        private void onDisconnectedEvent()
        {
            MPosDebug.WriteLine("PrinterImplementation onDisconnectedEvent");
            // Offline goes through the normal path without force, so _lastStatus always becomes
            // offline but subscribers hear of it only while _AsbEnable is on.
            fireStatusUpdateEvent((uint)MPosPrinterStatus.MPOS_STATUS_OFFLINE, false);
        }

        /// <summary>
        /// Forwards data addressed to this device, or to the broadcast channel CHANNEL_BGATE_ALL,
        /// into _DeviceDataProcessor. The query methods below read their replies through that same
        /// processor. Unlike onStatusUpdateEvent, this id filter applies in every command mode.
        /// </summary>
        private void onDataReadEvent(int deviceId, byte[] data)
        {
            MPosDebug.WriteLine("PrinterImplementation onDataReadEvent : deviceId = " + deviceId + ", DeviceID = " + DeviceID);
            if (data == null)
            {
                return;
            }
            if (deviceId != DeviceID && deviceId != MPosChannel.CHANNEL_BGATE_ALL)
            {
                return;
            }
            _DeviceDataProcessor.writeData(data);
        }
        // interface implementation MPosControllerPrinter

        public async Task<int> cutPaper(bool feed, bool fullCut)
        {
            MPosDebug.WriteLine("PrinterImplementation cutPaper : START");

            // Guard shared by the public commands: a closed device or a missing connection returns
            // MPOS_FAIL_NO_OPEN without writing anything.
            if (this.IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation cutPaper : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation cutPaper : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            // The third byte encodes the choice: feed with full cut writes 0x42, feed with partial
            // cut 0x41, full cut without feed 0x01, and partial cut without feed 0x00.
            byte[] commandToWrite = new byte[4] { MPosCmd.CMND_GS, MPosCmd.CMND_CUT_PAPER, 0x00, 0x00, };

            if (feed)
            {
                if (fullCut)
                {
                    commandToWrite[2] = 0x42;
                }
                else if (fullCut == false)
                {
                    commandToWrite[0] = MPosCmd.CMND_GS;
                    commandToWrite[2] = 0x41;
                }
            }
            else
            {
                if (fullCut)
                {
                    commandToWrite[2] = 0x01;
                }
                else if (fullCut == false)
                {
                    commandToWrite[0] = MPosCmd.CMND_GS;
                    commandToWrite[2] = 0x00;
                }
            }

            int writtenBytes = await _MPosConnection.writeAsync(DeviceID, commandToWrite, true, true, TIMEOUT_3000);

            MPosDebug.WriteLine("PrinterImplementation cutPaper : written bytes = " + writtenBytes);
            MPosDebug.WriteLine("PrinterImplementation cutPaper : END", _DebugId);

            // Success requires every command byte to be written; a partial write counts as a
            // standard error.
            if (writtenBytes == commandToWrite.Length)
            {
                return MPosResult.MPOS_OK;
            }
            return MPosResult.MPOS_FAIL_STANDARD_ERROR;
        }

        /// <summary>
        /// Stores the setting in _AsbEnable. Enabling writes a 3-byte command and then re-raises
        /// the cached _lastStatus with force, so subscribers get the current state at once.
        /// Disabling writes nothing to the device and only stops later non-forced events.
        /// </summary>
        public async Task<int> asbEnable(bool enable)
        {
            MPosDebug.WriteLine("PrinterImplementation asbEnable : START");

            if (this.IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation asbEnable : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation asbEnable : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            byte[] commandToWrite = new byte[3] { MPosCmd.CMND_GS, MPosCmd.CMND_ENABLE_ASB, MPosCmd.CMND_ASB_DEFAULT, };

            // The flag is set before the write so that the forced fire below runs with it on; a
            // zero byte count resets it to false.
            _AsbEnable = enable;
            if (enable)
            {
                int writtenBytes = await _MPosConnection.writeAsync(DeviceID, commandToWrite, true, true, TIMEOUT_3000);

                if (writtenBytes == 0)
                {
                    _AsbEnable = false;
                    MPosDebug.WriteLine("PrinterImplementation asbEnable : failed to write ASB-Enable data");
                    MPosDebug.WriteLine("PrinterImplementation asbEnable : END");
                    return MPosResult.MPOS_FAIL_STANDARD_ERROR;
                }
                fireStatusUpdateEvent(_lastStatus, true);
            }
            MPosDebug.WriteLine("PrinterImplementation asbEnable : END");
            return MPosResult.MPOS_OK;
        }

        /// <summary>
        /// Returns the cached status at once when the low-battery flag is already set. Otherwise it
        /// sends a 6-byte query, reads an 11-byte reply and scans it for a 0x37 0x45 marker. When
        /// the byte three past the marker is 0x00, the byte two past it gives the level: 0x30 maps
        /// to 0, 0x31 to replace, 0x32 to middle and 0x33 to low.
        /// </summary>
        public async Task<uint> checkBattStatus()
        {
            // The result mixes error codes and status flags: on failure paths the uint form of
            // MPOS_FAIL_STANDARD_ERROR is returned, and on success a flag value or 0.
            uint status = (uint)MPosResult.MPOS_FAIL_STANDARD_ERROR;
            byte[] readData = null;

            MPosDebug.WriteLine("PrinterImplementation checkBattStatus : START");

            if ((_lastStatus & (uint)MPosPrinterStatus.MPOS_STATUS_BATT_LOW) != 0)
            {
                MPosDebug.WriteLine("PrinterImplementation checkBattStatus : MPOS_STATUS_BATT_LOW");
                MPosDebug.WriteLine("PrinterImplementation checkBattStatus : END");
                return _lastStatus;
            }

            byte[] commandToWrite = new byte[6] {
                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ID,
                    0x62,
                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ID,
                    0x42,
                };

            int indexStart = -1;
            if (await _MPosConnection.writeAsync(DeviceID, commandToWrite, true, true, TIMEOUT_3000) != 0)
            {
                /* Since retrieving the Startcode from a stream is not efficient, we are using profile for Printer */
                byte[] readResult = await _DeviceDataProcessor.getDataFromMemoryStream(11, null, 2000);

                // A null read ends the call with the error code before any scan.
                if (readResult == null)
                {
                    MPosDebug.WriteLine("PrinterImplementation checkBattStatus : writeAsync failed.");
                    MPosDebug.WriteLine("PrinterImplementation checkBattStatus : END");
                    return status;
                }
                readData = readResult;
                for (int i = 0; i < readResult.Length; i++)
                {
                    if (readResult[i] == 0x37)
                    {
                        // A marker is accepted only if three more bytes follow it, which keeps
                        // indexStart + 3 in range later. A 0x37 too close to the end stops the
                        // scan. Example: in an 11-byte reply, a 0x37 at index 8 or later ends the
                        // scan with indexStart still -1.
                        if ((i + 3) >= readResult.Length)
                        {
                            break;
                        }
                        if (readResult[i + 1] == 0x45)
                        {
                            indexStart = i;
                            break;
                        }
                    }
                }
            }

            // readData is still null only when writeAsync reported zero bytes written.
            if (readData == null)
            {
                MPosDebug.WriteLine("PrinterImplementation checkBattStatus : END");
                return status;
            }

            MPosDebug.WriteLine("PrinterImplementation checkBattStatus : readData.Length = " + readData.Length);
            if (readData.Length < 4)
            {
                MPosDebug.WriteLine("PrinterImplementation checkBattStatus : Less than 4 bytes");
                return status;
            }
            /* 0x37, 0x45 not found, the device maybe do not support this command */
            if (indexStart == -1)
            {
                // A reply without the marker is reported as MPOS_OK rather than an error.
                MPosDebug.WriteLine("0x37, 0x45 not found. indexStart : " + indexStart);
                return (uint)MPosResult.MPOS_OK;
            }           

            if (readData[indexStart] == 0x37)
            {
                if (readData[indexStart + 1] == 0x45)
                {
                    // Any value other than 0x00 after the level byte, or a level byte outside
                    // 0x30..0x33, leaves status at the error code.
                    if(readData[indexStart + 3] == 0x00)
                    {
                        MPosDebug.WriteLine("PrinterImplementation checkBattStatus : readData = " + readData[indexStart + 2]);
                        switch (readData[indexStart + 2])
                        {
                            case 0x30:
                                // Level 0x30 returns 0 without firing an event, so _lastStatus
                                // keeps whatever it held before.
                                status = 0;
                                break;
                            case 0x31:
                                status = (uint)MPosPrinterStatus.MPOS_STATUS_NEED_BATT_REPLACE;
                                // fireStatusUpdateEvent replaces the whole _lastStatus with this
                                // single battery flag, dropping any paper or cover bits it held.
                                fireStatusUpdateEvent(status);
                                break;
                            case 0x32:
                                status = (uint)MPosPrinterStatus.MPOS_STATUS_BATT_MIDDLE;
                                fireStatusUpdateEvent(status);
                                break;
                            case 0x33:
                                status = (uint)MPosPrinterStatus.MPOS_STATUS_BATT_LOW;
                                fireStatusUpdateEvent(status);
                                break;
                            default:
                                break;
                        }
                    }
                    
                }
            }
            MPosDebug.WriteLine("PrinterImplementation checkBattStatus : END");
            return status;
        }
        /// <summary>
        /// Makes no device query and reports the cached _lastStatus. With _AsbEnable on, it goes
        /// through fireStatusUpdateEvent, which also strips drawer bits; with it off, it raises the
        /// status event directly. Either way subscribers hear the value that is returned.
        /// </summary>
        public async Task<uint> checkPrinterStatus()
        {
            MPosDebug.WriteLine("PrinterImplementation checkPrinterStatus : START");

            if(_AsbEnable)
            {
                fireStatusUpdateEvent(_lastStatus, false);
                MPosDebug.WriteLine("PrinterImplementation checkPrinterStatus : _AsbEnable");
            }

            MPosDebug.WriteLine("PrinterImplementation checkPrinterStatus : _lastStatus = 0x" + _lastStatus.ToString("X2"));
            MPosDebug.WriteLine("PrinterImplementation checkPrinterStatus : END");

            if (!_AsbEnable)
            {
                _statusUpdateEvent?.Invoke(_lastStatus);
            }
            return _lastStatus;
        }
        public async Task<int> openDrawer(int pinNumber, int onTimePulse, int offTimePulse)
        {
            MPosDebug.WriteLine("PrinterImplementation openDrawer : START");

            if (this.IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation openDrawer : MPosResult.MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation openDrawer : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            // Pin number and both pulse times are cast to byte, so values outside 0..255 keep only
            // their low 8 bits; for example, 300 becomes 44.
            byte[] commandToWrite = new byte[5] { MPosCmd.CMND_ESC, MPosCmd.CMND_OPEN_DRAWER, (byte)pinNumber , (byte)onTimePulse , (byte)offTimePulse, };

            int writtenBytes = await _MPosConnection.writeAsync(DeviceID, commandToWrite, true, true, TIMEOUT_3000);

            MPosDebug.WriteLine("PrinterImplementation openDrawer : written bytes = " + writtenBytes);
            MPosDebug.WriteLine("PrinterImplementation openDrawer : END", _DebugId);

            if (writtenBytes == commandToWrite.Length)
            {
                return MPosResult.MPOS_OK;
            }
            return MPosResult.MPOS_FAIL_STANDARD_ERROR;
        }

        /// <summary>
        /// Sends three commands in one write and reads a single reply through _DeviceDataProcessor.
        /// The reply is decoded as ASCII, trimmed and cached in _ModelName, which
        /// getEncodedTextData and removeCashDrawerStatus test for SPP.
        /// </summary>
        public async Task<int> getModelName(Action<String> modelDelegate)
        {
            MPosDebug.WriteLine("PrinterImplementation getModelName : START");
            if (this.IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation getModelName : MPosResult.MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation getModelName : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            byte[] commandToWrite = new byte[9] {
                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ASB_ENABLE,
                    0xFF,

                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ID,
                    MPosCmd.ID_DEVICE_NAME,


                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ID,
                    0x42,
                };
            // If the write reports zero bytes, or the read returns null, the previously cached
            // name decides the result. An earlier name is reported as success; an empty cache
            // gives a standard error.
            if (await _MPosConnection.writeAsync(DeviceID, commandToWrite, true, true, TIMEOUT_3000) != 0)
            {
                try
                {
                    byte[] readResult = await _DeviceDataProcessor.getDataFromMemoryStream(new byte[1], 1500);
                    if (readResult != null)
                    {
                        _ModelName = Encoding.ASCII.GetString(readResult).Trim();
                        MPosDebug.WriteLine("PrinterImplementation getModelName : _ModelName = " + _ModelName, _DebugId);
                    }

                }
                catch (Exception ex)
                {
                    MPosDebug.WriteLine("PrinterImplementation getModelName : ex = " + ex.Message);
                    return MPosResult.MPOS_FAIL_STANDARD_ERROR;
                }

            }
            MPosDebug.WriteLine("PrinterImplementation getModelName : END");
            if (string.IsNullOrEmpty(_ModelName))
            {
                return MPosResult.MPOS_FAIL_STANDARD_ERROR;
            }
            modelDelegate?.Invoke(_ModelName);
            return MPosResult.MPOS_OK;
        }
        /// <summary>
        /// Follows the same query, read and cache pattern as getModelName, storing the result in
        /// _FirmwareVersion. There is no try/catch here, so an exception from the read propagates
        /// to the awaiting caller.
        /// </summary>
        public async Task<int> getFirmwareVersion(Action<String> versionDelegate)
        {
            MPosDebug.WriteLine("PrinterImplementation getFirmwareVersion : START");

            if (this.IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation getFirmwareVersion : MPosResult.MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation getFirmwareVersion : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            byte[] commandToWrite = new byte[6] {
                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ID,
                    MPosCmd.ID_FIRMWARE_VERSION,

                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ID,
                    0x42,
                };

            if (await _MPosConnection.writeAsync(DeviceID, commandToWrite, true, true, TIMEOUT_3000) != 0)
            {
                byte[] readResult = await _DeviceDataProcessor.getDataFromMemoryStream(new byte[1], 1500);
                if (readResult != null)
                {
                    _FirmwareVersion = Encoding.ASCII.GetString(readResult).Trim();
                }
            }
            MPosDebug.WriteLine("PrinterImplementation getFirmwareVersion : _FirmwareVersion = " + _FirmwareVersion, _DebugId);
            MPosDebug.WriteLine("PrinterImplementation getFirmwareVersion : END");
            // A stale version cached by an earlier call is still reported as success when this
            // read yields nothing.
            if (string.IsNullOrEmpty(_FirmwareVersion))
            {
                return MPosResult.MPOS_FAIL_STANDARD_ERROR;
            }
            versionDelegate?.Invoke(_FirmwareVersion);

            return MPosResult.MPOS_OK;
        }

        /// <summary>
        /// Not supported here: returns MPOS_FAIL_SETTING_ERROR without calling bufferSizeDelegate.
        /// </summary>
        public async Task<int> getPrintBufferSize(Action<int> bufferSizeDelegate)
        {
            return MPosResult.MPOS_FAIL_SETTING_ERROR;
        }

        /// <summary>
        /// Not supported here: returns MPOS_FAIL_SETTING_ERROR without calling
        /// clearBufferResultDelegate.
        /// </summary>
        public async Task<int> clearPrintBuffer(Action<int> clearBufferResultDelegate)
        {
            return MPosResult.MPOS_FAIL_SETTING_ERROR;
        }
        /// <summary>
        /// Follows the same query, read and cache pattern as getFirmwareVersion, storing the result
        /// in _CodePageName. The delegate is called only when a non-empty name is cached.
        /// </summary>
        public async Task<int> getCodePageName(Action<String> cpNameDelegate)
        {
            MPosDebug.WriteLine("PrinterImplementation getCodePageName : START");

            if (this.IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation getCodePageName : MPosResult.MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation getCodePageName : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            byte[] commandToWrite = new byte[] {
                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ID,
                    MPosCmd.ID_CODEPAGE_NAME,

                    MPosCmd.CMND_GS,
                    MPosCmd.CMND_ID,
                    0x42,
                };

            if (await _MPosConnection.writeAsync(DeviceID, commandToWrite, true, true, TIMEOUT_3000) != 0)
            {
                byte[] readResult = await _DeviceDataProcessor.getDataFromMemoryStream(new byte[1], 1500);
                if (readResult != null)
                {
                    _CodePageName = Encoding.ASCII.GetString(readResult).Trim();
                }
            }
            MPosDebug.WriteLine("PrinterImplementation getCodePageName : _CodePageName = " + _CodePageName, _DebugId);
            MPosDebug.WriteLine("PrinterImplementation getCodePageName : END");
            if (string.IsNullOrEmpty(_CodePageName))
            {
                return MPosResult.MPOS_FAIL_STANDARD_ERROR;
            }
            cpNameDelegate?.Invoke(_CodePageName);

            return MPosResult.MPOS_OK;
        }
    }
}
