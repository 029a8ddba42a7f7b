/*
 * Buffers raw device input and lets async callers wait for a response that ends at a byte pattern
 * or fills a fixed byte count. writeData appends under _Locker. The two getDataFromMemoryStream
 * overloads poll the buffer every 10 ms until their condition holds or the timeout passes, then
 * take the response out and reset the buffer. clearDataStream leaves the buffer null, and
 * writeData then ignores input, so initDataStream must run before data can be stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
	internal class MPosDeviceDataProcessor
	{
		// device input data
		private MemoryStream _DataStream = new MemoryStream();

		/// <summary>
		/// Guards _DataStream, which is replaced as well as written, between the writer and the
		/// waiting readers.
		/// </summary>
		private readonly object _Locker = new object();

		public void clearDataStream()
		{
			lock (_Locker)
			{
				_DataStream?.Dispose();

				_DataStream = null;
			}
		}

		public void initDataStream()
		{
			MPosDebug.WriteLine($@"MPosDeviceDataProcessor initDataStream :  START");

			lock (_Locker)
			{
				if (_DataStream != null)
				{
					_DataStream.Dispose();
					_DataStream = null;
				}

				_DataStream = new MemoryStream();
				_DataStream.Position = 0;
			}

			MPosDebug.WriteLine($@"MPosDeviceDataProcessor initDataStream :  END");
		}

		public void writeData(byte[] data)
		{
			lock (_Locker)
			{
				MPosDebug.WriteLine($@"MPosDeviceDataProcessor onDataReadEvent : data in Hexa = {MPosByteArrayHelper.hexaString(data)}");

				if (data != null && _DataStream != null)
				{
					_DataStream.Write(data, 0, data.Length);
				}
			}
		}

		/// <summary>
		/// Returns the bytes before the first occurrence of expectedData, without the pattern
		/// itself; on timeout it returns everything buffered, and null if nothing arrived.
		/// </summary>
		public async Task<byte[]> getDataFromMemoryStream(byte[] expectedData, int timeout = 1500)
		{
			MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : _DataStream.Length-1 = {_DataStream?.Length ?? 0}");

			List<int> positions = null;

			var stopwatch = new Stopwatch();
			stopwatch.Start();

			while (true)
			{
				await Task.Delay(10);
				// The stopwatch runs only across the delay, so search time does not count toward
				// timeout; the default 1500 ms allows roughly 150 polls.
				stopwatch.Stop();
				lock (_Locker)
				{
					positions = MPosByteArrayHelper.searchBytePattern(expectedData, _DataStream.ToArray());
				}

				if (positions.Count > 0)
				{
					break;
				}
				else
				{
					if (stopwatch.ElapsedMilliseconds > timeout)
					{
						MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : TIME-OUT ");
						break;
					}
				}
				stopwatch.Start();
			}

			byte[] responseArray = null;

			lock (_Locker)
			{
				if (_DataStream.Length == 0)
				{
					MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : no data read");

					return null;
				}

				var responseSrc = _DataStream.ToArray();

				_DataStream.Dispose();
				_DataStream = new MemoryStream();

				if (positions.Count > 0)
				{
					responseArray = responseSrc.Take(positions.First()).ToArray();
					var remainingData = responseSrc.Skip(positions.First() + expectedData.Length).Take(responseSrc.Length).ToArray();
					_DataStream.Write(remainingData, 0, remainingData.Length);
				}
				else
				{
					responseArray = responseSrc;
				}
			}

			initDataStream();

			MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : _DataStream.Length-2 = {_DataStream?.Length ?? 0}");

			return responseArray;
		}

		/// <summary>
		/// An expectedDataLength of zero or less means waiting the full timeout and returning all
		/// buffered bytes.
		/// </summary>
		public async Task<byte[]> getDataFromMemoryStream(int expectedDataLength, Action<byte[]> readEvent = null, int timeout = 1500)
		{
			MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : expectedDataLength = {expectedDataLength}, timeout = {timeout}");
			MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : _DataStream.Length-1 = {_DataStream?.Length ?? 0}");

			var stopwatch = new Stopwatch();
			stopwatch.Start();

			// Position equals the written length because each write appends at the end: a 20-byte
			// wait ends once 20 bytes have arrived, and 25 buffered bytes yield the first 20.
			while ((expectedDataLength <= 0) || (_DataStream.Position < expectedDataLength))
			{
				await Task.Delay(10);
				stopwatch.Stop();

				if (stopwatch.ElapsedMilliseconds > timeout)
				{
					MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : TIME-OUT ");
					break;
				}
				stopwatch.Start();
			}

			byte[] responseArray = null;

			lock (_Locker)
			{
				if (_DataStream.Length == 0)
				{
					MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : no data read");

					return null;
				}

				var responseSrc = _DataStream.ToArray();

				_DataStream.Dispose();
				_DataStream = new MemoryStream();

				if (expectedDataLength > 0)
				{
					responseArray = responseSrc.Take(expectedDataLength).ToArray();
					var remainingData = responseSrc.Skip(expectedDataLength).Take(responseSrc.Length).ToArray();
					_DataStream.Write(remainingData, 0, remainingData.Length);
				}
				else
				{
					responseArray = responseSrc;
				}
			}

			// readEvent receives the same array that is returned.
			readEvent?.Invoke(responseArray);

			initDataStream();

			MPosDebug.WriteLine($@"MPosDeviceDataProcessor getDataFromMemoryStream : _DataStream.Length-2 = {_DataStream?.Length ?? 0}");

			return responseArray;
		}
	}
}
