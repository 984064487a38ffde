/*
 * Lists an enum type's values as a lazily cast sequence of T, which must be that same enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.Common.Extensions
{
	public static class EnumExtensions
	{
		public static IEnumerable<T> ToList<T>(this Type inputEnumType) where T : Enum
		{
			var results = Enum.GetValues(inputEnumType);

			return results.Cast<T>();
		}
	}
}
