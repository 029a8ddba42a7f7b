using DeviceStandIn;
using Plugin.TalroVik.Abstractions;
using Plugin.TalroVik.PlatformImplementations;
using Xunit;

namespace Plugin.TalroVik.Tests
{
    public class LookupTests
    {
        private static Devices discoverable()
        {
            var peer = new Devices(0, false, new[] { 10 }, "SRP-350III", -1, "00:11:22:AA:BB:CC");
            peer.Start();
            Environment.SetEnvironmentVariable("TALROVIK_DISCOVERY_ADDRESS", "127.0.0.1");
            Environment.SetEnvironmentVariable("TALROVIK_DISCOVERY_PORT", peer.DiscoveryPort.ToString());
            return peer;
        }

        [Fact]
        public async Task FindsTheDeviceOverTcpIp()
        {
            using var peer = discoverable();

            Assert.Equal(0, await MPosLookupUtil.Current.refreshDevicesList((int)MPosInterfaceType.IF_TYPE_TCPIP, 1));

            var device = Assert.Single(MPosLookupUtil.Current.getDeviceList((int)MPosInterfaceType.IF_TYPE_TCPIP));
            Assert.Equal(("127.0.0.1", peer.Port.ToString(), "00:11:22:AA:BB:CC"), (device.IpAddress, device.PortNumber, device.MacAddress));
            Assert.Equal("127.0.0.1:" + peer.Port, device.Address);
            Assert.Equal("SRP-350III", device.Name);
            Assert.Same(MPosLookupUtil.Current.getWifiDevicesList(), MPosLookupUtil.Current.getDeviceList((int)MPosInterfaceType.IF_TYPE_TCPIP));
            Assert.Null(MPosLookupUtil.Current.getEthernetDeviceList());
        }

        [Fact]
        public async Task FindsTheEthernetRecord()
        {
            using var peer = discoverable();

            Assert.Equal(0, await MPosLookupUtil.Current.refreshDevicesList((int)MPosInterfaceType.TYPE_ETHERNET, 1));

            var device = Assert.Single(MPosLookupUtil.Current.getDeviceList((int)MPosInterfaceType.TYPE_ETHERNET));
            Assert.Equal(("127.0.0.1", peer.Port.ToString()), (device.IpAddress, device.PortNumber));
            Assert.Same(MPosLookupUtil.Current.getEthernetDeviceList(), MPosLookupUtil.Current.getDeviceList((int)MPosInterfaceType.TYPE_ETHERNET));
            Assert.Null(MPosLookupUtil.Current.getWifiDevicesList());
            // the entry opens a printer as it stands
            var printer = (MPosControllerPrinter)MPosControllerUtil.CreateController((int)MPosDeviceType.TYPE_PRINTER, 10);
            Assert.Equal(0, printer.selectInterface((int)device.IntefaceType, device.Address));
            Assert.Equal(0, await printer.openService(10, 3));
            await printer.closeService();
        }

        [Fact]
        public async Task ListsEachPairedBluetoothDeviceOnce()
        {
            Environment.SetEnvironmentVariable("TALROVIK_BLUETOOTH_PAIRED", "Printer A|AA:BB:CC:DD:EE:01|127.0.0.1:1;Printer B|aa:bb:cc:dd:ee:02|127.0.0.1:1");

            Assert.Equal(0, await MPosLookupUtil.Current.refreshDevicesList((int)MPosInterfaceType.IF_TYPE_BLUETOOTH));

            var devices = MPosLookupUtil.Current.getBluetoothDevicesList().OrderBy(x => x.Name).ToList();
            Assert.Equal(new[] { "Printer A", "Printer B" }, devices.Select(x => x.Name));
            Assert.Equal(new[] { "AA:BB:CC:DD:EE:01", "AA:BB:CC:DD:EE:02" }, devices.Select(x => x.Address));
        }

        [Fact]
        public async Task UnknownInterfaceAndNothingFound()
        {
            Environment.SetEnvironmentVariable("TALROVIK_BLUETOOTH_PAIRED", null);
            Environment.SetEnvironmentVariable("TALROVIK_DISCOVERY_ADDRESS", "127.0.0.1");
            Environment.SetEnvironmentVariable("TALROVIK_DISCOVERY_PORT", "9");

            Assert.Equal(1001, await MPosLookupUtil.Current.refreshDevicesList(99));
            Assert.Null(MPosLookupUtil.Current.getDeviceList(99));
            Assert.Equal(5000, await MPosLookupUtil.Current.refreshDevicesList((int)MPosInterfaceType.IF_TYPE_TCPIP, 1));
            Assert.Null(MPosLookupUtil.Current.getDeviceList((int)MPosInterfaceType.IF_TYPE_TCPIP));
            Assert.Equal(5000, await MPosLookupUtil.Current.refreshDevicesList((int)MPosInterfaceType.IF_TYPE_BLUETOOTH));
            Assert.Null(MPosLookupUtil.Current.getBluetoothDevicesList());
            Assert.Equal(1000, await MPosLookupUtil.Current.requestPairing("Printer A", "0000"));
        }

        [Fact]
        public async Task PrintsOverBluetoothRfcomm()
        {
            using var peer = Peer.Start();
            Environment.SetEnvironmentVariable("TALROVIK_BLUETOOTH_PAIRED", "Printer A|AA:BB:CC:DD:EE:01|127.0.0.1:" + peer.Port);
            var printer = (MPosControllerPrinter)MPosControllerUtil.CreateController((int)MPosDeviceType.TYPE_PRINTER, 10);
            printer.selectInterface((int)MPosInterfaceType.TYPE_BLUETOOTH_RFCOMM, "AA:BB:CC:DD:EE:01");

            Assert.Equal(0, await printer.openService(10, 3));
            Assert.Equal(0, await printer.printText(new byte[] { 0x42, 0x54 }, null));

            await Peer.Until(() => peer.To(10).TakeLast(2).SequenceEqual(new byte[] { 0x42, 0x54 }));
            await printer.closeService();
            Environment.SetEnvironmentVariable("TALROVIK_BLUETOOTH_PAIRED", null);
        }
    }
}
