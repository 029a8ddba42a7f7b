/*
 * Builds raw printer command byte streams for 2D codes, 1D barcodes, text and page-mode lines, and
 * sends each as one write over the shared connection. Every public method first checks IsOpen and
 * _MPosConnection, and returns MPOS_FAIL_NO_OPEN without writing if either check fails. The three
 * 2D-code methods follow one pattern: they patch a fixed setting block from the arguments, set a
 * two-byte length in a data header, and send the setting block, the header plus UTF-8 data, and
 * the store block joined in that order. The 1D barcode and byte-text paths hand command building
 * to MPosEscPosCmdBuilder. Exceptions during building or writing are logged and swallowed, so
 * callers see MPOS_FAIL when no bytes were reported written and MPOS_SUCCESS otherwise.
 */
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    partial class MPosDevicePrinterImplementation : MPosControllerPrinter, MPosControllerDevices
    {
        /// <summary>
        /// Returns an MPosResult code as an int. Module size is clamped to 2..3, and alignment maps
        /// Left/Center/Right to 0/1/2 in the last setting byte. Data is sent as UTF-8, so a
        /// non-ASCII character counts as several bytes in the length field.
        /// </summary>
        public async Task<int> printDataMatrix(string data, int alignment, int moduleSize)
        {
            MPosDebug.WriteLine("PrinterImplementation printDataMatrix : START");
            MPosDebug.WriteLine("PrinterImplementation printDataMatrix : data = " + data + ", moduleSize = " + moduleSize);

            // Checked before any buffer is built, so a closed printer never reaches writeAsync.
            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation printDataMatrix : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation printDataMatrix : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            // The three blocks are new arrays on each call, so patching their bytes below never
            // carries over into later calls.
            var printDataMatrixCmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x00, 0x00, 0x33, 0x50, 0x30};
            var printDataMatrixStoreCmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x33, 0x51, 0x30};
            var printDataMatrixSettingCmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x33, 0x43, 0x03, 0x1b, 0x61, 0x00};

            // For model names containing any of these three substrings, byte 5 of all three blocks
            // is changed to 0x3D, and other models keep the preset value. The chained assignment
            // writes the same byte into each array.
            if (_ModelName.Contains("SRP") || _ModelName.Contains("STP") || _ModelName.Contains("BGT"))
            {
                printDataMatrixSettingCmd[5] =
                    printDataMatrixCmd[5] =
                        printDataMatrixStoreCmd[5] = 0x3D;
            }

            // Clamped to 2..3 after the cast: 1 becomes 2, 5 becomes 3, and 2 and 3 pass through
            // unchanged.
            printDataMatrixSettingCmd[7] = (byte)moduleSize;
            if (printDataMatrixSettingCmd[7] < 2)
                printDataMatrixSettingCmd[7] = 2;
            else if (printDataMatrixSettingCmd[7] > 3)
                printDataMatrixSettingCmd[7] = 3;

            // The alignment byte is the last byte of the setting block, so it is addressed from
            // the end rather than by a fixed offset.
            switch ((MPosAlignment)alignment)
            {
                case MPosAlignment.Left:
                    printDataMatrixSettingCmd[printDataMatrixSettingCmd.Length - 1] = 0x00;
                    break;
                case MPosAlignment.Center:
                    printDataMatrixSettingCmd[printDataMatrixSettingCmd.Length - 1] = 0x01;
                    break;
                case MPosAlignment.Right:
                    printDataMatrixSettingCmd[printDataMatrixSettingCmd.Length - 1] = 0x02;
                    break;
                // Any unlisted alignment value leaves the last byte at its preset and zeroes the
                // two bytes before it instead.
                default:
                    printDataMatrixSettingCmd[printDataMatrixSettingCmd.Length - 2] = 0x00;
                    printDataMatrixSettingCmd[printDataMatrixSettingCmd.Length - 3] = 0x00;
                    break;
            }

            // The length goes into bytes 3 and 4 as the low byte then the high byte of the UTF-8
            // byte count plus 3. For 5 bytes of data that gives 8 and 0; for 300 bytes, 303 gives
            // 47 and 1.
            var dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
            printDataMatrixCmd[3] = (byte)((dataBytes.Length + 3) % 256);
            printDataMatrixCmd[4] = (byte)((dataBytes.Length + 3) / 256);

            // Stays 0 if anything in the try block throws, and the final check then turns that
            // into MPOS_FAIL.
            int writtenBytes = 0;
            try
            {
                // innerCmd holds the header, the data, then the store block, placed back to back
                // at offsets that add up the earlier lengths.
                var innerCmd = new byte[printDataMatrixCmd.Length + dataBytes.Length + printDataMatrixStoreCmd.Length];
                Buffer.BlockCopy(printDataMatrixCmd, 0, innerCmd, 0, printDataMatrixCmd.Length);
                Buffer.BlockCopy(dataBytes, 0, innerCmd, printDataMatrixCmd.Length, dataBytes.Length);
                Buffer.BlockCopy(printDataMatrixStoreCmd, 0, innerCmd, printDataMatrixCmd.Length + dataBytes.Length, printDataMatrixStoreCmd.Length);

                // The setting block goes in front of innerCmd, so the whole symbol is sent in one
                // writeAsync call with the settings first.
                var cmd = new byte[innerCmd.Length + printDataMatrixSettingCmd.Length];
                Buffer.BlockCopy(printDataMatrixSettingCmd, 0, cmd, 0, printDataMatrixSettingCmd.Length);
                Buffer.BlockCopy(innerCmd, 0, cmd, printDataMatrixSettingCmd.Length, innerCmd.Length);

                // The returned count is the only signal of success; every method in this class
                // passes the same trailing arguments to writeAsync.
                writtenBytes = await _MPosConnection.writeAsync(DeviceID, cmd, true, true, 3000);
            }
            catch (Exception exception)
            {
                MPosDebug.WriteLine("PrinterImplementation printDataMatrix : Exception = " + exception.ToString());
            }

            MPosDebug.WriteLine("PrinterImplementation printDataMatrix : written bytes = " + writtenBytes.ToString());
            MPosDebug.WriteLine("PrinterImplementation printDataMatrix : END");

            // Only a positive byte count means success; it is not compared with cmd.Length.
            if (writtenBytes <= 0)
                return MPosResult.MPOS_FAIL;
            else
                return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Same flow as printDataMatrix, but with a four-command setting block: the model goes at
        /// offset 7, module size at 16, error correction at 24, and alignment in the last byte. An
        /// unknown model returns MPOS_FAIL_INVALID_PARAMETER before anything is sent. Unknown
        /// eccLevel or alignment values fall back as described below instead of failing.
        /// </summary>
        public async Task<int> printQRCode(string data, int model, int alignment, int moduleSize, int eccLevel)
        {
            MPosDebug.WriteLine("PrinterImplementation printQRCode : START");
            MPosDebug.WriteLine("PrinterImplementation printQRCode : model = " + model + ", alignment = " + alignment);
            MPosDebug.WriteLine("PrinterImplementation printQRCode : moduleSize = " + moduleSize + ", eccLevel = " + eccLevel);

            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation printQRCode : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation printQRCode : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            var printQRCodeCmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x00, 0x00, 0x31, 0x50, 0x30};
            var printQRCodeStoreCmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x51, 0x30};
            var printQRCodeSettingCmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x04, 0x00, 0x31, 0x41, 0x31, 0x00,
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x43, 0x03,
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x45, 0x30,
                0x1b, 0x61, 0x00
            };
            MPosDebug.WriteLine("PrinterImplementation printQRCode : data = " + data);
            MPosDebug.WriteLine("PrinterImplementation printQRCode : model = " + model);
            MPosDebug.WriteLine("PrinterImplementation printQRCode : alignment = " + alignment);
            MPosDebug.WriteLine("PrinterImplementation printQRCode : moduleSize = " + moduleSize);
            MPosDebug.WriteLine("PrinterImplementation printQRCode : eccLevel = " + eccLevel);

            // Only Model1 and Model2 are accepted; any other value, including other MPos2dCodeType
            // members, returns without a write.
            switch ((MPos2dCodeType)model)
            {
                case MPos2dCodeType.Model1:
                    printQRCodeSettingCmd[7] = 0x31;
                    break;
                case MPos2dCodeType.Model2:
                    printQRCodeSettingCmd[7] = 0x32;
                    break;
                default:
                    MPosDebug.WriteLine("PrinterImplementation printQRCode : MPOS_FAIL_INVALID_PARAMETER");
                    MPosDebug.WriteLine("PrinterImplementation printQRCode : END");
                    return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            // Clamped to 1..8: 0 becomes 1 and 12 becomes 8.
            printQRCodeSettingCmd[16] = (byte)moduleSize;
            if (printQRCodeSettingCmd[16] < 1)
                printQRCodeSettingCmd[16] = 1;
            else if (printQRCodeSettingCmd[16] > 8)
                printQRCodeSettingCmd[16] = 8;

            // There is no default branch, so an eccLevel other than L, M, Q or H leaves offset 24
            // at its preset 0x30, the same byte that L writes.
            switch ((MPosQRCodeECCLevel)eccLevel)
            {
                case MPosQRCodeECCLevel.L:
                    printQRCodeSettingCmd[24] = 0x30;
                    break;
                case MPosQRCodeECCLevel.M:
                    printQRCodeSettingCmd[24] = 0x31;
                    break;
                case MPosQRCodeECCLevel.Q:
                    printQRCodeSettingCmd[24] = 0x32;
                    break;
                case MPosQRCodeECCLevel.H:
                    printQRCodeSettingCmd[24] = 0x33;
                    break;
            }

            // Same alignment mapping as printDataMatrix; unlisted values zero the two bytes before
            // the last one.
            switch ((MPosAlignment)alignment)
            {
                case MPosAlignment.Left:
                    printQRCodeSettingCmd[printQRCodeSettingCmd.Length - 1] = 0x00;
                    break;
                case MPosAlignment.Center:
                    printQRCodeSettingCmd[printQRCodeSettingCmd.Length - 1] = 0x01;
                    break;
                case MPosAlignment.Right:
                    printQRCodeSettingCmd[printQRCodeSettingCmd.Length - 1] = 0x02;
                    break;
                default:
                    printQRCodeSettingCmd[printQRCodeSettingCmd.Length - 2] = 0x00;
                    printQRCodeSettingCmd[printQRCodeSettingCmd.Length - 3] = 0x00;
                    break;
            }

            // Same length encoding as the DataMatrix path: the UTF-8 byte count plus 3, with the
            // low byte at 3 and the high byte at 4.
            var dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
            printQRCodeCmd[3] = (byte)((dataBytes.Length + 3) % 256);
            printQRCodeCmd[4] = (byte)((dataBytes.Length + 3) / 256);

            int writtenBytes = 0;
            try
            {
                // Assembly order matches printDataMatrix: setting block, header, data, then store
                // block, all in one write.
                var innerCmd = new byte[printQRCodeCmd.Length + dataBytes.Length + printQRCodeStoreCmd.Length];
                Buffer.BlockCopy(printQRCodeCmd, 0, innerCmd, 0, printQRCodeCmd.Length);
                Buffer.BlockCopy(dataBytes, 0, innerCmd, printQRCodeCmd.Length, dataBytes.Length);
                Buffer.BlockCopy(printQRCodeStoreCmd, 0, innerCmd, printQRCodeCmd.Length + dataBytes.Length, printQRCodeStoreCmd.Length);

                var cmd = new byte[innerCmd.Length + printQRCodeSettingCmd.Length];
                Buffer.BlockCopy(printQRCodeSettingCmd, 0, cmd, 0, printQRCodeSettingCmd.Length);
                Buffer.BlockCopy(innerCmd, 0, cmd, printQRCodeSettingCmd.Length, innerCmd.Length);

                writtenBytes = await _MPosConnection.writeAsync(DeviceID, cmd, true, true, 3000);
            }
            catch (Exception exception)
            {
                MPosDebug.WriteLine("PrinterImplementation printQRCode : Exception = " + exception.ToString());
            }

            MPosDebug.WriteLine("PrinterImplementation printQRCode : written bytes = " + writtenBytes.ToString());
            MPosDebug.WriteLine("PrinterImplementation printQRCode : END");

            if (writtenBytes <= 0)
                return MPosResult.MPOS_FAIL;
            else
                return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Patches a seven-command setting block at fixed offsets and sends it ahead of the data
        /// and store blocks, like the other 2D methods. Columns go at 7, rows at 15, module width
        /// at 23, module height at 31, error correction at 40, symbology at 48, and alignment in
        /// the last byte. Only the symbology check can reject the call; the other arguments are
        /// clamped or left at their presets.
        /// </summary>
        public async Task<int> printPDF417(string data, int symbology, int alignment,
            int columnNumber, int rowNumber, int moduleWidth, int moduleHeight, int eccLevel)
        {
            MPosDebug.WriteLine("PrinterImplementation printPDF417 : START");
            MPosDebug.WriteLine("PrinterImplementation printPDF417 : symbology = " + symbology + ", alignment = " + alignment);
            MPosDebug.WriteLine("PrinterImplementation printPDF417 : columnNumber = " + columnNumber + ", rowNumber = " + rowNumber);
            MPosDebug.WriteLine("PrinterImplementation printPDF417 : moduleWidth = " + moduleWidth + ", moduleHeight = " + moduleHeight);
            MPosDebug.WriteLine("PrinterImplementation printPDF417 : eccLevel = " + eccLevel);

            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation printPDF417 : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation printPDF417 : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            var printPDF417Cmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x00, 0x00, 0x30, 0x50, 0x30};
            var printPDF417StoreCmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x51, 0x30};
            var printPDF417SettingCmd = new byte[]{
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x41, 0x00,
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x42, 0x00,
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x43, 0x03,
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x44, 0x03,
                0x1d, 0x28, 0x6b, 0x04, 0x00, 0x30, 0x45, 0x30, 0x30,
                0x1d, 0x28, 0x6b, 0x03, 0x00, 0x30, 0x46, 0x00,
                0x1b, 0x61, 0x00
            };

            // Standard writes 0 and Truncated writes 1 at offset 48; any other symbology returns
            // MPOS_FAIL_INVALID_PARAMETER before any write.
            switch ((MPos2dCodeType)symbology)
            {
                case MPos2dCodeType.PDF417_Standard:
                    printPDF417SettingCmd[48] = 0x00;
                    break;
                case MPos2dCodeType.PDF417_Truncated:
                    printPDF417SettingCmd[48] = 0x01;
                    break;
                default:
                    MPosDebug.WriteLine("PrinterImplementation printPDF417 : MPOS_FAIL_INVALID_PARAMETER");
                    MPosDebug.WriteLine("PrinterImplementation printPDF417 : END");
                    return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            // Values above 30 become 30, and 0 stays 0.
            printPDF417SettingCmd[7] = (byte)columnNumber;
            if (printPDF417SettingCmd[7] < 0)
                printPDF417SettingCmd[7] = 0;
            else if (printPDF417SettingCmd[7] > 30)
                printPDF417SettingCmd[7] = 30;

            // Values 0 to 2 become 0 rather than 3, and values above 90 become 90; 3 to 90 pass
            // through unchanged.
            printPDF417SettingCmd[15] = (byte)rowNumber;
            if (printPDF417SettingCmd[15] < 3)
                printPDF417SettingCmd[15] = 0;
            else if (printPDF417SettingCmd[15] > 90)
                printPDF417SettingCmd[15] = 90;

            // Width is clamped to 1..4 here and height to 2..8 below, so width 6 becomes 4 and
            // height 1 becomes 2.
            printPDF417SettingCmd[23] = (byte)moduleWidth;
            if (printPDF417SettingCmd[23] < 1)
                printPDF417SettingCmd[23] = 1;
            else if (printPDF417SettingCmd[23] > 4)
                printPDF417SettingCmd[23] = 4;

            printPDF417SettingCmd[31] = (byte)moduleHeight;
            if (printPDF417SettingCmd[31] < 2)
                printPDF417SettingCmd[31] = 2;
            else if (printPDF417SettingCmd[31] > 8)
                printPDF417SettingCmd[31] = 8;

            // Levels 0 to 8 map to the bytes 0x30 to 0x38. With no default branch, any other value
            // keeps the preset 0x30, the same as level 0.
            switch ((MPosPDF417ECCLevel)eccLevel)
            {
                case MPosPDF417ECCLevel.PDF417_ECC_0:   /* Range: 0 - 8 */
                    printPDF417SettingCmd[40] = 0x30;
                    break;
                case MPosPDF417ECCLevel.PDF417_ECC_1:
                    printPDF417SettingCmd[40] = 0x31;
                    break;
                case MPosPDF417ECCLevel.PDF417_ECC_2:
                    printPDF417SettingCmd[40] = 0x32;
                    break;
                case MPosPDF417ECCLevel.PDF417_ECC_3:
                    printPDF417SettingCmd[40] = 0x33;
                    break;
                case MPosPDF417ECCLevel.PDF417_ECC_4:
                    printPDF417SettingCmd[40] = 0x34;
                    break;
                case MPosPDF417ECCLevel.PDF417_ECC_5:
                    printPDF417SettingCmd[40] = 0x35;
                    break;
                case MPosPDF417ECCLevel.PDF417_ECC_6:
                    printPDF417SettingCmd[40] = 0x36;
                    break;
                case MPosPDF417ECCLevel.PDF417_ECC_7:
                    printPDF417SettingCmd[40] = 0x37;
                    break;
                case MPosPDF417ECCLevel.PDF417_ECC_8:
                    printPDF417SettingCmd[40] = 0x38;
                    break;
            }

            // Same alignment handling as the other 2D methods, addressed from the end of the
            // setting block.
            switch ((MPosAlignment)alignment)
            {
                case MPosAlignment.Left:
                    printPDF417SettingCmd[printPDF417SettingCmd.Length - 1] = 0x00;
                    break;
                case MPosAlignment.Center:
                    printPDF417SettingCmd[printPDF417SettingCmd.Length - 1] = 0x01;
                    break;
                case MPosAlignment.Right:
                    printPDF417SettingCmd[printPDF417SettingCmd.Length - 1] = 0x02;
                    break;
                default:
                    printPDF417SettingCmd[printPDF417SettingCmd.Length - 2] = 0x00;
                    printPDF417SettingCmd[printPDF417SettingCmd.Length - 3] = 0x00;
                    break;
            }

            // The length bytes and block assembly follow the same layout as printQRCode.
            var dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
            printPDF417Cmd[3] = (byte)((dataBytes.Length + 3) % 256);
            printPDF417Cmd[4] = (byte)((dataBytes.Length + 3) / 256);

            int writtenBytes = 0;
            try
            {
                var innerCmd = new byte[printPDF417Cmd.Length + dataBytes.Length + printPDF417StoreCmd.Length];
                Buffer.BlockCopy(printPDF417Cmd, 0, innerCmd, 0, printPDF417Cmd.Length);
                Buffer.BlockCopy(dataBytes, 0, innerCmd, printPDF417Cmd.Length, dataBytes.Length);
                Buffer.BlockCopy(printPDF417StoreCmd, 0, innerCmd, printPDF417Cmd.Length + dataBytes.Length, printPDF417StoreCmd.Length);

                var cmd = new byte[innerCmd.Length + printPDF417SettingCmd.Length];
                Buffer.BlockCopy(printPDF417SettingCmd, 0, cmd, 0, printPDF417SettingCmd.Length);
                Buffer.BlockCopy(innerCmd, 0, cmd, printPDF417SettingCmd.Length, innerCmd.Length);

                writtenBytes = await _MPosConnection.writeAsync(DeviceID, cmd, true, true, 3000);
            }
            catch (Exception exception)
            {
                MPosDebug.WriteLine("PrinterImplementation printPDF417 : Exception = " + exception.ToString());
            }

            MPosDebug.WriteLine("PrinterImplementation printPDF417 : written bytes = " + writtenBytes.ToString());
            MPosDebug.WriteLine("PrinterImplementation printPDF417 : END");

            if (writtenBytes <= 0)
                return MPosResult.MPOS_FAIL;
            else
                return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Only the open state and the symbology are checked here. Building the command, and any
        /// handling of width, height, alignment and textPosition, is left to
        /// MPosEscPosCmdBuilder.getPrint1DBarcodeCmd.
        /// </summary>
        public async Task<int> print1DBarcode(string data, int symbology, int width, int height, int alignment, int textPosition)
        {
            MPosDebug.WriteLine("PrinterImplementation print1DBarcode : START");

            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation print1DBarcode : MPOS_FAIL_NO_OPEN");
                MPosDebug.WriteLine("PrinterImplementation print1DBarcode : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            MPosDebug.WriteLine("PrinterImplementation print1DBarcode : data = " + data + " symbology = " + symbology);
            MPosDebug.WriteLine("PrinterImplementation print1DBarcode : width = " + width + " height = " + height);
            MPosDebug.WriteLine("PrinterImplementation print1DBarcode : alignment = " + alignment + " textPosition = " + textPosition);

            // Accepted symbology codes are 101 to 104 and 106 to 110. For example, 103 passes,
            // while 105 fails both range tests and returns MPOS_FAIL_INVALID_PARAMETER.
            if ((symbology < 101 || symbology > 104)
                           && (symbology < 106 || symbology > 110))
            {
                MPosDebug.WriteLine("PrinterImplementation print1DBarcode : END");
                return MPosResult.MPOS_FAIL_INVALID_PARAMETER;
            }

            int writtenBytes = 0;

            // Built outside the try, so an exception thrown by the builder is not caught in this
            // method.
            var cmd = MPosEscPosCmdBuilder.getPrint1DBarcodeCmd(data, symbology, width, height, alignment, textPosition);
            try
            {
                // A null command skips the write, which leaves writtenBytes at 0 and the result at
                // MPOS_FAIL.
                if (cmd != null)
                    writtenBytes = await _MPosConnection.writeAsync(DeviceID, cmd, true, true, 3000);
            }
            catch (Exception exception)
            {
                MPosDebug.WriteLine("PrinterImplementation print1DBarcode : Exception = " + exception.ToString());
            }

            MPosDebug.WriteLine("PrinterImplementation print1DBarcode : written bytes = " + writtenBytes.ToString());
            MPosDebug.WriteLine("PrinterImplementation print1DBarcode : END");

            if (writtenBytes <= 0)
                return MPosResult.MPOS_FAIL;
            else
                return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Works in two modes. With no attribute, text containing ESC characters is split into
        /// segments, and each segment becomes an attribute command plus encoded text, all joined
        /// into one buffer; text without ESC is encoded and sent as is. With an attribute, a font
        /// attribute command is placed before the encoded text. Each path ends in exactly one
        /// writeAsync call.
        /// </summary>
        public async Task<int> printText(string data, MPosFontAttribute attribute)
        {
            MPosDebug.WriteLine("PrinterImplementation printText : START", _DebugId);
            MPosDebug.WriteLine("PrinterImplementation printText : data = " + data, _DebugId);

            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation printText : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation printText : END", _DebugId);
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int writtenBytes = 0;
            try
            {
                byte[] textCmd = null;
                byte[] charAttributeCmd = null;
                byte[] innerCommand = null;
                byte[] printCommandArray = null;
                if (attribute == null)
                {
                    // The ESC scan decides between segment parsing and a plain encode.
                    var loopChars = data.ToCharArray();
                    if (loopChars.Any(x => x == '\u001B'))
                    {
                        var array = data.Split('\u001B');
                        foreach (var content in array)
                        {
                            MPosDebug.WriteLine("PrinterImplementation printText : part = " + content + " , length = " + content.Length, _DebugId);

                            // Empty segments, such as the one before a leading ESC or between two
                            // adjacent ESCs, are skipped.
                            if (content.Length == 0)
                                continue;

                            // A single leading '|' is stripped, so "|xyz" becomes "xyz"; segments
                            // without it are passed whole.
                            var currentContent = content.Length > 0 && content.Substring(0, 1).CompareTo("|") == 0 ? content.Substring(1, content.Length - 1) : content;
                            // getEscapeCharCmd takes the content by ref, so it may change
                            // currentContent before encoding, and the attribute bytes it returns
                            // go ahead of that segment's text. Either result may be null and is
                            // then counted as zero length.
                            charAttributeCmd = getEscapeCharCmd(ref currentContent);
                            textCmd = getEncodedTextData(currentContent, null);

                            // The first segment sizes a new buffer. Later segments grow it by
                            // copying the existing buffer into a larger one and appending, so the
                            // bytes stay in segment order.
                            if (printCommandArray == null)
                            {
                                printCommandArray = new byte[(charAttributeCmd == null ? 0 : charAttributeCmd.Length) + (textCmd == null ? 0 : textCmd.Length)];
                                if (charAttributeCmd != null)
                                {
                                    Buffer.BlockCopy(charAttributeCmd, 0, printCommandArray, 0, charAttributeCmd.Length);
                                }
                                if (textCmd != null)
                                {
                                    Buffer.BlockCopy(textCmd, 0, printCommandArray, (charAttributeCmd == null ? 0 : charAttributeCmd.Length), textCmd.Length);
                                }
                            }
                            else
                            {
                                // The new buffer holds the previous bytes, then this segment's
                                // attribute bytes, then its text bytes, each at an offset equal to
                                // the sum of the earlier lengths.
                                var commandsTogether = new byte[(printCommandArray == null ? 0 : printCommandArray.Length) + (charAttributeCmd == null ? 0 : charAttributeCmd.Length) + (textCmd == null ? 0 : textCmd.Length)];
                                Buffer.BlockCopy(printCommandArray, 0, commandsTogether, 0, printCommandArray.Length);
                                if (charAttributeCmd != null)
                                {
                                    Buffer.BlockCopy(charAttributeCmd, 0, commandsTogether, printCommandArray.Length, charAttributeCmd.Length);
                                }
                                if (textCmd != null)
                                {
                                    Buffer.BlockCopy(textCmd, 0, commandsTogether, printCommandArray.Length + (charAttributeCmd == null ? 0 : charAttributeCmd.Length), textCmd.Length);
                                }

                                printCommandArray = commandsTogether;
                            }
                        }
                        // All segments go out together in a single write after the loop.
                        writtenBytes = await _MPosConnection.writeAsync(DeviceID, printCommandArray, true, true, 3000);
                    }
                    else
                    {
                        // Without ESC, no attribute command is added; the text is only encoded.
                        textCmd = getEncodedTextData(data, null);
                        writtenBytes = await _MPosConnection.writeAsync(DeviceID, textCmd, true, true, 3000);
                    }
                }
                else
                {
                    // The attribute is used twice: it is passed to the encoder, and it is turned
                    // into a command that is sent before the text in the same buffer.
                    textCmd = getEncodedTextData(data, attribute);
                    charAttributeCmd = getFontAttributeCommand(attribute);

                    innerCommand = new byte[charAttributeCmd.Length + textCmd.Length];
                    Buffer.BlockCopy(charAttributeCmd, 0, innerCommand, 0, charAttributeCmd.Length);
                    Buffer.BlockCopy(textCmd, 0, innerCommand, charAttributeCmd.Length, textCmd.Length);

                    writtenBytes = await _MPosConnection.writeAsync(DeviceID, innerCommand, true, true, 3000);
                }
            }
            catch (Exception exception)
            {
                MPosDebug.WriteLine("PrinterImplementation printText : Exception = " + exception.ToString(), _DebugId);
            }

            MPosDebug.WriteLine("PrinterImplementation printText : written bytes = " + writtenBytes.ToString(), _DebugId);
            MPosDebug.WriteLine("PrinterImplementation printText : END", _DebugId);

            if (writtenBytes <= 0)
                return MPosResult.MPOS_FAIL;
            else
                return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// The byte overload passes the raw data and attribute to
        /// MPosEscPosCmdBuilder.getPrintTextCmd and writes whatever it returns. A null result means
        /// no write and MPOS_FAIL.
        /// </summary>
        public async Task<int> printText(byte[] data, MPosFontAttribute attribute)
        {
            MPosDebug.WriteLine("PrinterImplementation printText : START", _DebugId);

            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation printText : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation printText : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            int writtenBytes = 0;
            try
            {
                var textCmd = MPosEscPosCmdBuilder.getPrintTextCmd(data, attribute);
                if (textCmd != null)
                    writtenBytes = await _MPosConnection.writeAsync(DeviceID, textCmd, true, true, 3000);
            }
            catch (Exception exception)
            {
                MPosDebug.WriteLine("PrinterImplementation printText : Exception = " + exception.ToString(), _DebugId);
            }

            MPosDebug.WriteLine("PrinterImplementation printText : written bytes = " + writtenBytes.ToString(), _DebugId);
            MPosDebug.WriteLine("PrinterImplementation printText : END", _DebugId);

            if (writtenBytes <= 0)
                return MPosResult.MPOS_FAIL;
            else
                return MPosResult.MPOS_SUCCESS;
        }

        /// <summary>
        /// Draws a line only in page mode: it requires _PageModeInOut on the connection to be true
        /// and otherwise returns MPOS_FAIL without writing. Coordinates are clamped at 0 from below
        /// and thickness to 0..16. They are then packed into a fixed 15-byte command as four
        /// low-byte-first 16-bit values followed by a thickness byte.
        /// </summary>
        public async Task<int> printLine(int x1, int y1, int x2, int y2, int thickness)
        {
            MPosDebug.WriteLine("PrinterImplementation printLine : START", _DebugId);

            if (IsOpen == false || _MPosConnection == null)
            {
                MPosDebug.WriteLine("PrinterImplementation printLine : MPOS_FAIL_NO_OPEN", _DebugId);
                MPosDebug.WriteLine("PrinterImplementation printLine : END");
                return MPosResult.MPOS_FAIL_NO_OPEN;
            }

            // Checked after the open test, so a closed printer reports MPOS_FAIL_NO_OPEN rather
            // than MPOS_FAIL.
            if (_MPosConnection._PageModeInOut == false)
            {
                MPosDebug.WriteLine("PrinterImplementation printLine : MPOS_FAIL");
                MPosDebug.WriteLine("PrinterImplementation printLine : END");
                return MPosResult.MPOS_FAIL;
            }

            int writtenBytes = 0;
            // Bytes 6 to 13 receive x1, y1, x2 and y2, two bytes each with the low byte first;
            // byte 14 receives the thickness.
            var cmd = new byte[] { 0x1c, 0x44, 0x4c, 0x49, 0x4e, 0x45, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            try
            {
                // Negative values become 0. Coordinates have no upper clamp; only thickness does,
                // so a thickness of 20 becomes 16.
                if (x1 < 0) x1 = 0;
                if (y1 < 0) y1 = 0;
                if (x2 < 0) x2 = 0;
                if (y2 < 0) y2 = 0;
                if (thickness < 0) thickness = 0;
                if (thickness >= 16) thickness = 16;

                // Example: x1 = 300 gives 44 at byte 6 and 1 at byte 7, since 300 = 1 * 256 + 44.
                cmd[6] = (byte)(x1 % 256);
                cmd[7] = (byte)(x1 / 256);
                cmd[8] = (byte)(y1 % 256);
                cmd[9] = (byte)(y1 / 256);
                cmd[10] = (byte)(x2 % 256);
                cmd[11] = (byte)(x2 / 256);
                cmd[12] = (byte)(y2 % 256);
                cmd[13] = (byte)(y2 / 256);
                cmd[14] = (byte)thickness;

                writtenBytes = await _MPosConnection.writeAsync(DeviceID, cmd, true, true, 3000);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, while the other methods log the whole
                // exception.
                MPosDebug.WriteLine("PrinterImplementation printLine : Exception = " + ex.Message);
            }

            MPosDebug.WriteLine("PrinterImplementation printLine : written bytes = " + writtenBytes.ToString());
            MPosDebug.WriteLine("PrinterImplementation printLine : END");

            if (writtenBytes <= 0)
                return MPosResult.MPOS_FAIL;
            else
                return MPosResult.MPOS_SUCCESS;
        }
    }
}
