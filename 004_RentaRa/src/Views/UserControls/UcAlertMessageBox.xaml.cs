/*
 * Modal alert dialog that shows a message and an optional header; clicking OK closes it with a
 * true result.
 */
using System.Windows;

namespace RentaRa.Views.UserControls
{
	/// <summary>
	/// Interaction logic for UcAlertMessageBox.xaml
	/// </summary>
	public partial class UcAlertMessageBox : Window
	{
		public UcAlertMessageBox(string alertMessage, bool isSingleLine = true, string headerText = "")
		{
			InitializeComponent();
			lblAlert.Text = alertMessage;
			// A blank or whitespace header leaves the header text that is set in XAML.
			if (!string.IsNullOrWhiteSpace(headerText))
			{
				lblHeader.Text = headerText;
			}
		}

		private void btnDialogOk_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
