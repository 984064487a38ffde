/*
 * Modal dialog that asks for a password under an optional header and prompt text. OK is accepted
 * only when something was typed, and the caller then reads Password.
 */
using System;
using System.Windows;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// Interaction logic for UcInputPasswordBox.xaml
    /// </summary>
    public partial class UcInputPasswordBox : Window
    {
        public UcInputPasswordBox(string title, string text)
        {

            InitializeComponent();
            Title = title;
            if (!string.IsNullOrWhiteSpace(title))
            {
                lblHeader.Text = title;
            }
            if (!string.IsNullOrEmpty(text))
            {
                lblText.Text = text;
            }            
        }
        
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // An empty password leaves the dialog open. Unlike other inputs, the password is not
            // trimmed.
            if (!string.IsNullOrEmpty( Password))
            {                                
                this.DialogResult = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Sets DialogResult to false explicitly, so callers get false rather than null.
            this.DialogResult = false;
            this.Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Selecting before focusing means typing replaces any existing content.
            pasBox.SelectAll();
            pasBox.Focus();         
        }

        public string Password
        {
            get
            {
                return pasBox.Password;
            }
        }
    }
}
