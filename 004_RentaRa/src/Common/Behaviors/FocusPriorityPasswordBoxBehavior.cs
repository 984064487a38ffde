/*
 * Keeps a PasswordBox focused with the caret after its last character. Attaching focuses the box
 * at once. Each Loaded and each PasswordChanged event focuses it again and calls SetSelection,
 * passing the current password length as both start and length.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace RentaRa.Common.Behaviors
{
    public class FocusPriorityPasswordBoxBehavior : Behavior<PasswordBox>
    {
        public FocusPriorityPasswordBoxBehavior() { }

        protected override void OnAttached()
        {
            if(AssociatedObject == null)
                return;

            AssociatedObject.PasswordChanged += OnPasswordChanged;
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Focus();
        }

        protected override void OnDetaching()
        {
            if(AssociatedObject == null)
                return;

            AssociatedObject.PasswordChanged -= OnPasswordChanged;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            SetFocusLastIndex();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetFocusLastIndex();
        }

        private void SetFocusLastIndex()
        {
            if(AssociatedObject == null)
                return;

            AssociatedObject.Focus();
            SetSelection(AssociatedObject, AssociatedObject.Password.Length, AssociatedObject.Password.Length);
        }

        /// <summary>
        /// Select is looked up by name among the non-public instance methods of the box's runtime
        /// type; if no match is found, the ?. skips the call. With five characters typed, the call
        /// is Select(5, 5).
        /// </summary>
        private static void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            passwordBox
                .GetType()
                .GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic)?
                .Invoke(passwordBox, new object[] { start, length });
        }
    }
}
