/*
 * Turns a left-button press into either a tap or a hold. Pressing starts a DispatcherTimer set to
 * MillisecondsToWait; if it ticks before release, HoldCommand runs, and otherwise the release runs
 * the regular Command, both with CommandParameter. A right-button press runs HoldCommand at once,
 * and touch presses and releases are only marked handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RentaRa.BoardManagement.Controls
{
    public class HoldableButton : Button
    {
        public static readonly DependencyProperty HoldCommandProperty = DependencyProperty.Register(
            "HoldCommand", typeof(ICommand), typeof(HoldableButton), new UIPropertyMetadata(null));

        public static readonly DependencyProperty MillisecondsToWaitProperty = DependencyProperty.Register(
            "MillisecondsToWait", typeof (int), typeof (HoldableButton), new PropertyMetadata(default(int)));

        /// <summary>
        /// Non-null only from a left press until the tick or the release. The release reads it to
        /// tell a tap from a hold that already fired.
        /// </summary>
        private DispatcherTimer _timer;

        public HoldableButton()
        {
            PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
            PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;

            PreviewTouchDown += OnPreviewTouchDown;
            PreviewTouchUp += OnPreviewTouchUp;

            PreviewMouseRightButtonDown += OnPreviewMouseRightButtonDown;
        }

        public int MillisecondsToWait
        {
            get { return (int) GetValue(MillisecondsToWaitProperty); }
            set { SetValue(MillisecondsToWaitProperty, value); }
        }

        public ICommand HoldCommand
        {
            get { return (ICommand) GetValue(HoldCommandProperty); }
            set { SetValue(HoldCommandProperty, value); }
        }

        private void OnPreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            if (_timer != null)
            {
                // Read before the reset, which disables the timer. A null timer here means no
                // press started on this button or the hold already ran, so Command is skipped.
                var res = _timer.IsEnabled;
                ResetAndRemoveTimer();

                if (res)
                {
                    if (Command != null)
                    {
                        Command.Execute(CommandParameter);
                    }
                }
            }

            e.Handled = true;
        }

        private void OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears any leftover timer so a repeated press never leaves two timers running.
            ResetAndRemoveTimer();
            _timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher);
            // With the default of 0 the interval is zero, so the tick can arrive before the
            // release.
            _timer.Interval = TimeSpan.FromMilliseconds(MillisecondsToWait);
            _timer.Tick += Timer_Tick;
            _timer.IsEnabled = true;
            _timer.Start();
            e.Handled = true;
        }

        private void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            HoldCommand?.Execute(CommandParameter);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            HoldCommand?.Execute(CommandParameter);
            
            // Removing the timer makes the coming release skip Command, so a hold never also
            // counts as a tap.
            ResetAndRemoveTimer();
        }

        private void ResetAndRemoveTimer()
        {
            if (_timer != null)
            {
                // Unhooking Tick keeps a stopped timer from calling back into this button.
                _timer.Tick -= Timer_Tick;
                _timer.IsEnabled = false;
                _timer.Stop();
                _timer = null;
            }
        }
    }
}
