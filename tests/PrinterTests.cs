using DeviceStandIn;
using Plugin.TalroVik.Abstractions;
using Plugin.TalroVik.PlatformImplementations;
using Xunit;

namespace Plugin.TalroVik.Tests
{
    public class PrinterTests
    {
        private static async Task<MPosControllerPrinter> open(Devices peer, MPosCommandMode mode = MPosCommandMode.STAR_IMPACT, int deviceId = 10)
        {
            var printer = (MPosControllerPrinter)MPosControllerUtil.CreateController((int)MPosDeviceType.TYPE_PRINTER, deviceId);
            Assert.Equal(0, printer.selectInterface((int)MPosInterfaceType.TYPE_ETHERNET, peer.Address()));
            Assert.Equal(0, printer.selectCommandMode((int)mode));
            Assert.Equal(MPosResult.MPOS_SUCCESS, await printer.openService(deviceId, 3));
            peer.ClearReceived();
            return printer;
        }

        private static async Task<byte[]> sent(Devices peer, int length, bool bgate = false)
        {
            await Peer.Until(() => peer.To(10, bgate).Length >= length);
            return peer.To(10, bgate);
        }

        [Theory]
        [InlineData(MPosCommandMode.STAR_IMPACT)]
        [InlineData(MPosCommandMode.BGATEWAY)]
        public async Task OpensPrintsAndCloses(MPosCommandMode mode)
        {
            bool bgate = mode == MPosCommandMode.BGATEWAY;
            using var peer = Peer.Start(bgate);
            var printer = await open(peer, mode);

            Assert.True(printer.isOpen());
            Assert.Equal(MPosResult.MPOS_ALREADY_OPEN, await printer.openService(3));
            Assert.Equal(0, await printer.printText("Hi\n", null));
            Assert.Equal(new byte[] { 0x1B, 0x74, 0x10, 0x48, 0x69, 0x0A }, await sent(peer, 6, bgate));

            Assert.Equal(0, await printer.closeService());
            Assert.False(printer.isOpen());
        }

        [Fact]
        public async Task GatewayModeWithoutIdTakesTheLowestPrinterId()
        {
            using var peer = Peer.Start(true, "SRP-350III", 40, 12, 15, 110);
            var printer = (MPosDevicePrinterImplementation)MPosControllerUtil.CreateController((int)MPosDeviceType.TYPE_PRINTER, 0);
            printer.selectInterface((int)MPosInterfaceType.TYPE_ETHERNET, peer.Address());
            printer.selectCommandMode((int)MPosCommandMode.MPOS_STP103_MODE);

            Assert.Equal(0, await printer.openService(0, 3));
            Assert.Equal(12, printer.DeviceID);
            await printer.closeService();
        }

        [Fact]
        public async Task FailedGatewayOpenLeavesTheOpenPrinterWorkingAfterAReconnect()
        {
            using var peer = Peer.Start(true);
            var printer = await open(peer, MPosCommandMode.BGATEWAY);
            var absent = (MPosControllerPrinter)MPosControllerUtil.CreateController((int)MPosDeviceType.TYPE_PRINTER, 12);
            absent.selectInterface((int)MPosInterfaceType.TYPE_ETHERNET, peer.Address());
            absent.selectCommandMode((int)MPosCommandMode.BGATEWAY);
            Assert.Equal(MPosResult.MPOS_FAIL_OPEN, await absent.openService(12, 3));

            peer.CloseConnections();
            peer.ClearReceived();
            // the connection comes back, and the open printer sends its read mode again (not the absent one's, which may arrive late)
            byte[] readMode = { (byte)'B', (byte)'X', (byte)'L', 0x00, 0x00, 0x05, 0x08, 0x7E, 0x52, 10, 0x01 };
            await Peer.Until(() => MPosByteArrayHelper.searchBytePattern(readMode, peer.Received).Count > 0, 10000);
            Assert.Equal(0, await printer.printText("A", null));
            Assert.EndsWith("A", System.Text.Encoding.ASCII.GetString(await sent(peer, 1, true)));
            await printer.closeService();
        }

        [Fact]
        public async Task OpenFailsWhereNothingListensAndClosedPrinterAnswersNotOpen()
        {
            var printer = (MPosControllerPrinter)MPosControllerUtil.CreateController((int)MPosDeviceType.TYPE_PRINTER, 10);
            printer.selectInterface((int)MPosInterfaceType.TYPE_ETHERNET, Peer.DeadAddress());

            Assert.Equal(MPosResult.MPOS_FAIL_OPEN, await printer.openService(10, 1));
            // a device whose model is of no supported family is not taken as open
            using var peer = Peer.Start(false, "XP-58");
            printer.selectInterface((int)MPosInterfaceType.TYPE_ETHERNET, peer.Address());
            Assert.Equal(MPosResult.MPOS_FAIL_OPEN, await printer.openService(10, 3));
            var results = new[]
            {
                await printer.printText("x", null), await printer.printText(new byte[] { 1 }, null),
                await printer.print1DBarcode("1", 101, 2, 50, 0, 0), await printer.printQRCode("x", 2, 0, 4, 0),
                await printer.printPDF417("x", 10, 0, 0, 0, 2, 3, 0), await printer.printDataMatrix("x", 0, 2),
                await printer.printLine(0, 0, 1, 1, 1), await printer.printBox(0, 0, 1, 1, 1),
                await printer.cutPaper(true, true), await printer.openDrawer(0, 25, 250), await printer.directIO(new byte[] { 1 }),
                await printer.setCharacterset(437), await printer.setInternationalCharacterset(0), await printer.setPagemode(1),
                await printer.setTransaction(1), await printer.asbEnable(true),
            };
            Assert.All(results, x => Assert.Equal(MPosResult.MPOS_FAIL_NO_OPEN, x));
        }

        [Theory]
        [InlineData((int)MPosCodePage.MPOS_PAGE_WPC1252, "é", new byte[] { 0x1B, 0x74, 0x10, 0xE9 })]
        [InlineData((int)MPosCodePage.MPOS_CP_THAI, "ก", new byte[] { 0x1B, 0x74, 0x33, 0xA1 })]
        [InlineData((int)MPosCodePage.MPOS_CP_GREEK, "α", new byte[] { 0x1B, 0x74, 0x26, 0xE1 })]
        [InlineData((int)MPosCodePage.MPOS_CP_VIETNAM_TCVN3, "ệ", new byte[] { 0x1B, 0x74, 0x31, 0xD6 })]
        [InlineData((int)MPosCodePage.MPOS_CODEPAGE_FARSI, "سلام\n", new byte[] { 0x1B, 0x74, 0x1B, 0xF4, 0xF2, 0xA8, 0x0A })]
        public async Task PrintsTextInTheAttributeCodePage(int codePage, string text, byte[] expected)
        {
            using var peer = Peer.Start();
            var printer = await open(peer);
            var attribute = new MPosFontAttribute { CodePage = codePage, Alignment = MPosAlignment.MPOS_AL_RIGHT, Bold = true };

            Assert.Equal(0, await printer.printText(text, attribute));

            var payload = await sent(peer, 18 + expected.Length);
            Assert.Equal(new byte[] { 0x1B, 0x61, 0x02, 0x1B, 0x4D, 0x00, 0x1B, 0x45, 0x01 }, payload.Take(9));
            Assert.Equal(expected, payload.Skip(18));
            await printer.closeService();
        }

        [Fact]
        public async Task PrintsEscapeSequencesAndBytes()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);

            Assert.Equal(0, await printer.printText("\u001b|cA\u001b|2hCA\u001b|3lF", null));
            Assert.Equal(0, await printer.printText(new byte[] { 0x41, 0x42 }, null));

            Assert.Equal(new byte[] { 0x1B, 0x61, 0x01, 0x1D, 0x21, 0x10, 0x1B, 0x74, 0x10, 0x41, 0x0A, 0x0A, 0x0A, 0x41, 0x42 }, await sent(peer, 15));
            await printer.closeService();
        }

        [Fact]
        public async Task PrintsBarcodesAndRefusesUnknownSymbologies()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);

            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_PARAMETER, await printer.printQRCode("x", 3, 0, 4, 0));
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_PARAMETER, await printer.printPDF417("x", 3, 0, 0, 0, 2, 3, 0));
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_PARAMETER, await printer.print1DBarcode("1", 105, 2, 50, 0, 0));
            Assert.Equal(0, await printer.print1DBarcode("12", (int)MPos1dCodeType.MPOS_BARCODE_CODE39, 2, 50, 0, 2));
            Assert.Equal(0, await printer.printQRCode("AB", (int)MPos2dCodeType.Model1, 1, 4, (int)MPosQRCodeECCLevel.H));
            Assert.Equal(0, await printer.printPDF417("AB", (int)MPos2dCodeType.PDF417_Truncated, 2, 5, 10, 2, 3, (int)MPosPDF417ECCLevel.PDF417_ECC_2));
            Assert.Equal(0, await printer.printDataMatrix("AB", 0, 9));

            var barcode = MPosEscPosCmdBuilder.getPrint1DBarcodeCmd("12", (int)MPos1dCodeType.MPOS_BARCODE_CODE39, 2, 50, 0, 2);
            byte[] qr = { 0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x31, 0x00, 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x04, 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x33, 0x1B, 0x61, 0x01,
                0x1D, 0x28, 0x6B, 0x05, 0x00, 0x31, 0x50, 0x30, 0x41, 0x42, 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 };
            var payload = await sent(peer, barcode.Length + qr.Length + 70 + 29);
            Assert.Equal(barcode.Concat(qr), payload.Take(barcode.Length + qr.Length));
            // PDF417: truncated, columns 5, rows 10, module 2 x 3, ECC 2, right; then the data matrix (SRP model: 0x3D), module at most 3
            var rest = payload.Skip(barcode.Length + qr.Length).ToArray();
            Assert.Equal(new byte[] { 0x05, 0x0A, 0x02, 0x03, 0x32, 0x01, 0x02 }, new[] { rest[7], rest[15], rest[23], rest[31], rest[40], rest[48], rest[51] });
            Assert.Equal(new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x3D, 0x43, 0x03, 0x1B, 0x61, 0x00 }, rest.Skip(70).Take(11));
            await printer.closeService();
        }
    
        [Fact]
        public async Task PageModeHoldsThePageUntilItEnds()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);

            Assert.Equal(MPosResult.MPOS_FAIL, await printer.printLine(0, 0, 10, 10, 1));
            Assert.Equal(0, await printer.setPagemode((int)MPosPageMode.MPOS_PAGE_MODE_IN));
            Assert.Equal(0, printer.setPagemodePrintArea(0, 0, 300, 256));
            Assert.Equal(0, printer.setPagemodeDirection((int)MPosPageModeDirection.MPOS_PMD_ROTATE_90));
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_PARAMETER, printer.setPagemodeDirection(7));
            Assert.Equal(0, printer.setPagemodePosition(10, 20));
            Assert.Equal(0, await printer.printLine(1, 2, 300, 4, 20));
            Assert.Equal(0, await printer.printBox(0, 0, 5, 6, 1));
            await Task.Delay(200);
            Assert.Empty(peer.To(10));

            Assert.Equal(0, await printer.setPagemode((int)MPosPageMode.MPOS_PAGE_MODE_OUT));

            byte[] page = { 0x1B, 0x4C, 0x1B, 0x57, 0x00, 0x00, 0x00, 0x00, 0x2C, 0x01, 0x00, 0x01, 0x1B, 0x54, 0x01, 0x1B, 0x24, 0x0A, 0x00, 0x1D, 0x24, 0x28, 0x00,
                0x1C, 0x44, 0x4C, 0x49, 0x4E, 0x45, 0x01, 0x00, 0x02, 0x00, 0x2C, 0x01, 0x04, 0x00, 0x10,
                0x1C, 0x44, 0x42, 0x4F, 0x58, 0x00, 0x00, 0x00, 0x00, 0x05, 0x00, 0x06, 0x00, 0x01, 0x0C };
            Assert.Equal(page, await sent(peer, page.Length));
            Assert.Single(Peer.DirectFrames(peer.Received));
            await printer.closeService();
        }

        [Fact]
        public async Task TransactionSendsHeldOutputWhenItEnds()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);

            Assert.Equal(0, await printer.setTransaction((int)MPosTransactionMode.MPOS_TRANSACTION_IN));
            Assert.Equal(0, await printer.printText(new byte[] { 0x41 }, null));
            Assert.Equal(0, await printer.cutPaper(false, false));
            await Task.Delay(200);
            Assert.Empty(peer.To(10));

            Assert.Equal(0, await printer.setTransaction((int)MPosTransactionMode.MPOS_TRANSACTION_OUT));
            Assert.Equal(new byte[] { 0x41, 0x1D, 0x56, 0x00, 0x00 }, await sent(peer, 5));
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_PARAMETER, await printer.setTransaction(5));
            await printer.closeService();
        }

        [Fact]
        public async Task CutsPaperAndOpensTheDrawer()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);

            Assert.Equal(0, await printer.cutPaper(true, true));
            Assert.Equal(0, await printer.cutPaper(true, false));
            Assert.Equal(0, await printer.cutPaper(false, true));
            Assert.Equal(0, await printer.cutPaper(false, false));
            Assert.Equal(0, await printer.openDrawer(0, 25, 250));

            Assert.Equal(new byte[] { 0x1D, 0x56, 0x42, 0x00, 0x1D, 0x56, 0x41, 0x00, 0x1D, 0x56, 0x01, 0x00, 0x1D, 0x56, 0x00, 0x00, 0x1B, 0x70, 0x00, 0x19, 0xFA }, await sent(peer, 21));
            await printer.closeService();
        }

        [Fact]
        public async Task StatusChangesReachTheStatusEvent()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);
            var statuses = new List<uint>();
            printer.statusUpdateEvent += statuses.Add;

            Assert.Equal(0, await printer.asbEnable(true));
            Assert.Equal(new byte[] { 0x1D, 0x61, 0x0F }, await sent(peer, 3));
            peer.SetStatus(new byte[] { 0x10, 0x00, 0x03, 0x00 });
            await Peer.Until(() => statuses.Contains((uint)MPosPrinterStatus.MPOS_STATUS_PAPER_PRESENT_NEAR_END));
            peer.SetStatus(new byte[] { 0x10, 0x00, 0x0C, 0x00 });
            await Peer.Until(() => statuses.Contains((uint)MPosPrinterStatus.MPOS_STATUS_PAPER_EMPTY));
            peer.SetStatus(new byte[] { 0x30, 0x20, 0x00, 0x00 });
            uint coverOverheat = (uint)(MPosPrinterStatus.MPOS_STATUS_COVER_CLOSE | MPosPrinterStatus.MPOS_STATUS_OVERHEAT);
            await Peer.Until(() => statuses.Contains(coverOverheat));
            int seen = statuses.Count;
            Assert.Equal(coverOverheat, await printer.checkPrinterStatus());
            Assert.Equal(seen + 1, statuses.Count);

            peer.CloseConnections();
            await Peer.Until(() => statuses.Last() == (uint)MPosPrinterStatus.MPOS_STATUS_OFFLINE);
            await printer.closeService();
        }

        [Fact]
        public async Task BatteryStatusComesFromTheDevice()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);

            peer.BatteryLevel = 0x32;

            Assert.Equal((uint)MPosPrinterStatus.MPOS_STATUS_BATT_MIDDLE, await printer.checkBattStatus());
            Assert.Equal(new byte[] { 0x1D, 0x49, 0x62, 0x1D, 0x49, 0x42 }, peer.To(10));
            // earlier bytes push the reply's marker to the end of what is read: no answer, not a crash
            peer.SendData(10, System.Text.Encoding.ASCII.GetBytes("AAAAAAAAA"));
            await Task.Delay(300);
            Assert.Equal((uint)MPosResult.MPOS_OK, await printer.checkBattStatus());
            await printer.closeService();
        }

        [Fact]
        public async Task ReadsModelFirmwareAndCodePageNames()
        {
            using var peer = Peer.Start(false, "SRP-Q302");
            var printer = await open(peer);
            string model = null, firmware = null, codePage = null;

            Assert.Equal(0, await printer.getModelName(x => model = x));
            Assert.Equal(0, await printer.getFirmwareVersion(x => firmware = x));
            Assert.Equal(0, await printer.getCodePageName(x => codePage = x));

            Assert.Equal(("SRP-Q302", "V02.01", "PC437"), (model, firmware, codePage));
            await printer.closeService();
        }

        [Fact]
        public async Task CharacterSetsAreSentAndUnknownValuesRefused()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);

            Assert.Equal(0, await printer.setCharacterset((int)MPosCodePage.MPOS_PAGE_PC866));
            Assert.Equal(0, await printer.setCharacterset((int)MPosEastAsiaCodePage.MPOS_CODEPAGE_SHIFTJIS));
            Assert.Equal(0, await printer.setInternationalCharacterset((int)MPosICS.Germany));
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_PARAMETER, await printer.setCharacterset(5000));
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_PARAMETER, await printer.setInternationalCharacterset(50));
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_TEXT_ENCODING, printer.setTextEncoding(5000));
            Assert.Equal(0, printer.setTextEncoding((int)MPosUnicodeCodePage.MPOS_CODEPAGE_UTF8));
            Assert.Equal(0, await printer.printText("é", null));

            Assert.Equal(new byte[] { 0x1B, 0x74, 0x11, 0x1B, 0x74, 0x01, 0x1B, 0x52, 0x02, 0xC3, 0xA9 }, await sent(peer, 11));
            await printer.closeService();
        }

        [Fact]
        public async Task DirectIOSendsBytesUnchanged()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);

            Assert.Equal(0, await printer.directIO(new byte[] { 0x10, 0x14, 0x01, 0x00, 0x05 }));

            Assert.Equal(new byte[] { 0x10, 0x14, 0x01, 0x00, 0x05 }, await sent(peer, 5));
            await printer.closeService();
        }

        [Fact]
        public async Task PdfStaysBehindTheLicence()
        {
            using var peer = Peer.Start();
            var printer = await open(peer);
            string pdf = Path.GetTempFileName();

            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_DEVICE, await printer.setPDFLicenseKey("ANY-KEY"));
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_DEVICE, await printer.printPdfFile(pdf, 1, 1, 500, 1, 50, 1, 1));

            await Task.Delay(200);
            Assert.Empty(peer.To(10));
            await printer.closeService();
        }
}
}
