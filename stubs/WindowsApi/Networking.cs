// Stand-in for Windows.Networking and Windows.Networking.Sockets (Windows Runtime): a stream socket
// over System.Net.Sockets. Socket failures carry the Windows error codes (0x8007xxxx) in HResult;
// a peer that closes the connection is reported as an aborted connection on the next read.
using System.Net.Sockets;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Networking
{
    public sealed class HostName
    {
        public HostName(string hostName)
        {
            RawName = hostName;
        }

        public string RawName { get; }

        public override string ToString() => RawName;
    }
}

namespace Windows.Networking.Sockets
{
    public enum SocketProtectionLevel
    {
        PlainSocket = 0,
    }

    public sealed class StreamSocketControl
    {
        /// <summary>
        /// This stub only stores the value and never applies it to the TCP socket, unlike Windows,
        /// where it sets the outbound buffer size.
        /// </summary>
        public uint OutboundBufferSizeInBytes { get; set; }
        public bool NoDelay { get; set; } = true;
    }

    public sealed class StreamSocketInformation
    {
        internal Socket Socket { get; set; }
        public HostName LocalAddress => Socket?.LocalEndPoint is System.Net.IPEndPoint ep ? new HostName(ep.Address.ToString()) : null;
        public string LocalPort => (Socket?.LocalEndPoint as System.Net.IPEndPoint)?.Port.ToString();
        public HostName RemoteHostName { get; internal set; }
        public HostName RemoteAddress => Socket?.RemoteEndPoint is System.Net.IPEndPoint ep ? new HostName(ep.Address.ToString()) : null;
        public string RemotePort => (Socket?.RemoteEndPoint as System.Net.IPEndPoint)?.Port.ToString();
        public string RemoteServiceName { get; internal set; }
    }

    public sealed class StreamSocket : IDisposable
    {
        private readonly TcpClient _client = new TcpClient();
        private NetworkStream _stream;

        public StreamSocketControl Control { get; } = new StreamSocketControl();
        public StreamSocketInformation Information { get; } = new StreamSocketInformation();
        public IInputStream InputStream => new SocketStream(() => _stream);
        public IOutputStream OutputStream => new SocketStream(() => _stream);

        /// <summary>
        /// This stub ignores protectionLevel and always connects over plain TCP, unlike Windows,
        /// where the level can ask for an SSL connection.
        /// </summary>
        public IAsyncAction ConnectAsync(HostName remoteHostName, string remoteServiceName, SocketProtectionLevel protectionLevel = SocketProtectionLevel.PlainSocket)
        {
            return new AsyncOperation<bool>(async token =>
            {
                try
                {
                    await _client.ConnectAsync(remoteHostName.RawName, int.Parse(remoteServiceName), token);
                }
                catch (SocketException ex)
                {
                    throw SocketStream.WithHResult(ex);
                }
                _client.NoDelay = Control.NoDelay;
                _stream = _client.GetStream();
                Information.Socket = _client.Client;
                Information.RemoteHostName = remoteHostName;
                Information.RemoteServiceName = remoteServiceName;
                return true;
            });
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }

    internal sealed class SocketStream : IInputStream, IOutputStream
    {
        private readonly Func<NetworkStream> _stream;

        public SocketStream(Func<NetworkStream> stream)
        {
            _stream = stream;
        }

        internal static Exception WithHResult(Exception ex)
        {
            var socketError = (ex as SocketException ?? ex.InnerException as SocketException)?.SocketErrorCode;
            int hresult = ex is ObjectDisposedException || ex.InnerException is ObjectDisposedException
                ? unchecked((int)0x80000013)
                : unchecked((int)0x80070000) | (int)(socketError ?? SocketError.ConnectionAborted);
            return new IOException(ex.Message, ex) { HResult = hresult };
        }

        public async Task<int> ReadAsync(Memory<byte> buffer, CancellationToken token)
        {
            int count;
            try
            {
                count = await _stream().ReadAsync(buffer, token);
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
                throw WithHResult(ex);
            }
            if (count == 0)
            {
                throw new IOException("The connection was closed by the remote host.") { HResult = unchecked((int)0x80072745) };
            }
            return count;
        }

        public async Task WriteAsync(byte[] data, CancellationToken token)
        {
            try
            {
                await _stream().WriteAsync(data, token);
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
                throw WithHResult(ex);
            }
        }
    }
}
