/*
 * Modal question box with up to four buttons. The constructor sets the texts and puts a caller
 * code in the Tag of the OK, third and fourth buttons. Each of these clicks copies its Tag into
 * OkText and closes with DialogResult true.
 */
using System.Windows;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// Interaction logic for UcQuestionMessageBox.xaml: a question with a yes and a no button, and up to two more answers.
    /// DialogResult is true for any answer but no; OkText then holds the code of the answer given.
    /// </summary>
    public partial class ucQuestionMessageBox : Window
    {
        /// <summary>
        /// Left empty when the box closes by cancel or when the chosen button got no code.
        /// </summary>
        public string OkText = string.Empty;

        public ucQuestionMessageBox(string title, string displayMessage, string textOk = "", string textCancel = "",
            bool isThirdButtonVisible = false, string textThird = "", bool isSingleLine = true, string codeOk1 = "", string codeOk2 = "",
            bool isFourthButtonVisible = false, string textFourth = "", string codeOk3 = "")
        {
            InitializeComponent();
            Title = title;

            lblDisplayMessage.Text = displayMessage;
            // Empty text keeps the button's XAML caption.
            if (!string.IsNullOrEmpty(textOk))
            {
                btnDialogOk.Content = textOk;
            }
            // Set even when codeOk1 is empty, so OK then yields an empty OkText.
            btnDialogOk.Tag = codeOk1;

            if (!string.IsNullOrEmpty(textCancel))
            {
                btnCancel.Content = textCancel;
            }

            // A hidden third or fourth button gets neither text nor code.
            if (isThirdButtonVisible)
            {
                btnThird.Content = textThird;
                btnThird.Tag = codeOk2;
                btnThird.Visibility = Visibility.Visible;
            }

            if (isFourthButtonVisible)
            {
                btnFourth.Content = textFourth;
                btnFourth.Tag = codeOk3;
                btnFourth.Visibility = Visibility.Visible;
            }

            // A blank title leaves the XAML header text, though Title is set regardless.
            if (!string.IsNullOrWhiteSpace(title))
            {
                lblHeader.Text = title;
            }
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            OkText = btnDialogOk.Tag?.ToString() ?? string.Empty;
            DialogResult = true;
        }

        private void btnThird_Click(object sender, RoutedEventArgs e)
        {
            // Example: shown with codeOk2 "print", this click sets OkText to "print" and
            // DialogResult to true.
            OkText = btnThird.Tag?.ToString() ?? string.Empty;
            DialogResult = true;
        }

        private void btnFourth_Click(object sender, RoutedEventArgs e)
        {
            OkText = btnFourth.Tag?.ToString() ?? string.Empty;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // OkText is not touched here, so it stays empty.
            DialogResult = false;
        }
    }
}
