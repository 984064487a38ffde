/*
 * Resets and refills the restaurant sales screen, and handles a few timer and system callbacks
 * around it. ClearAndRefreshRestaurantView first wipes payment, gift card, credit note, search and
 * round-off state. It then takes one of three paths: rebuilding the basket from a fetched hold
 * order, restoring a board basket and starting an idle-clear timer, or resetting fully to an empty
 * sale. The idle timer calls OnTimerToClearTableCartTick, which cancels the table cart only while
 * _isCartChanged, cleared by the refresh, is still false. UpdateOrderView works out the to-pay
 * state from _leftToPay after each payment. Each method logs and swallows its own exceptions.
 */
namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Model.VM;
    using RentaRa.BoardManagement.Enums;
    using RentaRa.Common;
    using RentaRa.Common.Enums;
    using RentaRa.Model;
    using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
    using RentaRa.Views;
    using BriraDor;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region Methods

        #region Public Methods

        /// <summary>
        /// Clear And Refresh Restaurant View.
        /// </summary>
        /// <param name="isFromCurrentView">isFromCurrentView.</param>
        /// <param name="isFromHoldOrder">isFromHoldOrder.</param>
        /// <param name="isFromBoardManagement">isFromBoardManagement.</param>
        public void ClearAndRefreshRestaurantView(bool isFromCurrentView = true, bool isFromHoldOrder = false, bool isFromBoardManagement = false)
        {
            // Any exception is logged and swallowed, so a failure partway through leaves the
            // screen partly reset, with no error reaching the caller.
            try
            {
                // These resets run on every path, whichever flags are passed, so leftover payment
                // and return state never carries into the next order.
                IsEnableCustomerBox = true;
                this._isTerminalManualAndReturnOrder = false;
                this.RemarksText = string.Empty;
                this.OrderReference = string.Empty;
                this.ReturnPaymentDescription = string.Empty;

                // Coming from board management, the current basket already holds the table's
                // order, so it is kept. Every other caller gets an emptied current basket here.
                if(!isFromBoardManagement)
                {
                    this.SelectedBasketsViewModel.ResetCurrentBasket();
                }

                // The payment list is cleared before the branches below, so UpdateOrderView and
                // the drawer timer see no payments until new ones are added.
                this._listPayment.Clear();
                this._listGiftCards.Clear();
                this._listCreditNotes.Clear();
                this._listSearchProducts.Clear();
                this._listTempNumbers.Clear();

                // Search paging is reset to zero before the navigation buttons are recalculated,
                // so the buttons match an empty search.
                this.TxtAmount = 0.00M;
                this.SearchOverheadStart = 0;
                this.SearchOverheadEnd = 0;
                this.ManageNavigationButtons();
                this.ManageSearchNavigationButtons();
                this.IsRemoveCustomerVisible = Visibility.Collapsed;
                this.IsAddCustomerVisible = Visibility.Visible;
                this.GiftCardPaidAmount = 0;
                this.GiftCardRestAmount = 0;
                this.GiftCardOrderUuid = Guid.Empty;
                this.UsedGiftCardNumber = string.Empty;
                this.CreditNotePaidAmount = 0;
                this.CreditNoteRestAmount = 0;
                this.UsedCreditNoteNumber = string.Empty;
                IsGiveCash = false;
                // Round-off bookkeeping is reset here; UpdateOrderView later writes a fresh
                // RoundOff value when an order ends with a negative balance.
                _isRoundOffApplied = false;
                _isDifferenceLessThanOne = false;
                _difference = 0;
                this.IsVisibleLabelFolderTitle = "Hidden";
                this.IsVisibleFolderBackButton = "Hidden";
                // Only the board-management branch sets these two flags. They are acted on at the
                // very end, after the screen has been refreshed.
                bool showMoveProducts = false;
                bool payFromBoardContextMenu = false;

                if (ModulesHandler.IsActiveByttelapp)
                {
                    // While the module is active, the switch label is reset to its localized "Off"
                    // text for each new order.
                    SwitchIsByttelapp = _langDataVM.GetLangDictValue("Off", "Off");
                }

                if (ModulesHandler.IsActiveHoldOrder)
                {
                    this.RefreshTotalOrders();
                }

                // Hold-order path: reset folder navigation to the root, then rebuild the basket
                // from the stored hold-order rows.
                if (isFromHoldOrder)
                {
                    this.LblPreviousFolderId = "0";
                    // The folder stack is reset to a single root entry 0, matching
                    // LblPreviousFolderId "0", so back navigation starts at the top level.
                    this._stackFolderId.Clear();
                    this._stackFolderId.Push(0);

                    this.IsVisibleLabelFolderTitle = "Hidden";
                    this.IsVisibleFolderBackButton = "Hidden";
                    this.RoundOffVisibility = "Collapsed";
                    this.SelectedBasketsViewModel.SelectedBasket.CartDiscountPercent = _langDataVM.GetLangDictValue("lblDiscount", "Discount");

                    // Rows are loaded only when the hold-order module is active, a hold-order id
                    // is present and the basket is empty. The empty-basket check keeps the same
                    // order from being added twice if this runs again.
                    if (ModulesHandler.IsActiveHoldOrder && !string.IsNullOrWhiteSpace(this.StringHoldOrderUuid) && SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Count == 0)
                    {
                        // A null result from the model becomes an empty list, so the loop is
                        // skipped but the journal entries below are still written.
                        List<TilesVM> ListTempTileProducts = _tilesModel.GetHoldOrderProducts(this.StringHoldOrderUuid) ?? new List<TilesVM>();
                        foreach (var item in ListTempTileProducts)
                        {
                            // A row whose combo parent id is null or 0 is a top-level product
                            // added with AddTile. Any other row is a combo child, handled in the
                            // else branch with AddComboTile.
                            if (item.ComboParentProductId == null || item.ComboParentProductId == 0)
                            {
                                var t = new TilesVM();

                                // For a manually changed price, the stored incl-VAT unit price is
                                // reused as the normal, take-away and bill price, and each
                                // excl-VAT price is derived from it.
                                if (item.IsPriceChanged)
                                {
                                    decimal OldProductPriceInclVat = item.BillUnitProductPriceInclVat;

                                    t.BillUnitProductPriceInclVat = OldProductPriceInclVat;
                                    t.ProductTakeAwayPriceInclVat = OldProductPriceInclVat;
                                    t.ProductPriceInclVat = OldProductPriceInclVat;
                                    // The expression reduces to price / multiplier, rounded to 2
                                    // places with halves away from zero. Example: 125.00 with
                                    // multiplier 1.25 gives 100.00; 10.00 with 1.12 gives
                                    // 8.928..., stored as 8.93.
                                    t.BillUnitProductPriceExclVat = Math.Round(OldProductPriceInclVat - (OldProductPriceInclVat - (OldProductPriceInclVat / Convert.ToDecimal(item.BillProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);

                                    // The take-away excl-VAT price uses the take-away VAT
                                    // multiplier only if the row was sold as take-away; otherwise
                                    // it uses the normal product multiplier.
                                    if (item.IsTakeAway)
                                    {
                                        t.ProductTakeAwayPriceExclVat = Math.Round(OldProductPriceInclVat - (OldProductPriceInclVat - (OldProductPriceInclVat / Convert.ToDecimal(item.ProductTakeAwayVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                                    }
                                    else
                                    {
                                        t.ProductTakeAwayPriceExclVat = Math.Round(OldProductPriceInclVat - (OldProductPriceInclVat - (OldProductPriceInclVat / Convert.ToDecimal(item.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                                    }

                                    t.ProductPriceExclVat = Math.Round(OldProductPriceInclVat - (OldProductPriceInclVat - (OldProductPriceInclVat / Convert.ToDecimal(item.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                                    t.IsPriceChanged = true;
                                }
                                else
                                {
                                    // Without a price change, all six stored price fields are
                                    // copied as they are, and nothing is recalculated.
                                    t.BillUnitProductPriceInclVat = item.BillUnitProductPriceInclVat;
                                    t.BillUnitProductPriceExclVat = item.BillUnitProductPriceExclVat;
                                    t.ProductTakeAwayPriceExclVat = item.ProductTakeAwayPriceExclVat;
                                    t.ProductTakeAwayPriceInclVat = item.ProductTakeAwayPriceInclVat;
                                    t.ProductPriceExclVat = item.ProductPriceExclVat;
                                    t.ProductPriceInclVat = item.ProductPriceInclVat;
                                    t.IsPriceChanged = false;
                                }

                                t.BillProductVatRateMultiplier = item.BillProductVatRateMultiplier;
                                t.NormalPriceInclVat = item.NormalPriceInclVat;
                                t.ProductPurchasePrice = item.ProductPurchasePrice;
                                t.IsTakeAway = item.IsTakeAway;
                                // A product id of zero or less marks the tile as a gift card.
                                t.IsGiftCard = item.ProductId <= 0;
                                t.ProductVatRateMultiplier = item.ProductVatRateMultiplier;
                                t.ProductTakeAwayVatRateMultiplier = item.ProductTakeAwayVatRateMultiplier;
                                t.ProductTakeAwayVatRateId = item.ProductTakeAwayVatRateId;

                                t.PriceRuleId = item.PriceRuleId;
                                t.PriceRuleName = item.PriceRuleName;
                                t.CustomerGroupId = item.CustomerGroupId;
                                var customer = new CustomersVM();

                                // The basket customer is set or dropped for every row, so once the
                                // loop ends, the customer of the last row processed is the one
                                // shown.
                                if (item.CustomerUuid != Guid.Empty)
                                {
                                    this.SelectedBasketsViewModel.SetCustomerToCurrent(item.CustomerUuid, this._tilesModel.GetCustomerName(item.CustomerUuid, ref customer), null);
                                }
                                else
                                {
                                    this.SelectedBasketsViewModel.DropCurrentCustomer();
                                }

                                // The search-customers view is told about the same customer. It
                                // receives an empty CustomersVM when the row has no customer.
                                Messenger.Default.Send<CustomersVM>(customer, "SearchCustomersViewModel_SetCustomer");
                                t.ProductName = item.ProductName;
                                t.Quantity = item.Quantity;
                                t.UnitProductDiscount = item.UnitProductDiscount;
                                t.ProductDiscountPercentage = item.ProductDiscountPercentage;
                                t.ProductNumber = item.ProductNumber;

                                // Discounted, repriced or commented rows get a star marker with
                                // the price rule name. Both branches build the same quantity
                                // label, for example "2 * 45.00" plus any weight scale suffix from
                                // TileHelper.
                                if (t.UnitProductDiscount > 0 || item.IsPriceChanged || !string.IsNullOrWhiteSpace(item.ProductComment))
                                {
                                    // Weighted quantities go through decimal with "G29" so
                                    // trailing zeros are dropped, e.g. 0.500 prints as 0.5. The
                                    // unit price uses the current culture's number format.
                                    t.CartProductQuantityPriceLabel = (item.RequireWeight ? Convert.ToDecimal(item.Quantity).ToString("G29") : item.Quantity.ToString("G29")) + TileHelper.GetWeightScale(item) + " * " + item.BillUnitProductPriceInclVat.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                                    t.StarText = "*" + item.PriceRuleName;
                                }
                                else
                                {
                                    t.CartProductQuantityPriceLabel = (item.RequireWeight ? Convert.ToDecimal(item.Quantity).ToString("G29") : item.Quantity.ToString("G29")) + TileHelper.GetWeightScale(item) + " * " + item.BillUnitProductPriceInclVat.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                                    t.StarText = string.Empty;
                                }

                                // Line totals are quantity times the stored bill unit price, so 3
                                // at 10.00 gives 30.00 incl VAT. The excl-VAT total uses the
                                // stored excl price even when it was recalculated above.
                                t.CartTotalProductPriceInclVat = item.Quantity * item.BillUnitProductPriceInclVat;
                                t.CartTotalProductPriceExclVat = item.Quantity * item.BillUnitProductPriceExclVat;
                                t.ProductVat = item.ProductVat;
                                t.ProductVatRateMultiplier = item.ProductVatRateMultiplier;
                                t.ProductId = item.ProductId;
                                t.ProductTakeAwayVatRateMultiplier = item.ProductTakeAwayVatRateMultiplier;
                                // The basket take-away mode is set from each row, so the last
                                // row's IsOrderTakeAway decides the final mode.
                                this.SelectedBasketsViewModel.SelectedBasket.ChangeTakeAwayMode(item.IsOrderTakeAway);
                                t.IsPrintOnBong = item.IsPrintOnBong;
                                t.IsBonged = item.IsBonged;
                                t.IsLocked = item.IsLocked;
                                t.ProductComment = item.ProductComment;
                                t.IsCombo = item.IsCombo;
                                t.ComboParentProductId = item.ComboParentProductId;
                                t.RowNumberUuid = item.RowNumberUuid;
                                t.CartIndexGuid = item.CartIndexGuid;
                                t.ParkedOrderUuid = item.ParkedOrderUuid;
                                t.RequireWeight = item.RequireWeight;
                                t.ChildProductsOnReceipt = item.ChildProductsOnReceipt;
                                t.Campaign = item.Campaign;
                                t.IsCampaignActive = item.IsCampaignActive;
                                t.WeightUnit = item.WeightUnit;
                                t.CategoryId = item.CategoryId;

                                // Campaign rules run only for non-combo tiles and only when the
                                // basket is not in return mode. They use the basket's current
                                // take-away mode.
                                if (!t.IsCombo && !this.SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode)
                                {
                                    _campaignsModel.CheckForCampaignsProducts(t, this.SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);
                                }

                                t.IsConnectedProducts = item.IsConnectedProducts;
                                t.HasConnectedProducts = item.HasConnectedProducts;
                                t.IsProductDefective = item.IsProductDefective;

                                // Connected-product settings are copied into a new
                                // ConnectedProductVM only when the row is flagged. The row's
                                // ConnectedProducts is read only in that case.
                                if(t.IsConnectedProducts == true)
                                {
                                    t.ConnectedProducts = new ConnectedProductVM();
                                    t.ConnectedProducts.IsEditable = item.ConnectedProducts.IsEditable;
                                    t.ConnectedProducts.IsForce = item.ConnectedProducts.IsForce;
                                    t.ConnectedProducts.IsPerUnit = item.ConnectedProducts.IsPerUnit;
                                    t.ConnectedProducts.ParentCartIndexGuid = item.ConnectedProducts.ParentCartIndexGuid;
                                }
                                t.IsCondiment = item.IsCondiment;
                                t.ProductCondimentParentProduct = item.ProductCondimentParentProduct;
                                t.CondimentParentCartIndexGuid = item.CondimentParentCartIndexGuid;
                                // The line number is taken from the tiles already in the basket,
                                // so it depends on the rows added before this one.
                                t.LineNumber = TileHelper.GetNextLineNumber(t, this.SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                                this.SelectedBasketsViewModel.AddTile(t);
                            }
                            else
                            {
                                // Combo child rows repeat the same price, customer and label logic
                                // as top-level rows. They also copy ComboChildQuantity and are
                                // attached through AddComboTile.
                                var t = new TilesVM();
                                if (item.IsPriceChanged)
                                {
                                    decimal OldProductPriceInclVat = item.BillUnitProductPriceInclVat;

                                    t.BillUnitProductPriceInclVat = OldProductPriceInclVat;
                                    t.ProductTakeAwayPriceInclVat = OldProductPriceInclVat;
                                    t.ProductPriceInclVat = OldProductPriceInclVat;
                                    // Same derivation as for top-level rows: the incl-VAT price
                                    // divided by the bill VAT multiplier, rounded to 2 places away
                                    // from zero.
                                    t.BillUnitProductPriceExclVat = Math.Round(OldProductPriceInclVat - (OldProductPriceInclVat - (OldProductPriceInclVat / Convert.ToDecimal(item.BillProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);

                                    if (item.IsTakeAway)
                                    {
                                        t.ProductTakeAwayPriceExclVat = Math.Round(OldProductPriceInclVat - (OldProductPriceInclVat - (OldProductPriceInclVat / Convert.ToDecimal(item.ProductTakeAwayVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                                    }
                                    else
                                    {
                                        t.ProductTakeAwayPriceExclVat = Math.Round(OldProductPriceInclVat - (OldProductPriceInclVat - (OldProductPriceInclVat / Convert.ToDecimal(item.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                                    }

                                    t.ProductPriceExclVat = Math.Round(OldProductPriceInclVat - (OldProductPriceInclVat - (OldProductPriceInclVat / Convert.ToDecimal(item.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                                    t.IsPriceChanged = true;
                                }
                                else
                                {
                                    t.BillUnitProductPriceInclVat = item.BillUnitProductPriceInclVat;
                                    t.BillUnitProductPriceExclVat = item.BillUnitProductPriceExclVat;
                                    t.ProductTakeAwayPriceExclVat = item.ProductTakeAwayPriceExclVat;
                                    t.ProductTakeAwayPriceInclVat = item.ProductTakeAwayPriceInclVat;
                                    t.ProductPriceExclVat = item.ProductPriceExclVat;
                                    t.ProductPriceInclVat = item.ProductPriceInclVat;
                                    t.IsPriceChanged = false;
                                }

                                t.BillProductVatRateMultiplier = item.BillProductVatRateMultiplier;
                                t.NormalPriceInclVat = item.NormalPriceInclVat;
                                t.ProductPurchasePrice = item.ProductPurchasePrice;
                                t.IsTakeAway = item.IsTakeAway;
                                t.IsGiftCard = item.ProductId <= 0;
                                t.ProductVatRateMultiplier = item.ProductVatRateMultiplier;
                                t.ProductTakeAwayVatRateMultiplier = item.ProductTakeAwayVatRateMultiplier;
                                t.ProductTakeAwayVatRateId = item.ProductTakeAwayVatRateId;

                                t.PriceRuleId = item.PriceRuleId;
                                t.PriceRuleName = item.PriceRuleName;
                                t.CustomerGroupId = item.CustomerGroupId;

                                var customer = new CustomersVM();

                                // As with top-level rows, each child row also sets or drops the
                                // basket customer.
                                if (item.CustomerUuid != Guid.Empty)
                                {
                                    this.SelectedBasketsViewModel.SetCustomerToCurrent(item.CustomerUuid, this._tilesModel.GetCustomerName(item.CustomerUuid, ref customer), null);
                                }
                                else
                                {
                                    this.SelectedBasketsViewModel.DropCurrentCustomer();
                                }

                                Messenger.Default.Send<CustomersVM>(customer, "SearchCustomersViewModel_SetCustomer");
                                t.ProductName = item.ProductName;
                                t.Quantity = item.Quantity;
                                // Child rows carry their own per-combo quantity besides the line
                                // quantity.
                                t.ComboChildQuantity = item.ComboChildQuantity;
                                t.UnitProductDiscount = item.UnitProductDiscount;
                                t.ProductDiscountPercentage = item.ProductDiscountPercentage;
                                t.ProductNumber = item.ProductNumber;

                                if (t.UnitProductDiscount > 0 || item.IsPriceChanged || !string.IsNullOrWhiteSpace(item.ProductComment))
                                {
                                    t.CartProductQuantityPriceLabel = (item.RequireWeight ? Convert.ToDecimal(item.Quantity).ToString("G29") : item.Quantity.ToString("G29")) + TileHelper.GetWeightScale(item) + " * " + item.BillUnitProductPriceInclVat.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                                    t.StarText = "*" + item.PriceRuleName;
                                }
                                else
                                {
                                    t.CartProductQuantityPriceLabel = (item.RequireWeight ? Convert.ToDecimal(item.Quantity).ToString("G29") : item.Quantity.ToString("G29")) + TileHelper.GetWeightScale(item) + " * " + item.BillUnitProductPriceInclVat.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                                    t.StarText = string.Empty;
                                }

                                t.CartTotalProductPriceInclVat = item.Quantity * item.BillUnitProductPriceInclVat;
                                t.CartTotalProductPriceExclVat = item.Quantity * item.BillUnitProductPriceExclVat;
                                t.ProductVat = item.ProductVat;
                                t.ProductVatRateMultiplier = item.ProductVatRateMultiplier;
                                t.ProductId = item.ProductId;
                                t.ProductTakeAwayVatRateMultiplier = item.ProductTakeAwayVatRateMultiplier;
                                // Child rows also overwrite the basket take-away mode.
                                this.SelectedBasketsViewModel.SelectedBasket.ChangeTakeAwayMode(item.IsOrderTakeAway);

                                t.IsPrintOnBong = item.IsPrintOnBong;
                                t.IsBonged = item.IsBonged;
                                t.IsLocked = item.IsLocked;
                                t.ProductComment = item.ProductComment;
                                t.IsCombo = item.IsCombo;
                                t.ComboParentProductId = item.ComboParentProductId;
                                t.RowNumberUuid = item.RowNumberUuid;
                                t.ParkedOrderUuid = item.ParkedOrderUuid;
                                t.CartIndexGuid = item.CartIndexGuid;
                                t.Campaign = item.Campaign;
                                t.IsCampaignActive = item.IsCampaignActive;
                                t.WeightUnit = item.WeightUnit;
                                t.CategoryId = item.CategoryId;
                                t.IsConnectedProducts = item.IsConnectedProducts;
                                t.HasConnectedProducts = item.HasConnectedProducts;

                                if (t.IsConnectedProducts == true)
                                {
                                    t.ConnectedProducts = new ConnectedProductVM();
                                    t.ConnectedProducts.IsEditable = item.ConnectedProducts.IsEditable;
                                    t.ConnectedProducts.IsForce = item.ConnectedProducts.IsForce;
                                    t.ConnectedProducts.IsPerUnit = item.ConnectedProducts.IsPerUnit;
                                    t.ConnectedProducts.ParentCartIndexGuid = item.ConnectedProducts.ParentCartIndexGuid;
                                }

                                t.IsProductDefective = item.IsProductDefective;
                                t.CondimentParentCartIndexGuid = item.CondimentParentCartIndexGuid;
                                // Child tiles go through AddComboTile; line numbers are assigned
                                // only on the top-level path through TileHelper.
                                this.SelectedBasketsViewModel.SelectedBasket.AddComboTile(t);
                            }
                        }

                        // The fetch is journaled with the hold-order id, followed by a
                        // product-level entry listing every tile now in the basket.
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalHoldOrderFetched.ToString(), "Hold order fetched with reference:") +" "+ this.StringHoldOrderUuid, UserInfoDTO.SellerId);
                        ApplicationVariables.ObjJournalModel.JournalProductsOperationEventsInsertion("Hold orders", "Fetched from", UserInfoDTO.SellerId, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);

                        // The customer display gets the basket total as both values after the
                        // fetch.
                        if (PosHandler.UseCustomerDisplay)
                        {
                            CustomerDisplayHandler.SendToDisplay(this.SelectedBasketsViewModel.SelectedBasket.TotalPay, this.SelectedBasketsViewModel.SelectedBasket.TotalPay);
                        }
                    }

                    // This runs on every hold-order refresh, including when the guard above
                    // skipped loading rows.
                    this.SelectedBasketsViewModel.SelectedBasket.FillHoldOrderWithCondiments();

                    // The cart-changed flag is cleared after the rebuild, so the restored order
                    // counts as unchanged until the user edits it.
                    this.UpdateRestaurantVisuals(true);
                    _isCartChanged = false;
                    UpdateCustomersButtons();
                    OnSelectedBasketChanged();
                }
                else if (isFromBoardManagement)
                {
                    LblPreviousFolderId = "0";
                    _stackFolderId.Clear();
                    _stackFolderId.Push(0);

                    IsVisibleLabelFolderTitle = "Hidden";
                    IsVisibleFolderBackButton = "Hidden";
                    RoundOffVisibility = "Collapsed";
                    SelectedBasketsViewModel.SelectedBasket.CartDiscountPercent = _langDataVM.GetLangDictValue("lblDiscount", "Discount");
                    
                    ManageNavigationButtons();

                    if (PosHandler.UseCustomerDisplay)
                    {
                        CustomerDisplayHandler.SendToDisplay(SelectedBasketsViewModel.SelectedBasket.TotalPay, SelectedBasketsViewModel.SelectedBasket.TotalPay);
                    }

                    // MoveProducts and PartlyPay both open the split bill by products;
                    // PayFromBoardContextMenu goes straight to payment. Any other option only
                    // refreshes the screen.
                    switch (SelectedBasketsViewModel.SelectedBasket.CartTableObject.BoardOption)
                    {
                        case BoardOptions.MoveProducts:
                            showMoveProducts = true;
                            break;
                        case BoardOptions.PayFromBoardContextMenu:
                            payFromBoardContextMenu = true;
                            break;
                        case BoardOptions.PartlyPay:
                            showMoveProducts = true;
                            break;
                        default:
                            break;
                    }

                    UpdateCustomersButtons();
                    OnSelectedBasketChanged();

                    // Clearing the flag here means the idle timer started below can clear the
                    // table cart unless the user changes it first.
                    _isCartChanged = false;

                    DrawFoldersNew(_selectedGroupId);
                    DrawProductTilesNew(_selectedGroupId);
                    // The idle value is read as whole seconds, and the timer starts only when it
                    // is positive. Example: "30" gives a first tick after 30000 ms and then one
                    // every 30000 ms.
                    if (ModulesHandler.IsActiveBoardManagement && Convert.ToInt32(PosHandler.IdleTimeForAutoClearCart) > 0)
                    {
                        // Each board refresh assigns a new timer to _timerToClearTableCart.
                        _timerToClearTableCart = new System.Threading.Timer(OnTimerToClearTableCartTick, null, 1000 * Convert.ToInt32(PosHandler.IdleTimeForAutoClearCart.Trim()), 1000 * Convert.ToInt32(PosHandler.IdleTimeForAutoClearCart.Trim()));
                    }
                }
                else
                {
                    this.UpdateRestaurantVisuals(false, false);
                    this.ClearPaidSummaryDetails();
                    this.SelectedBasketsViewModel.DropCurrentCustomer();
                    // An empty CustomersVM is sent so the customer search view clears its
                    // selection too.
                    Messenger.Default.Send<CustomersVM>(new CustomersVM(), "SearchCustomersViewModel_SetCustomer");
                    this.SelectedBasketsViewModel.SelectedBasket.DropTableObject();
                    this.SelectedBasketsViewModel.SelectedBasket.DropOrderOnHoldReferenceNumber();
                    this.StringHoldOrderUuid = string.Empty;
                    PlaceTableButtonSource = _placeTableButtonGray;
                    // Take-away mode is turned off only if it was on. The current group's folders
                    // and tiles are then redrawn after the mode switch.
                    if (this.SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode)
                    {
                        this.SelectedBasketsViewModel.SelectedBasket.ChangeTakeAwayMode(false);
                        this.DrawFoldersNew(_selectedGroupId);
                        this.DrawProductTilesNew(_selectedGroupId);
                    }

                    // Return mode is always switched off for a fresh sale.
                    this.SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(false);
                    this.OnSelectedBasketChanged();
                    this.RoundOffVisibility = "Collapsed";
                    this.SelectedBasketsViewModel.SelectedBasket.CartDiscountPercent = _langDataVM.GetLangDictValue("lblDiscount", "Discount");
                    _bankAxept.Clear();
                    // Card terminal data from the previous payment is cleared so it cannot be
                    // reused for the next order.
                    lastCardData = null;

                    VisibleGridTiles();
                }

                if (PosHandler.UseCustomerDisplay)
                {
                    CustomerDisplayHandler.SetDefaultLogo(false);
                }

                // The secondary screen gets one mode value when the basket has items and another
                // when it is empty.
                this.RefreshSecondaryScreen(this.SelectedBasketsViewModel.IsBasketIsNotEmpty ? 2 : 1);

                SetFocusOnTxtSearch();

                // Payment takes precedence: if both flags were set, only the payment runs. Both
                // run after the screen, focus and displays are refreshed.
                if (payFromBoardContextMenu)
                {
                    PaymentCommandExecute(false);
                }
                else if(showMoveProducts)
                {
                    OpenSplitBillByProducts();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ClearAndRefreshRestaurantView", ex.ToString());
            }
        }
        /// <summary>
        /// Timer that clears table cart context on specific time of inactivity
        /// </summary>
        /// <param name="obj"></param>
        public void OnTimerToClearTableCartTick(object obj)
        {
            try
            {
                // Acts only while the sales view is visible, the tile grid is showing and the cart
                // has not changed since the last refresh.
                if(_restaurantSalesView.IsVisible == true && GridTilesVisibility == Visibility.Visible && _isCartChanged == false)
                {
                    // A cart with no items, no table or a table id of 0 or less is left untouched.
                    if(SelectedBasketsViewModel?.IsBasketIsNotEmpty != true || SelectedBasketsViewModel.SelectedBasket.CartTableObject == null || SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId <= 0) 
                    {
                        return;
                    }
                    // The timer fires on a thread-pool thread, so the cancel command is marshalled
                    // to the WPF UI thread with Dispatcher.Invoke.
                    App.Current.Dispatcher.Invoke((Action)delegate
                    {
                        CancelCommandExecute(true);
                    });
                }
            }
            catch (Exception exception)
            {
                AppLog.Error("RestaurantSalesViewModel", "OnTimerToClearTableCartTick", exception.ToString());
            }
        }

        /// <summary>
        /// timerToCheckDrawerStatus_Timer.
        /// </summary>
        /// <param name="obj">obj.</param>
        public void OnTimerToCheckDrawerStatus_Timer(Object obj)
        {
            try
            {
                // Polling continues only while the POS screen is open and the drawer is
                // integrated; otherwise the timer is stopped and the indicator hidden.
                if (CoreHelper.IsPosScreenOpen && PosHandler.IsIntegratedDrawer)
                {
                    if (PosHandler.DrawerConnectionType == "OPOS")
                    {
                        // For OPOS, the progress indicator shows only while the drawer is open and
                        // no payment has been recorded yet.
                        if (CoreHelper.IsDrawerOpen() && this._listPayment.Count == 0)
                        {
                            IsVisiblePOSProgressBar = "Visible";
                        }
                        else
                        {
                            IsVisiblePOSProgressBar = "Collapsed";
                        }
                    }
                    else if (PosHandler.DrawerConnectionType == "LAN" && !string.IsNullOrWhiteSpace(PosHandler.ReceiptPrinterIp) && !string.IsNullOrWhiteSpace(PosHandler.ReceiptPrinterPort))
                    {
                        // For LAN, the drawer state is read only when both the receipt printer IP
                        // and port are set; otherwise the indicator is left as it is.
                        if (objSaleSecurity.isDrawerOpen())
                        {
                            IsVisiblePOSProgressBar = "Visible";
                        }
                        else
                        {
                            IsVisiblePOSProgressBar = "Collapsed";
                        }
                    }
                }
                else
                {
                    this.StopTimer();

                    IsVisiblePOSProgressBar = "Collapsed";
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "timerToCheckDrawerStatus_Timer", ex.ToString());
            }
        }

        /// <summary>
        /// Handle on system events display setting change.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                // Styles are reapplied before the visuals are redrawn, so the redraw picks up
                // sizes suited to the new display settings.
                CoreHelper.SetStyle();
                CoreHelper.SetPaymentButtonsStyle();
                this.UpdateRestaurantVisuals(false);
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SystemEvents_DisplaySettingsChanged", ex.ToString());
            }
        }

        /// <summary>
        /// Binds category to grid view.
        /// </summary>
        private void BindCategory()
        {
            try
            {
                // Categories are sorted by name before binding. On failure the previous list stays
                // and the error is logged.
                this.CategoriesList = this._SearchProductsModel.GetCategoriesList(true).OrderBy(c => c.CategoryName).ToList();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "BindCategory", ex.ToString());
            }
        }

        /// <summary>
        /// Update Restaurant Sales View, when order ACTIVE.
        /// </summary>
        private void UpdateOrderView()
        {
            try
            {
                // Once any payment is recorded, the customer box is locked so the customer cannot
                // change mid-payment.
                this.IsEnableCustomerBox = this._listPayment.Count > 0 ? false : true;

                // A positive remainder keeps the order open: the remaining amount is shown and the
                // next split part is proposed as the amount.
                if (this._leftToPay > 0)
                {
                    this.ToPay = this._leftToPay.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                    // NextPart receives the remaining amount and returns the suggested amount for
                    // the next payment.
                    this.TxtAmount = new ViewModelLocator().SplitTotalViewModel.NextPart(this._leftToPay);

                    this.BtnBackToTilesVisibility = "Hidden";
                    if (PosHandler.UseCustomerDisplay)
                    {
                        CustomerDisplayHandler.SendToDisplay(this.SelectedBasketsViewModel.SelectedBasket.TotalPay.ToString(System.Globalization.CultureInfo.InvariantCulture), this.ToPay, true);

                    }
                    CoreHelper.OpenSecondaryScreen(3, this._listPayment, this.ToPay, this.SelectedBasketsViewModel.SelectedBasket.Total.ToString("N", System.Globalization.CultureInfo.CurrentCulture));
                }
                else if(this._leftToPay < 0)
                {
                    decimal negativeValue = Math.Round(this._leftToPay, 0, MidpointRounding.AwayFromZero);
                    decimal actualNegativeValue = this._leftToPay;

                    // A negative cash payment is added only if the list has none yet, so a
                    // repeated call cannot add a second change line.
                    if (_listPayment.FindIndex(item => item.Amount < 0) == -1)
                    {
                        PaymentVM payVM = new PaymentVM
                        {
                            Amount = negativeValue,
                            PaidAmount = negativeValue,
                            PaymentType = this._langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                            PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId
                        };

                        this._listPayment.Add(payVM);
                    }

                    AddRectangleToPaymentSummaryGrid(this._langDataVM.GetLangDictValue("CashPaymentType", "CASH"), negativeValue);
                    // The summary row and the total paid are updated on every call through this
                    // branch, even when no payment was added above.
                    this._totalPaid = this._totalPaid + negativeValue;
                    TotalPaid = this._totalPaid.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                    // Round-off is the rounded minus the exact change: -12 - (-12.40) = 0.40.
                    this.SelectedBasketsViewModel.SelectedBasket.RoundOff = (negativeValue - actualNegativeValue);
                    CoreHelper.OpenSecondaryScreen(3, this._listPayment, (0M).ToString("N", System.Globalization.CultureInfo.CurrentCulture));
                    this.CloseOrderView(false);
                }
                else
                {
                    if (PosHandler.UseCustomerDisplay)
                    {
                        CustomerDisplayHandler.SendToDisplay(this.SelectedBasketsViewModel.SelectedBasket.TotalPay, 0);
                    }
                    CoreHelper.OpenSecondaryScreen(5, this._listPayment, (0M).ToString("N", System.Globalization.CultureInfo.CurrentCulture), this.SelectedBasketsViewModel.SelectedBasket.Total.ToString("N", System.Globalization.CultureInfo.CurrentCulture));
                    this.CloseOrderView(false);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "UpdateOrderView", ex.ToString());
            }

            // This toggle sits outside the try block, so it runs on every call, even when the body
            // failed.
            this._isModifiedValue = !this._isModifiedValue;
        }
        #endregion Methods
        #endregion
    }
}
