/*
 * Runs the touch commands of the restaurant sales screen. It adds open-price or fixed-price fee
 * tiles to the selected basket, resets the sale and goes back to the menu, edits or deletes a cart
 * line, and handles keypad input for amount, percent, price and quantity panels. Keypad methods
 * build text values one key at a time, and confirm methods parse that text and write it onto the
 * selected basket or onto the tile being edited in _staticTilesVM. They then refresh the visuals,
 * secondary screen, customer display and journal. The edit panel methods share
 * _strEditProductPrice as the base price and _strDiscount as the discount amount, so a discount is
 * always taken from the price last stored there. Errors are written to AppLog and not rethrown.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using RentaRa.BoardManagement.Enums;
using RentaRa.Common;
using Enums = RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.ViewModel.ViewModel;
using RentaRa.ViewModel.Basket;
using RentaRa.BoardManagement.Models;


namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    /// <summary>
    /// ViewModel for MainWindow only used in case of Restaurant licence
    /// </summary>
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region Fields And Variables

        #region UpdatedProperties
        private void AddFeeProductInCart(TilesVM tilesVm)
        {
            // Adds one unit of the given tile to the selected basket as a new line. For open-price
            // tiles, the enter-price dialog is shown first and the entered amount is read back
            // from GiftCardAmount. When that amount comes back as -1, nothing is added and nothing
            // is journaled.
            try
            {
                // Quantity is forced to 1 before the copy, so each call adds a single unit, and
                // this is also the quantity the customer display is sent.
                tilesVm.Quantity = 1;
                bool isAdded = true;
                // The take-away branch needs all three: the basket in take-away mode, and a tile
                // that is both take-away and open price. Any other open-price tile falls to the
                // next branch and uses the standard VAT multiplier and the normal price fields.
                if (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tilesVm.IsTakeAway && tilesVm.IsOpenPrice)
                {
                    // GiftCardAmount is set to 0 before the dialog, so an amount left over from an
                    // earlier dialog cannot be read as this entry.
                    this.GiftCardAmount = 0;
                    ShowEnterPriceViewDialog(tilesVm, false, tilesVm.ProductName + " (" + _langDataVM.GetLangDictValue("TakeAwayOn", "Take-AWAY") + ") ");
                    if (GiftCardAmount != -1)
                    {
                        // The entered price is written onto the source tile itself as well as its
                        // bill unit price, and the basket line is copied from it below.
                        tilesVm.ProductTakeAwayPriceInclVat = tilesVm.BillUnitProductPriceInclVat = GiftCardAmount;
                        // The expression reduces to GiftCardAmount divided by the take-away VAT
                        // multiplier, rounded to two places away from zero. For example, 125 with
                        // a multiplier of 1.25 gives 100.00, and 10 with 1.12 gives 8.928...,
                        // which rounds to 8.93.
                        tilesVm.ProductTakeAwayPriceExclVat = tilesVm.BillUnitProductPriceExclVat = Math.Round(GiftCardAmount - (GiftCardAmount - (GiftCardAmount / Convert.ToDecimal(tilesVm.ProductTakeAwayVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        isAdded = false;
                    }
                }
                else if (tilesVm.IsOpenPrice)
                {
                    this.GiftCardAmount = 0;
                    ShowEnterPriceViewDialog(tilesVm);
                    if (GiftCardAmount != -1)
                    {
                        tilesVm.ProductPriceInclVat = tilesVm.BillUnitProductPriceInclVat = GiftCardAmount;
                        // Same reduction as the take-away branch, but with the normal VAT
                        // multiplier and the normal price fields.
                        tilesVm.ProductPriceExclVat = tilesVm.BillUnitProductPriceExclVat = Math.Round(GiftCardAmount - (GiftCardAmount - (GiftCardAmount / Convert.ToDecimal(tilesVm.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        isAdded = false;
                    }
                }
                // Tiles that are not open-price reach this point with isAdded still true and are
                // added at their stored price.
                if (isAdded)
                {
                    // A new TilesVM is built for the basket rather than adding tilesVm itself, so
                    // each call puts a distinct line object into the basket.
                    TilesVM addFee = new TilesVM();
                    // A fresh linking Guid is created per call and passed into the copy.
                    Guid cartItemLinkingUuid = Guid.NewGuid();
                    // The line number is worked out from the basket's current list before the new
                    // tile is copied and added.
                    addFee.LineNumber = TileHelper.GetNextLineNumber(addFee, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                    // The basket's current take-away and return-products modes are passed into the
                    // copy along with the linking Guid.
                    CopyProductWithCalculation(addFee, tilesVm, false, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode, cartItemLinkingUuid, false, false);
                    SelectedBasketsViewModel.AddTile(addFee);
                    UpdateRestaurantVisuals();
                    // The journal entry uses the id and name of the copied basket line.
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(Enums.EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Enums.EnumJournalEventText.JournalProductAddedToCart.ToString(), "Product is added to cart.") + " " + _langDataVM.GetLangDictValue("ProductId", "Product Id") + ": " + addFee.ProductId + ", " + _langDataVM.GetLangDictValue("lblProductName", "Product Name") + ": " + addFee.ProductName, UserInfoDTO.SellerId);
                    if (PosHandler.UseCustomerDisplay)
                    {
                        // The display is sent the source tile's quantity and unit price together
                        // with the basket total after the line was added.
                        CustomerDisplayHandler.SendToDisplay(tilesVm.Quantity, tilesVm.ProductName, tilesVm.BillUnitProductPriceInclVat, SelectedBasketsViewModel.SelectedBasket.TotalPay);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "AddFeeProductInCart", ex.ToString());
            }
        }

        #endregion UpdatedProperties

        #endregion

        #region RelayCommands

        #region UpdatedCommands

        /// <summary>
        /// This method is used to execute the command of go to menu.
        /// </summary>
        private void GoToMenuCommandExecute()
        {
            // Clears the sale state held in this view model and the selected basket, then
            // navigates back with PTWindowStack.GoBackView as the very last step. This order means
            // the screen already shows an empty sale if it is shown again.
            try
            {
                CoreHelper.OpenSecondaryScreen(Enums.EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo);
                AddFromTiles = true;
                SelectedBasketsViewModel.ResetCurrentBasket();

                // Payments, gift cards, credit notes and search results gathered during the sale
                // are dropped so they cannot carry into the next sale.
                _listPayment.Clear();
                _listGiftCards.Clear();
                _listCreditNotes.Clear();
                _listSearchProducts.Clear();
                ClearPaidSummaryDetails();
                _isClearCart = true;
                _isModifiedValue = false;
                ManageNavigationButtons();
                // The search paging offsets go back to 0 before ManageSearchNavigationButtons
                // works out the button states from them.
                SearchOverheadStart = SearchOverheadEnd = 0;
                ManageSearchNavigationButtons();
                if (PosHandler.UseCustomerDisplay)
                {
                    CustomerDisplayHandler.SetDefaultLogo(false);
                }

                // The secondary screen is asked again to show the default logo after the customer
                // display has been set back to its logo.
                CoreHelper.OpenSecondaryScreen(Enums.EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo);
                UpdateRestaurantVisuals(false, false, false, false);

                RemarksText = string.Empty;
                OrderReference = string.Empty;
                ReturnPaymentDescription = string.Empty;

                // The customer is dropped from the basket. An empty CustomersVM is then sent under
                // the "SearchCustomersViewModel_SetCustomer" token, so its recipient also receives
                // a blank customer.
                SelectedBasketsViewModel.DropCurrentCustomer();
                //Enable the customer box.
                IsEnableCustomerBox = true;
                // The table and the on-hold reference are removed from the basket, and
                // StringHoldOrderUuid is cleared with them, so the next sale does not carry a
                // table or a held order.
                SelectedBasketsViewModel.SelectedBasket.DropTableObject();
                SelectedBasketsViewModel.SelectedBasket.DropOrderOnHoldReferenceNumber();
                Messenger.Default.Send(new CustomersVM(), "SearchCustomersViewModel_SetCustomer");
                StringHoldOrderUuid = string.Empty;
                PlaceTableButtonSource = _placeTableButtonGray;
                IsRemoveCustomerVisible = Visibility.Collapsed;
                IsAddCustomerVisible = Visibility.Visible;

                // Runs after the basket has been emptied and detached, so the properties it
                // refreshes reflect the cleared state.
                OnSelectedBasketChanged();

                IsVisibleLabelFolderTitle = "Hidden";
                IsVisibleFolderBackButton = "Hidden";
                RoundOffVisibility = "Collapsed";
                // The seller is set back to the logged-in user, undoing any seller switch made
                // during the sale. Journal entries and counters elsewhere in this class are
                // written under SellerId.
                UserInfoDTO.SellerId = UserInfoDTO.UserId;
                UserInfoDTO.SellerName = UserInfoDTO.UserName;

                if (ModulesHandler.IsActiveByttelapp)
                {
                    SwitchIsByttelapp = _langDataVM.GetLangDictValue("Off", "Off");
                }

                PTWindowStack.GoBackView();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "GoToMenuCommandExecute", ex.ToString());
            }
        }

        private void StopTimer()
        {
            try
            {
                // The drawer status timer is disposed and the device released only when the timer
                // exists. Without a timer, the device is left as it is.
                if (_timerToCheckDrawerStatus != null)
                {
                    _timerToCheckDrawerStatus.Dispose();
                    CoreHelper.ReleaseDevice();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "StopTimer", ex.ToString());
            }
        }


        private void StopTimerClearCart()
        {
            try
            {
                // The null-conditional call does nothing when the clear-cart timer was never
                // created.
                _timerToClearTableCart?.Dispose();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "StopTimerClearCart", ex.ToString());
            }
        }

        /// <summary>
        /// This method updates the price and discount of the tile item
        /// </summary>
        private void OkChangePriceCommandExecute()
        {
            try
            {
                // A blank pad value changes nothing, which is what ChangePriceClearCommandExecute
                // leaves behind. Either way, the edit product panel is shown again at the end.
                if (!string.IsNullOrWhiteSpace(TxtChangedPriceValue))
                {
                    // With _isQuantityChanging set, the same pad edits the quantity instead of the
                    // price.
                    if (!_isQuantityChanging)
                    {
                        // The price is rounded to two decimals with Math.Round's default to-even
                        // rule, so 12.345 becomes 12.34. The discount methods use away-from-zero
                        // rounding instead.
                        TxtChangedPrice = Math.Round(CoreHelper.ConvertToDecimal(TxtChangedPriceValue), 2).ToString("N", CultureInfo.CurrentCulture);
                        // Only a price that differs from _strEditProductPrice resets the discount.
                        // Re-entering the same price keeps any discount already set.
                        if (Math.Round(CoreHelper.ConvertToDecimal(TxtChangedPriceValue), 2) != CoreHelper.ConvertToDecimal(_strEditProductPrice))
                        {
                            // The discount fields are zeroed because a discount entered earlier
                            // was worked out against the old price.
                            TxtDiscount = "0";
                            ProductPercentageDiscount = string.Empty;
                            LblNewPrice = CoreHelper.ConvertToDecimal(TxtChangedPrice).ToString("N", CultureInfo.CurrentCulture);
                            LblDiscount = 0.ToString("N", CultureInfo.CurrentCulture);
                            LblPrice = CoreHelper.ConvertToDecimal(TxtChangedPrice).ToString("N", CultureInfo.CurrentCulture);
                            // The new price is stored in invariant culture as the base price that
                            // KrButtonCommandExecute and DiscountPercentageCommandExecute read.
                            _strEditProductPrice = CoreHelper.ConvertToDecimal(TxtChangedPrice).ToString(CultureInfo.InvariantCulture);
                            _staticTilesVM.IsTempPriceChanged = true;
                        }
                    }
                    else
                    {
                        // The quantity path stores the parsed value without rounding.
                        TxtQuantity = CoreHelper.ConvertToDecimal(TxtChangedPriceValue).ToString("N", CultureInfo.CurrentCulture);
                    }
                }
                VisibleGridEditProduct();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OkChangePriceCommandExecute", ex.ToString());
                // On failure the pad value is set to "0", so the next confirm parses a number.
                TxtChangedPriceValue = "0";
            }
        }

        /// <summary>
        /// This method closes the search result panel.
        /// </summary>
        private void CloseSearchResultsCommandExecute()
        {
            try
            {
                // Clears the search text and the category selection together, so the next search
                // starts unfiltered by either.
                TxtSearch = string.Empty;
                HideSearchResultsPanel();
                _cmbCategories.SelectedValue = null;
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CloseSearchResultsCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method closes the percent discount panel.
        /// </summary>
        private void ClosePercentDiscountCommandExecute()
        {
            try
            {
                VisibleGridTiles();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ClosePercentDiscountCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method confirms the percent discount.
        /// </summary>
        private void ConfirmPercentDiscountCommandExecute()
        {
            try
            {
                // The sign is dropped, so -10 counts as 10. A value above 100 shows an alert and
                // returns before any discount state changes.
                decimal percent = Math.Abs(CoreHelper.ConvertToDecimal(TxtPercentageDiscount));
                if (percent > 100)
                {
                    UcAlertMessageBox exceedValueMessage = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInvalidDiscountPercentage", "Please enter valid discount percentage."), true);
                    exceedValueMessage.ShowDialog();
                    return;
                }

                // These flags are set before ApplyDiscount runs, and _discountPercentage is also
                // the value written to the journal below.
                _isDiscountPercentage = true;
                _discountPercentage = percent;

                // The percent is turned into a fraction, so 15 becomes 0.15.
                decimal percentage = percent / 100;
                ApplyDiscount(percentage);

                // Only a zero percent re-checks customer group discounts and price rules on the
                // basket lines, and only when those modules are active. A non-zero order discount
                // skips both checks.
                if (ModulesHandler.IsActiveCustomerDiscounts && percent == 0)//Apply Customer Group Discounts
                {
                    _customerGroupDiscountModel.CheckForCustomerGroupDiscount(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.CustomerUuid, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, false);
                }
                if (ModulesHandler.IsActivePriceRules && percent == 0)//Apply PriceRules 
                {
                    _priceRulesModel.CheckForPriceRules(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, SelectedBasketsViewModel.SelectedBasket.CustomerUuid, false);
                }

                // Visuals, basket totals and the tile panel are refreshed before the secondary
                // screen and customer display read the new total.
                UpdateRestaurantVisuals(false, false, false, false);
                SelectedBasketsViewModel.SelectedBasket.RefreshBasket();
                VisibleGridTiles();
                RefreshSecondaryScreen(Enums.EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen);
                ApplicationVariables.ObjJournalModel.InsertJournalEvent(Enums.EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Enums.EnumJournalEventText.JournalOrderDiscount.ToString(), "Order discount is applied.") + " " + _langDataVM.GetLangDictValue("lblDiscount", "Discount") + ": " + _discountPercentage.ToString("N", CultureInfo.CurrentCulture) + "%", UserInfoDTO.SellerId);
                if (PosHandler.UseCustomerDisplay)
                {
                    CustomerDisplayHandler.SendToDisplay(SelectedBasketsViewModel.SelectedBasket.TotalPay, SelectedBasketsViewModel.SelectedBasket.TotalPay, false);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ConfirmPercentDiscountCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method deletes product from cart.
        /// </summary>
        private void DeleteEditProductCommandExecute()
        {
            // Removes the tile being edited from the basket, along with any combo or connected
            // lines and its entries in _listBongChangeProduct. It then records waste and counters,
            // journals the removal, and resets the screens when the basket becomes empty.
            try
            {
                if (_staticTilesVM.IsCombo)
                {
                    // For a combo, the struck-out tiles returned by RemoveFromComboTile are taken
                    // out of _listBongChangeProduct before the tile's own entry is removed.
                    List<TilesVM> tileStrikedOut = SelectedBasketsViewModel.SelectedBasket.RemoveFromComboTile(_staticTilesVM);
                    BasketHelper.RemoveComboFromBongList(ref _listBongChangeProduct, ref tileStrikedOut, ref _staticTilesVM);
                }
                BasketHelper.RemoveFromBongList(ref _listBongChangeProduct, ref _staticTilesVM);
                // Defective products are passed to wasteModel before they leave the basket.
                if (_staticTilesVM.IsProductDefective)
                {
                    wasteModel.InsertWaste(_staticTilesVM, 0);
                }

                // The removed tile is held in a local variable, so every step below reads the same
                // object after RemoveTile.
                TilesVM tileToRemove = _staticTilesVM;
                SelectedBasketsViewModel.RemoveTile(_staticTilesVM);
                // Connected products are deleted only after the main tile is already out of the
                // basket.
                if (tileToRemove.HasConnectedProducts)
                {
                    BasketHelper.DeleteConnectedProduct(SelectedBasketsViewModel.SelectedBasket, tileToRemove, ref _listBongChangeProduct);
                }
                //Apply Price Rules As Soon As Product Removed
                if (ModulesHandler.IsActivePriceRules)
                    _priceRulesModel.CheckForPriceRules(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, SelectedBasketsViewModel.SelectedBasket.CustomerUuid, false, tileToRemove);

                // When the last line is removed with board management active, a basket tied to a
                // table has its board marked as BoardOptions.EmptyBoardFetched.
                if (ModulesHandler.IsActiveBoardManagement && SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Count == 0)
                {
                    if (SelectedBasketsViewModel.SelectedBasket.CartTableObject?.TableId != null)
                    {
                        SelectedBasketsViewModel.SelectedBasket.CartTableObject.BoardOption = BoardOptions.EmptyBoardFetched;
                    }
                }

                UpdateRestaurantVisuals();
                SelectedBasketsViewModel.SelectedBasket.RefreshBasket();
                VisibleGridTiles();
                // Adds one to the deleted-products counter, recording the unit price including VAT
                // rather than price times quantity.
                ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(Enums.EnumCounterCodes.NumberOfDeletedProductsValue.ToString(), 1, UserInfoDTO.SellerId, Convert.ToDecimal(tileToRemove.BillUnitProductPriceInclVat));
                if (PosHandler.UseCustomerDisplay)
                {
                    // The removal is shown as negatives: deleting 2 × 45.00 sends -2 and -45.00
                    // together with the new basket total.
                    CustomerDisplayHandler.SendToDisplay(0 - tileToRemove.Quantity, tileToRemove.ProductName, 0 - tileToRemove.BillUnitProductPriceInclVat, SelectedBasketsViewModel.SelectedBasket.TotalPay);
                }
                // The journal text is chosen with gift card checked first, then prefill voucher,
                // and otherwise the product id and name.
                if (tileToRemove.IsGiftCard)
                {
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(Enums.EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Enums.EnumJournalEventText.JournalGiftCardRemovedFromCart.ToString(), "Gift card is removed from cart.") + " " + _langDataVM.GetLangDictValue("GiftCardValue", "Gift card value") + ": " + tileToRemove.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                }
                else if (tileToRemove.IsPrefillVoucher)
                {
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(Enums.EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Enums.EnumJournalEventText.JournalPrefillVoucherRemovedFromCart.ToString(), "Prefill voucher is removed from cart.") + " " + _langDataVM.GetLangDictValue("GiftCardValue", "Gift card value") + ": " + tileToRemove.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                }
                else
                {
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(Enums.EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Enums.EnumJournalEventText.JournalProductRemovedFromCart.ToString(), "Product is removed from cart.") + " " + _langDataVM.GetLangDictValue("ProductId", "Product Id") + ": " + tileToRemove.ProductId + ", " + _langDataVM.GetLangDictValue("lblProductName", "Product Name") + ": " + tileToRemove.ProductName, UserInfoDTO.SellerId);
                }

                // An emptied basket switches the secondary screen to its default view. With the
                // order handling module active, it also leaves order handling mode and refreshes
                // the basket bindings.
                if (SelectedBasketsViewModel.IsBasketIsNotEmpty)
                {
                    RefreshSecondaryScreen(Enums.EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen);
                }
                else
                {
                    RefreshSecondaryScreen(Enums.EnumGeneric.CustomerDisplayMethod.ShowDefaultScreen);
                    if (ModulesHandler.IsActiveOrderAndHandling)
                    {
                        SelectedBasketsViewModel.SelectedBasket.ChangeOrderHandlingMode(false);
                        OnSelectedBasketChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "DeleteEditProductCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method close the edit product panel.
        /// </summary>
        private void CloseEditProductCommandExecute()
        {
            // The divided-product count is reset outside the try, before the panel switch.
            CountDividedProduct = 0;
            try
            {
                VisibleGridTiles();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CloseEditProductCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method updates product in the cart.
        /// </summary>
        private void OkEditProductCommandExecute()
        {
            try
            {
                // EditProduct applies the panel's values to _staticTilesVM first, so the display
                // below sends the updated quantity and price.
                EditProduct();

                UpdateRestaurantVisuals();
                VisibleGridTiles();

                if (PosHandler.UseCustomerDisplay)
                {
                    CustomerDisplayHandler.SendToDisplay(_staticTilesVM.Quantity, _staticTilesVM.ProductName, _staticTilesVM.BillUnitProductPriceInclVat, SelectedBasketsViewModel.SelectedBasket.TotalPay);
                }
                RefreshSecondaryScreen(Enums.EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen);
                // TxtQuantity is set back to "0" after the display update so the next edit starts
                // from zero.
                TxtQuantity = "0";
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OkEditProductCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method performs the funtionailty of the keypad button on discount panel.
        /// </summary>
        /// <param name="keyValue">Parameter contains the value of the button clicked.</param>
        private void KrButtonCommandExecute(string keyValue)
        {
            try
            {
                // The discount amount is the absolute typed value, capped at the edit price
                // rounded to two places. With a price of 20.00, typing 25 gives 20 and typing -5
                // gives 5, so LblPrice stays at zero or above for a non-negative price.
                _strDiscount = Math.Abs(CoreHelper.ConvertToDecimal(TxtDiscountValue)) > Math.Round(CoreHelper.ConvertToDecimal(_strEditProductPrice), 2, MidpointRounding.AwayFromZero) ? Math.Round(CoreHelper.ConvertToDecimal(_strEditProductPrice), 2).ToString(CultureInfo.InvariantCulture) : Math.Abs(CoreHelper.ConvertToDecimal(TxtDiscountValue)).ToString(CultureInfo.InvariantCulture);
                VisibleGridEditProduct();
                TxtDiscount = CoreHelper.ConvertToDecimal(_strDiscount).ToString("N", CultureInfo.CurrentCulture);
                LblDiscount = CoreHelper.ConvertToDecimal(_strDiscount).ToString("N", CultureInfo.CurrentCulture);
                LblPrice = (CoreHelper.ConvertToDecimal(_strEditProductPrice) - CoreHelper.ConvertToDecimal(_strDiscount)).ToString("N", CultureInfo.CurrentCulture);
                // The percent label is cleared because the discount is now a fixed amount.
                ProductPercentageDiscount = string.Empty;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "KrButtonCommandExecute", ex.ToString());
                // On failure all discount inputs return to zero, so no partly parsed value is left
                // on the panel.
                TxtDiscountValue = "0";
                TxtDiscount = "0";
                ProductPercentageDiscount = string.Empty;
            }
        }
        /// <summary>
        /// This method is called when the clear button is tapped in the discount panel
        /// </summary>
        /// <param name="keyValue">Parameter contains the value of the button clicked.</param>
        private void ClearCommandExecute(string keyValue)
        {
            try
            {
                // Setting _isFirstEdit makes the next key replace the text rather than append to
                // it. The change-price pad reads this same flag.
                TxtDiscountValue = "0";
                _isFirstEdit = true;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ClearCommandExecute", ex.ToString());
            }
        }
        /// <summary>
        /// This method is called when the clear button is tapped on the changed panel
        /// </summary>
        /// <param name="keyValue">Parameter contains the value of the button clicked.</param>
        private void ChangePriceClearCommandExecute(string keyValue)
        {
            try
            {
                // Empty rather than "0", so confirming right after a clear leaves the price
                // unchanged.
                TxtChangedPriceValue = string.Empty;
                _isFirstEdit = true;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ChangePriceClearCommandExecute", ex.ToString());
            }
        }
        /// <summary>
        /// This method is called when the clear button is tapped in the discount panel
        /// </summary>
        /// <param name="keyValue">Parameter contains the value of the button clicked.</param>
        private void PercentClearCommandExecute(string keyValue)
        {
            try
            {
                // The percent pad uses its own first-edit flag, separate from the amount and price
                // pads.
                TxtPercentageDiscount = "0";
                _isPercentDiscountFirstEdit = true;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "PercentClearCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method performs the funtionailty of the discount percentage button on discount panel.
        /// </summary>
        /// <param name="keyValue">Parameter contains the value of the button clicked.</param>
        private void DiscountPercentageCommandExecute(string keyValue)
        {
            try
            {
                decimal percent;
                // A key value of "0" confirms the percent typed into TxtDiscountValue, which must
                // be 100 or less. Any other key value is read as the percent itself.
                if (keyValue.Trim() == "0")
                {
                    percent = Math.Abs(CoreHelper.ConvertToDecimal(TxtDiscountValue));
                    if (percent > 100)
                    {
                        UcAlertMessageBox exceedValueMessage = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInvalidDiscountPercentage", "Please enter valid discount percentage."), true);
                        exceedValueMessage.ShowDialog();
                        return;
                    }
                }
                else
                {
                    percent = Math.Abs(CoreHelper.ConvertToDecimal(keyValue));
                }
                _isDiscountPercentage = true;
                _discountPercentage = percent;

                decimal percentage = percent / 100;
                // The discount amount is the edit price times the fraction, rounded to two places
                // away from zero. For example, a price of 19.99 at 15% gives 2.9985, which rounds
                // to 3.00 and leaves LblPrice at 16.99.
                _strDiscount = (Math.Round((CoreHelper.ConvertToDecimal(_strEditProductPrice) * percentage), 2, MidpointRounding.AwayFromZero)).ToString();
                VisibleGridEditProduct();
                // TxtDiscount shows the percent with its sign, while LblDiscount shows the amount
                // it works out to.
                TxtDiscount = percent.ToString("N", CultureInfo.CurrentCulture) + "%";
                ProductPercentageDiscount = Convert.ToString(percent) + "%";
                LblDiscount = CoreHelper.ConvertToDecimal(_strDiscount).ToString("N", CultureInfo.CurrentCulture);
                LblPrice = (CoreHelper.ConvertToDecimal(_strEditProductPrice) - CoreHelper.ConvertToDecimal(_strDiscount)).ToString("N", CultureInfo.CurrentCulture);
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "DiscountPercentageCommandExecute", ex.ToString());
                // On failure only the typed value is reset; the discount labels keep their last
                // values.
                TxtDiscountValue = "0";
            }
        }

        /// <summary>
        /// This method performs the funtionailty of the number pad button on discount panel.
        /// </summary>
        /// <param name="keyValue">Parameter contains the value of the button clicked.</param>
        private void NumberPadCommandExecute(string keyValue)
        {
            try
            {
                // The first key after a clear replaces the text. Later keys are appended while the
                // text is shorter than 12 characters.
                if (_isFirstEdit)
                {
                    _isFirstEdit = false;
                    TxtDiscountValue = string.Empty;
                    TxtDiscountValue = keyValue;
                }
                else if (TxtDiscountValue.Length < 12)
                {
                    TxtDiscountValue += keyValue;
                }
                // The box is focused and the caret moved to the end so the new digit is visible
                // and typing continues after it.
                _txtDiscountValue.Focus();
                _txtDiscountValue.SelectionStart = TxtDiscountValue.Length;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "NumberPadCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method performs the funtionailty of the number pad button on Change price panel.
        /// </summary>
        /// <param name="keyValue">Parameter contains the value of the button clicked.</param>
        private void ChangePriceNumberPadCommandExecute(string keyValue)
        {
            try
            {
                // Same pattern as the discount pad, sharing _isFirstEdit with it, so a clear on
                // either pad affects the next key on both.
                if (_isFirstEdit)
                {
                    _isFirstEdit = false;
                    TxtChangedPriceValue = string.Empty;
                    TxtChangedPriceValue = keyValue;

                }
                else if (TxtChangedPriceValue.Length < 12)
                {
                    TxtChangedPriceValue += keyValue;
                }
                _txtChangedPriceValue.Focus();
                _txtChangedPriceValue.SelectionStart = TxtChangedPriceValue.Length;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ChangePriceNumberPadCommandExecute", ex.ToString());
            }
        }

        /// <summary>
        /// This method performs the funtionailty of the number pad button on discount percent panel.
        /// </summary>
        /// <param name="keyValue">Parameter contains the value of the button clicked.</param>
        private void PercentNumberPadCommandExecute(string keyValue)
        {
            try
            {
                // Works like the other pads but with its own flag and a three-character limit,
                // enough for 100. Larger values can still be typed and are rejected when
                // confirmed.
                if (_isPercentDiscountFirstEdit)
                {
                    _isPercentDiscountFirstEdit = false;
                    TxtPercentageDiscount = string.Empty;
                    TxtPercentageDiscount = keyValue;
                }
                else if (TxtPercentageDiscount.Length < 3)
                {
                    TxtPercentageDiscount += keyValue;
                }
                _txtPercentageDiscount.Focus();
                _txtPercentageDiscount.SelectionStart = TxtPercentageDiscount.Length;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "PercentNumberPadCommandExecute", ex.ToString());
            }
        }

        #endregion

        #endregion
    }


}
