/*
 * Packs deflate output into a caller-supplied byte array. WriteBits queues bits least significant
 * first and emits each whole byte as it fills. FlushBits zero-pads a partial byte and writes it.
 * WriteBytes flushes pending bits before copying, but WriteUInt16 does not, so callers must flush
 * first. UpdateBuffer resets the position and keeps any pending bits.
 */
namespace Unity.IO.Compression
{
	// Writes deflate output into a byte array: bits least significant first, then whole bytes.
	internal class OutputBuffer
	{
		private byte[] byteBuffer;
		private int pos;
		private uint bitBuf;
		private int bitCount;

		public void UpdateBuffer(byte[] output)
		{
			byteBuffer = output;
			pos = 0;
		}

		public int BytesWritten { get { return pos; } }

		public int FreeBytes { get { return byteBuffer.Length - pos; } }

		public int BitsInBuffer { get { return bitCount; } }

		public void WriteBits(int n, uint bits)
		{
			bitBuf |= bits << bitCount;
			bitCount += n;
			while (bitCount >= 8)
			{
				byteBuffer[pos++] = (byte)bitBuf;
				bitBuf >>= 8;
				bitCount -= 8;
			}
		}

		public void FlushBits()
		{
			if (bitCount > 0)
			{
				byteBuffer[pos++] = (byte)bitBuf;
			}
			bitBuf = 0;
			bitCount = 0;
		}

		public void WriteUInt16(ushort value)
		{
			byteBuffer[pos++] = (byte)value;
			byteBuffer[pos++] = (byte)(value >> 8);
		}

		public void WriteBytes(byte[] bytes, int offset, int count)
		{
			FlushBits();
			System.Array.Copy(bytes, offset, byteBuffer, pos, count);
			pos += count;
		}
	}
}
