/*
 * Holds one sales basket's state for the UI: its product rows, combo rows, customer, table and
 * mode flags, and the totals, rounding, discount and VAT lines shown for it. ListTileProduct is
 * the working list of every cart row, condiments included. RefreshBasket copies its non-condiment
 * rows into the bound Tiles collection and calls RecalculateTotal, which first rebuilds
 * VatViewModels and then sums prices into Total, RoundOff, TotalPay, CartTotalExclVat and
 * CartDiscount. AddTile, RemoveTile, AddComboTile and Reset end with RefreshBasket.
 * ApplyPriceRulesAndCustomerGroups, RemoveFromComboTile and SwapTwoTiles only change the lists and
 * leave the refresh to the caller.
 */
using RentaRa.Common;
using RentaRa.Common.Controls.BasketsControl;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.ViewModel.Users;
using RentaRa.ViewModel.ViewModel;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Windows;

namespace RentaRa.ViewModel.Basket
{
    /// <summary>
    /// Property changes go through ObservableObject.Set, so bound views are notified of each
    /// assigned value.
    /// </summary>
    public class BasketViewModel : ObservableObject, IBasketData
    {
        private readonly LanguageDataViewModel _langData = new LanguageDataViewModel();

        /// <summary>
        /// The full list of cart rows, condiment rows included, from which totals are summed, while
        /// Tiles shows only its non-condiment rows. ApplyPriceRulesAndCustomerGroups and
        /// RefreshCurrentBasketTiles replace the instance, so a reference held elsewhere can go
        /// stale.
        /// </summary>
        public List<TilesVM> ListTileProduct { get; set; } = new List<TilesVM>();
        /// <summary>
        /// Combo rows are kept apart from ListTileProduct; they are passed to GetMVADetais for the
        /// VAT lines but are not summed into Total.
        /// </summary>
        public List<TilesVM> ListComboProduct { get; set; } = new List<TilesVM>();

        /// <summary>
        /// Creates the empty collections and the sales-order, customer-group and price-rule models;
        /// the overload that takes a user runs this first.
        /// </summary>
        public BasketViewModel()
        {
            _salesOrderModel = new SalesOrderModel();
            Tiles = new ObservableCollection<TilesVM>();
            VatViewModels = new ObservableCollection<VatViewModel>();
            CustomerGroupDiscountModel = new CustomerGroupDiscountModel();
            PriceRulesModel = new PriceRulesModel();
        }

        public BasketViewModel(UserViewModel userViewModel):this()
        {
            UserViewModel = userViewModel;
        }

        public bool IsHavePrefillVouchers
        {
            // A null list yields false instead of throwing.
            get { return ListTileProduct?.Any(x => x.IsPrefillVoucher) == true; }
        }

        public bool IsHaveGiftCards
        {
            get { return ListTileProduct?.Any(x => x.IsGiftCard) == true; }
        }

        bool _isActive;

        internal bool IsActiveTakeAwayMode { get; private set; }

        internal bool IsActiveReturnProductsMode { get; private set; }
        public string ReturnOrderNumber { get; private set; }
        public string OrderHandlingNumber { get; set; }
        /// <summary>
        /// Uses the assigned user's display name when there is one, otherwise the localized word
        /// for basket followed by Number, e.g. "Basket 3".
        /// </summary>
        public string Caption => UserViewModel?.DisplayName ?? $"{_langData.GetLangDictValue("Basket", "Basket")} {Number}";

        UserViewModel _userViewModel;
        
        public UserViewModel UserViewModel
        {
            get { return _userViewModel; }
            set
            {
                Set(ref _userViewModel, value);
                // Caption is computed from UserViewModel, so its change has to be raised by hand
                // as well.
                RaisePropertyChanged(nameof(Caption));
            }
        }

        public ObservableCollection<TilesVM> Tiles { get; }

        public uint Number { get; set; }


        public bool IsActive
        {
            get { return _isActive; }
            set { Set(ref _isActive, value); }
        }

        private decimal _total;
        public decimal Total
        {
            // The value is stored unrounded and only the getter rounds it to two decimals with
            // halves away from zero, e.g. 10.125 reads as 10.13.
            get { return Math.Round(_total, 2, MidpointRounding.AwayFromZero); }
            set { Set("Total", ref _total, value); }
        }

        private decimal _roundOff;

        public decimal RoundOff
        {
            get { return Math.Round(_roundOff, 2, MidpointRounding.AwayFromZero); }
            set { Set("RoundOff", ref _roundOff, value); }
        }

        private decimal _totalPay;
        public decimal TotalPay
        {
            get { return Math.Round(_totalPay, 2, MidpointRounding.AwayFromZero); }
            set { Set("TotalPay", ref _totalPay, value); }
        }

        readonly SalesOrderModel _salesOrderModel;
        /// <summary>
        /// Their Check methods return the list that replaces ListTileProduct.
        /// </summary>
        internal CustomerGroupDiscountModel CustomerGroupDiscountModel;
        internal PriceRulesModel PriceRulesModel; 
        private string _cartDiscountPercent;

        public string CartDiscountPercent
        {
            get => _cartDiscountPercent;
            set =>Set(ref _cartDiscountPercent, value);
        }

        private decimal _cartDiscount;

        public decimal CartDiscount
        {
            get => Math.Round(_cartDiscount, 2, MidpointRounding.AwayFromZero);
            set => Set(ref _cartDiscount, value);
        }

        private decimal _cartTotalExclVat;

        public decimal CartTotalExclVat
        {
            get => Math.Round(_cartTotalExclVat, 2, MidpointRounding.AwayFromZero);
            set => Set(ref _cartTotalExclVat, value);
        }

        public ObservableCollection<VatViewModel> VatViewModels { get; set; }

        private TilesVM _selectedTile;

        public TilesVM SelectedTile
        {
            get => _selectedTile;
            set => Set(ref _selectedTile, value);
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the button keeps its layout space when the module is
        /// off; it is computed on each read and raises no change notification.
        /// </summary>
        public Visibility IsVisibleCustomerPrefillVoucherButton { get => ModulesHandler.IsActiveCustomerVoucher ? Visibility.Visible : Visibility.Hidden; }

        private Guid _customerUuid;

        public Guid CustomerUuid
        {
            get => _customerUuid;
            set => Set(nameof(CustomerUuid), ref _customerUuid, value);
        }

        string _customerNameProperty = string.Empty;
        public string CustomerName
        {
            get => _customerNameProperty;
            set => Set(ref _customerNameProperty, value);
        }

        string _customerVoucherCodeProperty = string.Empty;
        public string CustomerVoucherCode
        {
            get => _customerVoucherCodeProperty;
            set => Set(ref _customerVoucherCodeProperty, value);
        }

        private TablesVM _cartTableObject;

        public TablesVM CartTableObject
        {
            get => _cartTableObject;
            set => Set(ref _cartTableObject, value);
        }

        private string _orderOnHoldReferenceNumber;

        public string OrderOnHoldReferenceNumber
        {
            get => this._orderOnHoldReferenceNumber;
            set => Set(ref _orderOnHoldReferenceNumber, value);
        }

        public void Reset()
        {
            // Clears only the rows and the mode flags; customer, table and on-hold reference keep
            // their values.
            ListTileProduct.Clear();
            ListComboProduct.Clear();
            ChangeReturnMode(false);
            ChangeOrderHandlingMode(false, null);
            ChangeTakeAwayMode(false);
            RefreshBasket();
        }

        public void AddTile(TilesVM tileViewModel)
        {
            ListTileProduct.Add(tileViewModel);
            RefreshBasket();
        }

        public void RemoveTile(TilesVM tileViewModel)
        {
            // Condiment rows whose CartIndexGuid matches a condiment's tileAssosiationGuid are
            // removed with the tile. An id with no match gives null from FirstOrDefault, and
            // List.Remove(null) then just returns false.
            if (tileViewModel.ProductCondiments?.Count() > 0)
            {
                foreach (var cartIndexUuid in tileViewModel.ProductCondiments
                    .Select(condiment => condiment.tileAssosiationGuid).ToList())
                {
                    var condimenteTile = ListTileProduct.FirstOrDefault(x => x.CartIndexGuid == cartIndexUuid);
                    ListTileProduct.Remove(condimenteTile);
                }
            }
            
            ListTileProduct.Remove(tileViewModel);
            RefreshBasket();
        }

        public void AddComboTile(TilesVM tileViewModel)
        {
            ListComboProduct.Add(tileViewModel);
            RefreshBasket();
        }

        public void FillHoldOrderWithCondiments()
        {
            TileHelper.FillHoldOrderWithCondiments(ListTileProduct);
            RefreshBasket();
        }

        public void FillParkedOrderWithCondiments()
        {
            TileHelper.FillParkedOrderWithCondiments(ListTileProduct);
            RefreshBasket();
        }

        public void RefreshBasket()
        {
            // Tiles is rebuilt from scratch, so its order follows ListTileProduct with condiment
            // rows left out.
            Tiles.Clear();
            foreach (var cartProduct in ListTileProduct.Where(x => x.IsCondiment == false).ToList())
            {
                Tiles.Add(cartProduct);
            }

            // Totals include condiment rows even though they are not shown in Tiles.
            RecalculateTotal();

            RaisePropertyChanged(nameof(Tiles));
        }

        public void ChangeReturnMode(bool isActive, string returnOrderNumber = null)
        {
            if (isActive)
            {
                IsActiveReturnProductsMode = true;
                // A null or empty number is stored as an empty string, so ReturnOrderNumber is not
                // null after this call.
                ReturnOrderNumber = (!string.IsNullOrEmpty(returnOrderNumber)) ? returnOrderNumber : string.Empty;
            }
            else
            {
                IsActiveReturnProductsMode = false;
                ReturnOrderNumber = string.Empty;
            }
        }

        public void ChangeTakeAwayMode(bool isTakeAway)
        {
            IsActiveTakeAwayMode = isTakeAway;
        }

        public void ChangeOrderHandlingMode(bool isHandling, string handlingNumber = null)
        {
            // The number is kept only when handling is on and a non-empty number is given; every
            // other combination clears it to empty.
            if (isHandling && !string.IsNullOrEmpty(handlingNumber))
            {
                OrderHandlingNumber = handlingNumber;
            }
            else
            {
                OrderHandlingNumber = string.Empty;
            }
        }

        /// <summary>
        /// Method is checking and assigning customer group discounts and price rule discounts to products in basket.
        /// </summary>
        /// <param name="isRemoveCustomerGroups">Parameter passed when we need to remove discounts, basicly when user is removed from basket.</param>
        /// <param name="isRemovePriceRiles">Parameter passed when we need to remove discounts, basicly when user is removed from basket.</param>
        public void ApplyPriceRulesAndCustomerGroups(bool isRemoveCustomerGroups, bool isRemovePriceRiles)
        {
            // Customer-group discounts run before price rules, so the price rules see the list as
            // already adjusted. Neither step recomputes totals or Tiles.
            if (ModulesHandler.IsActiveCustomerDiscounts)
            {
                ListTileProduct = CustomerGroupDiscountModel.CheckForCustomerGroupDiscount(ListTileProduct, CustomerUuid, IsActiveTakeAwayMode, isRemoveCustomerGroups);
            }

            if (ModulesHandler.IsActivePriceRules)
            {
                ListTileProduct = PriceRulesModel.CheckForPriceRules(ListTileProduct, IsActiveTakeAwayMode, CustomerUuid, isRemovePriceRiles);
            }
        }

        public void RefreshCurrentBasketTiles(List<TilesVM> listTileProduct, List<TilesVM> listComboProduct)
        {
            // The given lists are stored as they are, so later AddTile or RemoveTile calls change
            // the caller's lists too. Only the totals are recomputed; Tiles keeps its old rows
            // until RefreshBasket runs.
            ListTileProduct = listTileProduct;

            ListComboProduct = listComboProduct;

            RecalculateTotal();
        }

        public List<TilesVM> RemoveFromComboTile(TilesVM staticTilesVm)
        {
            List<TilesVM> deletingItems = null;
            // Matches by CartIndexGuid when it is set, otherwise by parked order plus row number.
            // If both ids are empty, nothing is removed and null is returned. Totals are not
            // recomputed here.
            if (staticTilesVm.CartIndexGuid != Guid.Empty)
            {
                deletingItems = ListComboProduct.Where(m => m.CartIndexGuid == staticTilesVm.CartIndexGuid).ToList();
                ListComboProduct.RemoveAll(a => a.CartIndexGuid == staticTilesVm.CartIndexGuid);
            }
            else if (staticTilesVm.ParkedOrderUuid != Guid.Empty)
            {
                deletingItems = ListComboProduct.Where(m => m.ParkedOrderUuid == staticTilesVm.ParkedOrderUuid
                && m.RowNumberUuid == staticTilesVm.RowNumberUuid).ToList();

                ListComboProduct.RemoveAll(a => a.ParkedOrderUuid == staticTilesVm.ParkedOrderUuid
                && a.RowNumberUuid == staticTilesVm.RowNumberUuid);
            }

            return deletingItems;
        }

        private void RecalculateTotal()
        {
            // VAT lines are rebuilt before the sums, from the same current lists.
            RecalculateVats();

            decimal total = 0;
            decimal cartTotalExclVat = 0;
            decimal cartTotalVat = 0;
            decimal cartDiscount = 0;

            foreach (var product in ListTileProduct.ToList())
            {
                total += product.CartTotalProductPriceInclVat;
                cartTotalExclVat += product.CartTotalProductPriceExclVat;
                cartTotalVat += product.CartTotalProductPriceInclVat - product.CartTotalProductPriceExclVat;
                cartDiscount += product.UnitProductDiscount * product.Quantity;
            }

            // Rounds to whole units: a total of 123.45 gives TotalPay 123 and RoundOff -0.45, and
            // 99.50 gives 100 and 0.50.
            RoundOff = Math.Round(total, 0, MidpointRounding.AwayFromZero) - total;
            TotalPay = Math.Round(total, 0, MidpointRounding.AwayFromZero);
            Total = total;
            CartTotalExclVat = cartTotalExclVat;
            CartDiscount = cartDiscount;
            

            if (cartDiscount != 0)
            {
                // The percentage is taken against the price before discount: total 80 with
                // discount 20 gives 20 of 100, shown as the discount label, a line break and
                // "(20%)". A zero base gives 0% instead of dividing by zero.
                decimal totalBeforeDiscount = total + cartDiscount;

                decimal discountPercentValue = totalBeforeDiscount != 0 ? Math.Round((cartDiscount * 100 / totalBeforeDiscount), 0, MidpointRounding.AwayFromZero) : 0;
                CartDiscountPercent = string.Format("{0}{1}{2}%{3}", _langData.GetLangDictValue("lblDiscount", "Discount"),"\n(",discountPercentValue, ")");
            }
            else
            {
                CartDiscountPercent = _langData.GetLangDictValue("lblDiscount", "Discount");
            }
        }

        /// <summary>
        /// It is  used to display the vat for different products in a string format in the basket page.
        /// </summary>
        private void RecalculateVats()
        {
            try
            {
                List<TilesVM> cartProduct = _salesOrderModel.GetMVADetais(ListTileProduct.ToList(), IsActiveTakeAwayMode, ListComboProduct);

                // A null or empty VAT result clears the lines.
                if (cartProduct?.Count() > 0)
                {
                    VatViewModels.Clear();
                    foreach (var vatProduct in cartProduct)
                    {
                        // A rate whose invariant text parses as an int is shown without decimals,
                        // e.g. "VAT 25%". Any other rate uses the culture's default N format, e.g.
                        // "VAT 12.50%" where two decimals are the default.
                        var item = new VatViewModel()
                        {
                            ProductVatPercentage = int.TryParse(vatProduct.ProductVat.ToString(CultureInfo.InvariantCulture), out _) ? _langData.GetLangDictValue("Vat", "VAT") + " " + vatProduct.ProductVat.ToString("N0", CultureInfo.CurrentCulture) + "%" : _langData.GetLangDictValue("Vat", "VAT") + " " + vatProduct.ProductVat.ToString("N", CultureInfo.CurrentCulture) + "%",
                            ProductMVAAmount = vatProduct.ProductVatValue.ToString("N", CultureInfo.CurrentCulture)
                        };
                        VatViewModels.Add(item);

                    }
                }
                else
                {
                    VatViewModels.Clear();
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so VatViewModels may be left half rebuilt and
                // RecalculateTotal goes on with the sums.
                AppLog.Error("BasketViewModel", "RecalculateVats", ex.ToString(), "");
            }
        }

        public string BuildTotalString()
        {
            // Values are joined with "~" and the decimals are formatted in the current culture.
            // The raw percent text can hold a line break, e.g. "123.45~-0.45~123~0~Discount".
            return Total + "~" + RoundOff + "~" + TotalPay + "~" + CartDiscount + "~" + _cartDiscountPercent;
        }

        public void SetCustomer(Guid guid, string name, string code = null)
        {
            CustomerUuid = guid;
            CustomerName = name;
            // A null code is stored as an empty string.
            CustomerVoucherCode = code ?? string.Empty;
        }

        public void DropTableObject()
        {
            CartTableObject = null;
        }

        public void DropOrderOnHoldReferenceNumber()
        {
            OrderOnHoldReferenceNumber = null;
        }

        public void SwapTwoTiles(TilesVM tileInBasket, TilesVM tileToSwap)
        {
            // Replaces the row in place, so its position is kept. If tileInBasket is not in the
            // list, IndexOf gives -1 and the indexer throws ArgumentOutOfRangeException. Tiles and
            // totals stay as they were until the next refresh.
            var indexOfInBasket = ListTileProduct.IndexOf(tileInBasket);
            ListTileProduct[indexOfInBasket] = tileToSwap;
        }
    }
}
