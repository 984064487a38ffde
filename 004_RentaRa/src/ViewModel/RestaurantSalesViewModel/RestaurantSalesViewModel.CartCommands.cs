/*
 * Handles the cart-level commands of the restaurant sales screen: cancelling or clearing the
 * current order, attaching and removing a customer, switching takeaway and return modes, opening
 * the split-bill menu, the cash drawer and the calculator, and fetching an earlier order for
 * returns. Nearly every handler works on SelectedBasketsViewModel.SelectedBasket and then calls
 * OnSelectedBasketChanged, UpdateRestaurantVisuals and RefreshSecondaryScreen so the buttons, the
 * totals and the customer display match the basket. Shared state includes the per-order lists such
 * as _listPayment, whose count decides whether a customer change reprices the cart, as well as the
 * folder stack _stackFolderId and the search window bounds. Z-report counters and journal events
 * are written as actions complete. Each handler catches its own exceptions and logs them through
 * AppLog rather than passing them on, and most of them end by returning focus to the search box.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.BoardManagement.Enums;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Services;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using TelreVo.Common;
using AppLog = RentaRa.Common.AppLog;
using ApplicationVariables = RentaRa.Common.ApplicationVariables;
using CoreHelper = RentaRa.Common.CoreHelper;
using TelreVo.DTO;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Collections.Concurrent;

using System.Windows.Forms;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region ClassMethods

        /// <summary>
        /// Does two different things depending on the basket. If the basket has products or a board
        /// table, the cart is cleared after the user confirms. Otherwise the user leaves the sales
        /// view and the seller is reset to the logged-in user. Passing isFromThread = true skips
        /// the confirmation dialog, so the cart is cleared without user input.
        /// </summary>
        public void CancelCommandExecute(bool isFromThread = false)
        {
            try
            {
                // A basket with no products but with a table option on the board still counts as
                // an order to cancel, so the table booking is discarded instead of leaving the
                // view.
                if (SelectedBasketsViewModel.IsBasketIsNotEmpty ||
                    SelectedBasketsViewModel.SelectedBasket.CartTableObject?.BoardOption != null)
                {
                    #region ClearCart

                    // Starts as true so that the clear runs when the dialog is skipped. ShowDialog
                    // returns bool?, and only an explicit true continues; false or null leaves the
                    // cart untouched.
                    bool? recivedResult = true;

                    if (!isFromThread)
                    {
                        var cancelCartQuestion = new ucQuestionMessageBox(_langDataVM.GetLangDictValue("lblCancelOrder", "Cancel the order"),
                           _langDataVM.GetLangDictValue("msgConfirmClearCart", "Are you sure you want to clear the Products from Cart?"),
                           _langDataVM.GetLangDictValue("lblYes", "Yes"),
                           _langDataVM.GetLangDictValue("lblNo", "No"), false, "", true);
                        recivedResult = cancelCartQuestion.ShowDialog();
                    }
                    if (recivedResult == true)
                    {
                        // A null CartTableObject or TableId is treated as 0, so only baskets bound
                        // to a real table reach the board message.
                        if ((SelectedBasketsViewModel.SelectedBasket.CartTableObject?.TableId ?? 0) > 0) // If Remove Cart Table Booked from Board
                        {
                            // The board is told to discard the table only when online and a board
                            // option exists. When offline, the cart is still cleared but no
                            // message is sent.
                            if (ApplicationVariables.IsInternetAvailable && SelectedBasketsViewModel.SelectedBasket.CartTableObject?.BoardOption != null)
                            {
                                // Send Message to Clear Table
                                Messenger.Default.Send("DiscardChanges", "BoardManagementViewModel");
                            }
                        }

                        // The cancellation is counted once together with the basket's TotalPay.
                        // This runs before ResetCurrentBasket, so the amount is still that of the
                        // order being cancelled.
                        ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfCancelledOrdersValue.ToString(),
                            1, UserInfoDTO.SellerId, SelectedBasketsViewModel.SelectedBasket.TotalPay);

                        CoreHelper.OpenSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo);

                        // From here the per-order working state is reset: pending lists for bong
                        // changes, payments, gift cards, credit notes, search results and temp
                        // numbers are emptied, and the paid summary and modified flag are cleared.
                        // _isClearCart records that the clear happened.
                        AddFromTiles = true;
                        _listBongChangeProduct.Clear();
                        _listPayment.Clear();
                        _listGiftCards.Clear();
                        _listCreditNotes.Clear();
                        _listSearchProducts.Clear();
                        ClearPaidSummaryDetails();
                        _isClearCart = true;
                        _isModifiedValue = false;
                        _listTempNumbers.Clear();

                        ManageNavigationButtons();

                        // The search window is collapsed to 0..0 before
                        // ManageSearchNavigationButtons runs, so the up and down buttons are
                        // judged against an empty range.
                        SearchOverheadStart = 0;
                        SearchOverheadEnd = 0;
                        ManageSearchNavigationButtons();

                        if (PosHandler.UseCustomerDisplay)
                            CustomerDisplayHandler.SetDefaultLogo(false);

                        CoreHelper.OpenSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo);

                        // The basket is reset first, and only then does OnSelectedBasketChanged
                        // rebuild the return, takeaway, order-handling and table buttons and the
                        // user info. Doing it in the other order would derive them from the old
                        // order.
                        SelectedBasketsViewModel.ResetCurrentBasket();
                        OnSelectedBasketChanged();
                        UpdateRestaurantVisuals();
                        RemarksText = string.Empty;

                        OrderReference = string.Empty;
                        ReturnPaymentDescription = string.Empty;
                        // Customer, table and hold reference are removed from the basket. The
                        // empty CustomersVM message sets the customer search view model to "no
                        // customer".
                        SelectedBasketsViewModel.DropCurrentCustomer();
                        SelectedBasketsViewModel.SelectedBasket.DropTableObject();
                        SelectedBasketsViewModel.SelectedBasket.DropOrderOnHoldReferenceNumber();
                        Messenger.Default.Send(new CustomersVM(), "SearchCustomersViewModel_SetCustomer");
                        StringHoldOrderUuid = string.Empty;
                        PlaceTableButtonSource = _placeTableButtonGray;
                        IsRemoveCustomerVisible = Visibility.Collapsed;
                        IsAddCustomerVisible = Visibility.Visible;
                        // If the basket still reports takeaway mode after the reset, the folders
                        // and tiles of the current group are redrawn from the root folder 0.
                        if (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode)
                        {
                            DrawFoldersNew(_selectedGroupId, 0);
                            DrawProductTilesNew(_selectedGroupId, 0);
                        }
                        // The receipt choice returns to the default print option: a localized
                        // label, an empty value and "print" as the stored value.
                        ReceiptTypeTxt = _langDataVM.GetLangDictValue("btnPrint", "Print");
                        ReceiptTypeValue = "";
                        ReceiptTypeDBTxt = "print";

                        // The folder title and back button stay visible only when the folder stack
                        // is deeper than its root entry. For example, a stack holding just [0] has
                        // Count 1 and hides both.
                        IsVisibleLabelFolderTitle = "Hidden";
                        IsVisibleFolderBackButton = "Hidden";
                        if (_stackFolderId.Count > 1)
                        {
                            IsVisibleLabelFolderTitle = "Visible";
                            IsVisibleFolderBackButton = "Visible";
                        }
                        RoundOffVisibility = "Collapsed";

                        // The Byttelapp switch label is reset to Off only when that module is
                        // active.
                        if (RentaRa.Common.ModulesHandler.IsActiveByttelapp)
                        {
                            SwitchIsByttelapp = _langDataVM.GetLangDictValue("Off", "Off");
                        }

                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                                _langDataVM.GetLangDictValue(EnumJournalEventText.JournalClearCart.ToString(), "Product cart is cleared."),
                                UserInfoDTO.SellerId);
                    }
                    #endregion
                }
                else
                {
                    // Empty cart branch: the timer is stopped and the previous view is shown.
                    // SellerId and SellerName are copied back from the logged-in user, so a seller
                    // picked for this cart is not carried forward.
                    StopTimer();
                    PTWindowStack.GoBackView();
                    UserInfoDTO.SellerId = UserInfoDTO.UserId;
                    UserInfoDTO.SellerName = UserInfoDTO.UserName;
                    SelectedBasketsViewModel.DropCurrentCustomer();
                    Messenger.Default.Send(new CustomersVM(), "SearchCustomersViewModel_SetCustomer");
                    IsRemoveCustomerVisible = Visibility.Collapsed;
                    IsAddCustomerVisible = Visibility.Visible;
                }

                // Runs in both branches, and also when the user answered No, so the search box
                // always regains focus.
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so any reset steps that ran before the
                // failure stay applied.
                AppLog.Error("RestaurantSalesViewModel", "CancelCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// When the basket already has a customer, the edit form for that customer opens. Otherwise
        /// the customer search form opens. Afterwards the cart is repriced for the chosen customer,
        /// but only if no payment has been registered yet.
        /// </summary>
        private void CustomerCommandExecute()
        {
            try
            {
                // Guid.Empty (default(Guid)) is the marker for "no customer on this basket".
                if ((SelectedBasketsViewModel.SelectedBasket.CustomerUuid != default(Guid)))
                {
                    ViewModelLocator locatorGen = new ViewModelLocator();
                    // The add/edit view model is given the basket's customer uuid before the
                    // dialog opens, so the dialog edits that customer.
                    locatorGen.AddCustomersViewModel.CustomerUuid = SelectedBasketsViewModel.SelectedBasket.CustomerUuid;
                    AddCustomersView view = new AddCustomersView();
                    view.ShowDialog();
                }
                else
                {
                    AddCustomersViewModel vm = new ViewModelLocator().AddCustomersViewModel;
                    // The add-customer view model's uuid is set to Guid.Empty before the search
                    // form is shown.
                    vm.CustomerUuid = default(Guid);
                    SearchCustomersFormView view = new SearchCustomersFormView();
                    view.ShowDialog();

                    // A journal entry is written only if the basket has a customer name after the
                    // dialog closes. Closing the search form without picking anyone writes
                    // nothing.
                    if (!String.IsNullOrWhiteSpace(SelectedBasketsViewModel.SelectedBasket.CustomerName))
                    {
                        // Insert Journal for Customer is added to cart
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                                _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCustomerAddedToOrder.ToString(), "Customer is added to order.") + " " +
                                _langDataVM.GetLangDictValue("lblCustomerName", "Customer Name") + ": " +
                                SelectedBasketsViewModel.SelectedBasket.CustomerName,
                                UserInfoDTO.SellerId);
                    }
                }

                // Price rules and customer groups are reapplied only while _listPayment is empty.
                // Once any payment is registered, changing the customer leaves line prices as they
                // are.
                if (_listPayment.Count == 0)
                {
                    SelectedBasketsViewModel.SelectedBasket.ApplyPriceRulesAndCustomerGroups(false, false);
                    SelectedBasketsViewModel.SelectedBasket.RefreshBasket();
                    UpdateRestaurantVisuals();
                    RefreshSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen);
                    // The quantity entry is reset to "0" after the reprice.
                    TxtQuantity = "0";
                }

                // Sets the application-wide MasterPageFooterHeight resource to zero pixels once
                // the dialog has closed.
                System.Windows.Application.Current.Resources["MasterPageFooterHeight"] =
                    new GridLength(0, GridUnitType.Pixel);
                // Marked as changed whenever this runs, even if the dialog was closed without
                // changes.
                _isCartChanged = true;
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CustomerCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// The add-customer button shares the same flow, including edit-versus-search selection,
        /// based on whether a customer is already set.
        /// </summary>
        private void AddCustomerCommandExecute()
        {
            CustomerCommandExecute();
        }

        private void RemoveCustomerExecute()
        {
            try
            {
                // The name is captured before DropCurrentCustomer so the journal entry can still
                // name the removed customer.
                var customerName = SelectedBasketsViewModel.SelectedBasket.CustomerName;
                SelectedBasketsViewModel.DropCurrentCustomer();
                Messenger.Default.Send(new CustomersVM(), "SearchCustomersViewModel_SetCustomer");
                // The customer box is re-enabled and the add/remove buttons are recomputed for a
                // basket with no customer.
                IsEnableCustomerBox = true;
                UpdateCustomersButtons();

                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                        _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCustomerRemovedFromOrder.ToString(), "Customer is removed from order.") + " " +
                        _langDataVM.GetLangDictValue("lblCustomerName", "Customer Name") + ": " + customerName,
                        UserInfoDTO.SellerId);

                // As in CustomerCommandExecute, repricing after removal happens only when no
                // payment has been registered.
                if (_listPayment.Count == 0)
                {
                    SelectedBasketsViewModel.SelectedBasket.ApplyPriceRulesAndCustomerGroups(false, false);
                    SelectedBasketsViewModel.SelectedBasket.RefreshBasket();
                    UpdateRestaurantVisuals();
                    RefreshSecondaryScreen(SelectedBasketsViewModel.IsBasketIsNotEmpty ? 2 : 1);
                }
                _isCartChanged = true;
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "RemoveCustomerExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Looks up an earlier order on the server for a return. An explicit order number takes
        /// precedence over the basket's ReturnOrderNumber. There are three possible results: an
        /// empty OrderInfoClass when the number is blank, the server's result otherwise, and null
        /// if an exception occurs, so callers must handle all three.
        /// </summary>
        private TelreVo.DTO.OrderInfoClass GetReturnOrderInfo(string innerReturnOrderNumber = null)
        {
            var orderInfoResult = new TelreVo.DTO.OrderInfoClass();
            // The basket's value is trimmed, while an explicit argument is used as given. This
            // line runs before the try block, so an exception here is not caught below.
            var tmpOrderNumber = innerReturnOrderNumber ?? SelectedBasketsViewModel.SelectedBasket.ReturnOrderNumber.Trim();
            try
            {
                if (String.IsNullOrEmpty(tmpOrderNumber))
                {
                    return orderInfoResult;
                }
                orderInfoResult = _syncClass.ReceiveOrderInfo(
                    tmpOrderNumber,
                    ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);


                // On an unauthorized reply, GetAccessToken is called and the request is sent once
                // more with ApplicationVariables.AccessToken as it then stands. A second
                // unauthorized result is returned as is, with no further retry.
                if (orderInfoResult.isUnauthorized)
                {
                    CommonSettings.GetAccessToken("", "");
                    orderInfoResult = _syncClass.ReceiveOrderInfo(
                        tmpOrderNumber,
                        ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);
                }

                return orderInfoResult;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "GetReturnOrderInfo", ex.Message, "");
                // Returns null here, unlike the empty object returned for a blank order number.
                return null;
            }
        }

        /// <summary>
        /// Opens the percentage discount grid for the whole order, but only after PaymentValidation
        /// passes. The entry field is reset to "0", and _isPercentDiscountFirstEdit marks the next
        /// input as the first edit of that field.
        /// </summary>
        private void OrderDiscountCommandExecute(TilesVM tilesVm)
        {
            try
            {
                if (!PaymentValidation())
                {
                    return;
                }

                TxtPercentageDiscount = "0";
                _isPercentDiscountFirstEdit = true;
                VisibleGridPercentDiscount();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OrderDiscountCommandExecute", ex.Message, "");
            }
        }

        /// <summary>
        /// Moves the search result window up one step by shifting both bounds, so its width stays
        /// the same; for example 5..10 becomes 4..9. The search is run again for the new window,
        /// and then the navigation buttons are updated.
        /// </summary>
        private void UpSearchProductCommandExecute()
        {
            try
            {
                SearchOverheadStart--;
                SearchOverheadEnd--;
                SearchFunction();
                ManageSearchNavigationButtons();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "UpSearchProductCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Mirror of the up command: 5..10 becomes 6..11, then the search and buttons are
        /// refreshed.
        /// </summary>
        private void DownSearchProductCommandExecute()
        {
            try
            {
                SearchOverheadStart++;
                SearchOverheadEnd++;
                SearchFunction();
                ManageSearchNavigationButtons();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "DownSearchProductCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Toggles takeaway mode and then reprices every cart line for the new mode. Base prices
        /// and VAT are switched, discounts recomputed, campaigns re-checked, combo children and
        /// condiments repriced. After the loop, the basket, customer display, Z-report counter and
        /// journal are updated.
        /// </summary>
        private void TakeAwayCommandExecute()
        {
            try
            {
                SelectedBasketsViewModel.SelectedBasket
                    .ChangeTakeAwayMode(!SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);
                // The toolbar is refreshed right after the toggle so the takeaway button shows the
                // new mode.
                OnSelectedBasketChanged();

                // Folder navigation returns to the root: the stack is cleared and 0 pushed, so
                // Count 1 means root. The title and back button are hidden to match.
                _stackFolderId.Clear();
                _stackFolderId.Push(0);
                DrawFoldersNew(_selectedGroupId, 0);
                DrawProductTilesNew(_selectedGroupId, 0);
                FolderTitleContent = string.Empty;
                IsVisibleLabelFolderTitle = "Hidden";
                IsVisibleFolderBackButton = "Hidden";
                LblPreviousFolderId = string.Empty;


                foreach (var tile in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
                {
                    decimal productDiscountPriceInclVatTmp = 0;

                    // Takeaway pricing applies only when the basket is in takeaway mode and the
                    // product itself allows takeaway (tile.IsTakeAway). Other products keep their
                    // normal prices even in takeaway mode.
                    if (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway)
                    {
                        tile.IsComboTakeAway = true;
                    }
                    else
                    {
                        tile.IsComboTakeAway = false;
                    }

                    // Campaigns are re-checked only for products without an open price, and the
                    // new mode is passed in.
                    if (!tile.IsOpenPrice)
                    {
                        _campaignsModel.CheckForCampaignsProducts(tile, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);
                    }

                    // The Bill fields are rebuilt from the product's base price and VAT for the
                    // current mode. Any discount already folded into them is dropped here and
                    // applied again below.
                    tile.BillUnitProductPriceInclVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat;
                    tile.BillUnitProductPriceExclVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway ? tile.ProductTakeAwayPriceExclVat : tile.ProductPriceExclVat;
                    tile.BillProductVatRateMultiplier = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway ? tile.ProductTakeAwayVatRateMultiplier : tile.ProductVatRateMultiplier;
                    tile.BillProductVatRateId = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway ? tile.ProductTakeAwayVatRateId : tile.ProductVatRateId;

                    //Calculate Tile Specific Discounts
                    if (tile.ProductDiscountPercentage > 0)
                    {
                        // A percentage discount is turned into an amount per unit on the new
                        // incl-VAT price, rounded to 2 decimals away from zero. For example, 12.25
                        // at 10% gives 1.225, which becomes 1.23.
                        productDiscountPriceInclVatTmp = Math.Round((tile.BillUnitProductPriceInclVat * (tile.ProductDiscountPercentage / 100)), 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // Without a percentage, the fixed per-unit discount already stored on the
                        // tile is reused unchanged for the new price.
                        productDiscountPriceInclVatTmp = tile.UnitProductDiscount;
                    }

                    decimal productDiscountPriceInclVat = 0;
                    decimal productDiscountPriceExclVat = 0;
                    if (productDiscountPriceInclVatTmp > 0)
                    {
                        // The discounted incl-VAT price is the base minus the discount. The
                        // excl-VAT expression x - (x - x/m) reduces to x/m, so 100 - 10 = 90 with
                        // a multiplier of 1.25 gives 72.00.
                        productDiscountPriceInclVat = Convert.ToDecimal(tile.BillUnitProductPriceInclVat) - productDiscountPriceInclVatTmp;
                        productDiscountPriceExclVat = Math.Round(productDiscountPriceInclVat - (productDiscountPriceInclVat - productDiscountPriceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // With no discount, the undiscounted Bill prices set above are used as
                        // they are.
                        productDiscountPriceInclVat = tile.BillUnitProductPriceInclVat;
                        productDiscountPriceExclVat = tile.BillUnitProductPriceExclVat;
                    }

                    // Line totals are quantity times discounted unit price and are not rounded.
                    // Negative quantities on return lines give negative totals.
                    tile.CartTotalProductPriceInclVat = tile.Quantity * productDiscountPriceInclVat;
                    tile.CartTotalProductPriceExclVat = tile.Quantity * productDiscountPriceExclVat;

                    // Both branches build the same quantity/price label; the only difference is
                    // StarText, which gets "*" plus the price rule name when there is a discount,
                    // a changed price or a comment.
                    if (productDiscountPriceInclVatTmp > decimal.Zero || tile.IsPriceChanged || !string.IsNullOrWhiteSpace(tile.ProductComment))
                    {
                        // The quantity uses invariant culture and the price uses the current
                        // culture's "N" format. For example, 2 with no weight suffix and 45 gives
                        // something like "2 * 45.00".
                        tile.CartProductQuantityPriceLabel = tile.Quantity.ToString(CultureInfo.InvariantCulture).Trim()
                            + TileHelper.GetWeightScale(tile) + " * " + productDiscountPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        tile.StarText = "*" + tile.PriceRuleName;
                    }
                    else
                    {
                        tile.CartProductQuantityPriceLabel = tile.Quantity.ToString(CultureInfo.InvariantCulture).Trim()
                            + TileHelper.GetWeightScale(tile) + " * " + productDiscountPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        tile.StarText = string.Empty;
                    }

                    // The amount stored per unit means a fixed discount carries into the next
                    // toggle unchanged, while a percentage discount is recalculated from the
                    // then-current price.
                    tile.UnitProductDiscount = productDiscountPriceInclVatTmp;
                    // The line VAT is the total minus the total divided by the multiplier,
                    // unrounded. For example, 2 × 90 = 180 with m = 1.25 gives 180 - 144 = 36.
                    tile.ProductVat = tile.Quantity * productDiscountPriceInclVat - tile.Quantity * productDiscountPriceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier);
                    // From here on, the Bill unit prices hold the discounted values that were used
                    // for the totals.
                    tile.BillUnitProductPriceInclVat = productDiscountPriceInclVat;
                    tile.BillUnitProductPriceExclVat = productDiscountPriceExclVat;

                    // For a combo parent, the children are the entries in ListComboProduct whose
                    // ComboParentProductId equals this tile's ProductId. Children follow the
                    // parent's takeaway flag and receive only the parent's percentage discount; a
                    // fixed-amount parent discount is not spread to them.
                    if (tile.IsCombo && SelectedBasketsViewModel.SelectedBasket.ListComboProduct != null && SelectedBasketsViewModel.SelectedBasket.ListComboProduct.Count > 0) // Combo Parent...
                    {
                        decimal comboProductDiscountPriceInclVat = 0;
                        decimal productDiscountPriceTmp = 0;
                        decimal productDiscountPriceExclVatTmp = 0;

                        foreach (var comboProduct in SelectedBasketsViewModel.SelectedBasket.ListComboProduct.Where(x => x.ComboParentProductId == tile.ProductId))
                        {
                            // Reset for each child so a discount computed for one child does not
                            // carry into the next.
                            comboProductDiscountPriceInclVat = 0;
                            comboProduct.BillUnitProductPriceInclVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway ? comboProduct.ProductTakeAwayPriceInclVat : comboProduct.ProductPriceInclVat;
                            comboProduct.BillUnitProductPriceExclVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway ? comboProduct.ProductTakeAwayPriceExclVat : comboProduct.ProductPriceExclVat;

                            if (Convert.ToDecimal(tile.ProductDiscountPercentage) > 0)
                            {
                                comboProductDiscountPriceInclVat = Math.Round((comboProduct.BillUnitProductPriceInclVat * (tile.ProductDiscountPercentage / 100)), 2, MidpointRounding.AwayFromZero);
                            }

                            comboProduct.BillProductVatRateMultiplier = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway ? comboProduct.ProductTakeAwayVatRateMultiplier : comboProduct.ProductVatRateMultiplier;
                            if (comboProductDiscountPriceInclVat > 0)
                            {
                                productDiscountPriceTmp = comboProduct.BillUnitProductPriceInclVat - comboProductDiscountPriceInclVat;
                                productDiscountPriceExclVatTmp = Math.Round(productDiscountPriceTmp - (productDiscountPriceTmp - productDiscountPriceTmp / Convert.ToDecimal(comboProduct.BillProductVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                productDiscountPriceTmp = comboProduct.BillUnitProductPriceInclVat;
                                productDiscountPriceExclVatTmp = comboProduct.BillUnitProductPriceExclVat;
                            }

                            // Campaign rules are checked for every combo child in the new mode,
                            // regardless of open price.
                            _campaignsModel.CheckForCampaignsProducts(comboProduct, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);
                            comboProduct.CartTotalProductPriceInclVat = comboProduct.Quantity * productDiscountPriceTmp;
                            comboProduct.CartTotalProductPriceExclVat = comboProduct.Quantity * productDiscountPriceExclVatTmp;
                            comboProduct.BillUnitProductPriceInclVat = productDiscountPriceTmp;
                            comboProduct.BillUnitProductPriceExclVat = productDiscountPriceExclVatTmp;
                        }
                    }

                    // Condiment prices are read again from the product table for their child
                    // product id. In takeaway mode for a takeaway product, TakeAwayPriceInclVat is
                    // used, falling back to PriceInclVat when it is null.
                    if (tile.ProductCondiments != null)
                    {
                        var controller = new TelreVo.Common.Controller();
                        foreach (var condiment in tile.ProductCondiments)
                        {
                            var condimentProduct = controller.PTDB.Products.FirstOrDefault(p => p.ProductId == condiment.childProduct);

                            if (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway)
                            {
                                condiment.priceInclVat = condimentProduct.TakeAwayPriceInclVat ?? condimentProduct.PriceInclVat;
                            }
                            else
                            {
                                condiment.priceInclVat = condimentProduct.PriceInclVat;
                            }
                        }
                    }
                }

                // Once all lines are repriced, the visuals and basket totals are refreshed. The
                // customer display shows order details if the basket has items, or the default
                // screen if it does not.
                UpdateRestaurantVisuals();
                SelectedBasketsViewModel.SelectedBasket.RefreshBasket();

                RefreshSecondaryScreen(SelectedBasketsViewModel.IsBasketIsNotEmpty
                    ? EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen
                    : EnumGeneric.CustomerDisplayMethod.ShowDefaultScreen);
                SetFocusOnTxtSearch();

                // Counts the toggle once, in the on counter or the off counter depending on the
                // mode just entered.
                ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(
                    SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode ? EnumCounterCodes.NumberOfTakeAwayOn.ToString() : EnumCounterCodes.NumberOfTakeAwayOff.ToString(),
                    1, UserInfoDTO.SellerId);

                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                    _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTakeAwayModeChanged.ToString(), "Takeaway mode is changed.") + " " +
                    _langDataVM.GetLangDictValue("TakeAwayModeIsTurned", "Take Away mode is turned") + ": " +
                    (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode ? "ON" : "OFF"),
                    UserInfoDTO.SellerId);

                // When a pole display is configured, it receives the new TotalPay for both of its
                // amount parameters.
                if (PosHandler.UseCustomerDisplay)
                {
                    CustomerDisplayHandler.SendToDisplay(
                    SelectedBasketsViewModel.SelectedBasket.TotalPay, SelectedBasketsViewModel.SelectedBasket.TotalPay);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "TakeAwayCommandExecute", ex.ToString(), "");
            }
        }


        #endregion

        #region Helpers

        /// <summary>
        /// Checks whether the current order may be split, showing at most one alert. Return lines
        /// are checked first, then gift cards, then prefill vouchers, a zero total, a back-office
        /// order handling number and price rules. Every later check is guarded by
        /// isSplitBillAllowed, so only the first failing rule shows its message. If all checks
        /// pass, the split menu opens. PaymentValidation runs outside the try block.
        /// </summary>
        private void SplitBillCommandExecute()
        {
            if (!PaymentValidation())
            {
                return;
            }

            var isSplitBillAllowed = true;
            try
            {
                var isOrderHaveGiftCards = SelectedBasketsViewModel.SelectedBasket.IsHaveGiftCards;

                foreach (var p in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
                {
                    // A negative quantity marks a return line; the loop stops at the first one
                    // found.
                    if (p.Quantity < 0)
                    {
                        var infoBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgSplitBillNotAllowedForReturnOrder", "Split Bill is not allowed for return order.!"), true);
                        infoBox.ShowDialog();
                        isSplitBillAllowed = false;
                        break;
                    }
                }

                if (isOrderHaveGiftCards && isSplitBillAllowed)
                {
                    var infoBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgSplitBillNotAllowedForGiftCard", "Split Bill is not allowed for gift cards.!"), true);
                    infoBox.ShowDialog();
                    isSplitBillAllowed = false;
                }

                // Example: an order with a prefill voucher and a zero total shows only the voucher
                // message, because the remaining checks are else-if branches.
                if (SelectedBasketsViewModel.SelectedBasket.IsHavePrefillVouchers && isSplitBillAllowed)
                {
                    var infoBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgSplitBillNotAllowedForPrefillVoucher", "Split Bill is not allowed for prefill voucher."), true);
                    infoBox.ShowDialog();
                    isSplitBillAllowed = false;
                }
                else if (SelectedBasketsViewModel.SelectedBasket.TotalPay == decimal.Zero && isSplitBillAllowed)
                {
                    var infoBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgSplitBillNotAllowedForZeroAmount", "Split Bill is not allowed when order amount is zero.!"), true);
                    infoBox.ShowDialog();
                    isSplitBillAllowed = false;
                }
                else if (!string.IsNullOrWhiteSpace(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber) && isSplitBillAllowed)
                {
                    var infoBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("SplitBillNotAllowedForBackofficeOrder", "Split bill is not allowed for Backoffice order."), true);
                    infoBox.ShowDialog();
                    isSplitBillAllowed = false;
                }
                else if (SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Any(p => p.PriceRuleId > 0) && isSplitBillAllowed)
                {
                    var infoBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("SplitBillNotAllowedForPriceRulesOrder", "Split bill is not allowed for price rules order."), true);
                    infoBox.ShowDialog();
                    isSplitBillAllowed = false;
                }

                if (isSplitBillAllowed)
                {
                    // The clear-cart timer is stopped before the split menu is shown.
                    StopTimerClearCart();
                    IsVisibleSplitMenu = "Visible";
                }
            }
            catch (Exception e)
            {
                AppLog.Error("RestaurantSalesViewModel", "SplitBillCommandExecute", e.ToString(), "");
            }

        }

        /// <summary>
        /// The split menu is hidden and the product-based split view opens with a new
        /// ViewModelLocator.
        /// </summary>
        private void SplitBillByProductsCommandExecute()
        {
            try
            {
                IsVisibleSplitMenu = "Collapsed";
                SwitchToSplitBillView(new ViewModelLocator());
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SplitBillByProductsCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Same as the product split, but it opens the view that splits the total between persons.
        /// </summary>
        private void SplitBillByPersonsCommandExecute()
        {
            try
            {
                IsVisibleSplitMenu = "Collapsed";
                SwitchToSplitTotalView(new ViewModelLocator());
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SplitBillByPersonsCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Closes the split menu without choosing a split and returns focus to the search box.
        /// </summary>
        private void SplitCloseCommandExecute()
        {
            IsVisibleSplitMenu = "Collapsed";
            SetFocusOnTxtSearch();
        }

        private void OpenDrawerCommandExecute()
        {
            try
            {
                // The counter (with amount 0) and the journal event are written only when
                // OpenCashDrawer reports success.
                if (CoreHelper.OpenCashDrawer())
                {
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfCashDrawerOpen.ToString(), 1, UserInfoDTO.SellerId, 0);
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.OpenDrawer.ToString(),
                            _langDataVM.GetLangDictValue(EnumJournalEventText.JournalOpenCashDrawer.ToString(), "Cash drawer is opened."),
                            UserInfoDTO.SellerId);
                }
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OpenDrawerCommandExecute", ex.ToString(), "");
            }
        }

        private void CalculatorCommandExecute()
        {
            try
            {
                // Starts the Windows calculator; if it cannot be started, the error is only
                // logged.
                System.Diagnostics.Process.Start("calc.exe");
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CalculatorCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Toggles return mode. When turning it on, the user is asked for the original order
        /// number: "ok" with a numeric number loads that order through ReturnOrder, "skip" turns
        /// return mode on without an order, and anything invalid shows an alert. When return mode
        /// is already on, it is simply switched off.
        /// </summary>
        private void ReturnProductCommandExecute()
        {
            try
            {
                if (!SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode)
                {
                    var retOrderInputAlert = new UcInputBox(_langDataVM.GetLangDictValue("ReturnAlertTitle", "Register return"), _langDataVM.GetLangDictValue("PleaseEnterOrderNo", "Please Enter Order No. : "), string.Empty, true, _langDataVM.GetLangDictValue("SkipOrderNo", "Skip Order No "));


                    bool? result = retOrderInputAlert.ShowDialog();
                    if (result == true)
                    {
                        // OkText holds which button closed the dialog, as lowercase literals; any
                        // other value changes nothing.
                        switch (retOrderInputAlert.OkText)
                        {
                            case "ok":
                                var orderNum = retOrderInputAlert.Answer.Trim();
                                // The number must be non-empty and pass CoreHelper.IsNumeric, so
                                // an entry such as "A123" is rejected with an alert.
                                if (!String.IsNullOrEmpty(orderNum) && CoreHelper.IsNumeric(orderNum))
                                {
                                    ReturnOrder(SelectedBasketsViewModel.SelectedBasket, orderNum);
                                }
                                else
                                {
                                    var infoBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInvalidOrderNum", "Please enter valid Order No."), true);
                                    infoBox.ShowDialog();
                                }
                                break;
                            case "skip":
                                SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true);
                                break;

                            default:
                                break;
                        }
                    }
                }
                else
                {
                    SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(false);
                }
                // Runs on every path, including a cancelled dialog, so the return button always
                // reflects the basket's current mode.
                OnSelectedBasketChanged();
                // The null-conditional chain makes a missing basket or product list count as
                // empty, which shows the default screen.
                RefreshSecondaryScreen(SelectedBasketsViewModel?.SelectedBasket?.ListTileProduct?.Any() == true
                    ? EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen
                    : EnumGeneric.CustomerDisplayMethod.ShowDefaultScreen);
                SetFocusOnTxtSearch();
            }
            catch (Exception e)
            {
                AppLog.Error("RestaurantSalesViewModel", "ReturnProductCommandExecute", e.Message, "");
                // The return progress bar is collapsed on failure, whatever state ReturnOrder left
                // it in.
                IsVisibleReturnProgressBar = "Collapsed";
            }

        }

        /// <summary>
        /// Rebuilds the toolbar and seller state from the selected basket: the return, takeaway,
        /// order-handling and table buttons, the user info, the customer display and the customer
        /// and seller areas. It also raises a change for SelectedBasketsViewModel so bindings
        /// re-read the basket. It is called after resets, mode toggles and return changes.
        /// </summary>
        private void OnSelectedBasketChanged()
        {
            if (SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode)
            {
                ReturnButtonText = _langDataVM.GetLangDictValue("btnReturnOn", "Return : On");
                ReturnButtonSource = _returnButtonGreen;
            }
            else
            {
                ReturnButtonText = _langDataVM.GetLangDictValue("btnReturn", "Return");
                ReturnButtonSource = _returnButtonRed;
            }

            if (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode)
            {
                // The On text appends a fixed ": On" to PosHandler.TakeAwayButtonText. The Off
                // text uses that setting alone, or an empty string if it is null.
                TakeAwayButtonText = PosHandler.TakeAwayButtonText + ": On";
                TakeAwayButtonSource = _takeAwayButtonGreen;
            }
            else
            {
                TakeAwayButtonText = PosHandler.TakeAwayButtonText ?? "";
                TakeAwayButtonSource = _takeAwayButtonRed;
            }

            // A non-empty order handling number switches the button to blue with the "Save order"
            // label.
            if (string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber))
            {
                OrderHandlingButtonSource = _orderHandlingButtonGray;
                OrderHandlingButtonText = _langDataVM.GetLangDictValue("OrderHandlingOff", "Order Handling Off");
            }
            else
            {
                OrderHandlingButtonSource = _orderHandlingButtonBlue;
                OrderHandlingButtonText = _langDataVM.GetLangDictValue("SaveOrderHandling", "Save order");
            }

            // The table button turns blue only when a table object exists with a TableId above 0.
            PlaceTableButtonSource =
                SelectedBasketsViewModel.SelectedBasket.CartTableObject != null &&
                SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId > 0
                    ? _placeTableButtonBlue
                    : _placeTableButtonGray;

            // A basket with no stored user runs ChangeUserCommand and keeps the resulting current
            // user, so later switches back to this basket reuse it. In both branches, the seller
            // info is taken from UserContainerViewModel.CurrentUserViewModel.
            if (SelectedBasketsViewModel.SelectedBasket.UserViewModel != null)
            {
                SetUserInfo(SelectedBasketsViewModel.UserContainerViewModel.CurrentUserViewModel);
            }
            else
            {
                SelectedBasketsViewModel.UserContainerViewModel.ChangeUserCommand.Execute(SelectedBasketsViewModel);
                SelectedBasketsViewModel.SelectedBasket.UserViewModel = SelectedBasketsViewModel.UserContainerViewModel.CurrentUserViewModel;
                SetUserInfo(SelectedBasketsViewModel.UserContainerViewModel.CurrentUserViewModel);
            }

            // Unlike the takeaway toggle, an empty basket here shows the default logo rather than
            // the default screen.
            RefreshSecondaryScreen(SelectedBasketsViewModel.IsBasketIsNotEmpty
                ? EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen
                : EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo);
            UpdateRestaurantVisuals();
            UpdateCustomersButtons();
            UpdateSellerInfo();
            RaisePropertyChanged("SelectedBasketsViewModel");
        }

        /// <summary>
        /// Copies the chosen user into the static UserInfoDTO. SellerId and UserId both receive the
        /// same UserId, and UserName is set from FirstName while SellerName uses DisplayName.
        /// </summary>
        private void SetUserInfo(RentaRa.ViewModel.Users.UserViewModel user)
        {
            var usr = user;
            UserInfoDTO.SellerName = usr.DisplayName;
            UserInfoDTO.SellerId = usr.UserId;
            UserInfoDTO.UserGroupId = usr.UserGroupId;
            UserInfoDTO.UserName = usr.FirstName;
            UserInfoDTO.UserId = usr.UserId;
        }

        #endregion
    }
}
