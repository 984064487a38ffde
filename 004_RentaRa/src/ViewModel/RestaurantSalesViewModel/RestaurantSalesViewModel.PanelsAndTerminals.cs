/*
 * Supplies the bindable state behind the sales screen's payment panels and the multi-terminal
 * payment strip: visibility flags, progress indicators, held-order info, campaign and voucher
 * amounts, VAT labels and ten terminal slots. Nearly every property stores a backing field and
 * raises PropertyChanged only when the value changes. FillMultipaymentTerminals copies the
 * terminals in PosHandler.MultipaymentTerminalList into the TerminalInfo1–TerminalInfo10 slots by
 * their Index and subscribes this view model to each one's success and failure events.
 * TerminalButtonCommand passes a button's index string to TerminalButtonCommandExecute, which
 * finds the slot and acts on its status. Error recovery uses the shared _silentPaymentList, looked
 * up by terminal index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Data.Entity;
using RentaRa.Model;
using System.Timers;
using System.Windows.Input;
using System.Windows.Controls;
using RentaRa.Views.UserControls;
using System.Device.Location;
using RentaRa.Common.Enums;
using RentaRa.Common.Timers;
using RentaRa.Common;
using RentaRa.Common.Vim;
using RentaRa.VippsIntegration.Models;
using DataTable = System.Data.DataTable;
using System.Security.Cryptography;
namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Public Methods
        /// <summary>
        /// Returns early on an equal value, and MvvmLight's Set also skips equal values, so a
        /// repeated assignment raises no PropertyChanged. The event name comes from nameof, so it
        /// stays correct if the property is renamed.
        /// </summary>
        public Visibility IsVisibleIntegratedTerminalPayment {
            get
            {
                return _IsVisibleIntegratedTerminalPaymentProperty;
            }

            set
            {
                if (_IsVisibleIntegratedTerminalPaymentProperty == value)
                {
                    return;
                }
                Set<Visibility>(nameof(IsVisibleIntegratedTerminalPayment), ref _IsVisibleIntegratedTerminalPaymentProperty, value);
            }
        }
        /// <summary>
        /// Uses the same change-only notification as the integrated-terminal flag. The two flags
        /// live in separate fields, so code that switches between payment modes has to set both.
        /// </summary>
        public Visibility IsVisibleManualTerminalPayment
        {
            get
            {
                return _IsVisibleManualTerminalPaymentProperty;
            }

            set
            {
                if (_IsVisibleManualTerminalPaymentProperty == value)
                {
                    return;
                }
                Set<Visibility>(nameof(IsVisibleManualTerminalPayment), ref _IsVisibleManualTerminalPaymentProperty, value);
            }
        }
        public Visibility IsVisibleVippsPayment
        {
            get
            {
                return Visibility.Visible;
            }

            set
            {
                if (_IsVisibleVippsPaymentProperty == value)
                {
                    return;
                }
                Set<Visibility>(nameof(IsVisibleVippsPayment), ref _IsVisibleVippsPaymentProperty, value);
            }
        }


        /// <summary>
        /// The visibility is held as a string rather than a Visibility value. Notification uses the
        /// IsVisiblePOSProgressBarPropertyName constant, so that constant must match the property
        /// name or bindings will not refresh.
        /// </summary>
        public string IsVisiblePOSProgressBar
        {
            get
            {
                return _IsVisiblePOSProgressBarProperty;
            }

            set
            {
                if (_IsVisiblePOSProgressBarProperty == value)
                {
                    return;
                }
                _IsVisiblePOSProgressBarProperty = value;
                RaisePropertyChanged(IsVisiblePOSProgressBarPropertyName);
            }
        }

        /// <summary>
        /// Follows the POS progress bar pattern: a string field, an equality guard, and
        /// notification through a name constant.
        /// </summary>
        public string IsVisibleReturnProgressBar
        {
            get
            {
                return _IsVisibleReturnProgressBarProperty;
            }

            set
            {
                if (_IsVisibleReturnProgressBarProperty == value)
                {
                    return;
                }
                _IsVisibleReturnProgressBarProperty = value;
                RaisePropertyChanged(IsVisibleReturnProgressBarPropertyName);
            }
        }

        /// <summary>
        /// Notification uses a string literal, so renaming this property also requires changing the
        /// literal on the last line of the setter.
        /// </summary>
        public bool IsVisibleVippsPaymentProgressBar
        {
            get { return _isVisibleVippsPaymentProgressBar; }
            set
            {
                if (_isVisibleVippsPaymentProgressBar == value)
                {
                    return;
                }

                _isVisibleVippsPaymentProgressBar = value;
                RaisePropertyChanged("IsVisibleVippsPaymentProgressBar");
            }
        }


        /// <summary>
        /// String equality is ordinal, so "Visible" and "visible" count as different values and
        /// both raise a notification.
        /// </summary>
        public string IsVisibleCampaign
        {
            get
            {
                return _IsVisibleCampaign;
            }

            set
            {
                if (_IsVisibleCampaign == value)
                {
                    return;
                }
                _IsVisibleCampaign = value;
                RaisePropertyChanged(IsVisibleCampaignPropertyName);
            }
        }

        /// <summary>
        /// The getter rounds to two decimals with AwayFromZero, but the field keeps full precision.
        /// For example, a stored 12.345 reads as 12.35, -12.345 reads as -12.35, and 12.344 reads
        /// as 12.34.
        /// </summary>
        public decimal CampaignOriginalInclPrice
        {
            get { return decimal.Round(_campaignOriginalInclPrice, 2, MidpointRounding.AwayFromZero); }
            set
            {
                // The one-argument Set gets the property name through CallerMemberName and raises
                // PropertyChanged only when the unrounded value changes, even if the rounded value
                // shown does not.
                Set(ref _campaignOriginalInclPrice, value);
            }
        }

        /// <summary>
        /// Rounds on read the same way as the including-tax campaign price. A stored 99.995 is
        /// shown as 100.00.
        /// </summary>
        public decimal CampaignOriginalExclPrice
        {
            get { return decimal.Round(_campaignOriginalExclPrice, 2, MidpointRounding.AwayFromZero); }
            set
            {
                Set(ref _campaignOriginalExclPrice, value);
            }
        }

        /// <summary>
        /// The field keeps full precision and only the exposed value is rounded. Any further
        /// arithmetic done through this getter uses the two-decimal figure.
        /// </summary>
        public decimal LblPriceInclTax
        {
            get { return decimal.Round(_lblPriceInclTax, 2, MidpointRounding.AwayFromZero); }
            set
            {
                Set(ref _lblPriceInclTax, value);
            }
        }

        public string IsVisibleStockDetails
        {
            get
            {
                return _IsVisibleStockDetailsProperty;
            }

            set
            {
                if (_IsVisibleStockDetailsProperty == value)
                {
                    return;
                }
                _IsVisibleStockDetailsProperty = value;
                RaisePropertyChanged(IsVisibleStockDetailsPropertyName);
            }
        }
        /// <summary>
        /// The held-order id is a plain string, so null and "" count as different values. Assigning
        /// "" after null raises a notification.
        /// </summary>
        public string StringHoldOrderUuid
        {
            get
            {
                return _StringHoldOrderUuidProperty;
            }

            set
            {
                if (_StringHoldOrderUuidProperty == value)
                {
                    return;
                }
                _StringHoldOrderUuidProperty = value;
                RaisePropertyChanged(StringHoldOrderUuidPropertyName);
            }
        }

        /// <summary>
        /// The count is stored as text, so any numeric use has to parse it first.
        /// </summary>
        public string TotalHoldOrders
        {
            get
            {
                return _TotalHoldOrdersProperty;
            }

            set
            {
                if (_TotalHoldOrdersProperty == value)
                {
                    return;
                }
                _TotalHoldOrdersProperty = value;
                RaisePropertyChanged(TotalHoldOrdersPropertyName);
            }
        }


        /// <summary>
        /// Raises its notification through ViewOnHoldVisibilityPropertyName. This is a separate
        /// flag from IsVisibleOnHold, and each flag notifies only for itself.
        /// </summary>
        public string ViewOnHoldVisibility
        {
            get
            {
                return _ViewOnHoldVisibility;
            }

            set
            {
                if (_ViewOnHoldVisibility == value)
                {
                    return;
                }
                _ViewOnHoldVisibility = value;
                RaisePropertyChanged(ViewOnHoldVisibilityPropertyName);

            }
        }


        public string IsVisibleOnHold
        {
            get
            {
                return _IsVisibleOnHoldProperty;
            }

            set
            {
                if (_IsVisibleOnHoldProperty == value)
                {
                    return;
                }
                _IsVisibleOnHoldProperty = value;
                RaisePropertyChanged(IsVisibleOnHoldPropertyName);
            }
        }


        /// <summary>
        /// Notification uses a literal name, the same as IsProductCanBeDeleted and
        /// IsQuantityCanBeChanged below.
        /// </summary>
        public bool IsConnectedEditable
        {
            get { return _IsConnectedEditable; }
            set
            {
                if (_IsConnectedEditable == value)
                {
                    return;
                }

                _IsConnectedEditable = value;
                RaisePropertyChanged("IsConnectedEditable");
            }
        }

        /// <summary>
        /// Defaults to false until it is assigned, like any bool field.
        /// </summary>
        public bool IsProductCanBeDeleted
        {
            get { return _isProductCanBeDeleted; }
            set
            {
                if (_isProductCanBeDeleted == value)
                {
                    return;
                }

                _isProductCanBeDeleted = value;
                RaisePropertyChanged("IsProductCanBeDeleted");
            }
        }

        public bool IsQuantityCanBeChanged
        {
            get { return _isQuantityCanBeChanged; }
            set
            {
                if (_isQuantityCanBeChanged == value)
                {
                    return;
                }

                _isQuantityCanBeChanged = value;
                RaisePropertyChanged("IsQuantityCanBeChanged");
            }
        }

        /// <summary>
        /// The equality guard before Set repeats the comparison Set already makes. It only saves
        /// the call.
        /// </summary>
        public Visibility IsVisibleGCPaymentButton
        {
            get
            {
                return _IsVisibleGCPaymentButtonProperty;
            }

            set
            {
                if (_IsVisibleGCPaymentButtonProperty == value)
                {
                    return;
                }
                Set<Visibility>(nameof(IsVisibleGCPaymentButton), ref _IsVisibleGCPaymentButtonProperty, value);
            }
        }

        public Visibility IsVisibleCNPaymentButton
        {
            get
            {
                return _IsVisibleCNPaymentButtonProperty;;
            }

            set
            {
                if (_IsVisibleCNPaymentButtonProperty == value)
                {
                    return;
                }
                Set<Visibility>(nameof(IsVisibleCNPaymentButton), ref _IsVisibleCNPaymentButtonProperty, value);
            }
        }

        /// <summary>
        /// Free text for the gift-card payment, with change-only notification through its name
        /// constant.
        /// </summary>
        public string GiftCardComment
        {
            get
            {
                return _GiftCardCommentProperty;
            }

            set
            {
                if (_GiftCardCommentProperty == value)
                {
                    return;
                }
                _GiftCardCommentProperty = value;
                RaisePropertyChanged(GiftCardCommentPropertyName);
            }
        }

        /// <summary>
        /// Guid is a value type, so the field starts at Guid.Empty until it is assigned. Setting
        /// Guid.Empty again raises nothing.
        /// </summary>
        public Guid GiftCardOrderUuid
        {
            get { return _giftCardOrderUuid; }
            set
            {
                if (_giftCardOrderUuid == value)
                {
                    return;
                }

                _giftCardOrderUuid = value;
                RaisePropertyChanged("GiftCardOrderUuid");
            }
        }

        /// <summary>
        /// A string-typed visibility for the quick-pay button, with the same guard-then-raise
        /// pattern.
        /// </summary>
        public string VisibilityQuickPayButton
        {
            get
            {
                return _VisibilityQuickPayButtonProperty;
            }

            set
            {
                if (_VisibilityQuickPayButtonProperty == value)
                {
                    return;
                }
                _VisibilityQuickPayButtonProperty = value;
                RaisePropertyChanged(VisibilityQuickPayButtonPropertyName);
            }
        }
        public string IsVisiblePaymentMenu
        {
            get { 
                return _IsVisiblePaymentMenu; }
            set { 
                if (_IsVisiblePaymentMenu == value)
                {
                    return;
                }
                _IsVisiblePaymentMenu = value;
                RaisePropertyChanged(IsVisiblePaymentMenuPropertyName);
            }
        }

        /// <summary>
        /// Notifies through ReceiptTypeTxtPropertyName only when the text actually differs.
        /// </summary>
        public string ReceiptTypeTxt
        {
            get { return _ReceiptTypeTxt; }
            set { 
                if(_ReceiptTypeTxt == value)
                {
                    return;
                }
                _ReceiptTypeTxt = value;
                RaisePropertyChanged(ReceiptTypeTxtPropertyName);
            }
        }

        public string IsVisibleWasteButton
        {
            get { return _IsVisibleWasteButton; }
            set
            {
                if (_IsVisibleWasteButton == value)
                {
                    return;
                }
                _IsVisibleWasteButton = value;
                RaisePropertyChanged(IsVisibleWasteButtonPropertyName);
            }
        }
        /// <summary>
        /// Has no explicit guard. MvvmLight's Set compares with the default equality comparer and
        /// skips notification on an equal value.
        /// </summary>
        public Visibility IsVisibleByttelappButton
        {
            get { return _isVisibleByttelappButtonProperty; }
            set { Set<Visibility>(nameof(IsVisibleByttelappButton), ref _isVisibleByttelappButtonProperty, value); }
        }

        /// <summary>
        /// A switch state held as a string, raised through SwitchIsByttelappPropertyName.
        /// </summary>
        public string SwitchIsByttelapp
        {
            get { return _SwitchIsByttelappProperty; }
            set
            {
                if (_SwitchIsByttelappProperty == value)
                {
                    return;
                }
                _SwitchIsByttelappProperty = value;
                RaisePropertyChanged(SwitchIsByttelappPropertyName);
            }
        }

        /// <summary>
        /// Only replacing the held object raises a notification. Changes made inside the current
        /// timer object are not reported through this property.
        /// </summary>
        public TimerWithContainingData<VippsPaymentInitiateResponse> VippsTimerResponse
        {
            get { return _vippsTimerResponse; }
            set
            {
                if (_vippsTimerResponse == value)
                {
                    return;
                }

                _vippsTimerResponse = value;
                RaisePropertyChanged("VippsTimerResponse");
            }
        }

        /// <summary>
        /// Raises under a literal name, independent of the Vipps progress-bar flag above.
        /// </summary>
        public bool IsCancelVippsPaymentButtonEnabled
        {
            get { return _isCancelVippsPaymentButtonEnabled; }
            set
            {
                if (_isCancelVippsPaymentButtonEnabled == value)
                {
                    return;
                }

                _isCancelVippsPaymentButtonEnabled = value;
                RaisePropertyChanged("IsCancelVippsPaymentButtonEnabled");
            }
        }

        /// <summary>
        /// Text describing the return payment, with the same change-only notification pattern.
        /// </summary>
        public string ReturnPaymentDescription
        {
            get
            {
                return _ReturnPaymentDescriptionProperty;
            }

            set
            {
                if (_ReturnPaymentDescriptionProperty == value)
                {
                    return;
                }
                _ReturnPaymentDescriptionProperty = value;
                RaisePropertyChanged(ReturnPaymentDescriptionPropertyName);
            }
        }

        public string SwitchClientsButtonVisibility
        {
            get
            {
                return _SwitchClientsButtonVisibilityProperty;
            }

            set
            {
                if (_SwitchClientsButtonVisibilityProperty == value)
                {
                    return;
                }
                _SwitchClientsButtonVisibilityProperty = value;
                RaisePropertyChanged(SwitchClientsButtonVisibilityPropertyName);
            }
        }

        public string IsVisibleOrderHandlingButton
        {
            get
            {
                return _IsVisibleOrderHandlingButtonProperty;
            }

            set
            {
                if (_IsVisibleOrderHandlingButtonProperty == value)
                {
                    return;
                }
                _IsVisibleOrderHandlingButtonProperty = value;
                RaisePropertyChanged(IsVisibleOrderHandlingButtonPropertyName);
            }
        }

        /// <summary>
        /// The VAT label is stored as display text, so any formatting happens before assignment.
        /// </summary>
        public string LblVatPercent
        {
            get
            {
                return _LblVatPercentProperty;
            }

            set
            {
                if (_LblVatPercentProperty == value)
                {
                    return;
                }
                _LblVatPercentProperty = value;
                RaisePropertyChanged(LblVatPercentPropertyName);
            }
        }

        /// <summary>
        /// The takeaway price labels are also strings. Excluding and including VAT are separate
        /// fields, so updating one leaves the other untouched.
        /// </summary>
        public string LblTAPriceExclVat
        {
            get
            {
                return _LblTAPriceExclVatProperty;
            }

            set
            {
                if (_LblTAPriceExclVatProperty == value)
                {
                    return;
                }
                _LblTAPriceExclVatProperty = value;
                RaisePropertyChanged(LblTAPriceExclVatPropertyName);
            }
        }

        public string LblTAPriceInclVat
        {
            get
            {
                return _LblTAPriceInclVatProperty;
            }

            set
            {
                if (_LblTAPriceInclVatProperty == value)
                {
                    return;
                }
                _LblTAPriceInclVatProperty = value;
                RaisePropertyChanged(LblTAPriceInclVatPropertyName);
            }
        }

        /// <summary>
        /// Takeaway VAT percent text, kept apart from LblVatPercent.
        /// </summary>
        public string LblTAVatPercent
        {
            get
            {
                return _LblTAVatPercentProperty;
            }

            set
            {
                if (_LblTAVatPercentProperty == value)
                {
                    return;
                }
                _LblTAVatPercentProperty = value;
                RaisePropertyChanged(LblTAVatPercentPropertyName);
            }
        }

        /// <summary>
        /// An enable flag, separate from the visibility flags, so a control can be shown but
        /// disabled.
        /// </summary>
        public bool IsEnableCustomerBox
        {
            get
            {
                return _IsEnableCustomerBoxProperty;
            }

            set
            {
                if (_IsEnableCustomerBoxProperty == value)
                {
                    return;
                }
                _IsEnableCustomerBoxProperty = value;
                RaisePropertyChanged(IsEnableCustomerBoxPropertyName);
            }
        }

        /// <summary>
        /// Same enable pattern as the customer box, using its own name constant.
        /// </summary>
        public bool IsEnableKRDiscountButton
        {
            get
            {
                return _IsEnableKRDiscountButtonProperty;
            }

            set
            {
                if (_IsEnableKRDiscountButtonProperty == value)
                {
                    return;
                }
                _IsEnableKRDiscountButtonProperty = value;
                RaisePropertyChanged(IsEnableKRDiscountButtonPropertyName);
            }
        }

        /// <summary>
        /// Visibility of the voucher button. Whether voucher payment is enabled is tracked
        /// separately by IsEnableCustomerVoucherPayment.
        /// </summary>
        public Visibility IsVisibleCustomerVoucherPaymentButton
        {
            get
            {
                return _IsVisibleCustomerVoucherPaymentButtonProperty;
            }

            set
            {
                if (_IsVisibleCustomerVoucherPaymentButtonProperty == value)
                {
                    return;
                }
                Set<Visibility>(nameof(IsVisibleCustomerVoucherPaymentButton), ref _IsVisibleCustomerVoucherPaymentButtonProperty, value);
            }
        }

        public bool IsEnableCustomerVoucherPayment
        {
            get
            {
                return _IsEnableCustomerVoucherPaymentProperty;
            }

            set
            {
                if (_IsEnableCustomerVoucherPaymentProperty == value)
                {
                    return;
                }
                _IsEnableCustomerVoucherPaymentProperty = value;
                RaisePropertyChanged(IsEnableCustomerVoucherPaymentPropertyName);
            }
        }

        /// <summary>
        /// Reads are rounded AwayFromZero to two decimals. For example, 49.995 is exposed as 50.00
        /// while the field keeps 49.995.
        /// </summary>
        public decimal CustomerVoucherPaidAmount
        {
            get { return decimal.Round(_customerVoucherPaidAmount, 2, MidpointRounding.AwayFromZero); }
            set
            {
                Set(ref _customerVoucherPaidAmount, value);
            }
        }

        /// <summary>
        /// Rounded on read the same way as the paid amount. Paid and rest are stored independently,
        /// and neither setter updates the other.
        /// </summary>
        public decimal CustomerVoucherRestAmount
        {
            get { return decimal.Round(_customerVoucherRestAmountProperty, 2, MidpointRounding.AwayFromZero); }
            set
            {
                Set(ref _customerVoucherRestAmountProperty, value);
            }
        }

        /// <summary>
        /// Holds the voucher code that was used, as entered, with change-only notification.
        /// </summary>
        public string UsedCustomerVoucherCode
        {
            get
            {
                return _UsedCustomerVoucherCodeProperty;
            }

            set
            {
                if (_UsedCustomerVoucherCodeProperty == value)
                {
                    return;
                }
                _UsedCustomerVoucherCodeProperty = value;
                RaisePropertyChanged(UsedCustomerVoucherCodePropertyName);
            }
        }
        /// <summary>
        /// Has no explicit guard because Set already ignores an equal value. The same applies to
        /// the three properties below.
        /// </summary>
        public Visibility IsVisibleCondimentButton
        {
            get
            {
                return _IsVisibleCondimentButton;
            }

            set
            {
                Set<Visibility>(nameof(IsVisibleCondimentButton), ref _IsVisibleCondimentButton, value);
            }
        }

        public bool IsEnableCondimentButton
        {
            get
            {
                return _IsEnableCondimentButton;
            }

            set
            {
                Set<bool>(nameof(IsEnableCondimentButton), ref _IsEnableCondimentButton, value);
            }
        }

        public Visibility BackMainMenuVisibility
        {
            get { return _backMainMenuVisibility; }
            set
            {
                Set<Visibility>(nameof(BackMainMenuVisibility), ref _backMainMenuVisibility, value);
            }
        }

        /// <summary>
        /// Computed on every read and has no setter. It is Visible only when accumulate-number mode
        /// is on, TxtQuantity is non-empty and converts to more than 1, and no price rule is
        /// selected. For example, "3" with no PriceRuleId gives Visible, while "1" or "" gives
        /// Collapsed. Bindings pick up a new value only when PropertyChanged is raised for this
        /// name.
        /// </summary>
        public Visibility IsVisibleDivideButton
        {
            get { return PosHandler.IsAccumulateNumber && !string.IsNullOrEmpty(TxtQuantity) && CoreHelper.ConvertToDecimal(TxtQuantity) > 1 && !_staticTilesVM.PriceRuleId.HasValue ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion


        #region Multi Payment
        public Visibility IsMultipaymentPanelVisibility
        {
            // Whatever value is stored, the panel reads as Hidden unless GridTilesVisibility is
            // Visible. Hidden keeps the panel's layout space, which is why MultipaymentPanelHeight
            // also drives the height.
            get { return GridTilesVisibility == Visibility.Visible ? _IsMultipaymentPanelVisibility : Visibility.Hidden; }
            set
            {
                // Set returns true only on a real change, and only then is MultipaymentPanelHeight
                // re-announced so the bound height follows the panel.
                if (Set<Visibility>(nameof(IsMultipaymentPanelVisibility), ref _IsMultipaymentPanelVisibility, value))
                {
                    RaisePropertyChanged(nameof(MultipaymentPanelHeight));
                }
            }
        }
        public Visibility SwitchMultipaymantButtonVisibility
        {
            // Gated by GridTilesVisibility in the same way as the panel. Its setter notifies only
            // for itself.
            get { return GridTilesVisibility == Visibility.Visible ? _SwitchMultipaymantButtonVisibility : Visibility.Hidden; }
            set { Set<Visibility>(nameof(SwitchMultipaymantButtonVisibility), ref _SwitchMultipaymantButtonVisibility, value); }
        }

        /// <summary>
        /// Derived from the gated visibility. With the field set to Visible it is 60 while the
        /// tiles grid is visible and 0 once the grid is not, because the getter then reads Hidden.
        /// </summary>
        public double MultipaymentPanelHeight { get { return IsMultipaymentPanelVisibility == Visibility.Visible ? 60 : 0; } }

        /// <summary>
        /// One bindable slot per terminal button. A slot stays null until FillMultipaymentTerminals
        /// assigns a terminal with a matching Index.
        /// </summary>
        public MultipaymentTerminalInfo TerminalInfo1
        {
            get { return _terminalInfo1; }
            set { Set(nameof(TerminalInfo1), ref _terminalInfo1, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo2
        {
            get { return _terminalInfo2; }
            set { Set(nameof(TerminalInfo2), ref _terminalInfo2, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo3
        {
            get { return _terminalInfo3; }
            set { Set(nameof(TerminalInfo3), ref _terminalInfo3, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo4
        {
            get { return _terminalInfo4; }
            set { Set(nameof(TerminalInfo4), ref _terminalInfo4, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo5
        {
            get { return _terminalInfo5; }
            set { Set(nameof(TerminalInfo5), ref _terminalInfo5, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo6
        {
            get { return _terminalInfo6; }
            set { Set(nameof(TerminalInfo6), ref _terminalInfo6, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo7
        {
            get { return _terminalInfo7; }
            set { Set(nameof(TerminalInfo7), ref _terminalInfo7, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo8
        {
            get { return _terminalInfo8; }
            set { Set(nameof(TerminalInfo8), ref _terminalInfo8, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo9
        {
            get { return _terminalInfo9; }
            set { Set(nameof(TerminalInfo9), ref _terminalInfo9, value); }
        }

        public MultipaymentTerminalInfo TerminalInfo10
        {
            get { return _terminalInfo10; }
            set { Set(nameof(TerminalInfo10), ref _terminalInfo10, value); }
        }



        /// <summary>
        /// Does nothing unless the multipayment module is active. It places each listed terminal in
        /// the slot matching its Index, from 1 to 10, and subscribes this view model's success and
        /// failure handlers.
        /// </summary>
        private void FillMultipaymentTerminals()
        {
            if (!ModulesHandler.IsActiveMultipayment)
                return;
            // Each call subscribes again. A terminal that goes through this loop twice invokes
            // Terminal_TransactionSuccess and FreeBoardOnFailure twice per event.
            foreach (MultipaymentTerminalInfo terminalInfo in PosHandler.MultipaymentTerminalList)
            {
                // An Index outside 1–10 matches no case and the terminal is skipped. If two
                // terminals share an Index, the later one takes the slot, but the earlier one
                // keeps its subscriptions.
                switch (terminalInfo.Index)
                {
                    case 1: TerminalInfo1 = terminalInfo;
                        TerminalInfo1.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo1.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 2: TerminalInfo2 = terminalInfo;
                        TerminalInfo2.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo2.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 3: TerminalInfo3 = terminalInfo;
                        TerminalInfo3.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo3.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 4: TerminalInfo4 = terminalInfo;
                        TerminalInfo4.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo4.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 5: TerminalInfo5 = terminalInfo;
                        TerminalInfo5.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo5.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 6: TerminalInfo6 = terminalInfo;
                        TerminalInfo6.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo6.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 7: TerminalInfo7 = terminalInfo;
                        TerminalInfo7.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo7.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 8: TerminalInfo8 = terminalInfo;
                        TerminalInfo8.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo8.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 9: TerminalInfo9 = terminalInfo;
                        TerminalInfo9.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo9.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                    case 10: TerminalInfo10 = terminalInfo;
                        TerminalInfo10.TransactionSuccess += Terminal_TransactionSuccess;
                        TerminalInfo10.OnFailureFreeBoard += FreeBoardOnFailure;
                        break;
                }
            }
        }

        /// <summary>
        /// Each read builds a new RelayCommand. Bindings hold whichever instance they read, and the
        /// command has no CanExecute condition.
        /// </summary>
        public ICommand TerminalButtonCommand { get { return new GalaSoft.MvvmLight.Command.RelayCommand<string>(TerminalButtonCommandExecute); } }

        /// <summary>
        /// Maps a button index to its slot. It returns null for any value outside 1–10, and also
        /// for a slot that has not been filled.
        /// </summary>
        private MultipaymentTerminalInfo GetMultipaymetTerminalInfo(int index)
        {
            switch (index)
            {
                case (1): return TerminalInfo1;
                case (2): return TerminalInfo2;
                case (3): return TerminalInfo3;
                case (4): return TerminalInfo4;
                case (5): return TerminalInfo5;
                case (6): return TerminalInfo6;
                case (7): return TerminalInfo7;
                case (8): return TerminalInfo8;
                case (9): return TerminalInfo9;
                case (10): return TerminalInfo10;
                default: return null;
            }
        }

        /// <summary>
        /// Status checks come first: Initialized and Busy only show a message, and Error offers a
        /// retry or a restore. Only after those does an empty cart or a zero TxtAmount stop a new
        /// payment. A Ready terminal then starts SilentPayment. Any other status with a non-empty
        /// cart does nothing.
        /// </summary>
        private void TerminalButtonCommandExecute(string index)
        {
            try
            {
                // Convert.ToInt32 turns a null string into 0 and throws FormatException on
                // non-numeric text. A 0 or an unknown index gives a null slot, so reading Status
                // throws. Both cases end in the catch below.
                int terminalIndex = Convert.ToInt32(index);
                var terminalInfo = GetMultipaymetTerminalInfo(terminalIndex);
                if (terminalInfo.Status == EnumTerminalStatus.Initialized)
                {
                    UcAlertMessageBox alertMessageBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgMultipaymentTerminalIsInitializing", "Terminal terminal is initializing"), true);
                    alertMessageBox.ShowDialog();
                }
                else if (terminalInfo.Status == EnumTerminalStatus.Busy)
                {
                    UcAlertMessageBox alertMessageBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgMultipaymentTerminalIsBusy", "Terminal is busy"), true);
                    alertMessageBox.ShowDialog();
                }
                else if (terminalInfo.Status == EnumTerminalStatus.Error)
                {
                    // Shows the terminal's own error text when it has any, otherwise a localized
                    // generic message. It then asks whether to try again.
                    var errorMessage = string.IsNullOrEmpty(terminalInfo.ErrorMessage) ? _langDataVM.GetLangDictValue("ProblemInTerminal", "There seems problem with terminal. please try again.") : terminalInfo.ErrorMessage;
                    ucQuestionMessageBox alertMessageBox = new ucQuestionMessageBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), errorMessage + Environment.NewLine + _langDataVM.GetLangDictValue("msgErrorInTerminalIsAgain", "Want to try again?"), _langDataVM.GetLangDictValue("lblYes", "Yes"), _langDataVM.GetLangDictValue("lblNo", "No"), false, "", true, "", "", false, "", "");
                    var result = alertMessageBox.ShowDialog();
                    // ShowDialog returns bool?, so only an explicit true means retry. False or
                    // null takes the restore path.
                    if (result == true)
                    {
                        // Retries with the amount stored in the silent payment recorded for this
                        // terminal index. If no entry exists, Find returns null and the failure is
                        // logged by the catch.
                        var errorSilentPayment = _silentPaymentList.Find(p => p.TerminalIndex == terminalInfo.Index);
                        terminalInfo.StartTransaction(errorSilentPayment.TotalToPay);
                    }
                    else
                    {
                        // The failed order is restored only when the current basket is empty.
                        // Otherwise the user is told the cart is not empty, and the terminal stays
                        // in Error.
                        if (SelectedBasketsViewModel.IsBasketIsNotEmpty)
                        {
                            UcAlertMessageBox alertMessageBox2 = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgCartIsNotEmpty", "Cart is not empty"), true);
                            alertMessageBox2.ShowDialog();
                        }
                        else
                        {
                            // After the order is restored, its silent-payment entry is removed and
                            // the terminal is set back to Ready. This lets the next button press
                            // start a new payment.
                            var errorSilentPayment = _silentPaymentList.Find(p => p.TerminalIndex == terminalInfo.Index);
                            RestoreOrder(errorSilentPayment);
                            _silentPaymentList.Remove(errorSilentPayment);
                            terminalInfo.Status = EnumTerminalStatus.Ready;
                        }


                    }

                }
                else if (SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Count == 0 || TxtAmount == 0)
                {
                    UcAlertMessageBox alertMessageBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgCartIsEmpty", "Cart is empty"), true);
                    alertMessageBox.ShowDialog();
                }
                else if (terminalInfo.Status == EnumTerminalStatus.Ready)
                {
                    // Reached only for a Ready terminal, with a non-empty cart and a non-zero
                    // amount.
                    SilentPayment(terminalInfo);
                }

            }
            catch (Exception ex)
            {
                // Every exception, including a null slot or a bad index, is logged and swallowed,
                // so the command never throws into the UI.
                AppLog.Error("RestaurantSalesViewModel_Multipayment", "TerminalButtonCommandExecute", ex.ToString(), "");
            }
        }
        #endregion



        /// <summary>
        /// Sets and gets the ProductName property.
        /// </summary>
        public string ProductName
        {
            get
            {
                return _ProductName;
            }

            set
            {
                // The one-argument Set takes its event name from CallerMemberName and raises only
                // when the string changes.
                Set(ref _ProductName, value);
            }
        }


        /// <summary>
        /// Sets and gets the Caption property.
        /// </summary>
        public string Caption
        {
            get
            {
                return _Caption;
            }

            set
            {
                Set(ref _Caption, value);
            }
        }


        /// <summary>
        /// Sets and gets the UnitLbl property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string UnitLbl
        {
            get
            {
                return _UnitLbl;
            }

            set
            {
                Set(ref _UnitLbl, value);
            }
        }

        /// <summary>
        /// Sets and gets the TaraLbl property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string TaraLbl
        {
            get
            {
                return _TaraLbl;
            }

            set
            {
                Set(ref _TaraLbl, value);
            }
        }

        /// <summary>
        /// Sets and gets the IsVisibleTaraLbl property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Visibility IsVisibleTaraLbl
        {
            get
            {
                return _IsVisibleTaraLbl;
            }

            set
            {
                // The visibility is changed through Set, so an equal value raises no
                // PropertyChanged.
                Set(ref _IsVisibleTaraLbl, value);
            }
        }

        public Visibility LikePopupsVisibility
        {
            get
            {
                return _LikePopupsVisibility;
            }

            set
            {
                // Set skips notification when the value is unchanged.
                Set(ref _LikePopupsVisibility, value);
                
            }
        }
        #region ChangePrice

        /// <summary>
        /// Uses the same CallerMemberName Set pattern as the other one-line properties.
        /// </summary>
        public Visibility ChangePriceHeaderVisibility { get { return _ChangePriceHeaderVisibility; } set { Set(ref _ChangePriceHeaderVisibility, value); } }

        public Visibility IsVisibleBtnLabelPrinting
        {
            get
            {
                // A read-only property that always returns Visible and has no setter, so it never
                // raises a change of its own.
                return  Visibility.Visible;
            }
        }

        #endregion


    }
}
