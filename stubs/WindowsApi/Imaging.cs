// Stand-in for Windows.Graphics.Imaging (Windows Runtime), Windows.Storage and the WinUI bitmaps
// (Microsoft.UI.Xaml.Media.Imaging): image decode and encode through SkiaSharp, files through System.IO.
using SkiaSharp;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Graphics.Imaging
{
    public enum BitmapPixelFormat
    {
        Bgra8 = 87,
    }

    public enum BitmapAlphaMode
    {
        Premultiplied = 0,
        Straight = 1,
        Ignore = 2,
    }

    public enum ExifOrientationMode
    {
        IgnoreExifOrientation = 0,
        RespectExifOrientation = 1,
    }

    public enum ColorManagementMode
    {
        DoNotColorManage = 0,
        ColorManageToSRgb = 1,
    }

    public sealed class BitmapTransform
    {
        public uint ScaledWidth { get; set; }
        public uint ScaledHeight { get; set; }
    }

    public sealed class PixelDataProvider
    {
        private readonly byte[] _pixels;

        internal PixelDataProvider(byte[] pixels)
        {
            _pixels = pixels;
        }

        public byte[] DetachPixelData() => _pixels;
    }

    public sealed class BitmapDecoder
    {
        public static Guid BmpDecoderId { get; } = new Guid("6b462062-7cbf-400d-9fdb-813dd10f2778");
        public static Guid PngDecoderId { get; } = new Guid("389ea17b-5078-4cde-b6ef-25c15175c751");
        public static Guid JpegDecoderId { get; } = new Guid("9456a480-e88b-43ea-9e73-0b2d9b71b1ca");
        public static Guid GifDecoderId { get; } = new Guid("381dda3c-9ce9-4834-a23e-1f98f8fc52be");
        public static Guid TiffDecoderId { get; } = new Guid("b54e85d9-fe23-499f-8b88-6acea713752b");
        public static Guid JpegXRDecoderId { get; } = new Guid("a26cec36-234c-4950-ae16-e34aace71d0d");

        private readonly SKBitmap _bitmap;

        private BitmapDecoder(SKBitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public uint PixelWidth => (uint)_bitmap.Width;
        public uint PixelHeight => (uint)_bitmap.Height;

        public static IAsyncOperation<BitmapDecoder> CreateAsync(Guid decoderId, IRandomAccessStream stream)
        {
            return new AsyncOperation<BitmapDecoder>(token =>
            {
                // The decoder id is ignored and any format SkiaSharp recognizes is decoded, unlike
                // Windows, where CreateAsync uses the codec the id names.
                var bitmap = SKBitmap.Decode(stream.AsStream()) ?? throw new InvalidDataException("The image cannot be decoded.");
                return Task.FromResult(new BitmapDecoder(bitmap));
            });
        }

        /// <summary>
        /// The pixels, scaled to the transform's size, as BGRA bytes.
        /// </summary>
        public IAsyncOperation<PixelDataProvider> GetPixelDataAsync(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, BitmapTransform transform, ExifOrientationMode exifOrientationMode, ColorManagementMode colorManagementMode)
        {
            return new AsyncOperation<PixelDataProvider>(token =>
            {
                // Only the transform's size is used: the output is always straight-alpha BGRA with
                // no EXIF rotation or color management, whereas Windows returns the requested
                // pixel format and alpha mode and can apply EXIF orientation.
                var info = new SKImageInfo((int)transform.ScaledWidth, (int)transform.ScaledHeight, SKColorType.Bgra8888, SKAlphaType.Unpremul);
                using var scaled = _bitmap.Resize(info, new SKSamplingOptions(SKFilterMode.Linear));
                return Task.FromResult(new PixelDataProvider(scaled.Bytes));
            });
        }
    }

    public sealed class BitmapEncoder
    {
        public static Guid BmpEncoderId { get; } = new Guid("69be8bb4-d66d-47c8-865a-ed1589433782");
        public static Guid PngEncoderId { get; } = new Guid("27949969-876a-41d7-9447-568f6a35a4dc");
        public static Guid JpegEncoderId { get; } = new Guid("1a34f5c1-4a5a-46dc-b644-1f4567e7a676");
        public static Guid GifEncoderId { get; } = new Guid("114f5598-0b22-40a0-86a1-c83ea495adbd");
        public static Guid TiffEncoderId { get; } = new Guid("0131be10-2001-4c5f-a9b0-cc88fab64ce8");
        public static Guid JpegXREncoderId { get; } = new Guid("ac4ce3cb-e1c1-44cd-8215-5a1665509ec2");

        private readonly SKEncodedImageFormat _format;
        private readonly IRandomAccessStream _stream;
        private SKBitmap _bitmap;

        private BitmapEncoder(SKEncodedImageFormat format, IRandomAccessStream stream)
        {
            _format = format;
            _stream = stream;
        }

        /// <summary>
        /// PNG and JPEG are written; the other formats are not available here.
        /// </summary>
        public static IAsyncOperation<BitmapEncoder> CreateAsync(Guid encoderId, IRandomAccessStream stream)
        {
            return new AsyncOperation<BitmapEncoder>(token =>
            {
                if (encoderId == PngEncoderId)
                {
                    return Task.FromResult(new BitmapEncoder(SKEncodedImageFormat.Png, stream));
                }
                if (encoderId == JpegEncoderId)
                {
                    return Task.FromResult(new BitmapEncoder(SKEncodedImageFormat.Jpeg, stream));
                }
                throw new NotSupportedException("No encoder for this image format.");
            });
        }

        public void SetPixelData(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, uint width, uint height, double dpiX, double dpiY, byte[] pixels)
        {
            // Pixel format, alpha mode and DPI are ignored and the bytes are always read as
            // straight-alpha BGRA, while Windows honors the given alpha mode and stores the DPI in
            // the image.
            _bitmap = new SKBitmap(new SKImageInfo((int)width, (int)height, SKColorType.Bgra8888, SKAlphaType.Unpremul));
            System.Runtime.InteropServices.Marshal.Copy(pixels, 0, _bitmap.GetPixels(), pixels.Length);
        }

        public IAsyncAction FlushAsync()
        {
            return new AsyncOperation<bool>(token =>
            {
                using var data = _bitmap.Encode(_format, 90);
                data.SaveTo(_stream.AsStream());
                _stream.AsStream().Flush();
                return Task.FromResult(true);
            });
        }
    }
}

namespace Windows.Storage
{
    public enum FileAccessMode
    {
        Read = 0,
        ReadWrite = 1,
    }

    public sealed class StorageFile
    {
        private StorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// A file that exists; a missing one fails with FileNotFoundException (HResult 0x80070002).
        /// </summary>
        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path)
        {
            return new AsyncOperation<StorageFile>(token =>
            {
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("The system cannot find the file specified.", path);
                }
                return Task.FromResult(new StorageFile(System.IO.Path.GetFullPath(path)));
            });
        }

        /// <summary>
        /// ms-appx:/// names a file under the application folder.
        /// </summary>
        public static IAsyncOperation<StorageFile> GetFileFromApplicationUriAsync(Uri uri)
        {
            return GetFileFromPathAsync(System.IO.Path.Combine(AppContext.BaseDirectory, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
        }

        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            // ReadWrite opens with FileMode.Create, which empties an existing file, unlike
            // Windows, where OpenAsync(ReadWrite) keeps the file's content.
            return new AsyncOperation<IRandomAccessStream>(token => Task.FromResult<IRandomAccessStream>(new FileRandomAccessStream(
                accessMode == FileAccessMode.Read ? File.OpenRead(Path) : new FileStream(Path, FileMode.Create, FileAccess.ReadWrite))));
        }

        private sealed class FileRandomAccessStream : IRandomAccessStream
        {
            private readonly Stream _stream;

            public FileRandomAccessStream(Stream stream)
            {
                _stream = stream;
            }

            public Stream AsStream() => _stream;

            public void Dispose() => _stream.Dispose();
        }
    }
}

namespace Microsoft.UI.Xaml.Media.Imaging
{
    public class BitmapImage
    {
        public Uri UriSource { get; set; }
    }

    /// <summary>
    /// A bitmap whose pixels are BGRA bytes, row after row.
    /// </summary>
    public class WriteableBitmap
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            PixelBuffer = new Windows.Storage.Streams.ByteBuffer(new byte[pixelWidth * pixelHeight * 4]);
        }

        public int PixelWidth { get; }
        public int PixelHeight { get; }
        public IBuffer PixelBuffer { get; }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static byte[] ToArray(this IBuffer source) => ((ByteBuffer)source).Data.ToArray();

        public static Stream AsStream(this IBuffer source) => new MemoryStream(((ByteBuffer)source).Data);
    }
}
