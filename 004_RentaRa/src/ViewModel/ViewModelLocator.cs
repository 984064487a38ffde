using RentaRa.ViewModel.PinCode;
using SalesViewModel = RentaRa.ViewModel.RestaurantSalesViewModel.RestaurantSalesViewModel;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// Creates the view models of the program, one instance each that every screen shares (the Locator resource of App.xaml;
    /// the code also makes its own ViewModelLocator and reaches the same instances).
    /// Each view model joins here when it comes into the build.
    /// </summary>
    public class ViewModelLocator
    {
        #region Private Fields

        private static SalesViewModel _restaurantSalesViewModel;
        private static PinCodeViewModel _pinCodeViewModel;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// The view model of the sales screen (RestaurantSalesView, the main window).
        /// </summary>
        public SalesViewModel RestaurantSalesViewModel
        {
            get { return _restaurantSalesViewModel ?? (_restaurantSalesViewModel = new SalesViewModel()); }
        }

        /// <summary>
        /// The view model of the pin code dialog that a basket of another seller asks for.
        /// </summary>
        public PinCodeViewModel PinCodeViewModel
        {
            get { return _pinCodeViewModel ?? (_pinCodeViewModel = new PinCodeViewModel()); }
        }

        #endregion Public Properties
    }
}
