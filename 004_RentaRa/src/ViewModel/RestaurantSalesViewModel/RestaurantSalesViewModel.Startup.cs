/*
 * Sets up the restaurant sales screen's view model and keeps it current after the machine resumes.
 * InitializeComponentExecute takes the view, caches its controls and attaches input filters and
 * handlers. It then resets folder, basket and visibility state, loads groups, folders and tiles
 * through SetupDBValuesFirstTime before drawing them, and starts hardware hooks such as the scale,
 * customer display and drawer polling. SetupDBValuesFirstTime fills only lists that are still
 * empty, and keeps tile products in CommonSettings so later loads can reuse them.
 * OnApplicationResume shows a wait cursor while it rechecks internet access and server time on
 * background threads.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using RentaRa.ViewModel.ViewModel;
using GalaSoft.MvvmLight.Command;
using RentaRa.Common;
using RentaRa.ViewModel.Basket;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Services;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Logs the server-time values before and after the refresh, so the two entries show
        /// whether it changed them.
        /// </summary>
        private static async void OnApplicationResume()
        {
            AppLog.Info($"PowerModes.Resume 1...{ApplicationVariables.TimeToCheckServerTime}::{ApplicationVariables.ServerDateTime}");
            PTWindowStack.ShowWaitCursor();
            // Blocks the calling thread for two seconds before the checks begin.
            System.Threading.Thread.Sleep(2000);
            // The internet check finishes before the server time is fetched, and the wait cursor
            // is hidden only after both are done.
            await CheckInternetAvailable();
            await UpdateAppDateTime();
            RentaRa.Common.AppLog.Info($"PowerModes.Resume 2...{ApplicationVariables.TimeToCheckServerTime}::{ApplicationVariables.ServerDateTime}");
            PTWindowStack.HideWaitCursor();
        }

        private static async Task CheckInternetAvailable()
        {
            // Runs the availability check on a thread-pool thread; its returned value is not used
            // here.
            await Task.Run(() =>
            {
                var data = CoreHelper.IsInternetAccessAvailable(false);
            });
        }
        
        private static async Task UpdateAppDateTime()
        {
            // Runs the server-time fetch on a thread-pool thread so the awaiting caller is not
            // blocked.
            await Task.Run(() =>
            {
                CommonSettings.GetServerDateTimeOnStartup();
            });
        }
        /// <summary>
        /// Each list is loaded only when it is empty, so calling this again keeps what is already
        /// loaded. Only the product tile list is checked for null; a null group or folder list
        /// makes Any throw, which is caught below.
        /// </summary>
        internal void SetupDBValuesFirstTime()
        {
			try
			{
				_tilesModel = new TilesModel();
				if (!_listGroups.Any())
				{
					_listGroups = _tilesModel.GetGroups();
				}
				if (!_listFoldersMain.Any())
				{
					_listFoldersMain = _tilesModel.GetFolders();
				}
				if(_listProductTilesMain == null || !_listProductTilesMain.Any())
				{
					_listProductTilesMain= _tilesModel.GetTiles();
				}
				// If the shared cache in CommonSettings is empty, both this instance and the cache
				// are filled from the model; otherwise this instance takes the cached list and
				// skips the reload.
				if (!CommonSettings._listProductTileProducts.Any())
				{
					_listProductTileProductsMain = _tilesModel.GetTileProducts(false);
					CommonSettings._listProductTileProducts = _tilesModel.GetTileProducts(false);
				}
				else
				{
					_listProductTileProductsMain = CommonSettings._listProductTileProducts;
				}
			}
			catch (Exception ex)
			{
				// The error is logged and not rethrown, so the caller goes on to draw with
				// whatever lists did load.
				AppLog.Error(nameof(RestaurantSalesViewModel), nameof(SetupDBValuesFirstTime), ex.ToString(), "");
			}
		}

        /// <summary>
        /// Every cached control field below must be set before the handlers that use them fire. An
        /// exception outside the inner try is logged and skips the rest of the setup.
        /// </summary>
        private void InitializeComponentExecute(RestaurantSalesView objRestaurantSalesView)
        {
            try
            {
                _restaurantSalesView = objRestaurantSalesView;
                _restaurantSalesView.Activated += OnActivated;
                _gridTiles = _restaurantSalesView.gridTiles;
                _dgSearchResults = _restaurantSalesView.dgSearchResults;
                _txtSearch = _restaurantSalesView.txtSearch;
                _txtDiscount = _restaurantSalesView.txtDiscount;
                _txtDiscountValue = _restaurantSalesView.txtDiscountValue;
                _txtAmount = _restaurantSalesView.txtAmount;
                _txtPercentageDiscount = _restaurantSalesView.txtPercentageDiscount;
                _txtChangedPrice = _restaurantSalesView.txtChangedPrice;
                _txtChangedPriceValue = _restaurantSalesView.txtChangePriceValue;
                _spPaymentSummary = _restaurantSalesView.spPaymentSummary;
                _cmbCategories = _restaurantSalesView.cmbCategories;
                _ufgPaymentMethods = _restaurantSalesView.ufgPaymentMethods;
                _txtQuantity = _restaurantSalesView.txtQuantity;
                // Quantity takes a filter that allows negative numbers, and shares its mouse-down
                // handler with the changed-price box.
                _txtQuantity.PreviewTextInput += CoreHelper.AllowNegativeNumbers;
                _txtQuantity.PreviewMouseDown += OnTxtChangedPrice_PreviewMouseDown;
                _txtComments = _restaurantSalesView.txtComments;
                _txtComments.TextChanged += txtComments_TextChanged;

                //weigh devices
                if (ModulesHandler.IsActiveProductScale && PosHandler.IsWeightMachineAvailable)
                {
                    SetWeightCom();
                }

                _txtAmount.PreviewTextInput += CoreHelper.AllowNumbers;
                _txtSearch.KeyDown += OnTxtSearch_KeyDown;
                _txtDiscount.PreviewMouseDown += OnTxtDiscount_PreviewMouseDown;
                _txtDiscount.PreviewTextInput += CoreHelper.AllowNumbers;
                _txtDiscountValue.PreviewTextInput += CoreHelper.AllowOnlyNumbers;
                _txtChangedPrice.PreviewMouseDown += OnTxtChangedPrice_PreviewMouseDown;
                _txtChangedPrice.PreviewTextInput += CoreHelper.AllowNumbers;
                _txtChangedPriceValue.PreviewTextInput += CoreHelper.AllowOnlyNumbers;
                _txtPercentageDiscount.PreviewTextInput += CoreHelper.AllowOnlyNumbers;
                _dgSearchResults.PreviewKeyDown += OnDgSearchResults_PreviewKeyDown;


                // Folder navigation starts at the root: the stack holds only folder id 0, and the
                // folder title and back button are hidden.
                LblPreviousFolderId = "0";

                _stackFolderId.Clear();
                _stackFolderId.Push(0);
                IsAddCustAllow = _searchCustomersModel.isAddCustAllowed();
                IsVisibleLabelFolderTitle = "Hidden";
                IsVisibleFolderBackButton = "Hidden";
                OnSelectedBasketChanged();
                RoundOffVisibility="Collapsed";
                SelectedBasketsViewModel.SelectedBasket.CartDiscountPercent = _langDataVM.GetLangDictValue("lblDiscount", "Discount");
                FillMultipaymentTerminals();
                ManageNavigationButtons();
                SelectedBasketsViewModel?.ResetAllBaskets();
                IsVisibleWasteButton = ModulesHandler.IsActiveWasteProducts ? "Visible" : "Collapsed";
                IsVisibleCondimentButton = ModulesHandler.IsActiveCondiment ? Visibility.Visible : Visibility.Collapsed;
                if (ModulesHandler.IsActiveHoldOrder)
                {
                    RefreshTotalOrders();
                }
                // A failure while loading or drawing tiles ends startup: it shows an error dialog,
                // closes the main window and returns before the rest of the setup runs.
                try
                {
                    SetupDBValuesFirstTime();
                    DrawGroups();
                    // Folders and tiles are both drawn for the currently selected group.
                    DrawFoldersNew(_selectedGroupId);
                    DrawProductTilesNew(_selectedGroupId);
                    _isError = false;
                }
                catch(Exception ex)
                {
                    this._isError = true;
                    AppLog.Error(nameof(RestaurantSalesViewModel), nameof(InitializeComponentExecute), ex.Message, "");
                    UcErrorMessageBox objErrorMsg = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInDrawTiles", "Error in draw folders/tiles.!"), true);
                    objErrorMsg.ShowDialog();
                    System.Windows.Application.Current.MainWindow?.Close();
                    return;
                }
               
                _isCartChanged = false;
                _SearchProductsModel = new SearchProductsModel();

                BindCategory();
                IsVisibleStockDetails = ModulesHandler.IsActiveStockUpdate ? "Visible" : "Collapsed";
                HideSearchResultsPanel();
                TxtSearch = string.Empty;
                SetFocusOnTxtSearch();
                if (PosHandler.UseCustomerDisplay)
                {
                    // Passes the selected basket's TotalPay as both amounts.
                    CustomerDisplayHandler.SendToDisplay(SelectedBasketsViewModel.SelectedBasket.TotalPay, SelectedBasketsViewModel.SelectedBasket.TotalPay, false);
                }
                UpdateCustomersButtons();

                // SaleSecurity is created only when a receipt printer IP and port are both set. An
                // OPOS drawer is claimed first, and the drawer-status timer first fires after 2000
                // ms, then every 1000 ms on a thread-pool thread.
                if (PosHandler.IsIntegratedDrawer)
                {
                    if (!string.IsNullOrWhiteSpace(PosHandler.ReceiptPrinterIp) && !string.IsNullOrWhiteSpace(PosHandler.ReceiptPrinterPort))
                    {
                        objSaleSecurity = new SaleSecurity();
                    }
                    CoreHelper.IsPosScreenOpen = true;
                    if (PosHandler.DrawerConnectionType == "OPOS")
                    {
                        CoreHelper.ClaimDevice();
                    }
                    _timerToCheckDrawerStatus = new System.Threading.Timer(OnTimerToCheckDrawerStatus_Timer, null, 2000, 1000);
                }
                else
                {
                    IsVisiblePOSProgressBar = "Collapsed";
                }
                IsVisibleReturnProgressBar = "Collapsed";
                // Setting the shared footer height resource to zero pixels collapses anything
                // sized by it.
                System.Windows.Application.Current.Resources["MasterPageFooterHeight"] = new GridLength(0.0, GridUnitType.Pixel);
                ViewModelLocator VMLocator = new ViewModelLocator();
                // Sets the page title on the SwitchUsersViewModel reached through a newly created
                // locator.
                VMLocator.SwitchUsersViewModel.PageTitle = "MainSalesScreen";
                // The receipt type defaults to printing: localized display text, the stored value
                // "print" and an empty value.
                ReceiptTypeTxt = _langDataVM.GetLangDictValue("btnPrint", "Print");
                ReceiptTypeDBTxt = "print";
                ReceiptTypeValue = string.Empty;
                terminalPaymentService = new TerminalPaymentService(PosHandler.IsTipsIntegratedTerminalEnabled);
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), nameof(InitializeComponentExecute), ex.Message, "");
            }
        }

        /// <summary>
        /// Exactly one of the add and remove buttons is visible; a missing basket or empty customer
        /// name counts as having no customer.
        /// </summary>
        private void UpdateCustomersButtons()
        {
            IsRemoveCustomerVisible = !string.IsNullOrEmpty(SelectedBasketsViewModel?.SelectedBasket?.CustomerName) ? Visibility.Visible : Visibility.Collapsed;
            IsAddCustomerVisible = string.IsNullOrEmpty(SelectedBasketsViewModel?.SelectedBasket?.CustomerName) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdateSellerInfo()
        {
            // The seller id falls back to 0 when there is no basket or no user on it.
            SellerId = SelectedBasketsViewModel?.SelectedBasket?.UserViewModel?.UserId ?? 0;
            SellerName = SelectedBasketsViewModel?.SelectedBasket?.UserViewModel?.DisplayName;
        }

        private void OnActivated(object sender, EventArgs e)
        {
            // Each time the window is activated, focus returns to the search box so scanning or
            // typing can go on.
            SetFocusOnTxtSearch();
        }

        private void txtComments_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Keeps the end of the comment text in view as it grows.
                _txtComments.ScrollToEnd();
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), nameof(txtComments_TextChanged), ex.Message, "");
            }
        }        

        /// <summary>
        /// Shows the hold-orders badge with the count only when it is above zero; otherwise the
        /// badge is collapsed and its text cleared.
        /// </summary>
        public void RefreshTotalOrders()
        {
             try
            {
                int _TotalHoldOrders = _holdOrdersModel.GetTotalHoldOrders();
                if (_TotalHoldOrders > 0)
                {
                    ViewOnHoldVisibility = "Visible";
                    TotalHoldOrders = _TotalHoldOrders.ToString();
                }
                else
                {
                    ViewOnHoldVisibility = "Collapsed";
                    TotalHoldOrders = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // If the count query fails, the error is logged and the badge keeps its previous
                // values.
                AppLog.Error(nameof(RestaurantSalesViewModel), nameof(RefreshTotalOrders), ex.ToString(), "");
            }


        }

    }
}
