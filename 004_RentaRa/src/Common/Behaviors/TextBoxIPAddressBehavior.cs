/*
 * Checks each typed character in a TextBox before it reaches the text, for IP address entry. It
 * builds the text the keystroke would produce and cancels the input when that text fails the
 * pattern. OnAttached subscribes the handler and OnDetaching removes it.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace RentaRa.Common.Behaviors
{
    public class TextBoxIPAddressBehavior : Behavior<TextBox>
    {
        // pattern for valid characters as you type the IP Address.
        // numbers stick around 3 chars are allowd seperated by a '.' 
        static readonly Regex Regex = new Regex(@"^([0-9]{1,3}[.])?([0-9]{1,3}[.])?([0-9]{1,3}[.])?([0-9]{1,3})?$");

        protected override void OnAttached()
        {
            AssociatedObject.PreviewTextInput += OnTextInput;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewTextInput -= OnTextInput;
        }

        private static void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            // The candidate text drops the selected span and inserts the typed text at the caret;
            // e.g. "192.168" plus "3" typed at the end gives "192.1683", which has four digits in
            // a group, so the input is cancelled.
            e.Handled = !Regex.IsMatch((sender as TextBox).Text.Remove((sender as TextBox).SelectionStart, (sender as TextBox).SelectionLength).Insert((sender as TextBox).SelectionStart, e.Text));
        }
    }
}
