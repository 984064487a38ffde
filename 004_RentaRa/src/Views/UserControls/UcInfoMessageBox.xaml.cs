/*
 * Modal message dialog. It shows a message with optional custom button captions, and when OK is
 * pressed it returns a caller-chosen code in OkText.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// Interaction logic for UcInfoMessageBox.xaml
    /// </summary>
    public partial class ucInfoMessageBox : Window
    {
        public string OkText = string.Empty;
        public ucInfoMessageBox(string title, string displayMessage, string textOk = "", string textCancel = "", bool isSingleLine = true, string codeOk1 = "")
        {
            InitializeComponent();
            Title = title;


            this.lblDisplayMessage.Text = displayMessage;
            // The code is stored in the button's Tag only when a custom OK caption is given.
            // Otherwise OK yields whatever Tag the XAML sets, or an empty string.
            if (!string.IsNullOrEmpty(textOk))
            {
                btnDialogOk.Content = textOk;
                btnDialogOk.Tag = codeOk1;
            }
            if (!string.IsNullOrEmpty(textCancel))
            {
                btnCancel.Content = textCancel;
            }

            if (!string.IsNullOrWhiteSpace(title))
            {
                lblHeader.Text = title;
            }
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true ends ShowDialog with true. OkText then copies the Tag;
            // for example, codeOk1 "X" gives "X".
            DialogResult = true;
            OkText = btnDialogOk.Tag?.ToString() ?? string.Empty;
        }       

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Close without a DialogResult makes ShowDialog return false, and OkText stays empty.
            this.Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }
    }
}
