using System.Collections.Generic;

namespace RentaRa.Common.Extensions
{
	public static class StringExtensions
	{
		public static string WithoutWhiteSpace(this string inputString)
		{
			return inputString?.Replace(" ", "");
		}

		public static IEnumerable<string> SplitToChunks(this string str, int chunkSize)
		{
			for (int i = 0; i < str.Length / chunkSize; i++)
			{
				yield return str.Substring(i * chunkSize, chunkSize);
			}
		}
	}
}
