/*
 * A WPF button that carries an optional integer board number as a bindable dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.Common.Controls
{
	public class ButtonWithBoardNumber : Button
	{
		public int? BoardNumber
		{
			get { return (int?)GetValue(BoardNumberProperty); }
			set { SetValue(BoardNumberProperty, value); }
		}
		/// <summary>
		/// Registered without metadata, so the value defaults to null and a change runs no
		/// callback.
		/// </summary>
		public static readonly DependencyProperty BoardNumberProperty = DependencyProperty.Register("BoardNumber", typeof(int?), typeof(ButtonWithBoardNumber));
	}
}
