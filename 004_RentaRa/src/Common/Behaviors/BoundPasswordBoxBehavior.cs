/*
 * Keeps a PasswordBox's text and a bindable Password dependency property in step in both
 * directions. When the user types, the PasswordChanged handler copies the box text into Password
 * while IsChecked is set, so the property callback ignores that echo. When the binding changes
 * Password, the callback writes the box text through SetPassword or ClearPassword. Both detach the
 * PasswordChanged handler around the write, so the value is not copied back into Password.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace RentaRa.Common.Behaviors
{
    public class BoundPasswordBoxBehavior : Behavior<PasswordBox>
    {
        public BoundPasswordBoxBehavior() { }

        /// <summary>
        /// BindsTwoWayByDefault lets a plain binding on Password push typed text back to its
        /// source. The default value is null.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(BoundPasswordBoxBehavior), new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        public bool IsChecked { get; private set; }

        protected override void OnAttached()
        {
            SubscribeToPasswordChanged();
        }

        protected override void OnDetaching()
        {
            UnSubscribeToPasswordChanged();
        }

        public void SubscribeToPasswordChanged()
        {
            if (AssociatedObject == null)
                return;

            AssociatedObject.PasswordChanged += OnBoundPasswordChanged;
        }

        public void UnSubscribeToPasswordChanged()
        {
            if (AssociatedObject == null)
                return;

            AssociatedObject.PasswordChanged -= OnBoundPasswordChanged;
        }

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        public void SetPassword(string newValue)
        {
            if (AssociatedObject == null)
                return;

            UnSubscribeToPasswordChanged();

            AssociatedObject.Password = newValue;

            SubscribeToPasswordChanged();
        }

        public void ClearPassword()
        {
            if (AssociatedObject == null)
                return;

            UnSubscribeToPasswordChanged();

            AssociatedObject.Password = string.Empty;

            SubscribeToPasswordChanged();
        }
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // IsChecked is true only while OnBoundPasswordChanged copies the box text into
            // Password, so that echo stops here; any other change is written into the box.
            if (!(d is BoundPasswordBoxBehavior behavior) || behavior.IsChecked)
                return;

            // A null or non-string value clears the box instead of being written.
            if (!(e.NewValue is string password))
            {
                behavior.ClearPassword();
                return;
            }

            behavior.SetPassword(password);
        }

        private void OnBoundPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox))
                return;
            IsChecked = true;
            Password = passwordBox.Password;
            IsChecked = false;
        }
    }
}
