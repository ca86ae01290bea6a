/*
 * Writes one stored (uncompressed) deflate block. It writes a three-bit header, aligns to a byte
 * boundary, writes the length and its one's complement, then copies that many raw input bytes and
 * consumes them from the input.
 */
using System;

namespace Unity.IO.Compression
{
	internal class CopyEncoder
	{
		private const int PaddingSize = 5;
		private const int MaxUncompressedBlockSize = 65536;

		public CopyEncoder()
		{
		}

		public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
		{
            int count = 0;
            if (input != null)
            {
                // Takes only what fits after reserving PaddingSize bytes and subtracting pending
                // bits: 100 free bytes, 3 pending bits and 500 input bytes give 100 - 5 - 3 = 92.
                count = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
                // Caps the count at 65531 so it fits the 16-bit length field.
                if (count > MaxUncompressedBlockSize - PaddingSize)
                {
                    count = MaxUncompressedBlockSize - PaddingSize;
                }
            }
            if (isFinal)
            {
                // Three header bits with value 1 set the final-block flag, and the two block-type
                // bits stay 0, which marks a stored block.
                output.WriteBits(3, 1u);
            }
            else
            {
                output.WriteBits(3, 0u);
            }
            // The length fields of a stored block start on a byte boundary, so the pending header
            // bits are flushed first.
            output.FlushBits();
            // A null input still produces a header and a zero-length block.
            this.WriteLenNLen((ushort)count, output);
            if (input != null && count > 0)
            {
                output.WriteBytes(input.Buffer, input.StartIndex, count);
                input.ConsumeBytes(count);
            }
        }

		private void WriteLenNLen(ushort len, OutputBuffer output)
		{
			output.WriteUInt16(len);
			// NLEN is the bitwise complement of LEN, so length 5 (0x0005) is followed by 0xFFFA.
			ushort value = (ushort)(~len);
			output.WriteUInt16(value);
		}
	}
}
