/*
 * Modal error dialog that shows the given message and returns true once OK is clicked.
 */
using System.Windows;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// Interaction logic for UcErrorMessageBox.xaml
    /// </summary>
    public partial class UcErrorMessageBox : Window
    {
        public UcErrorMessageBox(string errorMessage, bool isSingleLine = true)
        {

            InitializeComponent();

            lblQuestion.Text = errorMessage;

        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult closes a window opened with ShowDialog and hands true back to
            // the caller.
            DialogResult = true;
        }
    }
}
