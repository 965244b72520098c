namespace Alvotor.Utilities
{
	public static class ByteOrderTool
	{
		/// <summary>
		/// Reverse the order of the bytes in an unsigned short (16-bit) value.
		/// </summary>
		public static ushort ReverseBytes(ushort value)
		{
			return (ushort) ((value & 0xff) << 8 | (value & 0xff00) >> 8);
		}

		/// <summary>
		/// Reverse the order of the bytes in an unsigned integer (32-bit) value.
		/// </summary>
		public static uint ReverseBytes(uint value)
		{
			return (value & 0x000000FF) << 24 | (value & 0x0000FF00) << 8 |
			       (value & 0x00FF0000) >> 8 | (value & 0xFF000000) >> 24;
		}

		/// <summary>
		/// Reverse the order of the bytes in an unsigned long (64-bit) value.
		/// </summary>
		public static ulong ReverseBytes(ulong value)
		{
			return (value & 0x00000000000000FF) << 56
			       | (value & 0x000000000000FF00) << 40
			       | (value & 0x0000000000FF0000) << 24
			       | (value & 0x00000000FF000000) << 8
			       | (value & 0x000000FF00000000) >> 8
			       | (value & 0x0000FF0000000000) >> 24
			       | (value & 0x00FF000000000000) >> 40
			       | (value & 0xFF00000000000000) >> 56;
		}
	}
}
