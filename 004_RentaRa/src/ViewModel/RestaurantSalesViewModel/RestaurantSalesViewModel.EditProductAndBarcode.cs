/*
 * Fills the edit-product panel from a basket tile, handles Enter in the search box, and runs the
 * dialog that asks for an open price or a weight before a tile is added to the basket. Enter in
 * the search box tries the input in a fixed order: customer voucher card, staff card, exact
 * product barcode, EAN-13 scale barcode, and finally a name or number search shown in a paged
 * results grid. The edit panel stores the tile it shows in _staticTilesVM, and the discount
 * handler and condiment check read it from there. Price and weight entry works through the
 * _productsToAddFromTile queue: EnterPriceOrWeight opens the dialog for one tile,
 * ChangePriceOrWeight applies the value, adds the tile, removes it from the queue and moves on to
 * the next, and CloseChangePriceOrWeight drops whatever is left in the queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using Path = System.IO.Path;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Views;
using BriraDor;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Sets every binding of the edit panel from newTile when it is given, otherwise from the
        /// basket's selected tile. Any exception is logged, so the panel can end up only partly
        /// filled.
        /// </summary>
        private void OpenEditProductPanel(TilesVM newTile = null)
        {
            // This guard returns even when newTile is passed, so the panel only opens while the
            // basket has a selected tile.
            if (SelectedBasketsViewModel.SelectedBasket.SelectedTile == null)
            {
                return;
            }

            var editedTile = new TilesVM();

            try
            {
                _staticTilesVM = null;
                // The tile is kept in a field because the discount handler and
                // FillProductCondiments read it after this method has returned.
                _staticTilesVM = newTile ?? SelectedBasketsViewModel.SelectedBasket.SelectedTile;

                // The connected-product settings decide the flags: forced products can't be
                // deleted and per-unit products can't have their quantity changed. A stack of
                // price-rule discounts locks all three flags, and ordinary products get all three.
                if (_staticTilesVM.IsConnectedProducts && _staticTilesVM.ConnectedProducts != null)
                {
                    IsProductCanBeDeleted = !_staticTilesVM.ConnectedProducts.IsForce;
                    IsConnectedEditable = _staticTilesVM.ConnectedProducts.IsEditable;
                    IsQuantityCanBeChanged = !_staticTilesVM.ConnectedProducts.IsPerUnit;
                }
                else if (_staticTilesVM.IsStackOfPriceRulesDiscounts)
                {
                    IsProductCanBeDeleted = IsConnectedEditable = IsQuantityCanBeChanged = false;
                }
                else
                {
                    IsProductCanBeDeleted = IsConnectedEditable = IsQuantityCanBeChanged = true;
                }

                // Weight handling is only turned on when the scale module is active, a weight
                // machine is present and the product needs a weight.
                if (ModulesHandler.IsActiveProductScale && PosHandler.IsWeightMachineAvailable && _staticTilesVM.RequireWeight)
                {
                    _IsWeight = true;
                }
                else
                {
                    _IsWeight = false;
                }
                if (_staticTilesVM.RequireWeight) TxtQuantity =
                    _staticTilesVM.Quantity.ToString("N", CultureInfo.CurrentCulture);
                // Visibility values are stored as the enum names "Visible" or "Collapsed". The
                // price section is hidden for combos and whenever price changes are not allowed.
                IsVisibleChangePriceSection = PosHandler.IsAllowChangePrice && !_staticTilesVM.IsCombo
                    ? Visibility.Visible.ToString()
                    : Visibility.Collapsed.ToString();
                // Needs more than one active department, internet access and the stock-update
                // module, and the product must not be a combo, gift card or prefill voucher.
                IsVisibleDepartmentStockButton = DepartmentHandler.ActiveDepartmentCount > 1 && ApplicationVariables.IsInternetAvailable && ModulesHandler.IsActiveStockUpdate && !_staticTilesVM.IsCombo && !_staticTilesVM.IsGiftCard && !_staticTilesVM.IsPrefillVoucher
                    ? Visibility.Visible.ToString()
                    : Visibility.Collapsed.ToString();

                // GetTileCategory can write a CategoryId back onto the tile when the tile has
                // none. The discount section is hidden for gift cards, prefill vouchers and
                // categories that forbid discounts.
                Categories tileCategory = GetTileCategory(_staticTilesVM);
                IsVisibleDiscountSection = _staticTilesVM.IsGiftCard || _staticTilesVM.IsPrefillVoucher || (tileCategory != null && tileCategory.IsDiscountNotAllowed) ? Visibility.Collapsed.ToString() : Visibility.Visible.ToString();

                IsVisibleChangeQuantitySection = _staticTilesVM.IsPrefillVoucher ? Visibility.Collapsed.ToString() : Visibility.Visible.ToString();

                // Invariant culture keeps the dot separator whatever the culture, so a quantity of
                // 1.5 becomes "1.5".
                TxtQuantity = Convert.ToString(_staticTilesVM.Quantity, CultureInfo.InvariantCulture).Trim();

                CommentsText = _staticTilesVM.ProductComment;

                // Takes the first non-zero value of: the percentage discount with "%", the
                // per-unit amount discount without a sign, and the handling discount with "%". If
                // all are zero it shows "0". For example, with no percentage discount and a unit
                // discount of 5 it shows 5 in "N" format. The trailing "%" is what
                // OnTxtDiscount_PreviewMouseDown checks to show the percentage label.
                TxtDiscount = Convert.ToDecimal(_staticTilesVM.ProductDiscountPercentage) > decimal.Zero
                    ? _staticTilesVM.ProductDiscountPercentage.ToString("N", CultureInfo.CurrentCulture) + "%"
                    : Convert.ToDecimal(_staticTilesVM.UnitProductDiscount) > decimal.Zero
                        ? _staticTilesVM.UnitProductDiscount.ToString("N", CultureInfo.CurrentCulture)
                        : _staticTilesVM.HandlingDiscount > decimal.Zero ? _staticTilesVM.HandlingDiscount.ToString("N", CultureInfo.CurrentCulture) + "%" : "0";

                // Only set when a percentage discount exists. A value of 10 gives "10%" in
                // invariant format; otherwise the field is empty.
                ProductPercentageDiscount = Convert.ToDecimal(_staticTilesVM.ProductDiscountPercentage) > decimal.Zero
                    ? Convert.ToString(_staticTilesVM.ProductDiscountPercentage, CultureInfo.InvariantCulture).Trim() + "%"
                    : string.Empty;

                // A zero bill unit price means no price has been applied yet, so the tile's own
                // incl-VAT price is passed to ChangePriceForOpenPrice.
                if (_staticTilesVM.BillUnitProductPriceInclVat == Decimal.Zero)
                {
                    ChangePriceForOpenPrice(_staticTilesVM, _staticTilesVM.ProductPriceInclVat);
                }

                // The takeaway price is used only when the basket is in takeaway mode and the
                // product itself is takeaway. The text is kept in invariant format and converted
                // back to a decimal below for TxtChangedPrice and LblNewPrice.
                _strEditProductPrice =
                    SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && _staticTilesVM.IsTakeAway
                        ? _staticTilesVM.ProductTakeAwayPriceInclVat.ToString(CultureInfo.InvariantCulture)
                        : _staticTilesVM.ProductPriceInclVat.ToString(CultureInfo.InvariantCulture);

                // If no details come back for the product, the image, stock, price, campaign, VAT,
                // waste and condiment sections below are all skipped.
                editedTile = _salesOrderModel.GetProductDetails(_staticTilesVM.ProductId);

                // The product number is put in parentheses after the name, e.g. "Burger (101)".
                // With no number, the name ends in a trailing space.
                EditProductCode = !string.IsNullOrEmpty(_staticTilesVM.ProductNumber)
                    ? "(" + _staticTilesVM.ProductNumber.Trim() + ")"
                    : string.Empty;
                EditProductName = _staticTilesVM.ProductName.Trim() + " " + EditProductCode;
                TxtChangedPrice =
                    CoreHelper.ConvertToDecimal(_strEditProductPrice)
                        .ToString("N", CultureInfo.CurrentCulture);
                LblNormalPrice =
                    _staticTilesVM.NormalPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                LblNewPrice =
                    CoreHelper.ConvertToDecimal(_strEditProductPrice)
                        .ToString("N", CultureInfo.CurrentCulture);
                LblDiscount =
                    _staticTilesVM.UnitProductDiscount.ToString("N", CultureInfo.CurrentCulture);
                LblPrice =
                    _staticTilesVM.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);

                // The cost-price block only fills when cost display is enabled and the tile is not
                // a combo.
                if (PosHandler.IsDisplayCostPrice && !_staticTilesVM.IsCombo)
                {
                    IsVisibleCostPrice = Visibility.Visible.ToString();
                    LblPriceExclTax = Convert.ToDecimal(_staticTilesVM.ProductPriceExclVat);
                    LblCostPrice = _staticTilesVM.ProductPurchasePrice != null && _staticTilesVM.ProductPurchasePrice != decimal.Zero ? ((decimal)_staticTilesVM.ProductPurchasePrice).ToString("N", CultureInfo.CurrentCulture) : string.Empty;
                    // Margin is the pre-campaign excl-VAT price (or the current excl-VAT price
                    // when there is no campaign) minus the purchase price, followed by that margin
                    // as a whole-number percentage of the purchase price. For example, price 80
                    // and purchase price 50 give 30 and (60%). It stays empty when the purchase
                    // price is null or zero, which also keeps the division from running.
                    LblBf = _staticTilesVM.ProductPurchasePrice != null && _staticTilesVM.ProductPurchasePrice != decimal.Zero ? ((Convert.ToDecimal(_staticTilesVM.Campaign?.OldProductPriceExclVat ?? _staticTilesVM.ProductPriceExclVat) - (decimal)_staticTilesVM.ProductPurchasePrice)).ToString("N", CultureInfo.CurrentCulture) + " (" + Math.Round(((Convert.ToDecimal(_staticTilesVM.Campaign?.OldProductPriceExclVat ?? _staticTilesVM.ProductPriceExclVat) - (decimal)_staticTilesVM.ProductPurchasePrice) / (decimal)_staticTilesVM.ProductPurchasePrice * 100), 0, MidpointRounding.AwayFromZero).ToString("N0", CultureInfo.CurrentCulture) + "%" + ")" : string.Empty;
                }
                else
                {
                    IsVisibleCostPrice = Visibility.Collapsed.ToString();
                }

                VisibleGridEditProduct();

                if (editedTile != null)
                {
                    // Image errors are logged and swallowed here so that stock, prices and buttons
                    // are still filled.
                    try
                    {
                        if (!string.IsNullOrEmpty(editedTile.Image))
                        {
                            // Path.Combine with a single argument returns that argument unchanged,
                            // so the file name is simply appended to the products image folder
                            // string.
                            string ifile = Path.Combine(ApplicationVariables.AppPathImagesProducts + editedTile.Image);
                            EditProductImage = new BitmapImage(new Uri(ifile));
                        }
                        else
                        {
                            string ifile = Path.Combine(ApplicationVariables.AppPathImagesIcons, "default_product.png");
                            EditProductImage = new BitmapImage(new Uri(ifile));
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.Error("RestaurantSalesViewModel", "OpenEditProductPanel", "Image not found for ProductID: " + _staticTilesVM.ProductId + "," + ex.Message, "");
                    }

                    EditProductStock = editedTile.Stock;

                    EditProductPrice = _staticTilesVM.ProductPriceInclVat;

                    // During a campaign the price labels show the pre-campaign prices, while the
                    // campaign prices go into CampaignOriginal*. In takeaway mode the excl-VAT
                    // value is the special takeaway price, or 0 when that is null.
                    if (_staticTilesVM.IsCampaignActive && _staticTilesVM.Campaign != null)
                    {
                        IsVisibleCampaign = Visibility.Visible.ToString();
                        LblPriceExclTax = _staticTilesVM.Campaign.OldProductPriceExclVat;
                        LblPriceInclTax = _staticTilesVM.Campaign.OldProductPriceInclVat;
                        CampaignOriginalExclPrice =
                            SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode
                                ? _staticTilesVM.Campaign.SpecialTaProductPriceExclVat ?? 0
                                : _staticTilesVM.Campaign.SpecialProductPriceExclVat;
                        CampaignOriginalInclPrice = _staticTilesVM.Campaign.SpecialProductPriceInclVat;

                        if (ModulesHandler.IsActiveTakeAway)
                        {
                            // The percentage comes from the takeaway multiplier: 1.12 gives (0.12
                            // × 100) = 12, shown as "12%".
                            LblTAVatPercent = Math.Round((((_staticTilesVM.Campaign.TakeawayVatrateMultiplier ?? (-1)) - 1) * 100), 2, MidpointRounding.AwayFromZero).ToString("N0", CultureInfo.CurrentCulture) + "%";
                            LblTAPriceExclVat = (_staticTilesVM.Campaign.OldTaProductPriceExclVat ?? 0).ToString("N", CultureInfo.CurrentCulture);
                            LblTAPriceInclVat = (_staticTilesVM.Campaign.OldTaProductPriceInclVat ?? 0).ToString("N", CultureInfo.CurrentCulture);
                        }
                    }
                    else
                    {
                        IsVisibleCampaign = Visibility.Collapsed.ToString();

                        // Without an active campaign, a leftover campaign object still supplies
                        // the old prices unless the product has an open price.
                        LblPriceExclTax =
                            _staticTilesVM.Campaign != null && !_staticTilesVM.IsOpenPrice
                                ? _staticTilesVM.Campaign.OldProductPriceExclVat
                                : _staticTilesVM.ProductPriceExclVat;
                        LblPriceInclTax =
                            _staticTilesVM.Campaign != null && !_staticTilesVM.IsOpenPrice
                                ? _staticTilesVM.Campaign.OldProductPriceInclVat
                                : _staticTilesVM.ProductPriceInclVat;

                        if (ModulesHandler.IsActiveTakeAway)
                        {
                            // Takeaway labels are shown only for takeaway products when the
                            // takeaway module is on.
                            if (_staticTilesVM.IsTakeAway)
                            {
                                IsVisibleTakeAwayLabels = Visibility.Visible.ToString();
                                LblTAVatPercent =
                                    Math.Round(((_staticTilesVM.ProductTakeAwayVatRateMultiplier - 1) * 100), 2,
                                        MidpointRounding.AwayFromZero).ToString("N0", CultureInfo.CurrentCulture) + "%";
                                LblTAPriceExclVat =
                                    _staticTilesVM.ProductTakeAwayPriceExclVat.ToString("N", CultureInfo.CurrentCulture);
                                LblTAPriceInclVat =
                                    _staticTilesVM.ProductTakeAwayPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                            }
                            else
                            {
                                IsVisibleTakeAwayLabels = Visibility.Collapsed.ToString();
                            }
                        }
                    }

                    // The VAT multiplier becomes a percentage: 1.25 gives (0.25 × 100) = "25%".
                    LblVatPercent =
                        Math.Round(((_staticTilesVM.ProductVatRateMultiplier - 1) * 100), 2, MidpointRounding.AwayFromZero)
                            .ToString("N0", CultureInfo.CurrentCulture) + "%";
                    // Waste can't be recorded for connected products, gift cards or prefill
                    // vouchers.
                    IsVisibleWasteButton = ModulesHandler.IsActiveWasteProducts && !_staticTilesVM.IsConnectedProducts && !_staticTilesVM.IsGiftCard && !_staticTilesVM.IsPrefillVoucher
                        ? Visibility.Visible.ToString()
                        : Visibility.Collapsed.ToString();

                    // FillProductCondiments decides whether the visible condiment button is also
                    // enabled.
                    if (ModulesHandler.IsActiveCondiment)
                    {
                        FillProductCondiments();
                        IsVisibleCondimentButton = Visibility.Visible;
                    }
                    else
                    {
                        IsVisibleCondimentButton = Visibility.Collapsed;
                    }
                }

            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OpenEditProductPanel", ex.ToString(), "");
            }


        }

        /// <summary>
        /// When product-specific condiments are enabled, the button is enabled only if the database
        /// returns at least one condiment for the product. Otherwise it is always enabled. The
        /// method reads _staticTilesVM, so it has to run after that field has been set.
        /// </summary>
        private void FillProductCondiments()
        {
            if (PosHandler.IsProductCondiment)
            {
                var productCondimentDbHelper = new ProductCondimentDBHelper();
                var productCondimentList = productCondimentDbHelper.GetProductCondiment(_staticTilesVM.ProductId);
                IsEnableCondimentButton = productCondimentList != null && productCondimentList.Count > 0;
            }
            else
            {
                IsEnableCondimentButton = true;
            }
        }

        /// <summary>
        /// Opens the condiment dialog only for tiles that have extras; other tiles are left alone.
        /// </summary>
        private void CheckExtra(TilesVM tile)
        {
            if (tile.IsHasExtra)
                ShowCondimentDialog(tile);
        }

        /// <summary>
        /// When the tile has CategoryId 0, the id is looked up in the default product tile list by
        /// ProductId and written back onto the tile, so the change stays on the tile. Returns null
        /// when no category matches, which includes the case where the id is still 0.
        /// </summary>
        private Categories GetTileCategory(TilesVM tile)
        {
            if (tile.CategoryId == 0)
            {
                var defaultTileInfo = CommonSettings._listProductTileProducts.FirstOrDefault(t => t.ProductId == tile.ProductId);
                if (defaultTileInfo != null)
                    tile.CategoryId = defaultTileInfo.CategoryId;
                return CategoriesList.FirstOrDefault(c => c.CategoryId == tile.CategoryId);
            }

            return CategoriesList.FirstOrDefault(c => c.CategoryId == tile.CategoryId);
        }

        /// <summary>
        /// Only Return starts a lookup. The input is handled by the first check that claims it, in
        /// this order: voucher card, staff card, exact barcode, EAN-13 scale barcode, then a name
        /// or number search.
        /// </summary>
        private void OnTxtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    PTWindowStack.ShowWaitCursor();
                    HideSearchResultsPanel();

                    if (!string.IsNullOrWhiteSpace(TxtSearch.Trim()))
                    {
                        // Card checks come before the product lookups so that a scanned card
                        // number is never searched as a product.
                        if (CheckVoucherCard(TxtSearch)) return;

                        if (CheckScannedUser()) return;

                        _tilesModel = new TilesModel();

                        // An exact barcode match is tried first; the EAN-13 weight parsing runs
                        // only when this lookup finds nothing.
                        var tile =
                            _tilesModel.GetProductFromBarcode(TxtSearch.Trim(),
                                SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);

                        if (tile == null)
                        {
                            if (CheckBarcodeEAN13()) return;
                        }

                        if (tile != null)
                        {
                            BaseAddProduct(new List<TilesVM>(){tile});
                            UpdateRestaurantVisuals(isTileClicked: true);
                            TxtSearch = string.Empty;
                            SetFocusOnTxtSearch();
                        }
                        else
                        {
                            // Paging counters are reset before each new search so earlier offsets
                            // don't carry over.
                            _listSearchProducts.Clear();
                            SearchOverheadStart = 0;
                            SearchOverheadEnd = 0;

                            _listSearchProducts =
                                _tilesModel.GetProductsByNumberOrName(TxtSearch.Trim(),
                                    SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);

                            // Campaign prices are applied to the search results before they are
                            // shown.
                            _listSearchProducts =
                                _campaignsModel.CheckForCampaignsProducts(_listSearchProducts,
                                    SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);

                            if (!ModulesHandler.IsActiveStockUpdate)
                            {
                                // The fourth grid column is hidden when the stock-update module is
                                // off; the index depends on the column order in the grid.
                                _dgSearchResults.Columns[3].Visibility = Visibility.Collapsed;
                            }

                            GetSearchProducts =
                                new ObservableCollection<TilesVM>(_listSearchProducts);

                            ShowSearchResultsPanel();

                            // When the results fit on one page the window is 0 to count; otherwise
                            // it is the first page. For example, 25 results with a page size of 10
                            // give 0 to 10.
                            if (_listSearchProducts.Count <= NumberOfSearchProducts)
                            {
                                SearchOverheadEnd += _listSearchProducts.Count;
                            }
                            else
                            {
                                SearchOverheadStart = 0;
                                SearchOverheadEnd = NumberOfSearchProducts;
                            }

                            ManageSearchNavigationButtons();

                            // The empty message is shown when the search returned no products.
                            EmptyMessageVisibility =
                                _listSearchProducts.Count > 0 ? "hidden" : "visible";
                        }
                    }
                    else
                    {
                        HideSearchResultsPanel();
                    }

                    PTWindowStack.HideWaitCursor();
                }

                // This runs for every key, not only Return, so the quantity text goes back to "0"
                // on each keystroke.
                TxtQuantity = "0";
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OnTxtSearch_KeyDown", ex.ToString(), "");
                // The wait cursor is hidden here too, so an exception doesn't leave it showing.
                PTWindowStack.HideWaitCursor();
            }
        }

        /// <summary>
        /// Only works when the customer-voucher module is active. A customer found with a non-empty
        /// UUID is attached to the current basket along with the trimmed card text, the add and
        /// remove buttons are swapped, and the search box is cleared. Returns true when the input
        /// was used.
        /// </summary>
        private bool CheckVoucherCard(string voucherCardNumber)
        {
            if (ModulesHandler.IsActiveCustomerVoucher)
            {
                CustomersVM searchCustomer =
                    _tilesModel.SearchCustomerByVoucherCard(voucherCardNumber.Trim());
                if (searchCustomer != null)
                {
                    if (searchCustomer.CustomerUuid != Guid.Empty)
                    {
                        SelectedBasketsViewModel.SetCustomerToCurrent(searchCustomer.CustomerUuid,
                            searchCustomer.CustomerName, TxtSearch.Trim());
                        IsRemoveCustomerVisible = Visibility.Visible;
                        IsAddCustomerVisible = Visibility.Collapsed;
                        TxtSearch = string.Empty;
                        SetFocusOnTxtSearch();
                        PTWindowStack.HideWaitCursor();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A staff card switches the seller. The logout time is saved before UserInfoDTO is
        /// overwritten, the session identity is replaced, the settings permission id is reset, and
        /// the new seller is pushed to the sales, split-total and split-bill view models. Then the
        /// login history is saved, a journal entry is written and the check-in prompt runs. Returns
        /// true when a user with a non-empty name was found.
        /// </summary>
        private bool CheckScannedUser()
        {
            UsersVM searchedUser =
                _searchUsersModel.SearchUserByCardNumber(TxtSearch.Trim());

            if (searchedUser != null && !string.IsNullOrWhiteSpace(searchedUser.UserName))
            {
                var viewModelLocator = new ViewModelLocator();

                _loginModel.SaveLogoutDateTime();

                UserInfoDTO.SellerName = searchedUser.UserName;
                UserInfoDTO.SellerId = searchedUser.UserId;
                UserInfoDTO.UserGroupId = searchedUser.UserGroupId;
                UserInfoDTO.UserName = searchedUser.UserName;
                UserInfoDTO.UserId = searchedUser.UserId;
                PermissionsHandler.SettingsPermissionId = 0;

                viewModelLocator.RestaurantSalesViewModel.SellerName = searchedUser.UserName;
                viewModelLocator.RestaurantSalesViewModel.SellerId = searchedUser.UserId;
                viewModelLocator.SplitTotalViewModel.SellerName = searchedUser.UserName;
                viewModelLocator.SplitTotalViewModel.SellerId = searchedUser.UserId;
                viewModelLocator.SplitBillViewModel.SellerName = searchedUser.UserName;
                viewModelLocator.SplitBillViewModel.SellerId = searchedUser.UserId;

                _loginModel.SaveLoginHistory();

                // The journal text is built from language dictionary entries, each with an English
                // default, followed by the user id and user name.
                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.EmpLogIn.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalEmployeeLogin.ToString(), "Employee login.") + " " + _langDataVM.GetLangDictValue("UserId", "User Id") + ": " + UserInfoDTO.SellerId + ", " + _langDataVM.GetLangDictValue("UserName", "Username") + ": " + UserInfoDTO.UserName, UserInfoDTO.SellerId);

                viewModelLocator.CheckInCheckOutViewModel.AskforCheckedIn();
                TxtSearch = string.Empty;
                SetFocusOnTxtSearch();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only runs with the scale module active and for 13-digit input. The product id is
        /// characters 3 to 7, so "2312345012340" gives Substring(2,5) = "12345". A weighted product
        /// takes its weight from the barcode and is rejected when that weight is 0 or less; other
        /// products are added with the quantity the lookup returned.
        /// </summary>
        private bool CheckBarcodeEAN13()
        {
            if (!ModulesHandler.IsActiveProductScale)
                return false;

            if (!string.IsNullOrEmpty(TxtSearch.Trim()) && TextIsBarcodeEAN13(TxtSearch.Trim()))
            {
                string barCodeFull = TxtSearch.Trim();
                int productID = Convert.ToInt32(barCodeFull.Substring(2, 5));
                var tileModel = new TilesModel();
                TilesVM tile = tileModel.GetProductById(productID, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);
                if (tile != null)
                {
                    if (tile.RequireWeight)
                    {
                        decimal weight = GetWeightFromBarcode(barCodeFull);
                        if (weight <= 0)
                            return false;
                        tile.Quantity = weight;
                        tile.IsWeightFromBarcode = true;
                    }

                    BaseAddProduct(new List<TilesVM>() { tile });
                    UpdateRestaurantVisuals(isTileClicked: true);
                    TxtSearch = string.Empty;
                    SetFocusOnTxtSearch();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The second digit chooses where the decimal point falls in digits 8 to 11: type 3 gives
        /// 1+3 digits, type 4 gives 2+2 and type 5 gives 3+1. For "2312345012340", type 3 reads "1"
        /// and "234", giving 1.234. Any other type returns -1. A text that doesn't parse makes
        /// TryParse set the weight to 0. Either way the caller rejects the barcode.
        /// </summary>
        private decimal GetWeightFromBarcode(string barcode)
        {
            int.TryParse(barcode.Substring(1, 1), out int barcodeType);
            decimal weight = -1;
            switch (barcodeType)
            {
                case 3:
                    decimal.TryParse(barcode.Substring(8, 1) + DecimalSeparator + barcode.Substring(9, 3), out weight);
                    break;
                case 4:
                    decimal.TryParse(barcode.Substring(8, 2) + DecimalSeparator + barcode.Substring(10, 2), out weight);
                    break;
                case 5:
                    decimal.TryParse(barcode.Substring(8, 3) + DecimalSeparator + barcode.Substring(11, 1), out weight);
                    break;
            }

            return weight;
        }

        /// <summary>
        /// Only the length and the all-digits rule are tested; no check digit is computed.
        /// </summary>
        private static bool TextIsBarcodeEAN13(string str)
        {
            return str.Length == 13 && CoreHelper.IsDigitsOnly(str);
        }

        /// <summary>
        /// Switches to the discount grid and sets _isFirstEdit so the first key press starts a new
        /// value. Combos can't get an amount discount.
        /// </summary>
        private void OnTxtDiscount_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _isFirstEdit = true;
                var editedTile = new TilesVM();
                IsEnableKRDiscountButton = !_staticTilesVM.IsCombo;
                VisibleGridDiscount();
                // The "%" is stripped and the value shown as a whole number, so "10%" becomes
                // "10". A trailing "%" on TxtDiscount selects percentage mode.
                TxtDiscountValue = TxtDiscount.Trim(new[] {'%'}) == "0"
                    ? "0"
                    : CoreHelper.ConvertToDecimal(TxtDiscount.Trim(new[] {'%'})).ToString("0");
                IsVisibleDiscountPercentage = TxtDiscount.Substring(TxtDiscount.Length - 1) == "%" ? "Visible" : "Collapsed";


                editedTile = _salesOrderModel.GetProductDetails(_staticTilesVM.ProductId);

                // Unlike the edit panel, this shows the name and the code separately, with no
                // parentheses.
                EditProductName = _staticTilesVM.ProductName.Trim();
                EditProductCode = !string.IsNullOrEmpty(_staticTilesVM.ProductNumber)
                    ? _staticTilesVM.ProductNumber.Trim()
                    : string.Empty;

                // The same image, stock and price loading as in OpenEditProductPanel, again
                // skipped when no details come back.
                if (editedTile != null)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(editedTile.Image))
                        {
                            string ifile = Path.Combine(ApplicationVariables.AppPathImagesProducts + editedTile.Image);
                            EditProductImage = new BitmapImage(new Uri(ifile));
                        }
                        else
                        {
                            string ifile = Path.Combine(ApplicationVariables.AppPathImagesIcons, "default_product.png");
                            EditProductImage = new BitmapImage(new Uri(ifile));
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.Error("RestaurantSalesViewModel", "OpenEditProductPanel", "Image not found for ProductID: " + _staticTilesVM.ProductId + "," + ex, "");
                    }

                    EditProductStock = editedTile.Stock;

                    EditProductPrice = _staticTilesVM.ProductPriceInclVat;
                }

            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OnTxtDiscount_PreviewMouseDown", ex.ToString(), "");
            }
        }

        /// <summary>
        /// The tile is stored even when it is null, so a null call clears the current dialog tile.
        /// With a scale available and no integrated weight read yet, a good package reading skips
        /// the dialog entirely and goes straight to ChangePriceOrWeight.
        /// </summary>
        private void EnterPriceOrWeight(TilesVM tile)
        {
            ChangedPriceOrWeightTile = tile;
            if (tile == null)
                return;

            if (ModulesHandler.IsActiveProductScale && tile.RequireWeight && !IsSetIntegratedWeight && PosHandler.IsWeightMachineAvailable)
            {
                try
                {
                    // The quantity is zeroed before the scale read, so a failed read leaves no old
                    // weight on the tile.
                    tile.Quantity = 0;
                    GetWeight();
                    if (!IsWrongPackage)
                    {
                        tile.Quantity = ChangedQuantity;
                        TxtQuantity = ChangedTxtQuantity;
                        IsSetIntegratedWeight = true;
                        IsPriceEnterPriceOrWeight = false;
                        ChangePriceOrWeight(tile.Quantity);
                        return;
                    }

                    // While IsWrongPackage stays set, the read is tried up to three more times,
                    // and then control carries on to the manual dialog below.
                    for (int i = 0; i < 3; i++)
                    {
                        if (IsWrongPackage)
                            GetWeight();
                        else
                            break;
                    }
                }
                catch
                {
                    // Scale errors are only logged; control still falls through to manual entry.
                    AppLog.Error("Error while reading and handling data from scales :");
                }
            }

            TxtChangedPriceValue = string.Empty;
            IsEnterPriceOrWeightOpen = true;




            // An open-price product with zero bill and takeaway prices asks for the price first.
            // If it also needs a weight, ChangePriceOrWeight reopens the dialog for the weight
            // afterwards.
            if (tile.IsOpenPrice && tile.BillUnitProductPriceInclVat == decimal.Zero && tile.ProductTakeAwayPriceInclVat == decimal.Zero)
            {
                IsPriceEnterPriceOrWeight = true;
                ProductName = tile.ProductName;
                Caption = _langDataVM.GetLangDictValue("EnterPrice", "Enter price for:");
                UnitLbl = string.Empty;
                TaraLbl = string.Empty;
                IsVisibleTaraLbl = Visibility.Collapsed;
                VisibleGridChangePrice();
            }
            else if (tile.RequireWeight && !IsSetIntegratedWeight)
            {
                IsPriceEnterPriceOrWeight = false;
                UnitLbl = string.IsNullOrWhiteSpace(tile.WeightUnit) ? string.Empty : tile.WeightUnit;
                // The tare label shows the whole number plus its unit, e.g. tare 50 with unit "g"
                // gives "50 g".
                TaraLbl = tile.Tara != 0 ? tile.Tara.ToString("0") + (string.IsNullOrWhiteSpace(tile.WeightUnit) ? string.Empty :  " " + tile.WeightUnit) : string.Empty;
                IsVisibleTaraLbl = tile.Tara != 0 ? Visibility.Visible : Visibility.Collapsed;
                Caption = _langDataVM.GetLangDictValue("EnterWeight", "Enter weight for:");
                ProductName = tile.ProductName;
                // The field is prefilled with the tile's earlier weight in invariant format, if it
                // has one.
                TxtChangedPriceValue = tile.Weight > 0 ? tile.Weight.ToString(CultureInfo.InvariantCulture) : string.Empty;
                VisibleGridChangePrice();
            }
        }

        /// <summary>
        /// A non-zero value is used as given, as with a scale weight; otherwise the typed text is
        /// converted. Price mode applies the open price and, if a weight is still needed, reopens
        /// the dialog and leaves the tile in the queue. Weight mode subtracts the tare, clamping at
        /// zero: 500 with tare 50 gives 450, and 30 gives 0. If an open price is still missing, it
        /// asks for the price next.
        /// </summary>
        private void ChangePriceOrWeight(decimal value = 0)
        {
            var price = value != decimal.Zero ? value : Common.CoreHelper.ConvertToDecimal(TxtChangedPriceValue);

            if (IsPriceEnterPriceOrWeight)
            {
                ChangePriceForOpenPrice(ChangedPriceOrWeightTile, price);

                if (ChangedPriceOrWeightTile.RequireWeight && !IsSetIntegratedWeight)
                {
                    EnterPriceOrWeight(ChangedPriceOrWeightTile);
                    return;
                }
            }
            else
            {
                ChangedPriceOrWeightTile.Quantity = ChangedPriceOrWeightTile.Tara != 0
                    ? (price < CoreHelper.ConvertToDecimal(ChangedPriceOrWeightTile.Tara.ToString(CultureInfo.InvariantCulture)))
                        ? 0 : price - CoreHelper.ConvertToDecimal(ChangedPriceOrWeightTile.Tara.ToString(CultureInfo.InvariantCulture))
                    : price;

                if (ChangedPriceOrWeightTile.IsOpenPrice && ChangedPriceOrWeightTile.BillUnitProductPriceInclVat == decimal.Zero && ChangedPriceOrWeightTile.ProductTakeAwayPriceInclVat == decimal.Zero)
                {
                    EnterPriceOrWeight(ChangedPriceOrWeightTile);
                    return;
                }
            }

            // Resetting the flag makes the next tile read the scale again.
            IsSetIntegratedWeight = false;

            AddTileAfterTileClick(ChangedPriceOrWeightTile);
            SelectedBasketsViewModel?.SelectedBasket?.RefreshBasket();
            RefreshSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen);

            // Remove current tile and process next one if it exists
            _productsToAddFromTile.Remove(ChangedPriceOrWeightTile);
            IsEnterPriceOrWeightOpen = false;

            if (_productsToAddFromTile.Count > 0)
            {
                EnterPriceOrWeight(_productsToAddFromTile.First());
            }
            else
            {
                VisibleGridTiles();
            }
        }

        /// <summary>
        /// Clears all dialog state and drops the queue, so any tiles still waiting are not added.
        /// </summary>
        private void CloseChangePriceOrWeight()
        {
            IsSetIntegratedWeight = false;
            IsEnterPriceOrWeightOpen = false;
            IsPriceEnterPriceOrWeight = false;
            ChangedPriceOrWeightTile = null;
            _productsToAddFromTile = null;
            VisibleGridTiles();
        }
    }
}
