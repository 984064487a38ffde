/*
 * Helpers that strip space characters from a string and lazily cut a string into fixed-size
 * pieces.
 */
using System.Collections.Generic;

namespace RentaRa.Common.Extensions
{
	public static class StringExtensions
	{
		public static string WithoutWhiteSpace(this string inputString)
		{
			// Only the space character is removed, not tabs or newlines, and a null input returns
			// null.
			return inputString?.Replace(" ", "");
		}

		public static IEnumerable<string> SplitToChunks(this string str, int chunkSize)
		{
			// The loop runs ceiling(length / chunkSize) times: a length of 10 with chunkSize 4
			// yields "4, 4, 2" sized chunks. Because the method yields lazily, a zero chunkSize
			// throws DivideByZeroException only once enumeration begins.
			for (int i = 0; i < str.Length / chunkSize + (str.Length % chunkSize == 0 ? 0 : 1); i++)
			{
				yield return str.Substring(i * chunkSize, System.Math.Min(chunkSize, str.Length - i * chunkSize));
			}
		}
	}
}
