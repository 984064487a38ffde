/*
 * Maps a boolean binding value to Visible when it is true. Otherwise it returns Collapsed, or
 * Hidden when the converter parameter is the string "hidden" in any letter case.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RentaRa.Common.Converters
{
	public class BoolToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{

			string hiddenVisibility = parameter as string;
			Visibility newVisibility = hiddenVisibility != null && hiddenVisibility.ToLower().Equals("hidden") ? Visibility.Hidden : Visibility.Collapsed;

			// A null, a non-bool or a false value all fall through to the chosen hidden
			// visibility.
			if (value is bool val && val)
			{
				return Visibility.Visible;
			}
			else
			{
				return newVisibility;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
