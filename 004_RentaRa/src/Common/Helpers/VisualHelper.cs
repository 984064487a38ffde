/*
 * Lazily walks a WPF visual tree depth-first in pre-order. It yields every descendant of type T,
 * including matches nested inside other matches.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RentaRa.Common.Helpers
{
	public static class VisualHelper
	{
		public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
		{
			// A null root yields an empty sequence instead of throwing.
			if (depObj == null) yield break;
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
			{
				var child = VisualTreeHelper.GetChild(depObj, i);
				if (child is T castObj)
				{
					yield return castObj;
				}

				foreach (var childOfChild in FindVisualChildren<T>(child))
				{
					yield return childOfChild;
				}
			}
		}
	}
}
