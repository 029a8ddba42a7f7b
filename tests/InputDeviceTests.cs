using DeviceStandIn;
using Plugin.TalroVik.Abstractions;
using Plugin.TalroVik.PlatformImplementations;
using Xunit;

namespace Plugin.TalroVik.Tests
{
    public class InputDeviceTests
    {
        public static TheoryData<MPosDeviceType, MPosCommandMode> DevicesAndModes()
        {
            var data = new TheoryData<MPosDeviceType, MPosCommandMode>();
            foreach (var type in InputTypes)
            {
                data.Add(type, MPosCommandMode.STAR_IMPACT);
                data.Add(type, MPosCommandMode.BGATEWAY);
            }
            return data;
        }

        public static TheoryData<MPosDeviceType> Devices()
        {
            var data = new TheoryData<MPosDeviceType>();
            foreach (var type in InputTypes)
            {
                data.Add(type);
            }
            return data;
        }

        private static readonly MPosDeviceType[] InputTypes =
        {
            MPosDeviceType.TYPE_SCANNER, MPosDeviceType.TYPE_USB_SERIAL, MPosDeviceType.TYPE_MSR, MPosDeviceType.TYPE_NFC,
            MPosDeviceType.TYPE_RFID, MPosDeviceType.TYPE_SCALE, MPosDeviceType.TYPE_DALLAS_KEY, MPosDeviceType.TYPE_HID,
        };

        private static async Task<MPosControllerDevices> open(Devices peer, MPosDeviceType type, MPosCommandMode mode, List<uint> statuses = null)
        {
            var controller = MPosControllerUtil.CreateController((int)type, 40);
            if (statuses != null)
            {
                controller.statusUpdateEvent += statuses.Add;
            }
            Assert.Equal(MPosResult.MPOS_FAIL_INVALID_PARAMETER, controller.selectInterface(99, peer.Address()));
            Assert.Equal(0, controller.selectInterface((int)MPosInterfaceType.TYPE_ETHERNET, peer.Address()));
            Assert.Equal(0, controller.selectCommandMode((int)mode));
            Assert.Equal(0, await controller.openService(40, 3));
            return controller;
        }

        [Theory]
        [MemberData(nameof(DevicesAndModes))]
        public async Task OpensWithTheReadModeAndCloses(MPosDeviceType type, MPosCommandMode mode)
        {
            bool bgate = mode == MPosCommandMode.BGATEWAY;
            using var peer = Peer.Start(bgate);
            var controller = await open(peer, type, mode);

            Assert.True(controller.isOpen());
            Assert.Equal(MPosResult.MPOS_ALREADY_OPEN, await controller.openService(40, 3));
            byte[] readMode = { 0x08, 0x7E, 0x52, 40, 0x01 };
            byte[] expected = bgate ? new byte[] { (byte)'B', (byte)'X', (byte)'L', 0x00, 0x00, 0x05 }.Concat(readMode).ToArray() : readMode;
            await Peer.Until(() => Peer.DirectFrames(peer.Received).Count == 0 && MPosByteArrayHelper.searchBytePattern(expected, peer.Received).Count > 0);

            Assert.Equal(0, await controller.closeService());
            Assert.False(controller.isOpen());
        }

        [Theory]
        [MemberData(nameof(DevicesAndModes))]
        public async Task DataForItsIdReachesTheDataEvent(MPosDeviceType type, MPosCommandMode mode)
        {
            using var peer = Peer.Start(mode == MPosCommandMode.BGATEWAY);
            var controller = await open(peer, type, mode);
            var received = new List<byte[]>();
            controller.dataEvent += received.Add;

            peer.SendData(41, new byte[] { 0x39 });
            await Task.Delay(300);
            peer.SendData(40, new byte[] { 0x31, 0x32, 0x33 });

            await Peer.Until(() => received.Count > 0);
            await Task.Delay(100);
            Assert.Equal(new byte[] { 0x31, 0x32, 0x33 }, Assert.Single(received));
            await controller.closeService();
        }

        [Theory]
        [MemberData(nameof(Devices))]
        public async Task DirectIOReachesTheDeviceUnchanged(MPosDeviceType type)
        {
            using var peer = Peer.Start();
            var closed = MPosControllerUtil.CreateController((int)type, 40);
            Assert.Equal(MPosResult.MPOS_FAIL_NO_OPEN, await closed.directIO(new byte[] { 1 }));
            var controller = await open(peer, type, MPosCommandMode.STAR_IMPACT);

            Assert.Equal(0, await controller.directIO(new byte[] { 0x02, 0x10, 0x03 }));

            await Peer.Until(() => peer.To(40).Length == 3);
            Assert.Equal(new byte[] { 0x02, 0x10, 0x03 }, peer.To(40));
            await controller.closeService();
        }

        [Theory]
        [MemberData(nameof(Devices))]
        public async Task StatusFollowsThePlugAndPlayListAndTheSocket(MPosDeviceType type)
        {
            using var peer = Peer.Start(true);
            var statuses = new List<uint>();
            var controller = await open(peer, type, MPosCommandMode.BGATEWAY, statuses);
            const uint online = (uint)MPosStatusUpdateEvent.MPOS_STATUS_ONLINE, offline = (uint)MPosStatusUpdateEvent.MPOS_STATUS_OFFLINE;

            // connected, opened, and the plug-and-play list that holds the id
            await Peer.Until(() => statuses.Count >= 3);
            Assert.All(statuses, x => Assert.Equal(online, x));
            peer.DropDevice(40);
            await Peer.Until(() => statuses.Last() == offline);
            int count = statuses.Count;
            peer.CloseConnections();
            await Peer.Until(() => statuses.Count > count && statuses.Last() == offline);
            await controller.closeService();
        }

        [Theory]
        [InlineData(MPosDeviceType.TYPE_SCANNER, MPosResult.MPOS_FAIL_NO_SUPPORT, typeof(NotImplementedException))]
        [InlineData(MPosDeviceType.TYPE_USB_SERIAL, MPosResult.MPOS_FAIL_NO_SUPPORT, typeof(NotImplementedException))]
        [InlineData(MPosDeviceType.TYPE_MSR, MPosResult.MPOS_FAIL_ILLEGAL, typeof(NotSupportedException))]
        [InlineData(MPosDeviceType.TYPE_NFC, MPosResult.MPOS_FAIL_ILLEGAL, typeof(NotSupportedException))]
        [InlineData(MPosDeviceType.TYPE_RFID, MPosResult.MPOS_FAIL_NO_SUPPORT, typeof(NotImplementedException))]
        [InlineData(MPosDeviceType.TYPE_SCALE, MPosResult.MPOS_FAIL_NO_SUPPORT, typeof(NotImplementedException))]
        [InlineData(MPosDeviceType.TYPE_DALLAS_KEY, MPosResult.MPOS_FAIL_NO_SUPPORT, null)]
        [InlineData(MPosDeviceType.TYPE_HID, MPosResult.MPOS_FAIL_NO_SUPPORT, null)]
        public async Task TransactionAndOccuredDataAnswerAsWritten(MPosDeviceType type, int transaction, Type? occuredData)
        {
            var controller = MPosControllerUtil.CreateController((int)type, 40);

            Assert.Equal(transaction, await controller.setTransaction(1));
            var getOccuredData = controller.GetType().GetMethod("getOccuredData");
            Assert.Equal(occuredData, getOccuredData == null ? null : Record.Exception(() => getOccuredData.Invoke(controller, null))?.InnerException?.GetType());
        }

        [Fact]
        public void UnknownDeviceTypeIsNotImplemented()
        {
            Assert.Throws<NotImplementedException>(() => MPosControllerUtil.CreateController(99, 1));
        }
    }
}
