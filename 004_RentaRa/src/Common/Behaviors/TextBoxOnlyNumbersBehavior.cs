/*
 * Blocks typed text that holds any character outside 0-9 by marking PreviewTextInput handled,
 * which stops the input before the element receives it. For example "7" gets through, while "7a"
 * or "-" is blocked.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace RentaRa.Common.Behaviors
{
    public class TextBoxOnlyNumbersBehavior : Behavior<UIElement>
    {
        static readonly Regex Regex = new Regex("[^0-9]+");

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
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// A match on the non-digit pattern means rejection; empty text has no match and counts as
        /// allowed.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            return !Regex.IsMatch(text);
        }
    }
}
