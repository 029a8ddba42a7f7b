/*
 * Unit tests that need no device: they compare the ESC/POS bytes built for text, one-dimensional
 * barcodes and the security code with fixed expected arrays, check the Vietnamese and Farsi
 * encoders byte for byte, and check how a connection's address is picked. The debug log test is
 * the only one that uses the file system; it works in a fresh temp folder and sleeps just over a
 * second.
 */
using Plugin.TalroVik.Abstractions;
using Xunit;

namespace Plugin.TalroVik.Tests
{
    public class AbstractionsTests
    {
        [Fact]
        public void TextCommandPutsFontAttributesBeforeTheText()
        {
            // A full attribute gives six three-byte commands in this order, then the text: ESC a
            // (alignment), ESC M (font), ESC E (bold), ESC - (underline), GS B (reverse) and GS !
            // (size). In GS ! the width value goes in the high nibble and the height in the low
            // one, so width 1 and height 2 give 0x12.
            var attribute = new MPosFontAttribute
            {
                Alignment = MPosAlignment.MPOS_ALIGNMENT_CENTER,
                FontType = MPosFontType.MPOS_FONT_TYPE_B,
                Bold = true,
                Underline = MPosFontUnderline.MPOS_FONT_UNDERLINE_2,
                Reverse = true,
                Width = MPosFontSizeWidth.MPOS_FONT_SIZE_WIDTH_1,
                Height = MPosFontSizeHeight.MPOS_FONT_SIZE_HEIGHT_2,
            };
            byte[] text = { 0x41, 0x42 };

            Assert.Equal(new byte[] { 0x1B, 0x61, 0x01, 0x1B, 0x4D, 0x01, 0x1B, 0x45, 0x01, 0x1B, 0x2D, 0x02, 0x1D, 0x42, 0x01, 0x1D, 0x21, 0x12, 0x41, 0x42 },
                MPosEscPosCmdBuilder.getPrintTextCmd(text, attribute));
            Assert.Equal(text, MPosEscPosCmdBuilder.getPrintTextCmd(text, null));
            // no alignment asked: the alignment command is left out (zeroed)
            Assert.Equal(new byte[] { 0x00, 0x00, 0x00 }, MPosEscPosCmdBuilder.getPrintTextCmd(text, new MPosFontAttribute()).Take(3));
        }

        [Theory]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_UPCA, 65)]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_UPCE, 66)]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_JAN13, 67)]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_JAN8, 68)]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_CODE39, 69)]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_ITF, 70)]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_CODABAR, 71)]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_CODE93, 72)]
        [InlineData(MPos1dCodeType.MPOS_BARCODE_CODE128, 73)]
        public void BarcodeCommandSelectsTheSymbology(MPos1dCodeType symbology, byte m)
        {
            // The expected bytes are alignment, GS w with width 9 held at 6, GS h with 300 held at
            // 255 (0xFF, not the low byte 44), GS H 2 for text below, GS f 0, then GS k m. The
            // spaces around the data are trimmed, so the length byte is 4.
            var cmd = MPosEscPosCmdBuilder.getPrint1DBarcodeCmd(" 0123 ", (int)symbology, 9, 300, (int)MPosAlignment.MPOS_ALIGNMENT_RIGHT, (int)MPosBarcodeTextPosition.BELOW);

            Assert.Equal(new byte[] { 0x1B, 0x61, 0x02, 0x1D, 0x77, 0x06, 0x1D, 0x68, 0xFF, 0x1D, 0x48, 0x02, 0x1D, 0x66, 0x00, 0x1D, 0x6B, m, 0x04, 0x30, 0x31, 0x32, 0x33 }, cmd);
        }

        [Fact]
        public void BarcodeCommandRefusesUnknownSymbologyAndPacksCode128SubsetC()
        {
            // A symbology value outside the known types gives null rather than a command.
            Assert.Null(MPosEscPosCmdBuilder.getPrint1DBarcodeCmd("123", 105, 2, 50, 0, 0));

            // Skip(18) drops the six setup commands before GS k m, leaving the length byte first.
            // Subset C packs each digit pair into one byte (12 to 0x0C, 34 to 0x22), and the odd 5
            // left over is sent as {B5, so {C12345 gives 2+2+2+1 = 7 bytes.
            var cmd = MPosEscPosCmdBuilder.getPrint1DBarcodeCmd("{C12345", (int)MPos1dCodeType.MPOS_BARCODE_CODE128, 2, 50, 0, 0);
            Assert.Equal(new byte[] { 0x07, 0x7B, 0x43, 0x0C, 0x22, 0x7B, 0x42, 0x35 }, cmd.Skip(18));
            // parts in other subsets stay, each in order
            cmd = MPosEscPosCmdBuilder.getPrint1DBarcodeCmd("{BNo{C1234", (int)MPos1dCodeType.MPOS_BARCODE_CODE128, 2, 50, 0, 0);
            Assert.Equal(new byte[] { 0x08, 0x7B, 0x42, 0x4E, 0x6F, 0x7B, 0x43, 0x0C, 0x22 }, cmd.Skip(18));
            // text before the first brace is sent as it is
            cmd = MPosEscPosCmdBuilder.getPrint1DBarcodeCmd("No{C1234", (int)MPos1dCodeType.MPOS_BARCODE_CODE128, 7, 50, 0, 0);
            Assert.Equal(new byte[] { 0x06, 0x4E, 0x6F, 0x7B, 0x43, 0x0C, 0x22 }, cmd.Skip(18));
            // module width 7 is held at 6, as 9 is
            Assert.Equal(6, cmd[5]);
        }

        [Fact]
        public void SecurityCodeStartsWithLevelAndDivisorAndChanges()
        {
            // Only the frame of the code is pinned: two fixed byte pairs, a bounded byte 2 that
            // byte 5 divides evenly, and arrays that differ between two calls in a row.
            var first = MPosEscPosCmdBuilder.getSecurityCode();
            var second = MPosEscPosCmdBuilder.getSecurityCode();

            Assert.Equal(new byte[] { 0x1B, 0x1D }, first.Take(2));
            Assert.Equal(new byte[] { 0x1C, 0x7A }, first.Skip(3).Take(2));
            Assert.InRange(first[2], 81, 98);
            Assert.Equal(0, first[2] % first[5]);
            Assert.NotEqual(first, second);
        }

        [Fact]
        public void VietnameseTextInTheThreeCodePages()
        {
            // In plain TCVN the capital Ệ has no code and becomes ? (0x3F), while the capital
            // variant of the code page gives it 0xD6, the byte lowercase ệ gets in plain TCVN.
            // VISCII has separate codes for ệ and Ệ.
            Assert.Equal(new byte[] { 0x56, 0x69, 0xD6, 0x74, 0x20, 0xAE }, MPosCharacterEncoder.getVietnamEncodingData("Việt đ", MPosCodePage.MPOS_CODEPAGE_TCVN));
            Assert.Equal(new byte[] { 0x56, 0x49, 0x3F, 0x54 }, MPosCharacterEncoder.getVietnamEncodingData("VIỆT", MPosCodePage.MPOS_CODEPAGE_TCVN));
            Assert.Equal(new byte[] { 0x56, 0x49, 0xD6, 0x54 }, MPosCharacterEncoder.getVietnamEncodingData("VIỆT", MPosCodePage.MPOS_CODEPAGE_TCVN_CAPTIAL));
            Assert.Equal(new byte[] { 0x56, 0x69, 0xAE, 0x74, 0x8E, 0xF0 }, MPosCharacterEncoder.getVietnamEncodingData("Việt" + "Ệđ", MPosCodePage.MPOS_CODEPAGE_VISCII));
            // decomposed input is composed first
            Assert.Equal(new byte[] { 0xD6 }, MPosCharacterEncoder.getVietnamEncodingData("e\u0323\u0302", MPosCodePage.MPOS_CODEPAGE_TCVN));
        }

        [Fact]
        public void VietnameseCodePageAttributeSelectsTheCodePageAndEncoder()
        {
            var attribute = new MPosFontAttribute { CodePage = (int)MPosCodePage.MPOS_CODEPAGE_VISCII };

            // After the 18 bytes of font commands comes ESC t 0x33, which selects the code page
            // taken from the attribute, then ệ as 0xAE, the byte the VISCII encoder gives above.
            var cmd = new MPosEscPosCmdBuilderHelper().getPrintFarsiTextCmd("ệ", attribute);

            Assert.Equal(new byte[] { 0x1B, 0x74, 0x33, 0xAE }, cmd.Skip(18));
        }

        [Fact]
        public void FarsiLettersTakeTheirFormsInPrintOrder()
        {
            // mim initial, hah medial, mim medial, dal final; printed right to left
            Assert.Equal(new byte[] { 0xA2, 0xF5, 0x9F, 0xF5 }, MPosCharacterEncoder.getFarsiEncodingData("محمد"));
            // ain initial, lam medial, yeh final; the Latin words keep their order
            Assert.Equal(new byte[] { (byte)'A', (byte)'B', (byte)' ', (byte)'C', (byte)'D', (byte)' ', 0xFC, 0xF3, 0xE4 }, MPosCharacterEncoder.getFarsiEncodingData("علی AB CD"));
            // lam alef ligature, Persian digits
            Assert.Equal(new byte[] { 0x81, 0x82, (byte)' ', 0xF2 }, MPosCharacterEncoder.getFarsiEncodingData("لا ۱۲"));
            // line breaks stay where they are; each line is in print order
            Assert.Equal(new byte[] { 0xF4, 0xF2, 0xA8, 0x0D, 0x0A, 0xA2, 0xF5, 0x9F, 0xF5 }, MPosCharacterEncoder.getFarsiEncodingData("سلام\r\nمحمد"));
        }

        [Fact]
        public void DebugLogIsCreatedOldLogsRemovedAndCommasTurnedToDots()
        {
            // The logs subfolder gets one log_*.txt and one file of another name, both dated four
            // days back, so the asserts show that cleanup removes only old log files.
            string folder = Path.Combine(Path.GetTempPath(), "mposlog_" + Guid.NewGuid().ToString("N"));
            string logs = Path.Combine(folder, "logs");
            Directory.CreateDirectory(logs);
            string oldLog = Path.Combine(logs, "log_old.txt");
            string oldOther = Path.Combine(logs, "keep.dat");
            File.WriteAllText(oldLog, "");
            File.WriteAllText(oldOther, "");
            File.SetCreationTime(oldLog, DateTime.Now.AddDays(-4));
            File.SetCreationTime(oldOther, DateTime.Now.AddDays(-4));

            MPosDebug.CreateLogFile(folder);
            MPosDebug.WriteLine("a,b", "id1");

            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(oldOther));
            var created = Directory.GetFiles(logs, "log_*.txt").Single();
            // The logger still holds the file open, so it is read with FileShare.ReadWrite; the
            // line ends with the id in parentheses, a comma and a tab, then the message with its
            // comma turned into a dot.
            using (var reader = new StreamReader(new FileStream(created, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.EndsWith("(id1),\ta.b", reader.ReadToEnd().TrimEnd());
            }

            // a new log a second later lets go of the one before
            Thread.Sleep(1100);
            MPosDebug.CreateLogFile(folder);
            // FileShare.None opens only when no other handle is open, so this proves the logger
            // closed the first file when it created the second.
            using var first = new FileStream(created, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            Assert.Equal(2, Directory.GetFiles(logs, "log_*.txt").Length);
        }

        [Theory]
        [InlineData(MPosInterfaceType.MPOS_INTERFACE_BLUETOOTH, "AA:BB:CC:DD:EE:FF")]
        [InlineData(MPosInterfaceType.MPOS_INTERFACE_BLE, "AA:BB:CC:DD:EE:FF")]
        [InlineData(MPosInterfaceType.MPOS_INTERFACE_USB, "usb0")]
        [InlineData(MPosInterfaceType.TYPE_ETHERNET, "10.0.0.5:9100")]
        public void ConnectionAddressFollowsTheInterface(MPosInterfaceType type, string address)
        {
            // Every address field is filled, so the result shows which one the interface type
            // picks: the MAC for both Bluetooth kinds, the USB name for USB, and IP and port
            // joined by a colon for Ethernet.
            var info = new MposConnectionInformation { IntefaceType = type, MacAddress = "AA:BB:CC:DD:EE:FF", USBName = "usb0", IpAddress = "10.0.0.5", PortNumber = "9100" };

            Assert.Equal(address, info.Address);
        }
    }
}
