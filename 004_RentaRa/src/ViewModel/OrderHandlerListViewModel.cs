/*
 * Lists pending order-handling records in a searchable grid and loads the chosen order from the
 * server into the current sales basket as cart lines. A messenger call gives the view model its
 * view; it then pushes unsent orders, reads the local list and binds it, and the search box
 * narrows that list by order number or customer name. Selecting a row tags the selected basket
 * with the order number, and the select or double-click command fetches the order details,
 * rebuilds prices and discounts per line and adds them to the basket. Every handler catches and
 * logs its own exceptions, so failures leave the window open without crashing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using RentaRa.Common;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views.UserControls;
using RentaRa.Views;
using TelreVo;
using TelreVo.DTO;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// View model for the order-handler list window; it works through the view's controls and the
    /// shared basket and sales view models reached through ViewModelLocator.
    /// </summary>
    public class OrderHandlerListViewModel : ViewModelBase
    {
        /// <summary>
        /// Created in InitializeComponentExecute and used there to read the local order-handling
        /// list.
        /// </summary>
        protected OrderHandlerModel OrderHandlerModel;

        #region Variables

        /// <summary>
        /// Sync client used both to push unsent orders when the view opens and to fetch one order's
        /// details when it is chosen.
        /// </summary>
        readonly TelreVoClass _syncClass = new TelreVoClass();
        /// <summary>
        /// Set from the view in InitializeComponentExecute; its TextChanged event drives the
        /// filter.
        /// </summary>
        private TextBox _txtSearch;
        /// <summary>
        /// Grid whose SelectedItem the selection and double-click commands read; it is null until
        /// the view has been passed in.
        /// </summary>
        private DataGrid _dgOrderHandler;
        private OrderHandlerListView _orderHandlerListView;
        /// <summary>
        /// Full list as loaded from the model; search filters always start from this list.
        /// </summary>
        private List<OrderHandlerVM> _listOrderHandler = new List<OrderHandlerVM>();
        /// <summary>
        /// Filtered subset currently shown; it is the full list itself when the search text is
        /// empty.
        /// </summary>
        private List<OrderHandlerVM> _bindListOrderHandler = new List<OrderHandlerVM>();
        /// <summary>
        /// Supplies translated dialog text, using the given English string as the fallback value.
        /// </summary>
        private readonly LanguageDataViewModel _langDataVM = new LanguageDataViewModel();

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Wires the commands and hooks up the view only when a message carrying it arrives, so
        /// nothing touches the grid or search box before that.
        /// </summary>
        public OrderHandlerListViewModel()
        {
            try
            {
                // The same string serves as recipient and token; a sender must use that token to
                // deliver the OrderHandlerListView instance.
                Messenger.Default.Register("OrderHandlerListViewModel", "OrderHandlerListViewModel", (OrderHandlerListView objOrderHandlerListView) => InitializeComponentExecute(objOrderHandlerListView));

                CloseWindowCommand = new RelayCommand<Window>(CloseWindow);

                SelectionChangedCommand = new RelayCommand<object>(SelectionChangedCommandExecute);

                MouseDoubleClickCommand = new RelayCommand<object>(MouseDoubleClickCommandExecute);

                CloseOrderHandlerCommand = new RelayCommand<object>(CloseOrderHandlerCommandExecute);

                SelectOrderHandlerCommand = new RelayCommand<object>(SelectOrderHandlerCommandExecute);

                // Footer height starts at 30 pixels and is set to 0 once the view has been
                // initialised.
                Application.Current.Resources["MasterPageFooterHeight"] = new GridLength(30, GridUnitType.Pixel);

                // Re-applies styles when the display settings change; the static handler does not
                // refer to this instance.
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "OrderHandlerListViewModel", ex.Message, "");
            }
        }

        #endregion

        #region All commands : CloseWindowCommand, SelectionChangedCommand, MouseDoubleClickCommand, CloseOrderHandlerCommand, SelectOrderHandlerCommand

        public ICommand SelectionChangedCommand { get; }
        public ICommand MouseDoubleClickCommand { get; }
        public ICommand CloseOrderHandlerCommand { get; }
        public ICommand SelectOrderHandlerCommand { get; }
        public RelayCommand<Window> CloseWindowCommand { get; }
        #endregion

        #region Execute commands
        private static void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                CoreHelper.SetStyle();
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "SystemEvents_DisplaySettingsChanged", ex.Message, "");
            }
        }
        /// <summary>
        /// Shared close helper; a null window, such as a sender that was not a Window, is ignored
        /// by the null-conditional call.
        /// </summary>
        private static void CloseWindow(Window window)
        {
            try
            {
                window?.Close();
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "CloseWindow", ex.ToString(), "");
            }
        }

        /// <summary>
        /// A new collection is created on every call, so the GetOrderHandler setter's reference
        /// check always passes and the grid is notified.
        /// </summary>
        private void BindDataGrid()
        {
            try
            {
                GetOrderHandler = new ObservableCollection<OrderHandlerVM>(_bindListOrderHandler);
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "BindDataGrid", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Filters on each keystroke, reading the bound SearchText rather than the text box
        /// directly.
        /// </summary>
        private void OnTxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Case-insensitive substring match on either OrderNumber or CustomerName; for
                // example "ab" matches an order "AB-12" or a customer "Abel". An empty search
                // restores the full list.
                _bindListOrderHandler = !string.IsNullOrEmpty(SearchText) ? _listOrderHandler.Where(x => x.OrderNumber.ToLower().Contains(SearchText.ToLower()) || x.CustomerName.ToLower().Contains(SearchText.ToLower())).ToList() : _listOrderHandler;
                if (_bindListOrderHandler != null)
                    BindDataGrid();
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "OnTxtSearch_TextChanged", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Runs when the messenger delivers the view: sync first, then control wiring, then loading
        /// and binding, then hiding the footer.
        /// </summary>
        private void InitializeComponentExecute(OrderHandlerListView objOrderHandlerListView)
        {
            try
            {
                // Pushes locally stored orders to the API before the list is read, using the
                // configured retry count, retry window and access token.
                _syncClass.SendOrder(PosHandler.PosId, 1, ApplicationVariables.MaxAttemptForOrderSync, ApplicationVariables.SyncAttemptDurationInHours, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);
                _orderHandlerListView = objOrderHandlerListView;
                _dgOrderHandler = _orderHandlerListView.dgOrderHandler;
                _txtSearch = _orderHandlerListView.txtSearch;
                // Subscribed here rather than in the constructor because the text box only exists
                // once the view is known.
                _txtSearch.TextChanged += OnTxtSearch_TextChanged;
                OrderHandlerModel = new OrderHandlerModel();
                // Both references point at the same list at first, so an unfiltered grid shows
                // everything loaded.
                _bindListOrderHandler = _listOrderHandler = OrderHandlerModel.GetOrderHandling();
                BindDataGrid();
                GridLength height = new GridLength(0, GridUnitType.Pixel);
                Application.Current.Resources["MasterPageFooterHeight"] = height;
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "InitializeComponentExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Returns the weight unit suffix for a quantity label, or an empty string when no unit
        /// applies.
        /// </summary>
        public static string GetWeightScale(TilesVM tile, bool isReturn = false)
        {
            try
            {
                // With isReturn set, any non-blank unit is returned whether or not the scale
                // module is active; a null tile on this path throws and the catch returns "".
                if (isReturn && !string.IsNullOrWhiteSpace(tile.WeightUnit))
                {
                    return tile.WeightUnit;
                }

                // Otherwise a unit is shown only when the product-scale module is active and the
                // product requires weighing.
                if (ModulesHandler.IsActiveProductScale)
                {
                    if (tile != null && tile.RequireWeight && !string.IsNullOrWhiteSpace(tile.WeightUnit))
                    {
                        return tile.WeightUnit;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "GetWeightScale", ex.ToString(), "");
                return "";
            }
        }

        /// <summary>
        /// Fetches the order whose number is on the selected basket, resets the sale, then rebuilds
        /// each order line as a cart tile with prices and discount back-calculated. If any product
        /// is unknown locally, an error dialog is shown and no lines are added.
        /// </summary>
        private void GetOrderHandlerProducts()
        {
            try
            {
                // Clears the search so the list is unfiltered the next time the window is shown.
                SearchText = string.Empty;
                var viewModelLocator = new ViewModelLocator();
                // Check if access token is null and fetch a new one if needed
                if (string.IsNullOrEmpty(ApplicationVariables.AccessToken))
                {
                    // Obtains a token up front so the first request is not sent without one.
                    CommonSettings.GetAccessToken(string.Empty, string.Empty);
                }
                OrderHandlerInfoClass orderHandlingInfoResponse;
                var tokenRefreshed = false;
                // Allows exactly one token refresh: on a second unauthorized reply the loop breaks
                // and control falls through to the status check with that reply.
                do
                {
                    orderHandlingInfoResponse = _syncClass.ReceiveOrderHandlingInfo(
                        viewModelLocator.SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber,
                        ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);

                    if (orderHandlingInfoResponse.isUnauthorized)
                    {
                        if (tokenRefreshed)
                        {
                            break;
                        }
                        CommonSettings.GetAccessToken(string.Empty, string.Empty);
                        tokenRefreshed = true;
                    }
                }
                while (orderHandlingInfoResponse.isUnauthorized);

                // A false status takes the else branch, clearing order-handling mode and asking
                // for a valid order number.
                if (orderHandlingInfoResponse.status)
                {
                    // The order number is read before CancelCommandExecute so it can be re-applied
                    // to the basket afterwards through ChangeOrderHandlingMode.
                    var orderHandlerNumber = viewModelLocator.SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber;
                    viewModelLocator.RestaurantSalesViewModel.CancelCommandExecute(true);

                    if (!string.IsNullOrEmpty(orderHandlerNumber))
                    {
                        viewModelLocator.SelectedBasketsViewModel.SelectedBasket.ChangeOrderHandlingMode(true, orderHandlerNumber);
                    }
                    if (orderHandlingInfoResponse.order_handling_info != null)
                    {
                        // Starts empty so that an order with no details skips the missing-product
                        // dialog.
                        var missingProducts = new List<IdValueVM>();
                        if (orderHandlingInfoResponse.order_handling_info.order_details != null && orderHandlingInfoResponse.order_handling_info.order_details.Count > 0)
                        {
                            var productList = orderHandlingInfoResponse.order_handling_info.order_details.Select(pt => new IdValueVM { Id = pt.productId, Value = pt.productName }).ToList();
                            // Collects order products that the local product table does not have,
                            // passing id and name so the names can be listed.
                            missingProducts = viewModelLocator.RestaurantSalesViewModel._salesOrderModel.GetAllMissingProducts(productList);
                        }
                        if (orderHandlingInfoResponse.order_handling_info.customer_info != null)
                        {
                            // The customer is stored and attached to the basket before the
                            // missing-product check, so it stays attached even when the load stops
                            // there; the customer buttons are hidden for an order-handling sale.
                            var customerId = viewModelLocator.RestaurantSalesViewModel._salesOrderModel.InsertCustomer(orderHandlingInfoResponse.order_handling_info.customer_info);
                            viewModelLocator.SelectedBasketsViewModel.SetCustomerToCurrent(customerId, orderHandlingInfoResponse.order_handling_info.customer_info.name);
                            viewModelLocator.RestaurantSalesViewModel.IsRemoveCustomerVisible = Visibility.Collapsed;
                            viewModelLocator.RestaurantSalesViewModel.IsAddCustomerVisible = Visibility.Collapsed;
                        }
                        // Builds one line per missing product name, then shows a generic dialog
                        // and returns before any tile is added.
                        if (missingProducts.Any())
                        {
                            var missingProductsIds = new StringBuilder();
                            foreach (var mprod in missingProducts)
                            {
                                missingProductsIds.AppendLine(mprod.Value);
                            }
                            var confrimInvalidOrderNumberDlg = new UcErrorMessageBox(_langDataVM.GetLangDictValue("OrderProductNotFound", "One or more products that are part of the order are not synchronized with the application. Restart the application to automatically collect new products at the POS and try again."));
                            confrimInvalidOrderNumberDlg.ShowDialog();
                            return;
                        }
                        // Holds the cart index shared by a combo parent and the child lines that
                        // follow it; it is replaced whenever a new parent or standalone line
                        // appears.
                        var childGuid = new Guid();
                        foreach (var orderDetail in orderHandlingInfoResponse.order_handling_info.order_details)
                        {
                            // Prices from the server are the billed unit prices after discount;
                            // the undiscounted prices are derived below.
                            var tileVm = new TilesVM
                            {
                                BillUnitProductPriceInclVat = orderDetail.productPriceIncludingVat,
                                BillUnitProductPriceExclVat = orderDetail.productPriceExcludingVat,
                                BillProductVatRateMultiplier = orderDetail.vatrateMultiplier,
                                ProductName = orderDetail.productName,
                                Quantity = orderDetail.quantity,
                                WeightUnit = orderDetail.weightUnit,
                                ProductDiscountPercentage = orderDetail.totalProductDiscount ?? decimal.Zero,
                                HandlingDiscount = orderDetail.handlingDiscount,
                            };
                            // Both prices stay zero only if neither branch below sets them.
                            decimal productPriceInclVat = decimal.Zero;
                            decimal productPriceExclVat = decimal.Zero;
                            // For a discount in [0, 100) the list price is recovered from the
                            // billed price; e.g. billed 90 incl. VAT at 10% gives 90 / (1 - 0.10)
                            // = 100.
                            if (tileVm.ProductDiscountPercentage >= decimal.Zero && tileVm.ProductDiscountPercentage < 100)
                            {
                                productPriceInclVat = tileVm.ProductDiscountPercentage == decimal.Zero ? tileVm.BillUnitProductPriceInclVat : (tileVm.BillUnitProductPriceInclVat / (decimal.One - tileVm.ProductDiscountPercentage / 100));
                                productPriceExclVat = tileVm.ProductDiscountPercentage == decimal.Zero ? tileVm.BillUnitProductPriceExclVat : (tileVm.BillUnitProductPriceExclVat / (decimal.One - tileVm.ProductDiscountPercentage / 100));
                            }
                            else
                            {
                                // A discount outside that range, including exactly 100, cannot be
                                // inverted, so the catalogue price from the local product table is
                                // used instead.
                                var tDto = new TilesModel().GetProductById(orderDetail.productId, false);
                                productPriceExclVat = tDto.BillUnitProductPriceExclVat;
                                productPriceInclVat = tDto.BillUnitProductPriceInclVat;
                            }
                            // Discount per unit is list minus billed; in the example above 100 -
                            // 90 = 10 per unit.
                            if (tileVm.ProductDiscountPercentage >= decimal.Zero && tileVm.ProductDiscountPercentage < 100)
                            {
                                tileVm.UnitProductDiscount = productPriceInclVat - tileVm.BillUnitProductPriceInclVat;
                                tileVm.ProductPriceInclVat = productPriceInclVat;
                                tileVm.ProductPriceExclVat = productPriceExclVat;
                                tileVm.NormalPriceInclVat = productPriceInclVat;
                            }
                            else
                            {
                                // Outside the range the whole catalogue price counts as the unit
                                // discount, e.g. a 100% discount on a 50 product gives 50.
                                tileVm.UnitProductDiscount = productPriceInclVat;
                                tileVm.ProductPriceInclVat = productPriceInclVat;
                                tileVm.ProductPriceExclVat = productPriceExclVat;
                                tileVm.NormalPriceInclVat = productPriceInclVat;
                            }
                            // Take-away prices mirror the derived prices for lines loaded from an
                            // order.
                            tileVm.ProductTakeAwayPriceExclVat = tileVm.ProductPriceExclVat;
                            tileVm.ProductTakeAwayPriceInclVat = tileVm.ProductPriceInclVat;
                            // The label is the same either way; only the star marks a line that
                            // carries a discount.
                            if (tileVm.UnitProductDiscount > 0)
                            {
                                // G29 drops trailing zeros, so quantity 2.500 with unit kg reads
                                // "2.5kg * " followed by the incl-VAT unit price in N format for
                                // the current culture.
                                tileVm.CartProductQuantityPriceLabel = $"{orderDetail.quantity.ToString("G29").Trim()}{GetWeightScale(tileVm, true)} * " + tileVm.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                                tileVm.StarText = "*";
                            }
                            else
                            {
                                tileVm.CartProductQuantityPriceLabel = $"{orderDetail.quantity.ToString("G29").Trim()}{GetWeightScale(tileVm, true)} * " + tileVm.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                                tileVm.StarText = string.Empty;
                            }
                            // Line totals use the billed (discounted) unit price times quantity,
                            // e.g. 2 x 90 = 180 incl. VAT.
                            tileVm.CartTotalProductPriceInclVat = tileVm.BillUnitProductPriceInclVat * tileVm.Quantity;
                            tileVm.CartTotalProductPriceExclVat = tileVm.BillUnitProductPriceExclVat * tileVm.Quantity;
                            tileVm.ProductVat = orderDetail.totalVatAmount;
                            tileVm.ProductVatRateMultiplier = orderDetail.vatrateMultiplier;
                            tileVm.ProductId = orderDetail.productId;
                            tileVm.IsCombo = orderDetail.isCombo;
                            tileVm.ComboParentProductId = orderDetail.comboParentProductId;
                            tileVm.ProductTakeAwayVatRateMultiplier = orderDetail.vatrateMultiplier;
                            // A missing purchase price is stored as 0.
                            tileVm.ProductPurchasePrice = orderDetail.purchasePrice ?? 0;
                            tileVm.ChildProductsOnReceipt = orderDetail.childProductsOnReceipt;
                            // Marks the tile as coming from a back-office order handling.
                            tileVm.IsFromBOOrderAndHandling = true;
                            // A cart index sent by the server is used as is, keeping lines grouped
                            // the way the order had them.
                            if (orderDetail.cartIndexUuid != null)
                            {
                                tileVm.CartIndexGuid = orderDetail.cartIndexUuid.Value;
                            }
                            else
                            {
                                // Without one, a combo parent or a standalone line starts a new
                                // group, and a combo child joins the group of the line last seen
                                // before it, so order_details order matters.
                                if (orderDetail.isCombo || orderDetail.comboParentProductId == null)
                                {
                                    childGuid = Guid.NewGuid();
                                }
                                tileVm.CartIndexGuid = childGuid;
                            }
                            // Only top-level lines get a line number, computed against the tiles
                            // already in the basket; combo children are added without one.
                            if (orderDetail.comboParentProductId == null)
                            {
                                tileVm.LineNumber = TileHelper.GetNextLineNumber(tileVm, viewModelLocator.SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                                viewModelLocator.SelectedBasketsViewModel.SelectedBasket.AddTile(tileVm);
                            }
                            else
                            {
                                viewModelLocator.SelectedBasketsViewModel.SelectedBasket.AddTile(tileVm);
                            }
                        }
                        // Refreshes the sales screen once after all lines are added rather than
                        // per line.
                        viewModelLocator.RestaurantSalesViewModel.UpdateRestaurantVisuals(false, false, false, false);
                        if (PosHandler.UseCustomerDisplay)
                        {
                            // Sends the new basket total to the customer display when one is
                            // configured.
                            CustomerDisplayHandler.SendToDisplay(viewModelLocator.SelectedBasketsViewModel.SelectedBasket.TotalPay, viewModelLocator.SelectedBasketsViewModel.SelectedBasket.TotalPay);
                        }
                    }
                }
                else
                {
                    viewModelLocator.SelectedBasketsViewModel.SelectedBasket.ChangeOrderHandlingMode(false);
                    var confrimInvalidOrderNumberDlg = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInvalidOrderNum", "Please enter valid Order No."));
                    confrimInvalidOrderNumberDlg.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "GetOrderHandlerProducts", ex.Message, "");
            }
        }

        /// <summary>
        /// Tags the selected basket with the clicked order's number so the select command can later
        /// load it; nothing happens if the selection is empty.
        /// </summary>
        private void SelectionChangedCommandExecute(object sender)
        {
            try
            {
                var orderVm = (OrderHandlerVM)_dgOrderHandler.SelectedItem;
                if (orderVm == null)
                    return;
                var viewModelLocator = new ViewModelLocator();
                // An order already held by any basket is not tagged again, which keeps one order
                // from being loaded into two baskets.
                if (viewModelLocator.SelectedBasketsViewModel.Baskets.Any(x => x.OrderHandlingNumber == orderVm.OrderNumber))
                    return;
                viewModelLocator.SelectedBasketsViewModel.SelectedBasket.ChangeOrderHandlingMode(true, orderVm.OrderNumber);
            }
            catch (Exception ex)
            {
                AppLog.Error("SearchOrdersViewModel", "SelectionChangedCommandExecute", ex.Message, "");
            }
        }

        /// <summary>
        /// Same checks as a selection change, then loads the order and closes the window in one
        /// step.
        /// </summary>
        private void MouseDoubleClickCommandExecute(object sender)
        {
            try
            {
                var orderVm = _dgOrderHandler.SelectedItem as OrderHandlerVM;
                if (orderVm == null)
                    return;
                var viewModelLocator = new ViewModelLocator();
                if (viewModelLocator.SelectedBasketsViewModel.Baskets.Any(x => x.OrderHandlingNumber == orderVm.OrderNumber))
                    return;

                viewModelLocator.SelectedBasketsViewModel.SelectedBasket.ChangeOrderHandlingMode(true, orderVm.OrderNumber);

                // The command parameter is expected to be the window; if it is not, the order
                // still loads and the close is skipped.
                GetOrderHandlerProductsAndCloseWindow(sender as Window);
            }
            catch (Exception ex)
            {
                AppLog.Error("SearchOrdersViewModel", "MouseDoubleClickCommandExecute", ex.Message, "");
            }
        }

        /// <summary>
        /// Reads a product's take-away prices, take-away VAT multiplier and take-away flag by id.
        /// If the product is not found or the query fails, it returns a default
        /// TakeAwayProductProperties.
        /// </summary>
        private TakeAwayProductProperties GetProductsTakeAwayRatesFromDatabaseById(int id)
        {
            var order = new TakeAwayProductProperties();
            try
            {
                using (var db = new BaseDA())
                {
                    // The inner join on TakeAwayVatRateId means a product without a matching VAT
                    // rate row is treated as not found.
                    var product = (from products in db.PTDB.Products join rate in db.PTDB.VatRate on products.TakeAwayVatRateId equals rate.VatRateId select new { ProductId = products.ProductId, TakeAwayPriceInclVat = products.TakeAwayPriceInclVat, TakeAwayPriceExclVat = products.TakeAwayPriceExclVat, IsTakeAway = products.IsTakeAway, TakeAwayVatRateMultiplier = rate.VatRateMultiplier }).FirstOrDefault(x => x.ProductId == id);
                    if (product != null)
                    {
                        order.TakeAwayProductPriceInclVat = product.TakeAwayPriceInclVat;
                        order.TakeAwayProductPriceExclVat = product.TakeAwayPriceExclVat;
                        order.TakeAwayVatRateMultiplier = product.TakeAwayVatRateMultiplier;
                        order.IsTakeAway = product.IsTakeAway;
                    }
                }
            }
            catch (DbEntityValidationException exDbEntityValidationException)
            {
                // Logs each failing property and its message separately, one log entry per
                // validation error.
                foreach (var outerIem in exDbEntityValidationException.EntityValidationErrors)
                {
                    foreach (var innerItem in outerIem.ValidationErrors)
                    {
                        AppLog.Error("OrderHandlerListViewModel", "GetProductsTakeAwayRatesFromDatabaseById(1)", " == >Property: " + innerItem.PropertyName + ", Error: " + innerItem.ErrorMessage ?? "", "");
                    }
                }
            }
            catch (UpdateException ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "GetProductsTakeAwayRatesFromDatabaseById(2)", ex.ToString(), "");
            }
            catch (DbUpdateException ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "GetProductsTakeAwayRatesFromDatabaseById(3)", ex.ToString(), "");
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "GetProductsTakeAwayRatesFromDatabaseById(4)", ex.ToString(), "");
            }
            return order;
        }

        /// <summary>
        /// Loads only when the basket already carries an order number, which a grid selection sets;
        /// otherwise the click does nothing.
        /// </summary>
        private void SelectOrderHandlerCommandExecute(object sender)
        {
            try
            {
                var viewModelLocator = new ViewModelLocator();

                if (!string.IsNullOrEmpty(viewModelLocator.SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber))
                {
                    GetOrderHandlerProductsAndCloseWindow(sender as Window);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "SelectOrderHandlerCommandExecute", ex.Message, "");
            }
        }

        /// <summary>
        /// The window closes after the load even when the load showed an error dialog or stopped
        /// early.
        /// </summary>
        private void GetOrderHandlerProductsAndCloseWindow(Window window)
        {
            GetOrderHandlerProducts();
            CloseWindow(window);
        }

        /// <summary>
        /// Clears the search before closing so the window opens unfiltered next time.
        /// </summary>
        private void CloseOrderHandlerCommandExecute(object sender)
        {
            try
            {
                SearchText = string.Empty;
                CloseWindow(sender as Window);
            }
            catch (Exception ex)
            {
                AppLog.Error("OrderHandlerListViewModel", "CloseOrderHandlerCommandExecute", ex.ToString(), "");
            }
        }
        #endregion

        #region Bind Properties

        /// <summary>
        /// Grid source; BindDataGrid replaces it with a new collection rather than editing it in
        /// place.
        /// </summary>
        private ObservableCollection<OrderHandlerVM> _getOrderHandlerProperty = new ObservableCollection<OrderHandlerVM>();

        public ObservableCollection<OrderHandlerVM> GetOrderHandler
        {
            get
            {
                return _getOrderHandlerProperty;
            }

            set
            {
                // Reference comparison: assigning the same collection instance raises no change
                // notification.
                if (_getOrderHandlerProperty == value)
                {
                    return;
                }

                _getOrderHandlerProperty = value;
                RaisePropertyChanged("GetOrderHandler");
            }
        }

        /// <summary>
        /// Bound to the search box; the filter reads this value, so the binding must update it
        /// before TextChanged runs.
        /// </summary>
        private string _searchTextProperty = string.Empty;

        public string SearchText
        {
            get
            {
                return _searchTextProperty;
            }

            set
            {
                if (_searchTextProperty == value)
                {
                    return;
                }

                _searchTextProperty = value;
                RaisePropertyChanged("SearchText");
            }
        }
        #endregion
    }
}
