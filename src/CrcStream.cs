/*
 * Wraps a readable stream and folds each byte that passes through Read into a running CRC-32,
 * which ReadCrc reports at any point. Writing, seeking and setting Position throw. The lookup
 * table is built once per process and shared by every instance.
 */
using System;
using System.IO;

namespace Quarevan.Live
{
	/// <summary>
	/// Passes reads through to another stream and keeps the CRC-32 (IEEE, as zip) of every byte read.
	/// </summary>
	public class CrcStream : Stream
	{
		private static uint[] table = MakeTable();
		private Stream stream;
		/// <summary>
		/// Starts at all ones, and ReadCrc inverts it on the way out; both steps belong to this
		/// CRC-32 variant.
		/// </summary>
		private uint crc = 0xFFFFFFFF;

		public CrcStream(Stream stream)
		{
			this.stream = stream;
		}

		public uint ReadCrc
		{
			get { return crc ^ 0xFFFFFFFF; }
		}

		private static uint[] MakeTable()
		{
			uint[] made = new uint[256];
			for(uint n = 0; n < 256; n++){
				uint c = n;
				for(int k = 0; k < 8; k++){
					// 0xEDB88320 is the reflected IEEE polynomial, so the table serves a
					// right-shifting CRC that takes the least significant bit first.
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				made[n] = c;
			}
			return made;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int read = stream.Read(buffer, offset, count);
			// Only the bytes the inner stream actually returned are folded in, so a read of 0 at
			// end of stream leaves crc unchanged; for "123456789" ReadCrc gives CBF43926.
			for(int i = offset; i < offset + read; i++){
				crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
			}
			return read;
		}

		public override bool CanRead { get { return stream.CanRead; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { return stream.Length; } }
		public override long Position { get { return stream.Position; } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
	}
}
