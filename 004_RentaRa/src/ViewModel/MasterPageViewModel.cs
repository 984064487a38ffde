using GalaSoft.MvvmLight;
using System.Windows;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The view model of the frame behind the full-screen views (MasterPage): whether its shutdown button shows.
    /// </summary>
    public class MasterPageViewModel : ViewModelBase
    {
        private Visibility _shutdownButtonVisibility = Visibility.Visible;

        public Visibility ShutdownButtonVisibility
        {
            get { return _shutdownButtonVisibility; }
            set { Set(nameof(ShutdownButtonVisibility), ref _shutdownButtonVisibility, value); }
        }
    }
}
