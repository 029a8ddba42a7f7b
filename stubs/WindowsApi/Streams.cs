// Stand-in for Windows.Storage.Streams (Windows Runtime): DataReader and DataWriter over a stream,
// a buffer of bytes, and the random-access stream of a file.
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public interface IInputStream
    {
        Task<int> ReadAsync(Memory<byte> buffer, CancellationToken token);
    }

    public interface IOutputStream
    {
        Task WriteAsync(byte[] data, CancellationToken token);
    }

    public interface IBuffer
    {
    }

    internal sealed class ByteBuffer : IBuffer
    {
        public ByteBuffer(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }

    public interface IRandomAccessStream : IDisposable
    {
        Stream AsStream();
    }

    public enum InputStreamOptions
    {
        None = 0,
        Partial = 1,
    }

    public sealed class DataReader : IDisposable
    {
        private IInputStream _input;
        private byte[] _loaded = Array.Empty<byte>();
        private int _position;

        public DataReader(IInputStream inputStream)
        {
            _input = inputStream;
        }

        public InputStreamOptions InputStreamOptions { get; set; }

        /// <summary>
        /// Reads up to count bytes; with Partial, what has arrived so far.
        /// </summary>
        public IAsyncOperation<uint> LoadAsync(uint count)
        {
            return new AsyncOperation<uint>(async token =>
            {
                var buffer = new byte[count];
                int total = 0;
                do
                {
                    total += await _input.ReadAsync(buffer.AsMemory(total), token);
                } while (InputStreamOptions != InputStreamOptions.Partial && total < count);
                // Unread bytes of the previous load are dropped, unlike Windows, where LoadAsync
                // adds to the bytes not yet read.
                _loaded = buffer[..total];
                _position = 0;
                return (uint)total;
            });
        }

        public void ReadBytes(byte[] value)
        {
            Array.Copy(_loaded, _position, value, 0, value.Length);
            _position += value.Length;
        }

        public IInputStream DetachStream()
        {
            var input = _input;
            _input = null;
            return input;
        }

        /// <summary>
        /// Does nothing here; the Windows DataReader and DataWriter close their stream on Dispose
        /// unless it was detached.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class DataWriter : IDisposable
    {
        private IOutputStream _output;
        private readonly MemoryStream _pending = new MemoryStream();

        public DataWriter(IOutputStream outputStream)
        {
            _output = outputStream;
        }

        public void WriteBytes(byte[] value)
        {
            _pending.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Sends what was written; answers the number of bytes sent.
        /// </summary>
        public IAsyncOperation<uint> StoreAsync()
        {
            return new AsyncOperation<uint>(async token =>
            {
                var data = _pending.ToArray();
                _pending.SetLength(0);
                await _output.WriteAsync(data, token);
                return (uint)data.Length;
            });
        }

        public IAsyncOperation<bool> FlushAsync()
        {
            // Nothing is flushed in this stub; the Windows DataWriter flushes its stream.
            return new AsyncOperation<bool>(token => Task.FromResult(true));
        }

        public IOutputStream DetachStream()
        {
            var output = _output;
            _output = null;
            return output;
        }

        public void Dispose()
        {
        }
    }
}
