using Microsoft.UI.Xaml.Media.Imaging;
using Plugin.TalroVik.Abstractions;
using SharpCompress.Compressors.LZMA;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// Image commands: decodes and scales an image, turns its BGRA pixels into a one-bit raster
    /// (threshold or dithering, with brightness 0 - 100, 50 unchanged) and frames the raster for the
    /// printer (GS v 0, run-length, LZMA) or the customer display's image store (ESC I 02).
    /// </summary>
    internal static class MPosImagePrintCommand
    {
        /// <summary>
        /// One file per process, overwritten by every call.
        /// </summary>
        private static readonly string _TempImagePath = Path.Combine(Path.GetTempPath(), "mpos_image_" + Environment.ProcessId + ".tmp");

        public static async Task<StorageFile> writeableBitmapToStorageFile(WriteableBitmap wb, Guid encoderId)
        {
            try
            {
                // Creates or empties the file, so it exists for GetFileFromPathAsync and no bytes
                // from a longer earlier image trail the new encoding.
                File.WriteAllBytes(_TempImagePath, Array.Empty<byte>());
                StorageFile file = await StorageFile.GetFileFromPathAsync(_TempImagePath);
                using (IRandomAccessStream stream = await file.OpenAsync(FileAccessMode.ReadWrite))
                {
                    var encoder = await BitmapEncoder.CreateAsync(encoderId, stream);
                    encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Straight, (uint)wb.PixelWidth, (uint)wb.PixelHeight, 96, 96, wb.PixelBuffer.ToArray());
                    await encoder.FlushAsync();
                }
                return file;
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosImagePrintCommand writeableBitmapToStorageFile : ex = " + ex.Message);
                // Callers get null on any failure.
                return null;
            }
        }

        /// <summary>
        /// Decodes the file and scales it to width, keeping the aspect ratio; imgSize gets width and height.
        /// </summary>
        public static async Task<byte[]> getResizedPixelData(StorageFile file, Guid decoderId, int width, uint[] imgSize)
        {
            try
            {
                using (IRandomAccessStream stream = await file.OpenAsync(FileAccessMode.Read))
                {
                    var decoder = await BitmapDecoder.CreateAsync(decoderId, stream);
                    // Zero or a negative width keeps the decoded width.
                    uint scaledWidth = width > 0 ? (uint)width : decoder.PixelWidth;
                    // Height follows the aspect ratio, rounded down, at least 1: 600 x 400 scaled
                    // to 384 gives 256.
                    uint scaledHeight = Math.Max(1, decoder.PixelHeight * scaledWidth / decoder.PixelWidth);
                    var transform = new BitmapTransform() { ScaledWidth = scaledWidth, ScaledHeight = scaledHeight };
                    var provider = await decoder.GetPixelDataAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Straight, transform,
                        ExifOrientationMode.IgnoreExifOrientation, ColorManagementMode.DoNotColorManage);
                    // imgSize needs at least two elements.
                    imgSize[0] = scaledWidth;
                    imgSize[1] = scaledHeight;
                    return provider.DetachPixelData();
                }
            }
            catch (Exception ex)
            {
                MPosDebug.WriteLine("MPosImagePrintCommand getResizedPixelData : ex = " + ex.Message);
                return null;
            }
        }

        public static Task deleteTempImageFile()
        {
            File.Delete(_TempImagePath);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Display image store: ESC I 02 n wL wH hL hH, then the raster rows.
        /// </summary>
        public static byte[] getEscICmd(byte[] pixels, uint width, uint height, int imageNumber, uint brightness, int alignment, bool isDithering, int threshold)
        {
            // Width here is in pixels, unlike GS v 0, which counts bytes; values over 65535 lose
            // their high bits.
            byte[] header = { 0x1B, 0x49, 0x02, (byte)imageNumber, (byte)(width % 256), (byte)(width / 256), (byte)(height % 256), (byte)(height / 256) };
            return MPosByteArrayHelper.concat(new byte[][] { header, getRaster(pixels, width, height, brightness, isDithering, threshold) });
        }

        /// <summary>
        /// Raster bit image: ESC a alignment, GS v 0 0 xL xH yL yH (x in bytes), then the raster rows.
        /// </summary>
        public static byte[] getGSv0Cmd(byte[] pixels, uint width, uint height, uint brightness, int alignment, bool isDithering, int threshold)
        {
            return MPosByteArrayHelper.concat(new byte[][] { getAlignmentCmd(alignment), getRasterHeader(0x30, width, height), getRaster(pixels, width, height, brightness, isDithering, threshold) });
        }

        /// <summary>
        /// Run-length raster: ESC a alignment, GS v 'R' 0 xL xH yL yH n (4 bytes, little endian), then n bytes of
        /// (count, raster byte) pairs.
        /// </summary>
        public static byte[] getRleCmd(byte[] pixels, uint width, uint height, uint brightness, int alignment, bool isDithering, int threshold)
        {
            byte[] raster = getRaster(pixels, width, height, brightness, isDithering, threshold);
            var runs = new List<byte>();
            for (int i = 0; i < raster.Length;)
            {
                int count = 1;
                // A count is one byte, so 600 equal bytes become runs of 255, 255 and 90.
                while (i + count < raster.Length && count < 255 && raster[i + count] == raster[i])
                {
                    count++;
                }
                runs.Add((byte)count);
                runs.Add(raster[i]);
                i += count;
            }
            return getCompressedRasterCmd(0x52, width, height, alignment, runs.ToArray());
        }

        /// <summary>
        /// LZMA raster: ESC a alignment, GS v 'L' 0 xL xH yL yH n (4 bytes, little endian), then the 5 LZMA
        /// properties bytes and the compressed raster.
        /// </summary>
        public static byte[] getLZMACmd(byte[] pixels, uint width, uint height, uint brightness, int alignment, bool isDithering, int threshold)
        {
            byte[] raster = getRaster(pixels, width, height, brightness, isDithering, threshold);
            using (var output = new MemoryStream())
            {
                byte[] properties;
                using (var lzma = LzmaStream.Create(new LzmaEncoderProperties(), false, output))
                {
                    lzma.Write(raster, 0, raster.Length);
                    properties = lzma.Properties;
                }
                // Read the buffer only after the LZMA stream is disposed, since disposing writes
                // the end of the compressed data; the properties are taken before that.
                return getCompressedRasterCmd(0x4C, width, height, alignment, MPosByteArrayHelper.concat(new byte[][] { properties, output.ToArray() }));
            }
        }

        private static byte[] getCompressedRasterCmd(byte kind, uint width, uint height, int alignment, byte[] payload)
        {
            // BitConverter writes the length in the machine's byte order.
            return MPosByteArrayHelper.concat(new byte[][] { getAlignmentCmd(alignment), getRasterHeader(kind, width, height), BitConverter.GetBytes(payload.Length), payload });
        }

        /// <summary>
        /// GS v kind 0 xL xH yL yH, x in bytes a row.
        /// </summary>
        private static byte[] getRasterHeader(byte kind, uint width, uint height)
        {
            // Rounds up to whole bytes: 384 pixels give 48, 385 give 49. The spare bits stay 0,
            // white.
            uint rowBytes = (width + 7) / 8;
            return new byte[] { 0x1D, 0x76, kind, 0x00, (byte)(rowBytes % 256), (byte)(rowBytes / 256), (byte)(height % 256), (byte)(height / 256) };
        }

        private static byte[] getAlignmentCmd(int alignment)
        {
            // Outside 0 - 2 no ESC a is sent, and the printer keeps its alignment.
            return alignment >= 0 && alignment <= 2 ? new byte[] { 0x1B, 0x61, (byte)alignment } : Array.Empty<byte>();
        }

        /// <summary>
        /// BGRA pixels to raster rows, the leftmost pixel in the highest bit, 1 for black.
        /// </summary>
        private static byte[] getRaster(byte[] pixels, uint width, uint height, uint brightness, bool isDithering, int threshold)
        {
            var gray = new int[width * height];
            for (int i = 0; i < gray.Length; i++)
            {
                // pixels must hold width * height BGRA quadruples.
                int b = pixels[i * 4], g = pixels[i * 4 + 1], r = pixels[i * 4 + 2], a = pixels[i * 4 + 3];
                int value = (r * 299 + g * 587 + b * 114) / 1000;
                // Blends over white: alpha 0 gives 255, and gray 0 at alpha 128 gives 255 - 128 *
                // 255 / 255 = 127.
                value = 255 - a * (255 - value) / 255;
                // Brightness 50 adds nothing, 0 subtracts 255 and 100 adds 255; 60 adds 51.
                gray[i] = Math.Clamp(value + ((int)brightness - 50) * 255 / 50, 0, 255);
            }

            uint rowBytes = (width + 7) / 8;
            var raster = new byte[rowBytes * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (int)(y * width + x);
                    // With dithering, gray can leave 0 - 255 by the time it is compared.
                    bool black = gray[i] < threshold;
                    if (isDithering)
                    {
                        // Floyd–Steinberg diffusion: the error goes 7/16 right and 3/16, 5/16,
                        // 1/16 to the row below, only to pixels not yet visited. Integer division
                        // truncates, so a little error is lost.
                        int error = gray[i] - (black ? 0 : 255);
                        if (x + 1 < width) gray[i + 1] += error * 7 / 16;
                        if (y + 1 < height)
                        {
                            if (x > 0) gray[i + (int)width - 1] += error * 3 / 16;
                            gray[i + (int)width] += error * 5 / 16;
                            if (x + 1 < width) gray[i + (int)width + 1] += error / 16;
                        }
                    }
                    if (black)
                    {
                        // x = 10 sets mask 0x20 in the row's second byte.
                        raster[y * rowBytes + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                }
            }
            return raster;
        }
    }
}
