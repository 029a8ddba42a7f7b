/*
 * Builds byte sequences for an ESC/POS receipt printer: a randomized security header,
 * one-dimensional barcode commands, plain and attributed text, and text whose inline markers
 * become commands. Most builders start from a fixed command template, patch bytes from the
 * arguments and then append the encoded payload. getPrintFarsiTextCmd splits text on ESC
 * characters and passes each segment's leading marker to getEscapeCharCmd and the rest to
 * getEncodedTextData, which puts a code page command from getCharactersetCmd in front.
 * getPrint1DBarcodeCmd, getPrintTextCmd and getPrintFarsiTextCmd catch exceptions raised while
 * building and return null instead.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// Has no fields, so calls do not affect one another.
    /// </summary>
    class MPosEscPosCmdBuilderHelper
    {
        /// <summary>
        /// Create Random Security Code to prevent replay attack - Security Offline
        /// </summary>
        /// <returns></returns>
        public Byte[] getSecurityCode()
        {
            // SOF is patched below with the chosen difficulty and divisor; only one of VER, MAX,
            // MID, DEV or EOF is copied into the output, chosen by modSplitted2.
            Byte[] SOF = new Byte[] { 0x1B, 0x1D, 0x0, 0x1C, 0x7A, 0x0 };
            Byte[] VER = new Byte[] { 0x1B, 0x21, 0x10 };
            Byte[] MAX = new Byte[] { 0x1B, 0x61, 0x02 };
            Byte[] MID = new Byte[] { 0x1D, 0x21, 0x10 };
            Byte[] DEV = new Byte[] { 0x1D, 0x56, 0x42 };
            Byte[] EOF = new Byte[] { 0x1C, 0x71, 0x01 };
            // GetInt32's upper bound is exclusive, so each of the thirty filler bytes is 0 to 254.
            Byte[] RND = new Byte[30];

            for (int i = 0; i < RND.Length; i++) RND[i] = (Byte)RandomNumberGenerator.GetInt32(0, 255);

            // Sized for every group plus all thirty random bytes, 51 in all; only the prefix
            // counted by CMDLen is returned.
            Byte[] CMD = new Byte[SOF.Length + VER.Length + MAX.Length + MID.Length + DEV.Length + EOF.Length + RND.Length];

            // Both upper bounds are exclusive, so difficultyLevel is 81 to 98 and Divisor starts
            // at 1 to 28.
            byte difficultyLevel = (byte)(RandomNumberGenerator.GetInt32(81, 99));
            // The loop below draws Divisor again until it divides difficultyLevel; it always ends
            // because 1 qualifies. For 90 it can stop at 1, 2, 3, 5, 6, 9, 10, 15 or 18.
            byte Divisor = (byte)(RandomNumberGenerator.GetInt32(1, 29));
            while (difficultyLevel % Divisor != 0) Divisor = (byte)(RandomNumberGenerator.GetInt32(1, 29));
            // Because of that loop modNum is 0, so modSplitted1 and modSplitted2 are 0 and SET
            // starts at 0.
            byte modNum = (byte)(difficultyLevel % Divisor);
            byte modSplitted1 = (byte)(modNum / 5);
            byte modSplitted2 = (byte)(modNum % 5);
            byte SET = (byte)(modSplitted1 + modSplitted2);
            // A SET below 10 becomes 20 minus SET, so a SET of 0 becomes 20, which is where the
            // trailing filler loop stops.
            if (SET < 10) SET = (byte)(20 - SET);

            // These two header bytes land at output offsets 2 and 5, because the header is copied
            // first and unchanged in length.
            SOF[2] = difficultyLevel;
            SOF[5] = Divisor;

            // CMDLen is the write position in CMD and RNDLen the read position in RND; both are
            // bytes, and the 51-byte buffer keeps them in range.
            byte CMDLen = 0;
            byte RNDLen = 0;
            byte idx = 0;
            for (; idx < SOF.Length; idx++)
                CMD[CMDLen++] = SOF[idx];

            idx = 0;
            // Copies modSplitted2 + 2 random bytes after the six-byte header, which is two bytes
            // when modSplitted2 is 0.
            for (; idx < modSplitted2 + 2; idx++)
                CMD[CMDLen++] = RND[RNDLen++];

            // The three-byte group is picked by modSplitted2; with the value 0 traced above, VER
            // is copied.
            switch (modSplitted2)
            {
                case 0:
                    idx = 0;
                    for (; idx < 3; idx++)
                        CMD[CMDLen++] = VER[idx];

                    break;
                case 1:
                    idx = 0;
                    for (; idx < 3; idx++)
                        CMD[CMDLen++] = MAX[idx];

                    break;
                case 2:
                    idx = 0;
                    for (; idx < 3; idx++)
                        CMD[CMDLen++] = MID[idx];

                    break;
                case 3:
                    idx = 0;
                    for (; idx < 3; idx++)
                        CMD[CMDLen++] = DEV[idx];

                    break;
                case 4:
                    idx = 0;
                    for (; idx < 3; idx++)
                        CMD[CMDLen++] = EOF[idx];

                    break;
                default:
                    idx = 0;
                    for (; idx < 3; idx++)
                        CMD[CMDLen++] = VER[idx];

                    break;
            }

            // The loop starts at RNDLen + 3 and runs up to SET. With RNDLen 2 and SET 20 it adds
            // 15 random bytes, so the output is 6 + 2 + 3 + 15 = 26 bytes.
            idx = (byte)(RNDLen + 3);
            for (; idx < SET; idx++)
                CMD[CMDLen++] = RND[RNDLen++];

            // Take trims the unused end of CMD, keeping 26 of 51 bytes in the traced case.
            return CMD.Take(CMDLen).ToArray();
        }

        /// <summary>
        /// Print 1D Barcode
        /// </summary>
        /// <param name="data"></param>
        /// <param name="symbology"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="alignment"></param>
        /// <param name="textPosition"></param>
        /// <returns></returns>
        public Byte[] getPrint1DBarcodeCmd(String data, Int32 symbology, Int32 width, Int32 height, Int32 alignment, Int32 textPosition)
        {
            // The trim happens before the try, so a null data throws here instead of returning
            // null.
            data = data.Trim();
            // The template is patched by index below: 2 holds alignment, 5 width, 8 height, 11
            // text position, 17 the symbology code and 18 the payload length. The payload follows
            // byte 18.
            byte[] PrintBarcode = new byte[] { 0x1B, 0x61, 0x00, 0x1D, 0x77, 0x02, 0x1D, 0x68, 0x32, 0x1D, 0x48, 0x00, 0x1D, 0x66, 0x00, 0x1D, 0x6B, 0x00, 0x00 };

            // An unknown symbology returns null at once, before anything is logged.
            switch ((MPos1dCodeType)symbology)
            {
                case MPos1dCodeType.MPOS_BARCODE_UPCA: PrintBarcode[17] = 65; break;
                case MPos1dCodeType.MPOS_BARCODE_UPCE: PrintBarcode[17] = 66; break;
                case MPos1dCodeType.MPOS_BARCODE_JAN13: PrintBarcode[17] = 67; break;
                case MPos1dCodeType.MPOS_BARCODE_JAN8: PrintBarcode[17] = 68; break;
                case MPos1dCodeType.MPOS_BARCODE_CODE39: PrintBarcode[17] = 69; break;
                case MPos1dCodeType.MPOS_BARCODE_ITF: PrintBarcode[17] = 70; break;
                case MPos1dCodeType.MPOS_BARCODE_CODABAR: PrintBarcode[17] = 71; break;
                case MPos1dCodeType.MPOS_BARCODE_CODE93: PrintBarcode[17] = 72; break;
                case MPos1dCodeType.MPOS_BARCODE_CODE128: PrintBarcode[17] = 73; break;
                default: return null;
            }

            switch ((MPosAlignment)alignment)
            {
                case MPosAlignment.MPOS_ALIGNMENT_LEFT:
                    PrintBarcode[2] = 0x00;
                    break;
                case MPosAlignment.MPOS_ALIGNMENT_CENTER:
                    PrintBarcode[2] = 0x01;
                    break;
                case MPosAlignment.MPOS_ALIGNMENT_RIGHT:
                    PrintBarcode[2] = 0x02;
                    break;
                // Any other alignment value zeroes the first two template bytes instead of writing
                // a value at index 2.
                default:
                    PrintBarcode[0] = 0x00;
                    PrintBarcode[1] = 0x00;
                    break;
            }

            // Width is clamped to 1..6 and height to 1..255 so each fits its byte. For example,
            // width 9 becomes 6 and height 0 becomes 1.
            width = width < 1 ? 1 : width;
            width = width > 6 ? 6 : width;
            PrintBarcode[5] = (byte)width;

            height = height < 1 ? 1 : height;
            height = height > 255 ? 255 : height;
            PrintBarcode[8] = (byte)height;

            // The raw textPosition number is written only for the four listed positions; any other
            // value leaves byte 11 at 0.
            switch ((MPosBarcodeTextPosition)textPosition)
            {
                case MPosBarcodeTextPosition.NO_PRINT:
                case MPosBarcodeTextPosition.ABOVE:
                case MPosBarcodeTextPosition.BELOW:
                case MPosBarcodeTextPosition.BOTH:
                    PrintBarcode[11] = (byte)textPosition;
                    break;
            }

            byte[] payload = null;
            byte[] cmd = null;
            try
            {
                // CODE128 text containing "{C" is packed by getCode128SubsetData; all other text
                // is sent as UTF-8 bytes.
                if ((MPos1dCodeType)symbology == MPos1dCodeType.MPOS_BARCODE_CODE128 && data.Contains("{C"))
                {
                    payload = getCode128SubsetData(data);
                }
                else
                {
                    payload = Encoding.UTF8.GetBytes(data);
                }

                // The length byte is a plain cast, so only the low eight bits are kept: a 300-byte
                // payload writes 44. A null payload from getCode128SubsetData throws here and
                // lands in the catch.
                PrintBarcode[18] = (byte)payload.Length;

                cmd = new byte[PrintBarcode.Length + payload.Length];
                Buffer.BlockCopy(PrintBarcode, 0, cmd, 0, PrintBarcode.Length);
                Buffer.BlockCopy(payload, 0, cmd, PrintBarcode.Length, payload.Length);
            }
            catch (Exception Ex)
            {
                // MPosDebug drops this line unless CreateLogFile has opened a file. cmd stays null
                // and is returned as null.
                MPosDebug.WriteLine("getPrint1DBarcodeCmd : Exception = " + Ex.Message);
            }
            MPosDebug.WriteLine("getPrint1DBarcodeCmd : END");
            return cmd;
        }

        /// <summary>
        /// Get the CODE128 data that has "C" mode.
        /// Pattern :
        /// 1) {CNNNN     -- '{' + 'C' + pairs of digits
        /// 2) {CNNNN{CNNNN  -- multiples can be used if separated by '{'
        /// 3) {CNNNNN  -- odd number of digits: the last digit is sent in subset B
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private byte[] getCode128SubsetData(String data)
        {
            // Rebuilds the data one '{'-separated piece at a time. Pieces starting with C become
            // "{C" plus one byte per digit pair, and other pieces are copied as UTF-8 text. For
            // example, "AB{C1234" gives "AB" followed by 7B 43 0C 22.
            UInt32 byteval = 0;
            int idx = 0;
            byte[] resultData = null;
            byte[] splitData = null;

            // Split removes the '{' characters, so they are written back below; empty pieces, such
            // as the one before a leading '{', are skipped.
            var sp = data.Split('{');
            foreach (var splitString in sp)
            {
                if (splitString.Length == 0) continue;
                if (splitString.Substring(0, 1).CompareTo("C") != 0)
                {
                    // The '{' is put back in front of a non-C piece, except for a first piece of
                    // data that did not start with '{'. So "{B12" comes out as "{B12", but a
                    // leading "AB" stays "AB".
                    splitData = Encoding.UTF8.GetBytes((resultData == null && !data.StartsWith("{") ? "" : "{") + splitString);
                }
                else
                {
                    var remainingValue = splitString.Substring(1, splitString.Length - 1);
                    // A C piece with no digit at all, including a bare "{C", makes the whole
                    // result null; the caller's length read then throws inside its try.
                    if (!remainingValue.ToCharArray().Any(char.IsDigit))
                        return null;
                    // Holds the last digit when the digit count is odd. "12345" packs "1234" and
                    // sends "5" after "{B", giving 7B 43 0C 22 7B 42 35.
                    string oddDigit = "";

                    // "{CNNNN": set 2 bytes for '{', 'C'.  Each 2 ASCII chars is 1 byte.
                    splitData = new byte[remainingValue.Length / 2 + 2];

                    // "{CNNN": odd number of digits, the last digit is sent separately
                    if (remainingValue.Length % 2 != 0)
                    {
                        oddDigit = remainingValue.Substring(remainingValue.Length - 1, 1);
                        remainingValue = remainingValue.Substring(0, remainingValue.Length - 1);
                        // "{C" + pairs, then "{B" + last digit
                        splitData = new byte[remainingValue.Length / 2 + 2 + 3];
                    }

                    idx = 0;
                    splitData[idx++] = 0x7B;
                    splitData[idx++] = 0x43;
                    for (int i = 0; i < remainingValue.Length; i += 2)
                    {
                        // A character code times 10 minus 480 is its digit times 10, since '0' is
                        // 48. For "34": 510 - 480 + ('4' - 48) = 34.
                        byteval = remainingValue[i] * (UInt32)10 - 480;
                        byteval += (UInt32)(remainingValue[i + 1] - 48);
                        splitData[idx++] = (byte)byteval;
                    }
                    if (oddDigit.Length > 0)
                    {
                        // last digit in subset B by adding 0x7B 0x42 which is "{B"
                        splitData[idx++] = 0x7B;
                        splitData[idx++] = 0x42;
                        splitData[idx++] = (Byte)(oddDigit[0]);
                    }
                }

                // The first piece is copied alone; each later piece is appended by allocating a
                // larger array, which keeps input order.
                if (resultData == null)
                {
                    resultData = new byte[splitData.Length];
                    Buffer.BlockCopy(splitData, 0, resultData, 0, splitData.Length);
                }
                else
                {
                    byte[] targetData = new byte[resultData.Length + splitData.Length];
                    Buffer.BlockCopy(resultData, 0, targetData, 0, resultData.Length);
                    Buffer.BlockCopy(splitData, 0, targetData, resultData.Length, splitData.Length);
                    resultData = targetData;
                }
            }
            // Stays null if every piece was empty.
            return resultData;
        }

        /// <summary>
        /// Generate ESC/POS Command to print text
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public byte[] getPrintTextCmd(byte[] data, MPosFontAttribute attribute)
        {
            // Without an attribute the same data array is returned as is. With one, a new array
            // holds the getFontAttributeCommand bytes followed by data. Null data returns null in
            // both cases.
            byte[] rtn = null;
            try
            {
                if (attribute == null && data != null)
                {
                    rtn = data;
                }
                else if (attribute != null && data != null)
                {
                    byte[] attCmd = getFontAttributeCommand(attribute);

                    byte[] cmd = new byte[attCmd.Length + data.Length];
                    Buffer.BlockCopy(attCmd, 0, cmd, 0, attCmd.Length);
                    Buffer.BlockCopy(data, 0, cmd, attCmd.Length, data.Length);
                    rtn = cmd;
                }
            }
            catch (Exception)
            {
                rtn = null;
            }
            return rtn;
        }

        /// <summary>
        /// Print Farsi Text
        /// </summary>
        public byte[] getPrintFarsiTextCmd(String data, MPosFontAttribute attribute)
        {
            // Any exception in either branch, such as a null data or an int.Parse overflow inside
            // getEscapeCharCmd, is swallowed and the method returns null.
            try
            {
                byte[] encData = null;
                byte[] escCmd = null;
                byte[] cmdData = null;
                byte[] result = null;

                if (attribute == null)
                {
                    // Without an attribute, text containing ESC (27) is handled as a run of
                    // marker-led segments; text without ESC is only encoded.
                    if (data.ToCharArray().Any(x => x == 27))
                    {
                        // Split removes the ESC characters; text before the first ESC forms its
                        // own segment and is checked for a marker like the others.
                        var splitEsc = data.Split((char)(27));
                        foreach (var esc in splitEsc)
                        {
                            if (esc.Length <= 0)
                                continue;
                            // A '|' directly after ESC is dropped. ESC "|cAHi" gives restText
                            // "cAHi", which getEscapeCharCmd turns into 1B 61 01, leaving "Hi".
                            string restText = (esc.Substring(0, 1).CompareTo("|") == 0) ? esc.Substring(1, esc.Length - 1) : esc;
                            // restText is passed by ref: a recognised marker is cut off and the
                            // rest is encoded. An unrecognised marker leaves the text whole and
                            // escCmd null.
                            escCmd = getEscapeCharCmd(ref restText);
                            // An empty remainder gives a null encData. The code below accepts
                            // either part being null, so a segment that is only a marker adds only
                            // command bytes.
                            encData = getEncodedTextData(restText);

                            // Gather Result
                            if (result == null)
                            {
                                result = new byte[(escCmd == null ? 0 : escCmd.Length) + (encData == null ? 0 : encData.Length)];
                                if (escCmd != null)
                                    Buffer.BlockCopy(escCmd, 0, result, 0, escCmd.Length);
                                if (encData != null)
                                    Buffer.BlockCopy(encData, 0, result, escCmd == null ? 0 : escCmd.Length, encData.Length);
                            }
                            else
                            {
                                // Each later segment reallocates result and appends its command
                                // and then its text, keeping the per-segment order.
                                byte[] target = new byte[(result == null ? 0 : result.Length) + (escCmd == null ? 0 : escCmd.Length) + (encData == null ? 0 : encData.Length)];
                                Buffer.BlockCopy(result, 0, target, 0, result.Length);
                                if (escCmd != null)
                                    Buffer.BlockCopy(escCmd, 0, target, result.Length, escCmd.Length);
                                if (encData != null)
                                    Buffer.BlockCopy(encData, 0, target, result.Length + (escCmd == null ? 0 : escCmd.Length), encData.Length);
                                result = target;
                            }
                        }
                        // Stays null when every segment was empty, for example data made only of
                        // ESC characters.
                        return result;
                    }
                    return getEncodedTextData(data);
                }
                else
                {
                    // With an attribute no inline markers are read: output is the attribute
                    // command, then the code page command, then the text. Empty data makes encData
                    // null, so the length sum throws and null is returned.
                    encData = getEncodedTextData(data, attribute);
                    escCmd = getFontAttributeCommand(attribute);
                    cmdData = new byte[escCmd.Length + encData.Length];
                    Buffer.BlockCopy(escCmd, 0, cmdData, 0, escCmd.Length);
                    Buffer.BlockCopy(encData, 0, cmdData, escCmd.Length, encData.Length);

                    return cmdData;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Generate ESC/POS Command to change Font Attribute
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        private byte[] getFontAttributeCommand(MPosFontAttribute attribute)
        {
            if (attribute == null)
                return null;
            // Six three-byte commands patched by index: 2 holds alignment, 5 font type, 8 bold, 11
            // underline, 14 reverse and 17 character size. Options that are not set keep their 0.
            byte[] cmdData = new byte[] { 0x1B, 0x61, 0x00, 0x1B, 0x4D, 0x00, 0x1B, 0x45, 0x00, 0x1B, 0x2D, 0x00, 0x1D, 0x42, 0x00, 0x1D, 0x21, 0x00 };
            switch (attribute.Alignment)
            {
                case MPosAlignment.MPOS_ALIGNMENT_LEFT:
                    cmdData[2] = 0x00;
                    break;
                case MPosAlignment.MPOS_ALIGNMENT_CENTER:
                    cmdData[2] = 0x01;
                    break;
                case MPosAlignment.MPOS_ALIGNMENT_RIGHT:
                    cmdData[2] = 0x02;
                    break;
                // An alignment outside the three named ones zeroes the first two bytes of the
                // alignment command instead of choosing a value.
                default:
                    cmdData[0] = 0x00;
                    cmdData[1] = 0x00;
                    break;
            }
            // Font types other than A, B and C, and underline values other than 1 and 2, leave
            // their byte at 0.
            switch (attribute.FontType)
            {
                case MPosFontType.MPOS_FONT_TYPE_A: cmdData[5] = 0x00; break;
                case MPosFontType.MPOS_FONT_TYPE_B: cmdData[5] = 0x01; break;
                case MPosFontType.MPOS_FONT_TYPE_C: cmdData[5] = 0x02; break;
            }
            if (attribute.Bold)
                cmdData[8] = 0x01;
            switch (attribute.Underline)
            {
                case MPosFontUnderline.MPOS_FONT_UNDERLINE_1: cmdData[11] = 0x01; break;
                case MPosFontUnderline.MPOS_FONT_UNDERLINE_2: cmdData[11] = 0x02; break;
            }
            if (attribute.Reverse)
                cmdData[14] = 0x01;
            // The size byte is the bitwise OR of the numeric Width and Height values.
            cmdData[17] = (Byte)(Convert.ToInt32(attribute.Width) | Convert.ToInt32(attribute.Height));

            return cmdData;
        }

        /// <summary>
        /// Recognises one marker at the start of data and returns its command bytes, cutting the
        /// marker from data through ref. With no match it returns null and leaves data unchanged.
        /// Numeric markers are tried first, two-letter suffixes before one-letter ones, then fixed
        /// keywords.
        /// </summary>
        private byte[] getEscapeCharCmd(ref string data)
        {
            // check for following pattern:
            // For Font Width/Height: NN[string_ending] (where N = integer, [string_ending] = "lF","fP","fT","hC","vC","uC")
            // For Charcter Count:    N[string_ending]  (where N = integer, [string_ending] = "P","C")
            if (data.Length >= 2 && char.IsDigit(data[0]))
            {
                // data[0] is a digit, so the first digit run starts at index 0 and numStr is the
                // whole leading number: "12lF" gives "12".
                string numStr = Regex.Match(data, @"\d+").Value;
                // A two-letter suffix needs room for the number plus two characters. "1P" has
                // length 2, fails this test and is handled by the one-letter check below.
                if ((numStr.Length + 2) <= data.Length)
                {
                    string suffix = data.Substring(numStr.Length, 2);
                    switch (suffix)
                    {
                        case "lF":
                            data = data.Substring(numStr.Length + 2, data.Length - (numStr.Length + 2));
                            // Emits as many 0x0A bytes as the number says: "3lFabc" gives three
                            // and leaves "abc". A very long digit run makes int.Parse overflow,
                            // and that exception reaches the caller's catch.
                            byte[] cmdData = new byte[int.Parse(numStr)];
                            for (int i = 0; i < cmdData.Length; i++)
                                cmdData[i] = 0x0A;
                            return cmdData;
                        case "fP":
                            data = data.Substring(numStr.Length + 2, data.Length - (numStr.Length + 2));
                            return new byte[] { 0X1D, 0X56, 0X42, 0X00 };
                        case "fT":
                            data = data.Substring(numStr.Length + 2, data.Length - (numStr.Length + 2));
                            // Numbers other than 0, 1 and 2 use the Font A bytes.
                            switch (int.Parse(numStr))
                            {
                                case 0: return new byte[] { 0X08, 0X4D, 0X00, 0X41 }; // Font A
                                case 1: return new byte[] { 0X08, 0X4D, 0X00, 0X42 }; // Font B
                                case 2: return new byte[] { 0X08, 0X4D, 0X00, 0X43 }; // Font C
                                default: return new byte[] { 0X08, 0X4D, 0X00, 0X41 }; // default Font A
                            }
                        case "hC":
                            data = data.Substring(numStr.Length + 2, data.Length - (numStr.Length + 2));
                            // Any number outside 1 to 8 returns the same bytes as 1.
                            switch (int.Parse(numStr))
                            {
                                case 1: return new byte[] { 0x1D, 0x21, 0x00 }; // hight character 1
                                case 2: return new byte[] { 0x1D, 0x21, 0x10 }; // hight character 2
                                case 3: return new byte[] { 0x1D, 0x21, 0x20 }; // hight character 3
                                case 4: return new byte[] { 0x1D, 0x21, 0x30 }; // hight character 4
                                case 5: return new byte[] { 0x1D, 0x21, 0x40 }; // hight character 5
                                case 6: return new byte[] { 0x1D, 0x21, 0x50 }; // hight character 6
                                case 7: return new byte[] { 0x1D, 0x21, 0x60 }; // hight character 7
                                case 8: return new byte[] { 0x1D, 0x21, 0x70 }; // hight character 8
                                default: return new byte[] { 0x1D, 0x21, 0x00 }; // hight character 0
                            }
                        case "vC":
                            data = data.Substring(numStr.Length + 2, data.Length - (numStr.Length + 2));
                            switch (int.Parse(numStr))
                            {
                                case 1: return new byte[] { 0x1D, 0x21, 0x00 }; // wide character 1
                                case 2: return new byte[] { 0x1D, 0x21, 0x01 }; // wide character 2
                                case 3: return new byte[] { 0x1D, 0x21, 0x02 }; // wide character 3
                                case 4: return new byte[] { 0x1D, 0x21, 0x03 }; // wide character 4
                                case 5: return new byte[] { 0x1D, 0x21, 0x04 }; // wide character 5
                                case 6: return new byte[] { 0x1D, 0x21, 0x05 }; // wide character 6
                                case 7: return new byte[] { 0x1D, 0x21, 0x06 }; // wide character 7
                                case 8: return new byte[] { 0x1D, 0x21, 0x07 }; // wide character 8
                                default: return new byte[] { 0x1D, 0x21, 0x00 }; // wide character 0
                            }
                        case "uC":
                            data = data.Substring(numStr.Length + 2, data.Length - (numStr.Length + 2));
                            // Any number other than 2 returns the same bytes as 1.
                            switch (int.Parse(numStr))
                            {
                                case 1: return new byte[] { 0x1B, 0x2D, 0x01 }; // underline 1 character
                                case 2: return new byte[] { 0x1B, 0x2D, 0x02 }; // underline 2 character
                                default: return new byte[] { 0x1B, 0x2D, 0x01 }; // underline 1 character
                            }
                    }
                }
                // Reached when no two-letter suffix matched. In "2Cx" the suffix "Cx" fails above,
                // then "C" matches here and leaves "x".
                if ((numStr.Length + 1) <= data.Length)
                {
                    string suffix = data.Substring(numStr.Length, 1);
                    switch (suffix)
                    {
                        case "P":
                            data = data.Substring(numStr.Length + 1, data.Length - (numStr.Length + 1));
                            return new byte[] { 0X1D, 0X56, 0X31 };
                        case "C":
                            data = data.Substring(numStr.Length + 1, data.Length - (numStr.Length + 1));
                            // Numbers outside 1 to 4 return the same bytes as 1.
                            switch (int.Parse(numStr))
                            {
                                case 1: return new byte[] { 0x1D, 0x21, 0x00 }; // hight character 1
                                case 2: return new byte[] { 0x1D, 0x21, 0x10 }; // hight character 2
                                case 3: return new byte[] { 0x1D, 0x21, 0x01 }; // wide character 1
                                case 4: return new byte[] { 0x1D, 0x21, 0x11 }; // hight and wide character 2
                                default: return new byte[] { 0x1D, 0x21, 0x00 }; // wide character 1
                            }
                    }
                }
            }
            // Each keyword is compared on a prefix no longer than data, so short or empty data
            // just fails the test. A match needs only the prefix, so "cAt" reads as cA followed by
            // "t". A digit-led string with no matching suffix, such as "5xyz", fails every test
            // and returns null unchanged.
            if (data.Substring(0, (data.Length >= 4 ? 4 : data.Length)).CompareTo("!rvC") == 0)
            {
                data = data.Length == 4 ? "" : data.Substring(4, (data.Length - 4));

                return new byte[] { 0x1D, 0x42, 0x00 };                           // Cancel ANTI WHITE 
            }
            if (data.Substring(0, (data.Length >= 3 ? 3 : data.Length)).CompareTo("!uC") == 0)
            {
                data = data.Length == 3 ? "" : data.Substring(3, (data.Length - 3));

                return new byte[] { 0x1B, 0x2D, 0x00 };                             // Cancel Underline	
            }
            if (data.Substring(0, (data.Length >= 3 ? 3 : data.Length)).CompareTo("!bC") == 0)
            {
                data = data.Length == 3 ? "" : data.Substring(3, (data.Length - 3));

                return new byte[] { 0x1B, 0x45, 0x00 };                             // Cancel Bold
            }
            if (data.Substring(0, (data.Length >= 3 ? 3 : data.Length)).CompareTo("rvC") == 0)
            {
                data = data.Length == 3 ? "" : data.Substring(3, (data.Length - 3));

                return new byte[] { 0x1D, 0x42, 0x01 };                       // set ANTI WHITE
            }
            if (data.Substring(0, (data.Length >= 2 ? 2 : data.Length)).CompareTo("lA") == 0)
            {
                data = data.Length == 2 ? "" : data.Substring(2, (data.Length - 2));

                return new byte[] { 0x1B, 0x61, 0x00 };                         // Align Left
            }
            if (data.Substring(0, (data.Length >= 2 ? 2 : data.Length)).CompareTo("cA") == 0)
            {
                data = data.Length == 2 ? "" : data.Substring(2, (data.Length - 2));

                return new byte[] { 0x1B, 0x61, 0x01 };                         // Align Center
            }
            if (data.Substring(0, (data.Length >= 2 ? 2 : data.Length)).CompareTo("rA") == 0)
            {
                data = data.Length == 2 ? "" : data.Substring(2, (data.Length - 2));

                return new byte[] { 0x1B, 0x61, 0x02 };                         // Align Right
            }
            if (data.Substring(0, (data.Length >= 2 ? 2 : data.Length)).CompareTo("bC") == 0)
            {
                data = data.Length == 2 ? "" : data.Substring(2, (data.Length - 2));

                return new byte[] { 0x1B, 0x45, 0x01 };
            }
            // These bytes join, in order, the sequences returned above for fT 0, lA, !bC, !rvC and
            // !uC, followed by a zero size command.
            if (data.Substring(0, (data.Length >= 1 ? 1 : data.Length)).CompareTo("N") == 0)
            {
                data = data.Length == 1 ? "" : data.Substring(1, (data.Length - 1));

                return new byte[] { 0x08, 0x4D, 0x00, 0x41, 0x1B, 0x61, 0x00, 0x1B, 0x45, 0x00, 0x1D, 0x42, 0x00, 0x1B, 0x2D, 0x00, 0x1D, 0x21, 0x00 };
            }
            return null;
        }

        /// <summary>
        /// </summary>
        /// <param name="characterset"></param>
        /// <returns></returns>
        private byte[] getCharactersetCmd(int characterset)
        {
            // A value is accepted if it names a member of MPosCodePage or MPosEastAsiaCodePage, or
            // lies between 0 and 100. Anything else returns null, so no code page command is sent.
            Boolean exists = Enum.GetValues(typeof(MPosCodePage)).Cast<int>().Any(x => x == characterset);
            exists |= Enum.GetValues(typeof(MPosEastAsiaCodePage)).Cast<int>().Any(x => x == characterset);
            if (characterset >= 0 && characterset <= 100) exists = true;
            if (!exists) return null;

            byte[] code = new byte[] { 0x1B, 0x74, 0x00 };
            // Listed code pages map to their table numbers. An accepted value that matches no case
            // is sent as the byte itself, so 42 would become 0x2A.
            switch ((MPosCodePage)characterset)
            {
                case MPosCodePage.MPOS_CODEPAGE_CP437: code[2] = 0x00; break;
                case MPosCodePage.MPOS_CODEPAGE_KATAKANA: code[2] = 0x01; break;
                case MPosCodePage.MPOS_CODEPAGE_CP850: code[2] = 0x02; break;
                case MPosCodePage.MPOS_CODEPAGE_CP860: code[2] = 0x03; break;
                case MPosCodePage.MPOS_CODEPAGE_CP863: code[2] = 0x04; break;
                case MPosCodePage.MPOS_CODEPAGE_CP865: code[2] = 0x05; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1252: code[2] = 0x10; break;
                case MPosCodePage.MPOS_CODEPAGE_CP866: code[2] = 0x11; break;
                case MPosCodePage.MPOS_CODEPAGE_CP852: code[2] = 0x12; break;
                case MPosCodePage.MPOS_CODEPAGE_CP858: code[2] = 0x13; break;
                case MPosCodePage.MPOS_CODEPAGE_CP862: code[2] = 0x15; break;
                case MPosCodePage.MPOS_CODEPAGE_CP864: code[2] = 0x16; break;
                case MPosCodePage.MPOS_CODEPAGE_THAI42: code[2] = 0x17; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1253: code[2] = 0x18; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1254: code[2] = 0x19; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1257: code[2] = 0x1A; break;
                case MPosCodePage.MPOS_CODEPAGE_FARSI: code[2] = 0x1B; break;
                // Both Farsi code pages select the same table number.
                case MPosCodePage.MPOS_CODEPAGE_FARSI_II: code[2] = 0x1B; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1251: code[2] = 0x1C; break;
                case MPosCodePage.MPOS_CODEPAGE_CP737: code[2] = 0x1D; break;
                case MPosCodePage.MPOS_CODEPAGE_CP775: code[2] = 0x1E; break;
                case MPosCodePage.MPOS_CODEPAGE_THAI14: code[2] = 0x1F; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1255: code[2] = 0x21; break;
                case MPosCodePage.MPOS_CODEPAGE_THAI11: code[2] = 0x22; break;
                case MPosCodePage.MPOS_CODEPAGE_THAI18: code[2] = 0x23; break;
                case MPosCodePage.MPOS_CODEPAGE_CP855: code[2] = 0x24; break;
                case MPosCodePage.MPOS_CODEPAGE_CP857: code[2] = 0x25; break;
                case MPosCodePage.MPOS_CODEPAGE_CP928: code[2] = 0x26; break;
                case MPosCodePage.MPOS_CODEPAGE_THAI16: code[2] = 0x27; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1256: code[2] = 0x28; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1258: code[2] = 0x29; break;
                case MPosCodePage.MPOS_CODEPAGE_WPC1250: code[2] = 0x2F; break;
                case MPosCodePage.MPOS_CODEPAGE_LATIN9: code[2] = 0x30; break;
                case MPosCodePage.MPOS_CODEPAGE_TCVN: code[2] = 0x31; break;
                case MPosCodePage.MPOS_CODEPAGE_TCVN_CAPTIAL: code[2] = 0x32; break;
                case MPosCodePage.MPOS_CODEPAGE_VISCII: code[2] = 0x33; break;
                default: code[2] = (byte)characterset; break;
            }
            // This switch runs after the first and takes precedence. SHIFTJIS forces 0x01, and the
            // other three listed pages return null, so no command is put in front of the text.
            switch ((MPosEastAsiaCodePage)characterset)
            {
                case MPosEastAsiaCodePage.MPOS_CODEPAGE_SHIFTJIS: code[2] = 0x01; break;
                case MPosEastAsiaCodePage.MPOS_CODEPAGE_GB2312:
                case MPosEastAsiaCodePage.MPOS_CODEPAGE_KSC5601:
                case MPosEastAsiaCodePage.MPOS_CODEPAGE_BIG5: code = null; break;
                default: break;
            }

            return code;
        }

        /// <summary>
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        private byte[] getEncodedTextData(String data, MPosFontAttribute attribute = null)
        {
            byte[] encData = null;
            // Empty text returns null, which the callers treat as having no text bytes; a null
            // string throws here.
            if (data.Length <= 0)
                return null;

            byte[] charSetCmd = null;
            if (attribute == null)
            {
                // Without an attribute, code page value 27 is always requested and the text is
                // encoded as UTF-8.
                charSetCmd = getCharactersetCmd(27);
                encData = Encoding.UTF8.GetBytes(data);

                if (charSetCmd != null)
                {
                    byte[] resultData = new byte[charSetCmd.Length + encData.Length];
                    Buffer.BlockCopy(charSetCmd, 0, resultData, 0, charSetCmd.Length);
                    Buffer.BlockCopy(encData, 0, resultData, charSetCmd.Length, encData.Length);
                    return resultData;
                }
                return encData;
            }

            // The attribute's CodePage picks both the command and the encoder: the Farsi and
            // Vietnamese pages go through MPosCharacterEncoder, and all others use UTF-8.
            charSetCmd = getCharactersetCmd(attribute.CodePage);

            switch ((MPosCodePage)attribute.CodePage)
            {
                case MPosCodePage.MPOS_CODEPAGE_FARSI:
                case MPosCodePage.MPOS_CODEPAGE_FARSI_II:
                    encData = MPosCharacterEncoder.getFarsiEncodingData(data, (MPosCodePage)attribute.CodePage);
                    break;
                case MPosCodePage.MPOS_CODEPAGE_TCVN:
                case MPosCodePage.MPOS_CODEPAGE_TCVN_CAPTIAL:
                case MPosCodePage.MPOS_CODEPAGE_VISCII:
                    encData = MPosCharacterEncoder.getVietnamEncodingData(data, (MPosCodePage)attribute.CodePage);
                    break;
                default:
                    encData = Encoding.UTF8.GetBytes(data);
                    break;
            }

            // When getCharactersetCmd returns a command it comes before the text bytes; otherwise
            // the text alone is returned.
            if (charSetCmd != null)
            {
                byte[] resultData = new byte[charSetCmd.Length + encData.Length];
                Buffer.BlockCopy(charSetCmd, 0, resultData, 0, charSetCmd.Length);
                Buffer.BlockCopy(encData, 0, resultData, charSetCmd.Length, encData.Length);
                return resultData;
            }
            return encData;
        }
    }
}
