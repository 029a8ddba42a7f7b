/*
 * Reassembles packets that start with the marker bytes 'B','X','L' from reads that may split or
 * merge them, then hands each payload to the base MPosDataParser. Input builds up in _MemStream
 * until a marker appears. Each slice between markers is then decoded, and an incomplete last slice
 * is kept in a fresh stream for the next call. Byte 3 of a packet is its device id and bytes 4 and
 * 5 are a big-endian payload length. The id decides whether the base parser queues the payload as
 * normal data or scans it for status bytes.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
	internal class MPosBgateDataParser : MPosDataParser
	{
		/// <summary>
		/// Holds received bytes that do not yet form a complete packet; it persists between
		/// dataEnqueue calls.
		/// </summary>
		private MemoryStream _MemStream;

		public MPosBgateDataParser(Action<int> statusDataEvent = null, Action<int> normalDataEvent = null) :
			base(statusDataEvent, normalDataEvent)
		{
			MPosDebug.WriteLine($@"MPosDataParser MPosBgateDataParser : constructor");

			_MemStream = new MemoryStream();
		}

		public override void dataEnqueue(byte[] readByteArray, bool isNormalData = false)
		{
			MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : START");

			if (readByteArray != null)
			{
				_MemStream.Write(readByteArray, 0, readByteArray.Length);
			}

			if (_MemStream.Length == 0)
			{
				MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : ZERO LENGTH");
				MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : END");
			}

			var readArrayCopied = _MemStream.ToArray();

			var positions = MPosByteArrayHelper.searchBytePattern(new byte[] { (byte)'B', (byte)'X', (byte)'L' }, readArrayCopied);

			MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : positions.Count = {positions.Count}");

			// With no marker the buffer is kept as is, so a marker split across two reads is found
			// once the rest arrives.
			if (positions.Count == 0)
			{
				MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : no patterns matched");
				MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : END");
				return;
			}

			MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : _MemStream.Position = {_MemStream.Position.ToString()}");
			_MemStream.Dispose();

			// Bytes before the first marker are dropped, because slicing below starts at
			// positions[0]; only an unfinished last packet is written back.
			_MemStream = new MemoryStream();


			for (int i = 0; i < positions.Count; i++)
			{
				byte[] subArray = null;

				if (i + 1 < positions.Count)
					subArray = MPosByteArrayHelper.getSubDataArray(readArrayCopied, positions[i], positions[i + 1] - positions[i]);
				else 
				{ // 마지막 패킷을 받음. 뒤에 패킷 길이만큼 올바르게 도착하지 않으면 저장했다가 다음에 보냄.
					subArray = MPosByteArrayHelper.getSubDataArray(readArrayCopied, positions[i], readArrayCopied.Length);

					if (subArray.Length <= 6)
					{ // B-gate 패킷 헤더 6bytes 조차 제대로 받지 못했음. 추가로 받는 데이터 있을 시 이어 붙여 처리함.
						MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : NEED MORE DATA-1");
						_MemStream.Write(subArray, 0, subArray.Length);
						break;
					}

					// The needed total is the 6-byte header plus the declared payload: bytes 4 and
					// 5 of 0x01 and 0x02 need 1*256+2+6 = 264 bytes.
					if (subArray.Length < (subArray[4] * 256 + subArray[5] + 6))
					{ // B-gate 패킷의 전체 길이만큼 제대로 받지 못했음. 추가로 받는 데이터 있을 시 이어 붙여 처리함.
						MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : subArray.Length = {subArray.Length}, size needed = {subArray[4] * 256 + subArray[5]}{6}");
						MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : NEED MORE DATA-2");
						_MemStream.Write(subArray, 0, subArray.Length);
						break;
					}
				}

				// _DeviceId is set before the base call so that its callbacks report this packet's
				// id.
				_DeviceId = subArray[3];
				int inDeviceId = _DeviceId;
				int inDataLength = subArray[4] * 256 + subArray[5];

				MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : deviceId = {inDeviceId}, dataLength = {inDataLength}");

				switch (inDeviceId)
				{
					case 0x00:
						MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : Command");
						base.dataEnqueue(subArray.Skip(6).Take(inDataLength).ToArray(), true);
						break;

					case 0xFF:
						MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : PnP");
						base.dataEnqueue(subArray.Skip(6).Take(inDataLength).ToArray(), true);
						break;

					default:
						// Ids 0x0A through 0x13 go to the status-byte scan and every other id is
						// passed as normal data; Skip(6).Take drops any bytes past the declared
						// payload.
						base.dataEnqueue(subArray.Skip(6).Take(inDataLength).ToArray(), (inDeviceId >= 0x0A && inDeviceId < 0x14) ? false : true);
						break;
				}
			}
			MPosDebug.WriteLine($@"MPosBgateDataParser dataEnqueue : END");
		}
	}
}
