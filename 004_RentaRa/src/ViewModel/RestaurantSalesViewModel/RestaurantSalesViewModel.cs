/*
 * Holds the view-model state for a restaurant sales screen, and the logic that puts product tiles
 * into the selected basket and edits them there. A tile click goes through AddTileAfterTileClick.
 * It either adds the clicked quantity to a matching cart line or appends a new line with its
 * condiment lines, then reapplies discounts and price rules, refreshes the basket, writes a
 * journal entry and updates the customer display. EditProduct reads the edit panel's texts back
 * into the tile held in _staticTilesVM, then calls DivideProducts, which uses CountDividedProduct
 * and resets it to zero. Condiment lines are tied to their parent line through cart index GUIDs
 * and follow its quantity.
 */
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Common.Extensions;
using RentaRa.Common.Timers;
using RentaRa.Common.Vim;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;
using RentaRa.VippsIntegration.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using Timer = System.Timers.Timer;
using RentaRa.Print;
using System.Windows.Shapes;
using TextBox = System.Windows.Controls.TextBox;
using Path = System.Windows.Shapes.Path;
using RentaRa.Services;
using System.Windows.Controls.Primitives;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using RentaRa.SmartWaves;

#nullable enable

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region Properties
        #region Private variables
        private bool _smartWavesCalculationsApplied = false;
        #endregion

        #region What users can use
        #region Tiles access
        /// <summary>
        /// The <see cref="GetSearchProducts" /> property's name.
        /// </summary>
        public const string GetSearchProductsPropertyName = "GetSearchProducts";

        /// <summary>
        /// The <see cref="FolderId" /> property's name.
        /// </summary>
        public const string FolderIdPropertyName = "FolderId";

        private int _FolderIdProperty = 0;

        /// <summary>
        /// The <see cref="FolderName" /> property's name.
        /// </summary>
        public const string FolderNamePropertyName = "FolderName";

        /// <summary>
        /// The <see cref="ParentFolderId" /> property's name.
        /// </summary>
        public const string ParentFolderIdPropertyName = "ParentFolderId";

        private int _ParentFolderIdProperty = 0;

        /// <summary>
        /// The <see cref="FolderX" /> property's name.
        /// </summary>
        public const string FolderXPropertyName = "FolderX";

        private int _FolderXProperty = 0;

        /// <summary>
        /// The <see cref="FolderY" /> property's name.
        /// </summary>
        public const string FolderYPropertyName = "FolderY";

        private int _FolderYProperty = 0;
        #endregion
        #region Edits Buttons states
        /// <summary>
        /// Starting enable states: the cart buttons and basket header start disabled, while the
        /// tiles list and print buttons start enabled.
        /// </summary>
        private bool _isEnableCartButtons = false;
        private bool _isEnableBasketsHeader = false;
        private bool _isEnableTilesList = true;
        private bool _isEnablePrintButtons = true;
        private decimal _cartVatProperty = 0;

        /// <summary>
        /// The <see cref="TotalPaid" /> property's name.
        /// </summary>
        public const string TotalPaidPropertyName = "TotalPaid";

        /// <summary>
        /// The <see cref="ToPay" /> property's name.
        /// </summary>
        public const string ToPayPropertyName = "ToPay";

        /// <summary>
        /// The <see cref="CartProductChanged" /> property's name.
        /// </summary>
        public const string CartProductChangedPropertyName = "CartProductChanged";

        #region Search Products
        /// <summary>
        /// The <see cref="AddFromTiles" /> property's name.
        /// </summary>
        public const string AddFromTilesPropertyName = "AddFromTiles";

        private bool _AddFromTilesProperty = false;

        #endregion
        #region Products
        /// <summary>
        /// The <see cref="EmptyMessageVisibility" /> property's name.
        /// </summary>
        public const string EmptyMessageVisibilityPropertyName = "EmptyMessageVisibility";
        #endregion
        #region Folders
        /// <summary>
        /// The <see cref="IsPopupOpen" /> property's name.
        /// </summary>
        public const string IsPopupOpenPropertyName = "IsPopupOpen";

        private bool _IsPopupOpenProperty = false;

        /// <summary>
        /// The <see cref="ProductPercentageDiscount" /> property's name.
        /// </summary>
        public const string ProductPercentageDiscountPropertyName = "ProductPercentageDiscount";

        /// <summary>
        /// The <see cref="IsEnableSearchUpButton" /> property's name.
        /// </summary>
        public const string IsEnableSearchUpButtonPropertyName = "IsEnableSearchUpButton";

        private bool _IsEnableSearchUpButtonProperty = false;

        /// <summary>
        /// The <see cref="IsEnableSearchDownButton" /> property's name.
        /// </summary>
        public const string IsEnableSearchDownButtonPropertyName = "IsEnableSearchDownButton";

        private bool _IsEnableSearchDownButtonProperty = false;

        /// <summary>
        /// The <see cref="IsVisibleSearchNavigationButton" /> property's name.
        /// </summary>
        public const string IsVisibleSearchNavigationButtonPropertyName = "IsVisibleSearchNavigationButton";

        /// <summary>
        /// The <see cref="ReturnSwitchValue" /> property's name.
        /// </summary>
        public const string ReturnSwitchValuePropertyName = "ReturnSwitchValue";

        /// <summary>
        /// The <see cref="DebugVisibility" /> property's name.
        /// </summary>
        public const string DebugVisibilityPropertyName = "DebugVisibility";

        /// <summary>
        /// The <see cref="IsVisibleSplitMenu" /> property's name.
        /// </summary>
        public const string IsVisibleSplitMenuPropertyName = "IsVisibleSplitMenu";

        /// <summary>
        /// The <see cref="SellerId" /> property's name.
        /// </summary>
        public const string SellerIdPropertyName = "SellerId";

        private int _SellerIdProperty = 0;

        /// <summary>
        /// The <see cref="IsEnableTerminalPayment" /> property's name.
        /// </summary>
        public const string IsEnableTerminalPaymentPropertyName = "IsEnableTerminalPayment";

        /// <summary>
        /// The <see cref="IsEnableCashPayment" /> property's name.
        /// </summary>
        public const string IsEnableCashPaymentPropertyName = "IsEnableCashPayment";

        /// <summary>
        /// The <see cref="IsEnableGiftCardPayment" /> property's name.
        /// </summary>
        public const string IsEnableGiftCardPaymentPropertyName = "IsEnableGiftCardPayment";

        /// <summary>
        /// The <see cref="IsEnableCreditNotePayment" /> property's name.
        /// </summary>
        public const string IsEnableCreditNotePaymentPropertyName = "IsEnableCreditNotePayment";

        /// <summary>
        /// The <see cref="IsEnableTxtAmount" /> property's name.
        /// </summary>
        public const string IsEnableTxtAmountPropertyName = "IsEnableTxtAmount";
        #endregion

        #region Folder buttons

        /// <summary>
        /// The <see cref="IsVisibleFolderBackButton" /> property's name.
        /// </summary>
        public const string IsVisibleFolderBackButtonPropertyName = "IsVisibleFolderBackButton";

        /// <summary>
        /// The <see cref="IsVisibleLabelFolderTitle" /> property's name.
        /// </summary>
        public const string IsVisibleLabelFolderTitlePropertyName = "IsVisibleLabelFolderTitle";

        /// <summary>
        /// The <see cref="FolderTitleContent" /> property's name.
        /// </summary>
        public const string FolderTitleContentPropertyName = "FolderTitleContent";

        #endregion

        #region Payment
        /// <summary>
        /// Starts as the currency-formatted text of zero, the same starting value that txtAmount
        /// holds as a number.
        /// </summary>
        private string _txtAmountString = CoreHelper.CurrencyFormat(decimal.Zero);
        private decimal txtAmount = decimal.Zero;

        /// <summary>
        /// The <see cref="IsVisibleTilesFooter" /> property's name.
        /// </summary>
        public const string IsVisibleTilesFooterPropertyName = "IsVisibleTilesFooter";

        /// <summary>
        /// The <see cref="DecimalSeparator" /> property's name.
        /// </summary>
        public const string DecimalSeparatorPropertyName = "DecimalSeparator";

        /// <summary>
        /// The <see cref="IsVisibleTakeAwayButton" /> property's name.
        /// </summary>
        public const string IsVisibleTakeAwayButtonPropertyName = "IsVisibleTakeAwayButton";

        /// <summary>
        /// The <see cref="IsVisibleTakeAwayLabels" /> property's name.
        /// </summary>
        public const string IsVisibleTakeAwayLabelsPropertyName = "IsVisibleTakeAwayLabels";

        /// <summary>
        /// Without an initializer this holds default(Visibility), which is Visibility.Visible, so
        /// the value starts as shown until something sets it.
        /// </summary>
        private Visibility _isVisibleGiftCardButton;        

        /// <summary>
        /// The <see cref="RemarksText" /> property's name.
        /// </summary>
        public const string RemarksTextPropertyName = "RemarksText";

        /// <summary>
        /// The <see cref="OrderReference" /> property's name.
        /// </summary>
        public const string OrderReferencePropertyName = "OrderReference";

        private decimal _giftCardPaidAmountProperty = 0;

        /// <summary>
        /// The <see cref="UsedGiftCardNumber" /> property's name.
        /// </summary>
        public const string UsedGiftCardNumberPropertyName = "UsedGiftCardNumber";

        /// <summary>
        /// The <see cref="UsedCreditNoteNumber" /> property's name.
        /// </summary>
        public const string UsedCreditNoteNumberPropertyName = "UsedCreditNoteNumber";

        /// <summary>
        /// The <see cref="IsGiftCardProduct" /> property's name.
        /// </summary>
        public const string IsGiftCardProductPropertyName = "IsGiftCardProduct";

        private bool _IsGiftCardProductProperty = false;

        /// <summary>
        /// The <see cref="IsVisibleDiscountSection" /> property's name.
        /// </summary>
        public const string IsVisibleDiscountSectionPropertyName = "IsVisibleDiscountSection";

        /// <summary>
        /// The <see cref="IsVisibleChangeQuantitySection" /> property's name.
        /// </summary>
        public const string IsVisibleChangeQuantitySectionPropertyName = "IsVisibleChangeQuantitySection";

        private decimal _averageDiscountPercentageProperty = 0;

        /// <summary>
        /// The <see cref="IsGiveCash" /> property's name.
        /// </summary>
        public const string IsGiveCashPropertyName = "IsGiveCash";

        private bool _IsGiveCashProperty = false;

        private decimal _giftCardRestAmount = 0;

        /// <summary>
        /// The <see cref="VisibilityToPayButton" /> property's name.
        /// </summary>
        public const string VisibilityToPayButtonPropertyName = "VisibilityToPayButton";

        private decimal _creditNotePaidAmount = 0;
        private decimal _creditNoteRestAmount = 0;
        private decimal _giftCardOriginalAmountProperty = 0;
        private decimal _creditNoteOriginalAmount = 0;

        /// <summary>
        /// The <see cref="GiftCardExpiryDate" /> property's name.
        /// </summary>
        public const string GiftCardExpiryDatePropertyName = "GiftCardExpiryDate";

        /// <summary>
        /// The <see cref="CreditNoteExpiryDate" /> property's name.
        /// </summary>
        public const string CreditNoteExpiryDatePropertyName = "CreditNoteExpiryDate";

        /// <summary>
        /// The <see cref="IsNewGiftCard" /> property's name.
        /// </summary>
        public const string IsNewGiftCardPropertyName = "IsNewGiftCard";

        private bool _IsNewGiftCardProperty = false;

        /// <summary>
        /// The <see cref="IsNewCreditNote" /> property's name.
        /// </summary>
        public const string IsNewCreditNotePropertyName = "IsNewCreditNote";

        private bool _IsNewCreditNoteProperty = false;

        /// <summary>
        /// The <see cref="MenuButtonVisibility" /> property's name.
        /// </summary>
        public const string MenuButtonVisibilityPropertyName = "MenuButtonVisibility";

        /// <summary>
        /// The <see cref="CancelPaymentVisibility" /> property's name.
        /// </summary>
        public const string CancelPaymentVisibilityPropertyName = "CancelPaymentVisibility";

        private decimal _giftCardAmountProperty = 0;

        /// <summary>
        /// The <see cref="IsAddCustAllow" /> property's name.
        /// </summary>
        public const string IsAddCustAllowPropertyName = "IsAddCustAllow";
        #endregion

        #region Edit Products
        /// <summary>
        /// The <see cref="IsVisibleChangePriceSection" /> property's name.
        /// </summary>
        public const string IsVisibleChangePriceSectionPropertyName = "IsVisibleChangePriceSection";

        /// <summary>
        /// The <see cref="IsVisibleDiscountPercentage" /> property's name.
        /// </summary>
        public const string IsVisibleDiscountPercentagePropertyName = "IsVisibleDiscountPercentage";

        /// <summary>
        /// The <see cref="PlaceTableButtonSource" /> property's name.
        /// </summary>
        public const string PlaceTableButtonSourcePropertyName = "PlaceTableButtonSource";

        /// <summary>
        /// The <see cref="IsVisibleSOH" /> property's name.
        /// </summary>
        public const string IsVisibleSOHPropertyName = "IsVisibleSOH";

        /// <summary>
        /// The <see cref="LastAccessedRoomId" /> property's name.
        /// </summary>
        public const string LastAccessedRoomIdPropertyName = "LastAccessedRoomId";

        private int _LastAccessedRoomIdProperty = 0;
        #endregion
        #endregion

        #region Edit Folders and Products
        /// <summary>
        /// The <see cref="GridPaymentVisibility" /> property's name.
        /// </summary>
        public const string GridPaymentVisibilityPropertyName = "GridPaymentVisibility";

        /// <summary>
        /// The <see cref="GridEditProductVisibility" /> property's name.
        /// </summary>
        public const string GridEditProductVisibilityPropertyName = "GridEditProductVisibility";

        /// <summary>
        /// The <see cref="GridDiscountVisibility" /> property's name.
        /// </summary>
        public const string GridDiscountVisibilityPropertyName = "GridDiscountVisibility";

        /// <summary>
        /// The <see cref="GridPercentDiscountVisibility" /> property's name.
        /// </summary>
        public const string GridPercentDiscountVisibilityPropertyName = "GridPercentDiscountVisibility";

        /// <summary>
        /// The <see cref="GridChangePriceVisibility" /> property's name.
        /// </summary>
        public const string GridChangePriceVisibilityPropertyName = "GridChangePriceVisibility";

        /// <summary>
        /// The <see cref="EditProductName" /> property's name.
        /// </summary>
        public const string EditProductNamePropertyName = "EditProductName";

        /// <summary>
        /// The <see cref="EditProductCode" /> property's name.
        /// </summary>
        public const string EditProductCodePropertyName = "EditProductCode";

        private decimal _editProductPriceProperty = 0;
        private decimal _editProductStockProperty = 0;

        /// <summary>
        /// The <see cref="EditProductImage" /> property's name.
        /// </summary>
        public const string EditProductImagePropertyName = "EditProductImage";

        /// <summary>
        /// Declared non-nullable under #nullable enable yet set to null, so it holds null until an
        /// image is assigned; readers must not assume a value is present.
        /// </summary>
        private ImageSource _EditProductImageProperty = null;

        /// <summary>
        /// The <see cref="TxtChangedPrice" /> property's name.
        /// </summary>
        public const string TxtChangedPricePropertyName = "TxtChangedPrice";

        /// <summary>
        /// The <see cref="LblNormalPrice" /> property's name.
        /// </summary>
        public const string LblNormalPricePropertyName = "LblNormalPrice";

        /// <summary>
        /// The <see cref="LblNewPrice" /> property's name.
        /// </summary>
        public const string LblNewPricePropertyName = "LblNewPrice";

        /// <summary>
        /// The <see cref="LblDiscount" /> property's name.
        /// </summary>
        public const string LblDiscountPropertyName = "LblDiscount";

        /// <summary>
        /// The <see cref="LblPrice" /> property's name.
        /// </summary>
        public const string LblPricePropertyName = "LblPrice";

        /// <summary>
        /// The <see cref="TxtChangedPriceValue" /> property's name.
        /// </summary>
        public const string TxtChangedPriceValuePropertyName = "TxtChangedPriceValue";

        /// <summary>
        /// The <see cref="CommentsText" /> property's name.
        /// </summary>
        public const string CommentsTextPropertyName = "CommentsText";

        /// <summary>
        /// The <see cref="TxtQuantity" /> property's name.
        /// </summary>
        public const string TxtQuantityPropertyName = "TxtQuantity";

        /// <summary>
        /// The <see cref="TxtSearch" /> property's name.
        /// </summary>
        public const string TxtSearchPropertyName = "TxtSearch";

        /// <summary>
        /// The <see cref="GridSearchResultsVisibility" /> property's name.
        /// </summary>
        public const string GridSearchResultsVisibilityPropertyName = "GridSearchResultsVisibility";

        /// <summary>
        /// The <see cref="LblPreviousFolderId" /> property's name.
        /// </summary>
        public const string LblPreviousFolderIdPropertyName = "LblPreviousFolderId";

        /// <summary>
        /// The <see cref="SearchOverheadStart" /> property's name.
        /// </summary>
        public const string SearchOverheadStartPropertyName = "SearchOverheadStart";
        private int SearchOverheadStartProperty = 0;

        /// <summary>
        /// The <see cref="SearchOverheadEnd" /> property's name.
        /// </summary>
        public const string SearchOverheadEndPropertyName = "SearchOverheadEnd";
        private int SearchOverheadEndProperty = 0;

        /// <summary>
        /// The <see cref="BtnBackToTilesVisibility" /> property's name.
        /// </summary>
        public const string BtnBackToTilesVisibilityPropertyName = "BtnBackToTilesVisibility";

        /// <summary>
        /// The <see cref="TxtDiscount" /> property's name.
        /// </summary>
        public const string TxtDiscountPropertyName = "TxtDiscount";

        /// <summary>
        /// The <see cref="TxtDiscountValue" /> property's name.
        /// </summary>
        public const string TxtDiscountValuePropertyName = "TxtDiscountValue";

        /// <summary>
        /// The <see cref="TxtPercentageDiscount" /> property's name.
        /// </summary>
        public const string TxtPercentageDiscountPropertyName = "TxtPercentageDiscount";

        /// <summary>
        /// The <see cref="GroupFileNameBackground" /> property's name.
        /// </summary>
        public const string GroupFileNameBackgroundPropertyName = "GroupFileNameBackground";

        /// <summary>
        /// The <see cref="GroupFileNameBackgroundSelected" /> property's name.
        /// </summary>
        public const string GroupFileNameBackgroundSelectedPropertyName = "GroupFileNameBackgroundSelected";

        /// <summary>
        /// The <see cref="FolderFileNameBackground" /> property's name.
        /// </summary>
        public const string FolderFileNameBackgroundPropertyName = "FolderFileNameBackground";

        /// <summary>
        /// The <see cref="LblCostPrice" /> property's name.
        /// </summary>
        public const string LblCostPricePropertyName = "LblCostPrice";

        /// <summary>
        /// The <see cref="LblBf" /> property's name.
        /// </summary>
        public const string LblBfPropertyName = "LblBf";

        private decimal _lblPriceExclTaxProperty = 0;

        #region Settings
        /// <summary>
        /// The <see cref="IsVisibleDepartmentStockButton" /> property's name.
        /// </summary>
        public const string IsVisibleDepartmentStockButtonPropertyName = "IsVisibleDepartmentStockButton";

        /// <summary>
        /// The <see cref="IsVisibleCostPrice" /> property's name.
        /// </summary>
        public const string IsVisibleCostPricePropertyName = "IsVisibleCostPrice";

        /// <summary>
        /// Collapsed, unlike Hidden, reserves no layout space; this field and the other Collapsed
        /// visibility fields below all start in that state.
        /// </summary>
        Visibility _IsVisibleInvoiceButtonProperty = Visibility.Collapsed;

        /// <summary>
        /// The <see cref="IsEnableInvoicePayment" /> property's name.
        /// </summary>
        public const string IsEnableInvoicePaymentPropertyName = "IsEnableInvoicePayment";

        Visibility _IsVisibleIntegratedTerminalPaymentProperty = Visibility.Collapsed;

        Visibility _IsVisibleManualTerminalPaymentProperty = Visibility.Collapsed;

        Visibility _IsVisibleVippsPaymentProperty = Visibility.Collapsed;

        /// <summary>
        /// The <see cref="IsVisiblePOSProgressBar" /> property's name.
        /// </summary>
        public const string IsVisiblePOSProgressBarPropertyName = "IsVisiblePOSProgressBar";

        /// <summary>
        /// The <see cref="IsVisibleReturnProgressBar" /> property's name.
        /// </summary>
        public const string IsVisibleReturnProgressBarPropertyName = "IsVisibleReturnProgressBar";

        bool _isVisibleVippsPaymentProgressBar = false;
        /// <summary>
        /// The <see cref="IsVisibleCampaign" /> property's name.
        /// </summary>
        public const string IsVisibleCampaignPropertyName = "IsVisibleCampaign";

        private decimal _campaignOriginalInclPrice = decimal.Zero;
        private decimal _campaignOriginalExclPrice = decimal.Zero;
        private decimal _lblPriceInclTax = decimal.Zero;

        /// <summary>
        /// The <see cref="IsVisibleStockDetails" /> property's name.
        /// </summary>
        public const string IsVisibleStockDetailsPropertyName = "IsVisibleStockDetails";
        #endregion

        #region HoldOrders
        /// <summary>
        /// The <see cref="StringHoldOrderUuid" /> property's name.
        /// </summary>
        public const string StringHoldOrderUuidPropertyName = "StringHoldOrderUuid";

        /// <summary>
        /// The <see cref="TotalHoldOrders" /> property's name.
        /// </summary>
        public const string TotalHoldOrdersPropertyName = "TotalHoldOrders";

        /// <summary>
        /// The <see cref="ViewOnHoldVisibility" /> property's name.
        /// </summary>
        public const string ViewOnHoldVisibilityPropertyName = "ViewOnHoldVisibility";

        /// <summary>
        /// The <see cref="IsVisibleOnHold" /> property's name.
        /// </summary>
        public const string IsVisibleOnHoldPropertyName = "IsVisibleOnHold";

        bool _IsConnectedEditable = false;
        bool _isProductCanBeDeleted = false;
        bool _isQuantityCanBeChanged = false;
        #endregion

        /// <summary>
        /// A public field rather than a notifying property: writing it directly raises no
        /// PropertyChanged notification. The same holds for the public fields
        /// _isCustomerAddedFromSearchCustomer, _isCartChanged and _salesOrderModel further down.
        /// </summary>
        public bool _IsWeight = false;
        #region Gift cards
        Visibility _IsVisibleGCPaymentButtonProperty = Visibility.Collapsed;

        Visibility _IsVisibleCNPaymentButtonProperty = Visibility.Collapsed;

        /// <summary>
        /// The <see cref="GiftCardComment" /> property's name.
        /// </summary>
        public const string GiftCardCommentPropertyName = "GiftCardComment";
        Guid _giftCardOrderUuid = Guid.Empty;

        /// <summary>
        /// The <see cref="VisibilityQuickPayButton" /> property's name.
        /// </summary>
        public const string VisibilityQuickPayButtonPropertyName = "VisibilityQuickPayButton";

        /// <summary>
        /// The <see cref="IsVisiblePaymentMenu" /> property's name.
        /// </summary>
        public const string IsVisiblePaymentMenuPropertyName = "IsVisiblePaymentMenu";

        /// <summary>
        /// The <see cref="ReceiptTypeTxt" /> property's name.
        /// </summary>
        public const string ReceiptTypeTxtPropertyName = "ReceiptTypeTxt";
        #endregion

        #region WasteOrder
        /// <summary>
        /// The <see cref="IsVisibleWasteButton" /> property's name.
        /// </summary>
        public const string IsVisibleWasteButtonPropertyName = "IsVisibleWasteButton";
        public const string SwitchIsByttelappPropertyName = "SwitchIsByttelapp";
        #endregion

        #region VIPPS

        TimerWithContainingData<VippsPaymentInitiateResponse> _vippsTimerResponse;
        #endregion

        bool _isCancelVippsPaymentButtonEnabled = true;
        #region Switch Customer Button
        /// <summary>
        /// The <see cref="ReturnPaymentDescription" /> property's name.
        /// </summary>
        public const string ReturnPaymentDescriptionPropertyName = "ReturnPaymentDescription";

        /// <summary>
        /// The <see cref="SwitchClientsButtonVisibility" /> property's name.
        /// </summary>
        public const string SwitchClientsButtonVisibilityPropertyName = "SwitchClientsButtonVisibility";
        #endregion

        #region CategoryButtons

        /// <summary>
        /// The <see cref="IsVisibleOrderHandlingButton" /> property's name.
        /// </summary>
        public const string IsVisibleOrderHandlingButtonPropertyName = "IsVisibleOrderHandlingButton";

        /// <summary>
        /// The <see cref="LblVatPercent" /> property's name.
        /// </summary>
        public const string LblVatPercentPropertyName = "LblVatPercent";

        /// <summary>
        /// The <see cref="LblTAPriceExclVat" /> property's name.
        /// </summary>
        public const string LblTAPriceExclVatPropertyName = "LblTAPriceExclVat";

        /// <summary>
        /// The <see cref="LblTAPriceInclVat" /> property's name.
        /// </summary>
        public const string LblTAPriceInclVatPropertyName = "LblTAPriceInclVat";

        /// <summary>
        /// The <see cref="LblTAVatPercent" /> property's name.
        /// </summary>
        public const string LblTAVatPercentPropertyName = "LblTAVatPercent";
        #endregion

        #region Customer

        /// <summary>
        /// The <see cref="IsEnableCustomerBox" /> property's name.
        /// </summary>
        public const string IsEnableCustomerBoxPropertyName = "IsEnableCustomerBox";

        /// <summary>
        /// The <see cref="IsEnableKRDiscountButton" /> property's name.
        /// </summary>
        public const string IsEnableKRDiscountButtonPropertyName = "IsEnableKRDiscountButton";
        #endregion
        #region Customer Vouchers
        Visibility _IsVisibleCustomerVoucherPaymentButtonProperty = Visibility.Collapsed;

        /// <summary>
        /// The <see cref="IsEnableCustomerVoucherPayment" /> property's name.
        /// </summary>
        public const string IsEnableCustomerVoucherPaymentPropertyName = "IsEnableCustomerVoucherPayment";
        decimal _customerVoucherPaidAmount = 0;
        decimal _customerVoucherRestAmountProperty = 0;
        /// <summary>
        /// The <see cref="UsedCustomerVoucherCode" /> property's name.
        /// </summary>
        public const string UsedCustomerVoucherCodePropertyName = "UsedCustomerVoucherCode";
        #endregion

        #region Multipayment variables
        /// <summary>
        /// Hidden, unlike Collapsed, keeps the element's layout space while not drawing it.
        /// </summary>
        Visibility _backMainMenuVisibility = Visibility.Hidden;
        /// <summary>
        /// These two have no initializer, so they start as Visibility.Visible, the enum's default
        /// value.
        /// </summary>
        Visibility _IsMultipaymentPanelVisibility;
        Visibility _SwitchMultipaymantButtonVisibility;
        /// <summary>
        /// Ten separate fields numbered 1 to 10 rather than a collection, so code that works with a
        /// given slot has to name that field directly.
        /// </summary>
        MultipaymentTerminalInfo _terminalInfo1;
        MultipaymentTerminalInfo _terminalInfo2;
        MultipaymentTerminalInfo _terminalInfo3;
        MultipaymentTerminalInfo _terminalInfo4;
        MultipaymentTerminalInfo _terminalInfo5;
        MultipaymentTerminalInfo _terminalInfo6;
        MultipaymentTerminalInfo _terminalInfo7;
        MultipaymentTerminalInfo _terminalInfo8;
        MultipaymentTerminalInfo _terminalInfo9;
        MultipaymentTerminalInfo _terminalInfo10;
        #endregion

        #region Edit Products
        /// <summary>
        /// Like _Caption, _UnitLbl and _TaraLbl below, this string has no initializer and is null
        /// until assigned, even though it is declared non-nullable.
        /// </summary>
        string _ProductName;
        #endregion

        #endregion

        #region Changes SWITCH TO NON USABLES after loading
        private string _Caption;
        
        private string _UnitLbl;
        private string _TaraLbl;
        /// <summary>
        /// No initializer, so it starts as Visibility.Visible.
        /// </summary>
        private Visibility _IsVisibleTaraLbl;
        #endregion

        Visibility _ChangePriceHeaderVisibility = Visibility.Collapsed;

        #region Classes
        protected SearchProductsModel _SearchProductsModel;
        private RestaurantSalesView _restaurantSalesView;
        /// <summary>
        /// Created together with the view model, so the field is not null before its first use.
        /// </summary>
        private SaleSecurity objSaleSecurity = new SaleSecurity();

        private decimal _voucherValue = 0;
        #region Controls

        #endregion
        #region Grids

        /// <summary>
        /// null! only silences the nullable-reference warning for these control fields. They really
        /// start as null and must be assigned before any member is used, or a
        /// NullReferenceException follows; this applies down to _ufgPaymentMethods.
        /// </summary>
        private Grid _gridTiles = null!;

        private DataGrid _dgSearchResults = null!;
        #endregion
        #region Others
        private Brush _objTileBackground = null!;
        private TextBox _txtSearch = null!;
        private TextBox _txtDiscount = null!;
        private TextBox _txtDiscountValue = null!;
        private TextBox _txtPercentageDiscount = null!;
        private TextBox _txtAmount = null!;
        private TextBox _txtChangedPrice = null!;
        private TextBox _txtChangedPriceValue = null!;
        private TextBox _txtComments = null!;
        private TextBox _txtQuantity = null!;
        StackPanel _spPaymentSummary = null!;
        private ComboBox _cmbCategories = null!;
        private UniformGrid _ufgPaymentMethods = null!;
        #endregion
        #endregion

        #region Not usables
        internal bool _isError;


        public bool _isCustomerAddedFromSearchCustomer = false;
        private int _selectedGroupId = 0;

        /// <summary>
        /// The card payment flags all start false; they are plain fields, so changing them notifies
        /// no binding.
        /// </summary>
        private bool _isCardPaymentDone = false;
        private bool _isCardPaymentBegun = false;
        private bool _isCardButtonPressed = false;
        public bool _isCartChanged;
        internal bool _isStopCheckout = false;

        private bool _isDifferenceLessThanOne = false;
        private bool _isRoundOffApplied = false;
        private decimal _difference = 0;

        private bool _isPrintNGoInProcess;
        public SalesOrderModel _salesOrderModel; // Sales model, used for finishing an order

        /// <summary>
        /// Starts as a fresh PaymentCardInfo rather than null, so the field itself is not null
        /// before any card data arrives.
        /// </summary>
        private PaymentCardInfo lastCardData = new PaymentCardInfo();
        private bool _isModifiedValue;
        private bool _isDiscountPercentage;
        private bool _isClearCart;

        private decimal _leftToPay;
        private decimal _totalPaid;
        private decimal _discountPercentage;
        private bool _isIntegratedTerminalOverPay;
        private decimal _sumToTakeFromIntegratedTerminal;
        private bool _isTerminalManualAndReturnOrder;
        /// <summary>
        /// Explicitly nullable: it may stay null, so every reader needs a null check.
        /// </summary>
        private RegisterPurchaseResponse? smartWavesPurchaseRequest;
        #endregion
        #region Constatnts
        /// <summary>
        /// Relative image paths fixed when the instance is created; readonly stops any reassignment
        /// after the constructor.
        /// </summary>
        private readonly string _returnButtonGreen = "../../Images/ReturnProductsButtonGreen.png";
        private readonly string _returnButtonRed = "../../Images/ReturnProductsButtonRed.png";
        private readonly string _takeAwayButtonGreen = "../../Images/TakeAwayButtonGreenIcon.png";
        private readonly string _takeAwayButtonRed = "../../Images/TakeAwayButtonRedIcon.png";
        private readonly string _placeTableButtonGray = "../../Images/placeTableModeNormal_v3.png";
        private readonly string _placeTableButtonBlue = "../../Images/placeTableModeActive_v3.png";
        private readonly string _orderHandlingButtonGray = "../../Images/orderHandlingNormal_v3.png";
        private readonly string _orderHandlingButtonBlue = "../../Images/orderHandlingActive_v3.png";
        /// <summary>
        /// const values are copied into each caller at compile time, so code in other assemblies
        /// that reads them keeps the old value until it is rebuilt.
        /// </summary>
        public const int NumberOfSearchProducts = 22;
        public const double TileFontSize = 14;
        public const double FolderTitleFontSize = 12;
        public const double TilePriceFontSize = 14;
        #endregion

        #region Your private variables
        /// <summary>
        /// readonly, so only an initializer or the constructor can assign it. This is
        /// System.Timers.Timer through the alias in the using list; its Elapsed handler runs on a
        /// thread-pool thread by default, so WPF objects must be reached through the Dispatcher.
        /// </summary>
        private readonly Timer _scalesResponseTimer;
        /// <summary>
        /// System.Threading.Timer callbacks also run on thread-pool threads. Holding these timers
        /// in fields keeps them reachable, since an unreferenced timer of this type can be
        /// garbage-collected and stop firing.
        /// </summary>
        private System.Threading.Timer _timerToClearTableCart;
        private System.Threading.Timer _timerToCheckDrawerStatus;
        #endregion

        bool _isQuantityChanging = false;
        #region Others
        /// <summary>
        /// These models are protected or internal fields, not private, so subclasses or other code
        /// in the assembly can read or replace them.
        /// </summary>
        protected TilesModel _tilesModel;
        internal CampaignsModel _campaignsModel;
        internal HoldOrdersModel _holdOrdersModel;
        internal SettingsModel _settingsModel;
        internal SettingsVM _setting;
        internal PriceRulesModel _priceRulesModel;
        internal CustomerGroupDiscountModel _customerGroupDiscountModel;
        protected SearchCustomersModel _searchCustomersModel;

        /// <summary>
        /// Number of one-unit copies of _staticTilesVM that DivideProducts adds; that method resets
        /// it to 0 after use, and at 0 it does nothing.
        /// </summary>
        private int CountDividedProduct = 0;
        private Printing _printingObject;

        private TerminalPaymentService terminalPaymentService;

        private bool IsEnterPriceOrWeightOpen = false;
        private bool IsPriceEnterPriceOrWeight = false;
        private bool IsSetIntegratedWeight = false;
        private TilesVM ChangedPriceOrWeightTile;

        /// <summary>
        /// static, so one value is shared by every instance of this view model in the process, not
        /// one per screen.
        /// </summary>
        private static bool _transactionInProgress = false;
        #endregion
        #endregion
        #endregion
        #region Events

        #region Serial Port




        #region Adyen Response method
        /// <summary>
        /// Handlers kept in fields so the same delegate instance can later be removed with -=;
        /// removing a freshly created delegate for a lambda would not detach the original one.
        /// </summary>
        private SerialDataReceivedEventHandler reciever;
        #endregion
        #region Verifone Response method
        private SerialErrorReceivedEventHandler errorReceiver;
        #endregion
        #endregion
        #region The below part is from transaction.xaml.cs
        private bool _eventSetFromTimer;
        #endregion

        #region Import
        /// <summary>
        /// Win32 FindWindow returns the handle of a top-level window that matches the class name
        /// and window title given (a null argument matches any), or IntPtr.Zero if none matches.
        /// CharSet.Auto binds the Unicode entry point on current Windows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("USER32.DLL", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// SetForegroundWindow asks Windows to bring that window to the front and returns false if
        /// the request is refused.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("USER32.DLL", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        #endregion
        private bool _isWrongPackage;

        #region Changed quantity from virtual keyboard
        decimal _changedQuantity = 0;
        string _changedTxtQuantity = String.Empty;
        #endregion

        /// <summary>
        /// Nullable, so besides true and false it has a third state, null, in which no ascending or
        /// descending choice is stored.
        /// </summary>
        bool? _isSortingProductsByAscending = null;

        #region Tiles in cart
        /// <summary>
        /// Adds a clicked product tile to the selected basket. With PosHandler.IsAccumulateNumber
        /// on and an equal line already present, only that line's quantity changes; otherwise a new
        /// line is appended together with its condiment lines. Both paths then refresh the visuals
        /// and the basket, journal the clicked product, and, when a customer display is used, show
        /// the product there.
        /// </summary>
        private void AddTileAfterTileClick(TilesVM newTile)
        {
            // Runs before the lookup below, so any change CheckExtra makes to newTile is already
            // in place when GetSameTileIfExists compares it.
            if (newTile.IsHasExtra)
            {
                CheckExtra(newTile);
            }

            var basket = SelectedBasketsViewModel.SelectedBasket;
            // The result can be null, another line in the list, or newTile itself when that object
            // is already in the list.
            TilesVM? existingTile = GetSameTileIfExists(newTile, basket.ListTileProduct);
            // Merging needs accumulation switched on, a match, and a match that is a different
            // object. The ReferenceEquals test stops a tile that is already in the cart from
            // having its own quantity added to itself.
            if (PosHandler.IsAccumulateNumber && !ReferenceEquals(existingTile, newTile) && existingTile != null)
            {
                // In return mode the clicked quantity is subtracted instead of added: an existing
                // 2 and a new 1 give 3 normally and 1 in return mode.
                decimal accumulatedQuantity = basket.IsActiveReturnProductsMode
                    ? existingTile.Quantity - newTile.Quantity
                    : existingTile.Quantity + newTile.Quantity;

                // Only the quantity changes; the discount, bill price, percentage and comment are
                // passed back from the existing line unchanged.
                UpdateListTileProduct(existingTile, existingTile.UnitProductDiscount, existingTile.BillUnitProductPriceInclVat, accumulatedQuantity, existingTile.ProductDiscountPercentage, true, true, existingTile.ProductComment);
                // Connected products and condiment lines are brought in line with the new quantity
                // before price rules are evaluated against the updated list. In this branch only
                // price rules are applied again, while the new-line branch also applies customer
                // group discounts.
                connectedProductModel.UpdateConnectedProductList(basket.ListTileProduct, existingTile);
                UpdateTileCondimentsQuantity(existingTile);
                TilesExtensions.ApplyPriceRulesForTile(existingTile, basket.ListTileProduct, basket.IsActiveTakeAwayMode, basket.CustomerUuid, false);
            }
            else
            {
                // The remaining steps use the returned tile, not newTile, so every change lands on
                // the line that is actually in the cart.
                TilesVM addedTile = AddNewTileProduct(newTile, basket.ListTileProduct, basket.ListComboProduct, basket.IsActiveReturnProductsMode, basket.IsActiveTakeAwayMode, true, newTile.Quantity);
                // Condiment lines are added with the parent's quantity before the parent line is
                // updated and discounted.
                AddCondimentsForTile(addedTile);
                UpdateListTileProduct(addedTile, addedTile.UnitProductDiscount, addedTile.BillUnitProductPriceInclVat, addedTile.Quantity, addedTile.ProductDiscountPercentage, false, false, addedTile.ProductComment);
                // Customer group discount is applied before price rules, so the rules see the line
                // after that discount.
                TilesExtensions.ApplyCustomerGroupDiscountForTile(addedTile, basket.ListTileProduct, basket.CustomerUuid, basket.IsActiveTakeAwayMode, false);
                TilesExtensions.ApplyPriceRulesForTile(addedTile, basket.ListTileProduct, basket.IsActiveTakeAwayMode, basket.CustomerUuid, false);
            }

            // Visuals are updated before RefreshBasket, and TotalPay is read for the display only
            // after the refresh.
            UpdateRestaurantVisuals(true, false, false, false);
            SelectedBasketsViewModel.SelectedBasket.RefreshBasket();

            // Each label comes from GetLangDictValue with an English fallback. The entry names the
            // clicked tile's id and name, even when the quantity went onto an existing line.
            string journalText = $"{_langDataVM.GetLangDictValue(EnumJournalEventText.JournalProductAddedToCart.ToString(), "Product is added to cart.")} " +
                $"{_langDataVM.GetLangDictValue("ProductId", "Product Id")}: {newTile.ProductId}, " +
                $"{_langDataVM.GetLangDictValue("lblProductName", "Product Name")}: {newTile.ProductName}";
            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), journalText, UserInfoDTO.SellerId);

            if (PosHandler.UseCustomerDisplay)
            {
                // Falls back to the list price incl. VAT when no bill price is set: a bill price
                // of 0 and a product price of 49.90 show 49.90. The quantity sent is the clicked
                // quantity, not a merged total.
                decimal displayPrice = newTile.BillUnitProductPriceInclVat == decimal.Zero ? newTile.ProductPriceInclVat : newTile.BillUnitProductPriceInclVat;
                CustomerDisplayHandler.SendToDisplay(newTile.Quantity, newTile.ProductName, displayPrice, SelectedBasketsViewModel.SelectedBasket.TotalPay);
            }
        }

        /// <summary>
        /// Publishes the selected basket to the secondary screen. The totals string goes into
        /// UserInfoDTO and the product list is copied into a new ObservableCollection, which is a
        /// snapshot, so later cart changes need another call. The screen is then opened in the
        /// given mode.
        /// </summary>
        private void RefreshSecondaryScreen(int displayMode)
        {
            UserInfoDTO.DualScreenCartDetails = SelectedBasketsViewModel.SelectedBasket.BuildTotalString();
            new ViewModelLocator().DualScreen10ViewModel.GetProductsList = new System.Collections.ObjectModel.ObservableCollection<TilesVM>(SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
            CoreHelper.OpenSecondaryScreen(displayMode, null, "", "");
        }

        /// <summary>
        /// Applies the edit panel to _staticTilesVM. A changed quantity is journaled, counted in
        /// the Z-report counters and spread to connected products. Then the price, discount,
        /// quantity and comment are written to each affected line and divided lines are created. On
        /// a quantity change, discounts and price rules are checked again, and finally condiment
        /// lines are synced.
        /// </summary>
        private void EditProduct()
        {
            bool isQuantityChanged = false;
            // Trimmed text from the quantity box; only a difference from the tile's current
            // quantity counts as a change.
            decimal newQuantity = CoreHelper.ConvertToDecimal(TxtQuantity.Trim());
            if (_staticTilesVM.Quantity != newQuantity)
            {
                isQuantityChanged = true;
                string previousQuantityText = $"{_langDataVM.GetLangDictValue("PreviousQuantity", "Previous quantity")}: {_staticTilesVM.Quantity}";
                string changedQuantityText = $"{_langDataVM.GetLangDictValue("ChangedQuantity", "Changed quantity")}: {newQuantity}";
                string journalText;
                // Gift card entries leave out the product id and name that other products log.
                if (_staticTilesVM.IsGiftCard)
                {
                    journalText = $"{_langDataVM.GetLangDictValue(EnumJournalEventText.JournalGiftCardQuantityChanged.ToString(), "Gift card quantity is changed.")} " +
                        $"{previousQuantityText}, {changedQuantityText}";
                }
                else
                {
                    journalText = $"{_langDataVM.GetLangDictValue(EnumJournalEventText.JournalProductQuantityChanged.ToString(), "Product quantity is changed.")} " +
                        $"{_langDataVM.GetLangDictValue("ProductId", "Product Id")}: {_staticTilesVM.ProductId}, " +
                        $"{_langDataVM.GetLangDictValue("lblProductName", "Product Name")}: {_staticTilesVM.ProductName}, " +
                        $"{previousQuantityText}, {changedQuantityText}";
                }
                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), journalText, UserInfoDTO.SellerId);

                // Signed value of the change: going from 2 to 5 at 30.00 gives 90.00, and going
                // from 5 to 2 gives -90.00. The counter records one occurrence plus that value.
                decimal changedValue = (newQuantity - _staticTilesVM.Quantity) * _staticTilesVM.BillUnitProductPriceInclVat;
                ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfChangedQuantityValue.ToString(), 1, UserInfoDTO.SellerId, changedValue);
            }

            var basket = SelectedBasketsViewModel.SelectedBasket;
            // IndexOf gives -1 when the tile is not in the list; the loop below handles that case
            // separately.
            List<int> tileIndexes = new List<int> { basket.ListTileProduct.IndexOf(_staticTilesVM) };
            if (isQuantityChanged)
            {
                // On a quantity change, the indexes from AddQtyToConnectedProduct replace the
                // single index, so the edit also reaches those lines.
                tileIndexes = AddQtyToConnectedProduct(basket.ListTileProduct, _staticTilesVM);
            }

            foreach (int tileIndex in tileIndexes)
            {
                // The panel values are read again on each pass, so every listed line gets the same
                // discount, price, quantity and percentage.
                decimal discount = CoreHelper.ConvertToDecimal(LblDiscount);
                // Unlike the other values, this uses Convert.ToDecimal, which parses with the
                // current culture and throws FormatException for text that is not a number, empty
                // text included.
                decimal changedPrice = Convert.ToDecimal(TxtChangedPrice.Trim());
                decimal quantity = CoreHelper.ConvertToDecimal(TxtQuantity.Trim());
                // Trailing percent signs are stripped: "15%" gives 15, and empty text gives zero
                // without calling the converter.
                string percentageText = ProductPercentageDiscount.TrimEnd('%');
                decimal percentageDiscount = !string.IsNullOrEmpty(percentageText) ? CoreHelper.ConvertToDecimal(percentageText) : decimal.Zero;

                // The tile is not in the cart list, so the values go straight onto _staticTilesVM
                // instead of through UpdateListTileProduct.
                if (tileIndex == -1)
                {
                    ChangePriceForOpenPrice(_staticTilesVM, changedPrice);
                    // TempQty keeps the entered gross quantity, while Quantity holds it net of
                    // tara.
                    _staticTilesVM.TempQty = quantity;
                    // Net weight never goes below zero: 1.250 with tara 0.050 gives 1.200, while
                    // 0.030 with tara 0.050 gives 0. Tara is compared as a float and converted
                    // through its string form.
                    if (_staticTilesVM.Tara != 0f)
                    {
                        decimal tara = CoreHelper.ConvertToDecimal(_staticTilesVM.Tara.ToString());
                        _staticTilesVM.Quantity = quantity < tara ? decimal.Zero : quantity - tara;
                    }
                    else
                    {
                        _staticTilesVM.Quantity = quantity;
                    }
                }
                else
                {
                    // The flag tileIndexes.Count == 1 is true only when no connected lines are
                    // involved. The same comment text is written to every listed line.
                    UpdateListTileProduct(basket.ListTileProduct[tileIndex], discount, changedPrice, quantity, percentageDiscount, tileIndexes.Count == 1, isQuantityChanged, CommentsText);
                }
            }

            // Runs after the line updates, so the copies it adds start from the edited tile; with
            // CountDividedProduct at 0 it does nothing.
            DivideProducts();

            // Here gift cards and prefill vouchers are not checked again for discounts. Other
            // tiles are checked only when the quantity changed and the matching module is active,
            // with customer group discount first and price rules second.
            bool isDiscountableTile = !_staticTilesVM.IsGiftCard && !_staticTilesVM.IsPrefillVoucher;
            if (ModulesHandler.IsActiveCustomerDiscounts && isDiscountableTile && isQuantityChanged)
            {
                _customerGroupDiscountModel.CheckForCustomerGroupDiscount(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.CustomerUuid, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, false, _staticTilesVM);
            }
            if (ModulesHandler.IsActivePriceRules && isDiscountableTile && isQuantityChanged)
            {
                _priceRulesModel.CheckForPriceRules(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, SelectedBasketsViewModel.SelectedBasket.CustomerUuid, false, _staticTilesVM);
            }

            // Without a condiment list there is nothing to sync; this return skips only the
            // condiment steps below.
            if (_staticTilesVM.ProductCondiments == null)
            {
                return;
            }
            // Condiment lines are added only if missing, for example after DivideProducts removed
            // them; their quantities are then set to the tile's quantity.
            if (!IsCondimentsForProductAlreadyInCart(_staticTilesVM, SelectedBasketsViewModel.SelectedBasket.ListTileProduct))
            {
                AddCondimentsForTile(_staticTilesVM);
            }
            UpdateTileCondimentsQuantity(_staticTilesVM);
        }

        /// <summary>
        /// Splits the edited product. It removes the condiment lines of _staticTilesVM and unlinks
        /// its condiments, then adds CountDividedProduct copies of the tile with quantity 1, each
        /// with its own condiment lines. With a count of 3, the cart gains three one-unit lines.
        /// </summary>
        private void DivideProducts()
        {
            // 0 is the usual state, so most edits leave the cart untouched here.
            if (CountDividedProduct == 0)
            {
                return;
            }

            // The old condiment lines are removed and each condiment's Amount and association GUID
            // are reset, so no link points at a removed line. EditProduct's later check can then
            // add them again for the edited tile.
            if (_staticTilesVM.ProductCondiments != null)
            {
                foreach (TilesVM condimentTile in GetTileProductCondiments(_staticTilesVM, SelectedBasketsViewModel.SelectedBasket.ListTileProduct))
                {
                    SelectedBasketsViewModel.RemoveTile(condimentTile);
                }
                foreach (ProductCondimentModel condiment in _staticTilesVM.ProductCondiments)
                {
                    condiment.Amount = decimal.Zero;
                    condiment.tileAssosiationGuid = Guid.Empty;
                }
            }

            for (int i = 0; i < CountDividedProduct; i++)
            {
                // The basket is fetched on each pass, so each copy goes into whichever basket is
                // selected at that moment.
                var basket = SelectedBasketsViewModel.SelectedBasket;
                // Each copy is built from _staticTilesVM with quantity 1; condiment lines are
                // added and synced for a copy only if it has a condiment list.
                TilesVM dividedTile = AddNewTileProduct(_staticTilesVM, basket.ListTileProduct, basket.ListComboProduct, basket.IsActiveReturnProductsMode, basket.IsActiveTakeAwayMode, false, decimal.One);
                if (dividedTile.ProductCondiments != null)
                {
                    AddCondimentsForTile(dividedTile);
                    UpdateTileCondimentsQuantity(dividedTile);
                }
            }
            // Reset so that a later edit does not divide the product again.
            CountDividedProduct = 0;
        }

        private void UpdateTileCondimentsQuantity(TilesVM tile)
        {
            // A null or empty condiment list ends the method at once.
            if (tile.ProductCondiments == null || tile.ProductCondiments.Count <= 0)
            {
                return;
            }
            // Skips the update when the cart's condiment lines already match the tile's quantity,
            // so unchanged lines are not rewritten.
            if (IsCondimentsInCartWithTheTileQuantity(tile, SelectedBasketsViewModel.SelectedBasket.ListTileProduct))
            {
                return;
            }

            foreach (TilesVM condimentTile in GetTileProductCondiments(tile, SelectedBasketsViewModel.SelectedBasket.ListTileProduct))
            {
                UpdateListTileProduct(condimentTile, condimentTile.UnitProductDiscount, condimentTile.BillUnitProductPriceInclVat, tile.Quantity, condimentTile.ProductDiscountPercentage, true, true, condimentTile.ProductComment);
                // Connected products follow each condiment line, as they do for ordinary lines.
                connectedProductModel.UpdateConnectedProductList(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, condimentTile);
            }
            // The model amounts are set to match the lines just updated.
            foreach (ProductCondimentModel condiment in tile.ProductCondiments)
            {
                condiment.Amount = tile.Quantity;
            }
        }

        /// <summary>
        /// Adds one cart line per condiment of the tile, each with the parent's quantity, and links
        /// the two both ways. The condiment model stores the new line's CartIndexGuid, and the line
        /// stores its parent's CartIndexGuid and parent product. An empty list adds nothing.
        /// </summary>
        private void AddCondimentsForTile(TilesVM tile)
        {
            if (tile.ProductCondiments == null)
            {
                return;
            }

            // A new TilesModel is built for these lookups instead of using the _tilesModel field.
            TilesModel tilesModel = new TilesModel();
            foreach (ProductCondimentModel condiment in tile.ProductCondiments)
            {
                // The basket is read inside the loop, so each condiment goes into the basket that
                // is selected at that moment.
                var basket = SelectedBasketsViewModel.SelectedBasket;
                // The child product is looked up with the basket's take-away flag, so the
                // condiment follows the basket's take-away state.
                TilesVM condimentProduct = tilesModel.GetProductById(condiment.childProduct, basket.IsActiveTakeAwayMode);
                TilesVM condimentTile = AddNewTileProduct(condimentProduct, basket.ListTileProduct, basket.ListComboProduct, basket.IsActiveReturnProductsMode, basket.IsActiveTakeAwayMode, false, tile.Quantity);
                // Amount is taken from the line as it was added, not copied directly from the
                // parent.
                condiment.Amount = condimentTile.Quantity;
                condiment.tileAssosiationGuid = condimentTile.CartIndexGuid;
                condimentTile.IsCondiment = true;
                condimentTile.ProductCondimentParentProduct = condiment.parentProduct;
                condimentTile.CondimentParentCartIndexGuid = tile.CartIndexGuid;
                // The condiment's own discount percent is applied as a fraction, so 25 becomes
                // 0.25. A percent of 0 or less leaves the line at its price.
                condimentTile.ProductDiscountPercentage = condiment.DiscountPercent;
                if (condimentTile.ProductDiscountPercentage > decimal.Zero)
                {
                    ApplyDiscountForTile(condimentTile, condimentTile.ProductDiscountPercentage / 100m);
                    UpdateTileCondimentsValue(condimentTile, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                }
            }
        }
        #endregion
    }
}
