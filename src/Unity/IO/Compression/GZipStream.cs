/*
 * Implements a one-way gzip Stream whose mode is fixed at construction. Decompress mode wraps
 * System.IO.Compression.GZipStream and only forwards Read. Compress mode keeps a running CRC-32
 * and byte count, passes each Write through CopyEncoder into the reusable 8 KB block via
 * OutputBuffer, and copies each finished block to the underlying stream. The header goes out just
 * before the first block. The output is a complete gzip member only after Dispose writes the final
 * block and the trailer.
 */
using System;
using System.IO;

namespace Unity.IO.Compression
{
	// Compress: one gzip member whose deflate data are CopyEncoder's stored blocks.
	// Decompress: handed on to System.IO.Compression, which reads any deflate data.
	public class GZipStream : Stream
	{
		private static readonly byte[] Header = { 0x1f, 0x8b, 8, 0, 0, 0, 0, 0, 0, 0xff };
		/// <summary>
		/// Static and built on the first Write, so all instances share one table.
		/// </summary>
		private static uint[] crcTable;

		private readonly Stream stream;
		private readonly bool leaveOpen;
		private readonly Stream decoder;
		private readonly CopyEncoder encoder = new CopyEncoder();
		private readonly DeflateInput input = new DeflateInput();
		private readonly OutputBuffer output = new OutputBuffer();
		private readonly byte[] block = new byte[8192];
		private bool headerWritten;
		private bool closed;
		private uint crc = 0xffffffff;
		/// <summary>
		/// A uint count wraps past 4 GiB, which is what the gzip ISIZE field holds: the input
		/// length modulo 2^32.
		/// </summary>
		private uint size;

		public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
		{
			this.stream = stream;
			this.leaveOpen = leaveOpen;
			if (mode == CompressionMode.Decompress)
			{
				decoder = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress, leaveOpen);
			}
		}

		public override bool CanRead { get { return decoder != null && !closed; } }
		public override bool CanWrite { get { return decoder == null && !closed; } }
		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Flush() { stream.Flush(); }

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (decoder == null) throw new NotSupportedException();
			return decoder.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// A zero-length write updates nothing and writes no header; the loop below ends only
			// because GetBlock lowers input.Count on each pass.
			if (decoder != null || closed) throw new NotSupportedException();
			UpdateCrc(buffer, offset, count);
			input.Buffer = buffer;
			input.StartIndex = offset;
			input.Count = count;
			while (input.Count > 0)
			{
				WriteBlock(input, false);
			}
		}

		/// <summary>
		/// The output is reset to the start of the same block array on every call, so only the
		/// BytesWritten bytes of this pass are copied out before the next pass overwrites them.
		/// </summary>
		private void WriteBlock(DeflateInput data, bool isFinal)
		{
			if (!headerWritten)
			{
				stream.Write(Header, 0, Header.Length);
				headerWritten = true;
			}
			output.UpdateBuffer(block);
			encoder.GetBlock(data, output, isFinal);
			stream.Write(block, 0, output.BytesWritten);
		}

		private void UpdateCrc(byte[] buffer, int offset, int count)
		{
			if (crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					// Fills the entry bit by bit with the reflected CRC-32 polynomial; the byte
					// loop below then does one table lookup per input byte.
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				crcTable = table;
			}
			for (int i = offset; i < offset + count; i++)
			{
				crc = crcTable[(crc ^ buffer[i]) & 0xff] ^ (crc >> 8);
			}
			size += (uint)count;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !closed)
			{
				// Set first, so a second Dispose does nothing and later writes throw.
				closed = true;
				if (decoder != null)
				{
					decoder.Dispose();
				}
				else
				{
					// An empty final stored block, then CRC32 and ISIZE, both little-endian.
					WriteBlock(null, true);
					// The register starts at all ones and is inverted here. With no input, crc
					// stays 0xffffffff, so the stored CRC and size are both zero.
					uint c = ~crc;
					byte[] trailer = { (byte)c, (byte)(c >> 8), (byte)(c >> 16), (byte)(c >> 24), (byte)size, (byte)(size >> 8), (byte)(size >> 16), (byte)(size >> 24) };
					stream.Write(trailer, 0, trailer.Length);
					stream.Flush();
					if (!leaveOpen) stream.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
