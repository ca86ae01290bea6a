namespace Unity.IO.Compression
{
	// The bytes still waiting to be encoded: a window into the caller's buffer.
	internal class DeflateInput
	{
		public byte[] Buffer { get; set; }
		public int Count { get; set; }
		public int StartIndex { get; set; }

		public void ConsumeBytes(int n)
		{
			StartIndex += n;
			Count -= n;
		}
	}
}
