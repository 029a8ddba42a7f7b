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
        public async Task OpenFailsWhereNothingListensAndClosedPrinterAnswersNotOpen()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var printer = (MPosControllerPrinter)MPosControllerUtil.CreateController((int)MPosDeviceType.TYPE_PRINTER, 10);
            printer.selectInterface((int)MPosInterfaceType.TYPE_ETHERNET, "127.0.0.1:" + port);

            Assert.Equal(MPosResult.MPOS_FAIL_OPEN, await printer.openService(10, 1));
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
        [InlineData((int)MPosCodePage.MPOS_CP_VIETNAM_TCVN3, "ệ", new byte[] { 0x1B, 0x74, 0x1D, 0xD6 })]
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
    }
}
