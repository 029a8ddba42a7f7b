/*
 * Splits a device byte stream into a data queue and a status queue, and signals each through the
 * callbacks given to the constructor. Peripheral frames starting 0x08 0x7E are unwrapped first.
 * The rest is either queued whole as normal data or scanned byte by byte for four-byte status
 * sequences; is1stASB through is4thASB check the allowed value at each position. Partial matches
 * are kept in fields, so a sequence split across two calls is still recognised. Bytes that turn
 * out not to be status go to _dataQueue in arrival order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
	internal class MPosDataParser
	{
		protected event Action<int> _StatusDataEnQueueEvent;
		protected event Action<int> _NormalDataEnQueueEvent;
		/// <summary>
		/// This id is passed to the normal and status callbacks; it stays -1 until a subclass sets
		/// it.
		/// </summary>
		protected int _DeviceId = -1;

		protected static readonly object _Locker = new object(); // 큐 락이 있어야 함.

		/// <summary>
		/// Countdown that drops by one on each scan step while a status sequence is partly matched;
		/// at zero the match position is reset.
		/// </summary>
		protected int _nRepeatCount = 4;

		/// <summary>
		/// Position 0 to 3 of the next expected status byte; 4 means a full sequence was just
		/// collected, and a partial value carries over to the next call.
		/// </summary>
		protected int _statusIdxToCompare = 0;

		/// <summary>
		/// Number of bytes held in _dbASBTemp for the current partial match, so they can be
		/// returned as data if the match fails.
		/// </summary>
		protected int _tempDataIdx = 0;

		/// <summary>
		/// _dbAsBSave holds the status bytes by position, while _dbASBTemp keeps the same bytes in
		/// arrival order for flushing back to data.
		/// </summary>
		protected byte[] _dbAsBSave = new byte[4];
		protected byte[] _dbASBTemp = new byte[8];

		public Queue<byte> _statusQueue { get; private set; } = new Queue<byte>();
		public Queue<byte> _dataQueue { get; private set; } = new Queue<byte>();
		/// <summary>
		/// Staging queue whose bytes are moved into _dataQueue at the end of each scan step.
		/// </summary>
		protected Queue<byte> _tempDataQueue { get; set; } = new Queue<byte>();

		public MPosDataParser(Action<int> statusDataEvent = null, Action<int> normalDataEvent = null) 
		{
			MPosDebug.WriteLine($@"MPosDataParser MPosDataParser : constructor");

			if (statusDataEvent != null)
			{
				_StatusDataEnQueueEvent += statusDataEvent;
			}
			if (normalDataEvent != null)
			{
				_NormalDataEnQueueEvent += normalDataEvent;
			}
		}

		protected bool is1stASB(byte dbData)
		{
			switch (dbData)
			{
				case 0x14:   // 00010 1 0 0
				case 0x5C:   // 01011 1 0 0
				case 0x3C:   // 00111 1 0 0
				case 0x1C:   // 00011 1 0 0
				case 0x10:   // 00010 0 0 0
				case 0x58:   // 01011 0 0 0
				case 0x38:   // 00111 0 0 0
				case 0x18:   // 00011 0 0 0
				case 0x30:   // 00110 0 0 0
				case 0x34:   // 00110 1 0 0
				case 0x54:   // 01010 1 0 0
					return true;
			}
			return false;
		}

		protected bool is2ndASB(byte dbData)
		{
			switch (dbData)
			{
				case 0x00:
				case 0x20:
				case 0x40:
				case 0x60:
				case 0x02:
				case 0x08:
				case 0x04:
				case 0x01:
					return true;
			}
			return false;
		}

		protected bool is3rdASB(byte dbData)
		{
			switch (dbData)
			{
				case 0x00:
				case 0x03:
				case 0x0C:
				case 0x0F:
				case 0x80:
					return true;
			}
			return false;
		}

		protected bool is4thASB(byte dbData)
		{
			switch (dbData)
			{
				case 0x0F:
				case 0x4F:
				case 0x00:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Picks the check for position np; any np outside 0 to 3 never matches.
		/// </summary>
		protected bool compareASB(byte dbByte, int np)
		{
			switch (np)
			{
				case 0: return is1stASB(dbByte);
				case 1: return is2ndASB(dbByte);
				case 2: return is3rdASB(dbByte);
				case 3: return is4thASB(dbByte);
			}
			return false;
		}

		/// <summary>
		/// Clamps a declared length to the bytes actually present after offset: 10 bytes, offset 8
		/// and declared 16 give 2, and an offset past the end gives 0.
		/// </summary>
		private static int getAvailableLength(byte[] data, int offset, long declaredLength)
		{
			long available = Math.Max(0, data.Length - offset);
			return (int)Math.Max(0, Math.Min(declaredLength, available));
		}

		protected bool isPeripheralData(byte[] readByteArray, int idx)
		{
			if (readByteArray[idx] == 0x08 && (idx + 3) <= readByteArray.Length)
			{
				if (readByteArray[idx + 1] != 0x7E)
				{
					return false;
				}
				switch (readByteArray[idx + 2])
				{
					case 0x42:
					case 0x44:
					case 0x49:
					case 0x50:
					case 0x52:
					case 0x53:
						return false;
				}
				return false;
			}
			return false;
		}

		public virtual void dataEnqueue(byte[] readByteArray, bool isNormalData = false)
		{
			int idx = 0;

			if (readByteArray != null)
			{
				MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : readByteArray.Length = {readByteArray.Length.ToString()}");
			}

			// PnP, UHE 등 주변장치(Peripheral)가 보내는 데이터 처리 start
			while (readByteArray.Length > idx && readByteArray[idx] == 0x08)
			{
				// Each pass checks only the start of the array, because the consumed frame is cut
				// off and idx reset at the end of the pass; any other leading byte ends the loop.
				var bytePnPHeader = new byte[] { 0x08, 0x7E, (byte)'P' };
				var byteUHEHeader = new byte[] { 0x08, 0x7E, (byte)'D' };
				var byteCPPHeader = new byte[] { 0x08, 0x7E, (byte)'R' };

				if (readByteArray.Take(bytePnPHeader.Length).SequenceEqual(bytePnPHeader))
				{
					// A PnP frame shorter than its 5-byte header discards all remaining input.
					if (readByteArray.Length < 5)
					{
						readByteArray = Array.Empty<byte>();
						return;
					}

					// Byte 4 is a one-byte payload length, and the callback receives 0xFF as the
					// device id.
					int readLength = getAvailableLength(readByteArray, 5, readByteArray[4]);
					for (int i = 0; i < readLength; i++)
					{
						_dataQueue.Enqueue(readByteArray[5 + i]);
					}

					_NormalDataEnQueueEvent?.Invoke(0xFF);

					idx = idx + 5 + readLength;
				}
				else if (readByteArray.Take(byteUHEHeader.Length).SequenceEqual(byteUHEHeader))
				{
					if (readByteArray.Length < 8)
					{
						readByteArray = Array.Empty<byte>();
						return;
					}

					int deviceId = readByteArray[3];
					// Length is little-endian over bytes 4 to 7, so 0x10 0x00 0x00 0x00 gives 16.
					long declaredLength = readByteArray[4] + (readByteArray[5] * 0x100L) + (readByteArray[6] * 0x100L * 0x100L) + ((long)readByteArray[7] * 0x100L * 0x100L * 0x100L);
					int readLength = getAvailableLength(readByteArray, 8, declaredLength);
					for (int i = 0; i < readLength; i++)
					{
						_dataQueue.Enqueue(readByteArray[8 + i]);
					}

					_NormalDataEnQueueEvent?.Invoke(deviceId);                
				
					idx = idx + 8 + readLength;
				}
				else if (readByteArray.Take(byteCPPHeader.Length).SequenceEqual(byteCPPHeader))
				{
					// This frame type is skipped as six bytes with nothing queued.
					idx = idx + 6; // (1) EOT
				}
				else
				{
					break;
				}

				readByteArray = readByteArray.Skip(idx).ToArray();
				idx = 0;
			}
			// PnP, UHE 등 주변장치(Peripheral)가 보내는 데이터 처리 end


			// Normal Data Process start
			if (isNormalData)
			{
				// Normal data bypasses status detection, and the partial-match fields are left
				// unchanged.
				foreach(var data in readByteArray)
				{
					_dataQueue.Enqueue(data);
				}

				_NormalDataEnQueueEvent?.Invoke(_DeviceId);
				return;
			}
			// Normal Data Process end




			while (idx < readByteArray.Length)
			{
				// A byte matching the expected position extends the match; any other byte either
				// ends a partial match or goes to the staging queue.
				if (compareASB(readByteArray[idx], _statusIdxToCompare))
				{
					_dbAsBSave[_statusIdxToCompare++] = readByteArray[idx];
					_dbASBTemp[_tempDataIdx++] = readByteArray[idx];
					idx++;
					MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : (1) _tempDataIdx = {_tempDataIdx.ToString()}, _statusIdxToCompare = {_statusIdxToCompare.ToString()}");
				}
				else
				{
					if (_statusIdxToCompare != 0) // 상태 바이트를 만들다가 중지된 경우
					{
						// The collected bytes go back to data, and the current byte is examined
						// again as a possible first status byte, which is why idx is not advanced.
						for (int ic = 0; ic < _tempDataIdx; ic++)
						{
							MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : (1) ic = {ic.ToString()}");
							_tempDataQueue.Enqueue(_dbASBTemp[ic]);
						}
						_statusIdxToCompare = 0;
						_tempDataIdx = 0;
						_nRepeatCount = 4;

						MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : continue ");
						continue;       // do not increase idx
					}

					MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : _tempDataQueue.Enqueue, readByteArray[{idx.ToString()}] = {readByteArray[idx].ToString("X2")}");
					_tempDataQueue.Enqueue(readByteArray[idx++]);
				}

				if ((_statusIdxToCompare != 0) && (_statusIdxToCompare != _tempDataIdx)) // 상태 바이트를 만들다가 중지된 경우
				{
					MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : (2) _tempDataIdx = {_tempDataIdx.ToString()}, _statusIdxToCompare = {_statusIdxToCompare.ToString()}");
					for (int ic = 0; ic < _tempDataIdx; ic++)
					{
						MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : (2) ic = {ic.ToString()}");
						_tempDataQueue.Enqueue(_dbASBTemp[ic]);
					}
					_statusIdxToCompare = 0;
					_tempDataIdx = 0;
					_nRepeatCount = 4;
				}

				if (_statusIdxToCompare == 4) // 상태 바이트를 만든 경우
				{
					MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : _statusIdxToCompare = 4");
					_tempDataIdx = 0;
					_nRepeatCount = 4;
					_statusIdxToCompare = 0;

					if (_statusQueue.Count > 12) 
					{
						MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : _statusQueue.clear()");
						_statusQueue.Clear(); // 상태가 쌓여있으면 UI 스레드가 늦게 동작하는 것이므로 버린다. 
					}

					// 시리얼 포트 스레드에서, 바이트 배열의 내용을 바꾸므로 deep 카피.
					for (int ic = 0; ic < 4; ic++)
					{
						MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : (3) ic = {ic.ToString()}");
						_statusQueue.Enqueue(_dbAsBSave[ic]);
					}

					string hexaString = _dbAsBSave.Select(d => d.ToString("X2")).Aggregate((current, next) => current + " " + next);
					MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : _statusQueue Count = {_statusQueue.Count.ToString()}, hexaString = {hexaString}");

					// The callback receives _DeviceId rather than the bytes; the four status bytes
					// are read from _statusQueue.
					_StatusDataEnQueueEvent?.Invoke(_DeviceId);
				}


				if (_statusIdxToCompare != 0) // 상태 초기화
				{
					MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : _statusIdxToCompare != 0,  _nRepeatCount = {_nRepeatCount.ToString()}");

					if (_nRepeatCount == 0)
					{
						_statusIdxToCompare = 0;
						_nRepeatCount = 4;
					}
					else
						_nRepeatCount--;
				}

				// 임시 데이터 버퍼 비우기
				while (_tempDataQueue.Count > 0)
				{
					// Moving staged bytes on every step keeps order: flushed status candidates
					// come before the byte that broke the match.
					_dataQueue.Enqueue(_tempDataQueue.Dequeue());
				}
				_tempDataQueue.Clear();
			}

			MPosDebug.WriteLine($@"MPosDataParser dataEnqueue : _dataQueue.Count = {_dataQueue.Count.ToString()} _statusQueue.Count = {_statusQueue.Count.ToString()}");

			// This fires whenever _dataQueue holds bytes, including bytes from earlier calls,
			// since this method never empties it.
			if (_dataQueue.Count > 0) // data 0x0b response occurs when the tool pressed a cancel button. 2021.09.29
			{
				_NormalDataEnQueueEvent?.Invoke(_DeviceId);
			}
		}
	}
}
