/*
 * Limits a TextBox to signed decimal numbers by rejecting any keystroke whose resulting text fails
 * the pattern. The handler is subscribed in OnAttached and removed in OnDetaching.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace RentaRa.Common.Behaviors
{
    public class TextBoxNumbersWithDecimalsAndNegativeBehavior : Behavior<TextBox>
    {
        static readonly Regex Regex = new Regex(@"^[-]?[0-9]+[.,]?[0-9]{0,3}$");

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
            TextBox target = (sender as TextBox);

            // The pattern needs a digit, so a lone "-" would fail; it is let through only when the
            // box is empty.
            if (e.Text == "-" && target?.Text.Length == 0)
            {
                e.Handled = false;
            }
            else
            {
                string text = target.Text.Remove(target.SelectionStart, target.SelectionLength).Insert(target.SelectionStart, e.Text);


                // An optional minus, one or more digits, then an optional '.' or ',' with at most
                // three digits: "-12,345" passes, "-12,3456" is refused.
                e.Handled = !Regex.IsMatch(text);
            }
        }
    }
}
