/*
 * Limits a TextBox to unsigned numbers with at most two decimals. It checks the text each
 * keystroke would produce and cancels input that does not fit.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace RentaRa.Common.Behaviors
{
    public class TextBoxNumbersWithDecimalsBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// A digit must come first, so ".5" is refused; "3.14" passes, "3.141" does not.
        /// </summary>
        static readonly Regex Regex = new Regex(@"^[0-9]+$|^[0-9]+[.]?[0-9]{0,2}$");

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
            // The selection is replaced by the typed text at the caret before matching.
            e.Handled = !Regex.IsMatch((sender as TextBox).Text.Remove((sender as TextBox).SelectionStart, (sender as TextBox).SelectionLength).Insert((sender as TextBox).SelectionStart, e.Text));
        }
    }
}
