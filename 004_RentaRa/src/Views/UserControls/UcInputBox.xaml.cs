/*
 * Modal prompt for a single text answer. The constructor fills the labels, buttons and input
 * limits. The OK and skip clicks go through Accept, which checks the trimmed answer against the
 * chosen ValidationType and closes only when it passes, while cancel closes at once. Callers read
 * OkText and Answer after ShowDialog returns.
 */
using RentaRa.Common;
using RentaRa.ViewModel.ViewModel;
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// What an answer typed in the input box must be.
    /// </summary>
    public enum ValidationType
    {
        /// <summary>
        /// No check: any answer, an empty one included, is accepted.
        /// </summary>
        None,
        Email,
        /// <summary>
        /// Phone number, checked by PhoneNumberRegex after spaces are removed.
        /// </summary>
        PhNo
    }

    /// <summary>
    /// Interaction logic for UcInputBox.xaml: asks for one answer. OkText is "ok" or "skip" by the button that closed it ("skip" also for a skip button that bears the OK text), Answer the text typed.
    /// </summary>
    public partial class UcInputBox : Window
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        /// <summary>
        /// An optional leading "+" followed by 4 to 15 digits and nothing else, so dashes or
        /// brackets fail.
        /// </summary>
        private static readonly Regex PhoneNumberRegex = new Regex(@"^\+?[0-9]{4,15}$");

        private readonly LanguageDataViewModel _langDataVM = new LanguageDataViewModel();
        private readonly ValidationType _validationType;

        /// <summary>
        /// Set only as the box closes: "cancel" from btnCancel, else the code Accept receives; it
        /// stays empty if the window is closed another way.
        /// </summary>
        public string OkText = string.Empty;

        public UcInputBox(string title, string question, string defaultAnswer = "", bool isSkipButtonVisible = false, string textSkip = "",
            int maxLength = 0, bool isOnlyNumbers = false, bool isCancelButtonVisible = true, ValidationType validationType = ValidationType.None)
        {
            InitializeComponent();
            Title = title;
            _validationType = validationType;

            if (!string.IsNullOrWhiteSpace(title))
            {
                lblHeader.Text = title;
            }
            lblQuestion.Text = question;
            txtAnswer.Text = defaultAnswer ?? string.Empty;
            // For a WPF TextBox a MaxLength of 0 means no limit, so the default allows any length.
            txtAnswer.MaxLength = maxLength;

            if (isOnlyNumbers)
            {
                txtAnswer.PreviewTextInput += CoreHelper.AllowOnlyNumbers;
            }

            if (isSkipButtonVisible)
            {
                btnSkip.Content = textSkip;
                btnSkip.Visibility = Visibility.Visible;
            }

            btnDialogOk.Content = _langDataVM.GetLangDictValue("btnOk", "OK");
            btnCancel.Content = _langDataVM.GetLangDictValue("btnCancel", "Cancel");
            btnCancel.Visibility = isCancelButtonVisible ? Visibility.Visible : Visibility.Collapsed;

            // A skip button that bears the OK text is the box's confirm button: its callers read "skip" as the answer confirmed.
            if (isSkipButtonVisible && textSkip == _langDataVM.GetLangDictValue("Ok", "OK"))
            {
                // With OK hidden, Enter presses the skip button instead.
                btnDialogOk.Visibility = Visibility.Collapsed;
                btnSkip.IsDefault = true;
            }
        }

        public string Answer
        {
            // Returns the raw text, untrimmed, even though Accept validates a trimmed copy.
            get { return txtAnswer.Text; }
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            Accept("ok");
        }

        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            Accept("skip");
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel skips validation, and DialogResult false makes ShowDialog return false.
            OkText = "cancel";
            DialogResult = false;
        }

        private void Accept(string okText)
        {
            // Example with PhNo: " +47 123 45 678 " trims to "+47 123 45 678", loses its spaces to
            // "+4712345678", has 10 digits and passes.
            string answer = Answer.Trim();
            string error = null;
            if (_validationType == ValidationType.Email && !EmailRegex.IsMatch(answer))
            {
                error = _langDataVM.GetLangDictValue("msgInvalidEmail", "Please enter a valid email address.");
            }
            else if (_validationType == ValidationType.PhNo && !PhoneNumberRegex.IsMatch(answer.Replace(" ", "")))
            {
                error = _langDataVM.GetLangDictValue("msgInvalidPhoneNumber", "Please enter a valid phone number.");
            }

            if (error != null)
            {
                lblValidation.Text = error;
                lblValidation.Visibility = Visibility.Visible;
                // A failed check leaves the window open with the message shown, so the user can
                // correct the answer and press again.
                return;
            }

            OkText = okText;
            DialogResult = true;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Focusing and selecting after rendering lets typed text replace any default answer at
            // once.
            txtAnswer.Focus();
            txtAnswer.SelectAll();
        }
    }
}
