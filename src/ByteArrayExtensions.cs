using System;

public static class ByteArrayExtensions
{
	/// <summary>
	/// A copy of length bytes of data from start.
	/// </summary>
	public static byte[] SubArray(this byte[] data, int start, int length)
	{
		byte[] result = new byte[length];
		Array.Copy(data, start, result, 0, length);
		return result;
	}
}
