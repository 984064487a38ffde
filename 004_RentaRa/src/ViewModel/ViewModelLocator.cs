/*
 * Hands out the program's view models, each built the first time its property is read and kept in
 * a static field, so every ViewModelLocator, however often code creates one, returns the same
 * object. Nothing here replaces or disposes an instance, so its state lasts for the whole run;
 * screens reset it through their "Clean" messages instead. View models also reach each other
 * through this class, as SplitBillViewModel does with SelectedBasketsViewModel and
 * SplitTotalViewModel.
 */
using RentaRa.BoardManagement;
using RentaRa.ViewModel.Basket;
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

        /// <summary>
        /// The fields are static rather than per instance, which is what lets a fresh
        /// ViewModelLocator, made on each call elsewhere, see the instances already built. Each
        /// field backs one property below and stays null until that property is first read.
        /// </summary>
        private static SalesViewModel _restaurantSalesViewModel;
        private static PinCodeViewModel _pinCodeViewModel;
        private static CustomKeyBoardViewModel _customKeyBoardViewModel;
        private static HoldOrdersViewModel _holdOrdersViewModel;
        private static DepartmentStockViewModel _departmentStockViewModel;
        private static UseGiftCardsViewModel _useGiftCardsViewModel;
        private static UseCreditNotesViewModel _useCreditNotesViewModel;
        private static AddCustomersViewModel _addCustomersViewModel;
        private static SearchCustomersViewModel _searchCustomersViewModel;
        private static SwitchUsersViewModel _switchUsersViewModel;
        private static SelectedBasketsViewModel _selectedBasketsViewModel;
        private static SplitTotalViewModel _splitTotalViewModel;
        private static WasteViewModel _wasteViewModel;
        private static PrefillVoucherViewModel _prefillVoucherViewModel;
        private static DualScreen10ViewModel _dualScreen10ViewModel;
        private static SmartWavesSelectCampaignViewModel _smartWavesSelectCampaignViewModel;
        private static SplitBillViewModel _splitBillViewModel;
        private static UseCustomerVoucherViewModel _useCustomerVoucherViewModel;
        private static PrefillVoucherAmountViewModel _prefillVoucherAmountViewModel;
        private static BoardManagementViewModel _boardManagementViewModel;
        private static MasterPageViewModel _masterPageViewModel;
        private static CheckInCheckOutViewModel _checkInCheckOutViewModel;
        private static CondimentListViewModel _condimentListViewModel;
        private static OrderHandlerListViewModel _orderHandlerListViewModel;
        private static TipsModuleViewModel _tipsModuleViewModel;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// The view model of the sales screen (RestaurantSalesView, the main window).
        /// </summary>
        public SalesViewModel RestaurantSalesViewModel
        {
            // The ?? builds the view model only while the field is still null and stores it in the
            // same expression: the first read creates a SalesViewModel and returns it, and every
            // later read returns that stored one. SalesViewModel is the using alias for the
            // RestaurantSalesViewModel class, which lives in a namespace of the same name.
            get { return _restaurantSalesViewModel ?? (_restaurantSalesViewModel = new SalesViewModel()); }
        }

        /// <summary>
        /// The view model of the pin code dialog that a basket of another seller asks for.
        /// </summary>
        public PinCodeViewModel PinCodeViewModel
        {
            // The pin code dialog of another seller's basket uses this one instance, so what it
            // holds stays from one dialog to the next until something resets it.
            get { return _pinCodeViewModel ?? (_pinCodeViewModel = new PinCodeViewModel()); }
        }

        public HoldOrdersViewModel HoldOrdersViewModel
        {
            get { return _holdOrdersViewModel ?? (_holdOrdersViewModel = new HoldOrdersViewModel()); }
        }

        public DepartmentStockViewModel DepartmentStockViewModel
        {
            get { return _departmentStockViewModel ?? (_departmentStockViewModel = new DepartmentStockViewModel()); }
        }

        public UseGiftCardsViewModel UseGiftCardsViewModel
        {
            get { return _useGiftCardsViewModel ?? (_useGiftCardsViewModel = new UseGiftCardsViewModel()); }
        }

        public UseCreditNotesViewModel UseCreditNotesViewModel
        {
            get { return _useCreditNotesViewModel ?? (_useCreditNotesViewModel = new UseCreditNotesViewModel()); }
        }

        public AddCustomersViewModel AddCustomersViewModel
        {
            get { return _addCustomersViewModel ?? (_addCustomersViewModel = new AddCustomersViewModel()); }
        }

        public SearchCustomersViewModel SearchCustomersViewModel
        {
            get { return _searchCustomersViewModel ?? (_searchCustomersViewModel = new SearchCustomersViewModel()); }
        }

        public SwitchUsersViewModel SwitchUsersViewModel
        {
            get { return _switchUsersViewModel ?? (_switchUsersViewModel = new SwitchUsersViewModel()); }
        }

        public CustomKeyBoardViewModel CustomKeyBoardViewModel
        {
            get { return _customKeyBoardViewModel ?? (_customKeyBoardViewModel = new CustomKeyBoardViewModel()); }
        }

        public SelectedBasketsViewModel SelectedBasketsViewModel
        {
            // The sale's basket lives here. SplitBillViewModel and SplitTotalViewModel copy its
            // lines when they open, and SplitBillViewModel writes the paid part into it, so they
            // must all see one instance.
            get { return _selectedBasketsViewModel ?? (_selectedBasketsViewModel = new SelectedBasketsViewModel()); }
        }

        public SplitTotalViewModel SplitTotalViewModel
        {
            // SplitBillViewModel.SaleSaved zeroes PersonsLeft through a new locator, and that
            // reaches the split-by-persons state only because this field is shared. If no instance
            // exists yet, that call builds one.
            get { return _splitTotalViewModel ?? (_splitTotalViewModel = new SplitTotalViewModel()); }
        }

        public WasteViewModel WasteViewModel
        {
            get { return _wasteViewModel ?? (_wasteViewModel = new WasteViewModel()); }
        }

        public DualScreen10ViewModel DualScreen10ViewModel
        {
            get { return _dualScreen10ViewModel ?? (_dualScreen10ViewModel = new DualScreen10ViewModel()); }
        }

        public SmartWavesSelectCampaignViewModel SmartWavesSelectCampaignViewModel
        {
            get { return _smartWavesSelectCampaignViewModel ?? (_smartWavesSelectCampaignViewModel = new SmartWavesSelectCampaignViewModel()); }
        }

        public PrefillVoucherViewModel PrefillVoucherViewModel
        {
            get { return _prefillVoucherViewModel ?? (_prefillVoucherViewModel = new PrefillVoucherViewModel()); }
        }

        public SplitBillViewModel SplitBillViewModel
        {
            // The constructor registers for the "Clean" message, so the registration happens on
            // the first read of this property. A "Clean" sent before that has no recipient.
            get { return _splitBillViewModel ?? (_splitBillViewModel = new SplitBillViewModel()); }
        }

        public UseCustomerVoucherViewModel UseCustomerVoucherViewModel
        {
            get { return _useCustomerVoucherViewModel ?? (_useCustomerVoucherViewModel = new UseCustomerVoucherViewModel()); }
        }

        public PrefillVoucherAmountViewModel PrefillVoucherAmountViewModel
        {
            get { return _prefillVoucherAmountViewModel ?? (_prefillVoucherAmountViewModel = new PrefillVoucherAmountViewModel()); }
        }

        public BoardManagementViewModel BoardManagementViewModel
        {
            // This instance is shared with SplitBillViewModel, which passes saved sales to it
            // through a new locator, so the board plan and the sale path work on one object.
            get { return _boardManagementViewModel ?? (_boardManagementViewModel = new BoardManagementViewModel()); }
        }

        public MasterPageViewModel MasterPageViewModel
        {
            // A change to ShutdownButtonVisibility is seen by every reader of this property, since
            // they all get this one instance.
            get { return _masterPageViewModel ?? (_masterPageViewModel = new MasterPageViewModel()); }
        }

        public CheckInCheckOutViewModel CheckInCheckOutViewModel
        {
            get { return _checkInCheckOutViewModel ?? (_checkInCheckOutViewModel = new CheckInCheckOutViewModel()); }
        }

        public CondimentListViewModel CondimentListViewModel
        {
            get { return _condimentListViewModel ?? (_condimentListViewModel = new CondimentListViewModel()); }
        }

        public OrderHandlerListViewModel OrderHandlerListViewModel
        {
            get { return _orderHandlerListViewModel ?? (_orderHandlerListViewModel = new OrderHandlerListViewModel()); }
        }

        public TipsModuleViewModel TipsModuleViewModel
        {
            // Like the others, this one is never reset here, and its first read anywhere decides
            // when it is built.
            get { return _tipsModuleViewModel ?? (_tipsModuleViewModel = new TipsModuleViewModel()); }
        }

        #endregion Public Properties
    }
}
