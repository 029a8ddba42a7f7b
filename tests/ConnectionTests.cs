/*
 * Integration tests that run the Ethernet connection over loopback TCP, against the Peer helper in
 * direct or gateway mode, or against a bare TcpListener when the device side has to misbehave.
 * They cover open and close, failed opens, how writes are cut into framed pieces, writes that time
 * out, delivery of data, status and device lists to subscribers, held transaction writes and
 * reconnection. Waits on the device side go through Peer.Until with a condition; fixed delays
 * appear where a test checks that nothing more arrives.
 */
using Plugin.TalroVik.Abstractions;
using Plugin.TalroVik.PlatformImplementations;
using Xunit;

namespace Plugin.TalroVik.Tests
{
    public class ConnectionTests
    {
        [Theory]
        [InlineData(MPosCommandMode.STAR_IMPACT)]
        [InlineData(MPosCommandMode.BGATEWAY)]
        public async Task OpensAndClosesInBothModes(MPosCommandMode mode)
        {
            using var peer = Peer.Start(mode == MPosCommandMode.BGATEWAY);
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, peer.Address(), (int)mode);

            // Build hands back the same object for the same interface, address and mode, so one
            // connection is shared by every caller that builds it with those arguments.
            Assert.Same(connection, MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, peer.Address(), (int)mode));
            Assert.True(await connection.openAsync(MPosDeviceType.TYPE_SCANNER, 3));
            Assert.True(connection.isConnected());
            if (mode == MPosCommandMode.BGATEWAY)
            {
                // plug-and-play enable reaches the gateway, and its list comes back
                await Peer.Until(() => connection.getAllDeviceId().Length == 3);
                // The gateway's list of three devices comes back only after this first message,
                // whose seven bytes are all that is checked here.
                Assert.Equal(new byte[] { (byte)'B', (byte)'X', (byte)'L', 0xFF, 0x00, 0x01, 0x01 }, peer.Received.Take(7));
            }

            Assert.True(await connection.closeAsync());
            Assert.False(connection.isConnected());
        }

        [Fact]
        public async Task OpenFailsWhereNothingListens()
        {
            // Nothing listens at this address; the open must give false within 4 seconds when 2 is
            // passed as its last argument.
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, Peer.DeadAddress(), 0);

            var started = DateTime.Now;
            Assert.False(await connection.openAsync(MPosDeviceType.TYPE_SCANNER, 2));
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(4));
        }

        [Fact]
        public async Task OpenFailsWhenTheFirstWriteFails()
        {
            // the device takes the connection and resets it before the printer's security code is written
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using var client = listener.AcceptSocket();
                // A zero-second linger makes disposal, 10 ms after accepting, send a reset instead
                // of a normal close, so the client's first write fails.
                client.LingerState = new System.Net.Sockets.LingerOption(true, 0);
                Thread.Sleep(10);
            }).Start();
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, "127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port, 0);

            // Opening as a printer is what writes first; the failed write must make open return
            // false and leave the connection closed.
            Assert.False(await connection.openAsync(MPosDeviceType.TYPE_PRINTER, 2));
            Assert.False(connection.isConnected());
            listener.Stop();
        }

        [Theory]
        [InlineData(MPosCommandMode.STAR_IMPACT)]
        [InlineData(MPosCommandMode.BGATEWAY)]
        public async Task WritesArriveWholeInFramedPiecesOfAtMost1024Bytes(MPosCommandMode mode)
        {
            bool bgate = mode == MPosCommandMode.BGATEWAY;
            using var peer = Peer.Start(bgate);
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, peer.Address(), (int)mode);
            Assert.True(await connection.openAsync(MPosDeviceType.TYPE_SCANNER, 3));
            // 2500 bytes cut at 1024 give two full pieces and 452 left over (2500 - 2048).
            var data = Enumerable.Range(0, 2500).Select(x => (byte)x).ToArray();

            try
            {
                Assert.Equal(2500, await connection.writeAsync(40, data));

                await Peer.Until(() => peer.To(40, bgate).Length == 2500);
                Assert.Equal(data, peer.To(40, bgate));
                var pieces = (bgate ? Peer.BgateFrames(peer.Received) : Peer.DirectFrames(peer.Received)).Where(x => x.Id == 40).Select(x => x.Payload.Length);
                Assert.Equal(new[] { 1024, 1024, 452 }, pieces);
                if (bgate)
                {
                    // each piece stands between a page start and a page end on the command channel
                    var frames = Peer.BgateFrames(peer.Received).Skip(1).Take(3).ToList();
                    Assert.Equal(new[] { 0, 40, 0 }, frames.Select(x => x.Id));
                    Assert.Equal(new byte[] { 0x01, 40 }, frames[0].Payload);
                    Assert.Equal(new byte[] { 0x00, 40 }, frames[2].Payload);
                }
            }
            finally
            {
                // Closing in finally keeps a failed assertion from leaving open a connection that
                // Build may hand out again.
                await connection.closeAsync();
            }
        }

        [Fact]
        public async Task AWriteThatTimesOutCountsOnlyWhatWasSent()
        {
            // the device takes the connection but reads nothing, so a later piece of a long write times out
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var accepted = listener.AcceptSocketAsync();
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, "127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port, 0);
            Assert.True(await connection.openAsync(MPosDeviceType.TYPE_SCANNER, 2));
            // The accepted socket is not read until the write has returned, so the 32 MiB cannot
            // all fit in the socket buffers.
            using var device = await accepted;

            int written = await connection.writeAsync(40, new byte[32 * 1024 * 1024], true, true, 500);

            var received = new MemoryStream();
            var buffer = new byte[65536];
            // The device then drains what reached it; with a 500 ms receive timeout the loop ends
            // on a SocketException once nothing more comes, and that exception is ignored.
            device.ReceiveTimeout = 500;
            try
            {
                for (int n; (n = device.Receive(buffer)) > 0;)
                {
                    received.Write(buffer, 0, n);
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            // The count must cover at least one full 1024-byte piece and no more than the payload
            // the device really got, so bytes of a piece that timed out are not counted as
            // written.
            Assert.InRange(written, 1024, Peer.DirectFrames(received.ToArray()).Sum(x => x.Payload.Length));
            await connection.closeAsync();
            listener.Stop();
        }

        [Fact]
        public async Task DataStatusAndDeviceListReachTheirSubscribers()
        {
            using var peer = Peer.Start(true);
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, peer.Address(), (int)MPosCommandMode.BGATEWAY);
            var data = new List<(int, byte[])>();
            var status = new List<(int, byte[])>();
            var lists = new List<int[]>();
            Action<int, byte[]> onData = (id, bytes) => data.Add((id, bytes));
            Action<int, byte[]> onStatus = (id, bytes) => status.Add((id, bytes));
            Action<int[]> onList = ids => lists.Add(ids);
            connection.addDataReadEvent(onData);
            connection.addStatusUpdateEvent(onStatus);
            connection.addDeviceListUpdateEvent(onList);

            try
            {
                Assert.True(await connection.openAsync(MPosDeviceType.TYPE_SCANNER, 3));
                await Peer.Until(() => lists.Count == 1);
                // The gateway peer reports devices 10, 40 and 110, and the list handler gets them
                // in that order.
                Assert.Equal(new[] { 10, 40, 110 }, lists[0]);

                peer.SendData(40, new byte[] { 0x31, 0x32 });
                await Peer.Until(() => data.Count == 1);
                Assert.Equal(40, data[0].Item1);
                Assert.Equal(new byte[] { 0x31, 0x32 }, data[0].Item2);

                // Bytes from device 10 reach the status handler, while those from 40 above went to
                // the data handler.
                peer.SendData(10, new byte[] { 0x10, 0x00, 0x0C, 0x00 });
                await Peer.Until(() => status.Count == 1);
                Assert.Equal(10, status[0].Item1);
                Assert.Equal(new byte[] { 0x10, 0x00, 0x0C, 0x00 }, status[0].Item2);

                peer.DropDevice(110);
                // Dropping 110 raises a second list event, after which the connection's own list
                // holds only 10 and 40.
                await Peer.Until(() => lists.Count == 2);
                Assert.Equal(new[] { 10, 40 }, connection.getAllDeviceId());
            }
            finally
            {
                // Build can return this same connection to later callers, so the handlers are
                // removed before closing or they would keep running there.
                connection.removeDataReadEvent(onData);
                connection.removeStatusUpdateEvent(onStatus);
                connection.removeDeviceListUpdateEvent(onList);
                await connection.closeAsync();
            }
        }

        [Fact]
        public async Task FramesReadTogetherEachReachTheirDeviceInOrder()
        {
            using var peer = Peer.Start();
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, peer.Address(), 0);
            var data = new List<(int, byte[])>();
            Action<int, byte[]> onData = (id, bytes) => data.Add((id, bytes));
            connection.addDataReadEvent(onData);

            try
            {
                Assert.True(await connection.openAsync(MPosDeviceType.TYPE_SCANNER, 3));
                // Three payloads for device 40 go out in one call; each must reach the data
                // handler as its own event, in send order, neither merged nor split.
                peer.SendData(40, new byte[] { 0x31 }, new byte[] { 0x32, 0x32 }, new byte[] { 0x33 });

                await Peer.Until(() => data.Count == 3);
                Assert.Equal(new[] { (40, new byte[] { 0x31 }), (40, new byte[] { 0x32, 0x32 }), (40, new byte[] { 0x33 }) }, data);
            }
            finally
            {
                connection.removeDataReadEvent(onData);
                await connection.closeAsync();
            }
        }

        [Fact]
        public async Task TransactionHoldsWritesUntilTheBufferIsCleared()
        {
            using var peer = Peer.Start();
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, peer.Address(), 0);
            Assert.True(await connection.openAsync(MPosDeviceType.TYPE_SCANNER, 3));

            try
            {
                // In transaction mode each write returns its length as if sent while the bytes are
                // held; the 300 ms wait gives a stray send time to show before Assert.Empty.
                connection._TransactionModeInOut = true;
                Assert.Equal(2, await connection.writeAsync(40, new byte[] { 1, 2 }));
                Assert.Equal(1, await connection.writeAsync(40, new byte[] { 3 }));
                connection.setBufferStored(null);
                await Task.Delay(300);
                Assert.Empty(peer.To(40));

                connection._TransactionModeInOut = false;
                // With the mode off, clearBufferStored returns 0 and the held bytes arrive in the
                // order they were written.
                Assert.Equal(0, await connection.clearBufferStored(40));
                await Peer.Until(() => peer.To(40).Length == 3);
                Assert.Equal(new byte[] { 1, 2, 3 }, peer.To(40));
            }
            finally
            {
                await connection.closeAsync();
            }
        }

        [Fact]
        public async Task PeerClosingFiresDisconnectedAndTheReconnectFiresConnectedOnce()
        {
            using var peer = Peer.Start();
            var connection = MPosConnectionBuilderImplementation.Build(MPosInterfaceType.TYPE_ETHERNET, peer.Address(), 0);
            int disconnected = 0, connected = 0;
            Action onDisconnected = () => disconnected++;
            Action onConnected = () => connected++;
            connection.addDisconnectedEvent(onDisconnected);
            connection.addConnectedEvent(onConnected);

            try
            {
                Assert.True(await connection.openAsync(MPosDeviceType.TYPE_SCANNER, 3));
                await Task.Delay(200);
                peer.CloseConnections();
                await Peer.Until(() => disconnected > 0);
                // openAsync raised the first connected event, so a count above 1 means the link
                // came back on its own; this wait is given 10000 rather than the default.
                await Peer.Until(() => connected > 1, 10000);
                // The extra 500 ms shows the reconnect raises connected only once, leaving the
                // count at exactly 2.
                await Task.Delay(500);
                Assert.Equal(2, connected);
            }
            finally
            {
                connection.removeDisconnectedEvent(onDisconnected);
                connection.removeConnectedEvent(onConnected);
                peer.Dispose();
                await connection.closeAsync();
            }
        }
    }
}
