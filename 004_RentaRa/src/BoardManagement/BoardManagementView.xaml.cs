/*
 * Keeps this window's room board visuals refreshed every five seconds. The constructor asks the
 * view model to clean itself through the messenger, records the window as current, and starts a
 * timer. Each tick stops the timer and checks on the UI thread whether the window is active,
 * enabled and visible and the view model is in its regular state. If so, it rerenders, then
 * restarts the timer unless the window has closed.
 */
using RentaRa.Common.Timers;
using RentaRa.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Timers;
using System.Windows;

namespace RentaRa.BoardManagement
{
    public partial class BoardManagementView : Window
    {
        private readonly TimerWithContainingData<string> _timerToUpdateBoardsView;
        private readonly ViewModelLocator _locator;
        /// <summary>
        /// Written by OnClosed on the UI thread and read by the timer callback on another thread;
        /// volatile so the callback sees the close and does not restart the timer.
        /// </summary>
        private volatile bool _isClosed;

        public static BoardManagementView Current { get; private set; }

        public BoardManagementView()
        {
            InitializeComponent();

            Messenger.Default.Send<string>("CleanViewModel",
                "BoardManagementViewModel");
            RentaRa.Views.PTWindowStack.setWindow = this;
            Current = this;

            _locator = new ViewModelLocator();
            // Interval of 5000 ms; the string payload is empty and not read here.
            _timerToUpdateBoardsView = new TimerWithContainingData<string>(5000, string.Empty);
            _timerToUpdateBoardsView.Elapsed += TimerCallbackToRerenderView;
            _timerToUpdateBoardsView.Start();
        }

        protected override void OnClosed(EventArgs e)
        {
            _isClosed = true;
            _timerToUpdateBoardsView.Elapsed -= TimerCallbackToRerenderView;
            _timerToUpdateBoardsView.Stop();
            base.OnClosed(e);
        }

        private void TimerCallbackToRerenderView(object sender, ElapsedEventArgs args)
        {
            // Stopping first keeps ticks from overlapping while a slow rerender runs.
            _timerToUpdateBoardsView.Stop();
            var isRerender = false;
            var viewModel = _locator.BoardManagementViewModel;

           // Window properties must be read on the UI thread, so the check runs synchronously
           // through the dispatcher before the rerender decision.
           App.Current.Dispatcher.Invoke(() =>
                {
                    isRerender = IsActive && IsEnabled && IsVisible && viewModel.ViewState == Enums.BoardManagementViewState.Regular;
                });

            if (isRerender)
            {
                viewModel.RerenderRoomBoardsVisuals();
            }
            // A close that happened during the rerender leaves the timer stopped.
            if (!_isClosed)
            {
                _timerToUpdateBoardsView.Start();
            }
        }
    }
}
