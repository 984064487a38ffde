/*
 * Holds the bindable state of the restaurant sales screen in one part of a partial view model
 * built on MVVM Light's ViewModelBase. The state covers which payment methods are enabled, the
 * amount being typed, gift card and credit note amounts and expiry dates, folder and tile
 * navigation, the product edit, discount and price-change panels, and the visibility of buttons
 * and grids. Each property wraps one private field and follows one of two patterns: a manual guard
 * that stores the value and raises PropertyChanged, or MVVM Light's Set. A few setters also raise
 * notifications for other properties that depend on them, so their bindings re-read.
 * TxtAmountString and TxtAmount keep each other in step. Decimal money values are rounded to two
 * places on read.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp.Xps;
using RentaRa.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Management;
using System.Net.Http;
using System.Printing;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using Window = System.Windows.Window;
using BriraDor;
using System.ServiceProcess;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Shows the manual pattern used by most properties below. If the new value equals the
        /// stored one, return early. Otherwise store it and raise PropertyChanged with the
        /// property's name constant. The early return stops a two-way binding that writes back an
        /// unchanged value from raising the event again.
        /// </summary>
        public string ReturnSwitchValue
        {
            get => _ReturnSwitchValueProperty;
            set
            {
                // For strings, == compares contents, so assigning an equal string, or null over
                // null, raises nothing.
                if (_ReturnSwitchValueProperty == value)
                    return;

                _ReturnSwitchValueProperty = value;
                RaisePropertyChanged(ReturnSwitchValuePropertyName);
            }
        }

        /// <summary>
        /// Raises with a string literal instead of a name constant. The literal must match the
        /// property name exactly, or bound controls will not refresh and no compile error will
        /// point it out.
        /// </summary>
        public string DebugText
        {
            get => _DebugTextProperty;
            set
            {
                if (_DebugTextProperty == value)
                    return;

                _DebugTextProperty = value;
                RaisePropertyChanged("DebugText");
            }
        }

        /// <summary>
        /// Holds visibility as text rather than the Visibility enum, so the view receives whatever
        /// string is stored here.
        /// </summary>
        public string DebugVisibility
        {
            get => _DebugVisibilityProperty;
            set
            {
                if (_DebugVisibilityProperty == value)
                    return;

                _DebugVisibilityProperty = value;
                RaisePropertyChanged(DebugVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Same guard-store-notify pattern, with visibility kept as a string.
        /// </summary>
        public string IsVisibleSplitMenu
        {
            get => _IsVisibleSplitMenuProperty;
            set
            {
                if (_IsVisibleSplitMenuProperty == value)
                    return;

                _IsVisibleSplitMenuProperty = value;
                RaisePropertyChanged(IsVisibleSplitMenuPropertyName);
            }
        }

        /// <summary>
        /// The seller's display name. It is independent of SellerId: setting one never updates the
        /// other.
        /// </summary>
        public string SellerName
        {
            get => _sellerName;
            set
            {
                if (_sellerName == value)
                    return;

                _sellerName = value;
                RaisePropertyChanged("SellerName");
            }
        }

        /// <summary>
        /// Int comparison, so assigning the current id, including the default 0, raises nothing.
        /// </summary>
        public int SellerId
        {
            get => _SellerIdProperty;
            set
            {
                if (_SellerIdProperty == value)
                    return;

                _SellerIdProperty = value;
                RaisePropertyChanged(SellerIdPropertyName);
            }
        }

        /// <summary>
        /// MVVM Light's Set compares the old and new values with the type's default equality
        /// comparer. It assigns, raises PropertyChanged under this property's name taken from the
        /// caller, and returns whether anything changed. That result is not used here.
        /// </summary>
        public Visibility IsRemoveCustomerVisible
        {
            get => _isRemoveCustomerVisibleProperty;
            set => Set(ref _isRemoveCustomerVisibleProperty, value);
        }


        /// <summary>
        /// One of several independent payment-method enable flags. Nothing in these setters makes
        /// the flags exclusive or checks one against another.
        /// </summary>
        public bool IsEnableTerminalPayment
        {
            get => _IsEnableTerminalPaymentProperty;
            set
            {
                if (_IsEnableTerminalPaymentProperty == value)
                    return;

                _IsEnableTerminalPaymentProperty = value;
                RaisePropertyChanged(IsEnableTerminalPaymentPropertyName);
            }
        }

        /// <summary>
        /// Enable flag for cash payment, with the same guard and notification as the other payment
        /// flags.
        /// </summary>
        public bool IsEnableCashPayment
        {
            get => _IsEnableCashPaymentProperty;
            set
            {
                if (_IsEnableCashPaymentProperty == value)
                    return;

                _IsEnableCashPaymentProperty = value;
                RaisePropertyChanged(IsEnableCashPaymentPropertyName);
            }
        }

        /// <summary>
        /// Enable flag for gift card payment. Setting it does not change IsVisibleGiftCardButton,
        /// which is stored separately.
        /// </summary>
        public bool IsEnableGiftCardPayment
        {
            get => _IsEnableGiftCardPaymentProperty;
            set
            {
                if (_IsEnableGiftCardPaymentProperty == value)
                    return;

                _IsEnableGiftCardPaymentProperty = value;
                RaisePropertyChanged(IsEnableGiftCardPaymentPropertyName);
            }
        }

        /// <summary>
        /// Enable flag for credit note payment. It is independent of the credit note amount
        /// properties further down.
        /// </summary>
        public bool IsEnableCreditNotePayment
        {
            get => _IsEnableCreditNotePaymentProperty;
            set
            {
                if (_IsEnableCreditNotePaymentProperty == value)
                    return;

                _IsEnableCreditNotePaymentProperty = value;
                RaisePropertyChanged(IsEnableCreditNotePaymentPropertyName);
            }
        }

        /// <summary>
        /// Only enables or disables amount entry. It does not clear or change TxtAmount or
        /// TxtAmountString.
        /// </summary>
        public bool IsEnableTxtAmount
        {
            get => _IsEnableTxtAmountProperty;
            set
            {
                if (_IsEnableTxtAmountProperty == value)
                    return;

                _IsEnableTxtAmountProperty = value;
                RaisePropertyChanged(IsEnableTxtAmountPropertyName);
            }
        }

        /// <summary>
        /// Folder navigation state: back-button visibility, title-label visibility and title text
        /// are stored separately and must be set together by callers.
        /// </summary>
        public string IsVisibleFolderBackButton
        {
            get => _IsVisibleFolderBackButtonProperty;
            set
            {
                if (_IsVisibleFolderBackButtonProperty == value)
                    return;

                _IsVisibleFolderBackButtonProperty = value;
                RaisePropertyChanged(IsVisibleFolderBackButtonPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the folder title label, independent of FolderTitleContent.
        /// </summary>
        public string IsVisibleLabelFolderTitle
        {
            get => _IsVisibleLabelFolderTitleProperty;
            set
            {
                if (_IsVisibleLabelFolderTitleProperty == value)
                    return;

                _IsVisibleLabelFolderTitleProperty = value;
                RaisePropertyChanged(IsVisibleLabelFolderTitlePropertyName);
            }
        }

        /// <summary>
        /// The folder title text. Assigning it does not touch either folder visibility property.
        /// </summary>
        public string FolderTitleContent
        {
            get => _FolderTitleContentProperty;
            set
            {
                if (_FolderTitleContentProperty == value)
                    return;

                _FolderTitleContentProperty = value;
                RaisePropertyChanged(FolderTitleContentPropertyName);
            }
        }

        /// <summary>
        /// The text form of the amount being typed. It is kept in step with TxtAmount in both
        /// directions: a changed string is parsed into TxtAmount, and a changed TxtAmount is
        /// written back here as a string.
        /// </summary>
        public string TxtAmountString
        {
            get => _txtAmountString;
            set
            {
                // Set returns true only when the string actually changed. This is what ends the
                // round trip with TxtAmount: the written-back string usually equals the stored
                // one, so the second Set returns false.
                if (Set(ref _txtAmountString, value))
                {
                    // A null or empty string skips parsing, so TxtAmount keeps its previous value
                    // rather than dropping to zero.
                    if (!string.IsNullOrEmpty(TxtAmountString))
                    {
                        // While the user has just typed the separator, for example "12." when
                        // DecimalSeparator is ".", parsing is skipped. The text stays as typed and
                        // is not overwritten by the decimal's string form "12", so the user can go
                        // on typing decimals.
                        if (TxtAmountString[TxtAmountString.Length - 1].ToString() != DecimalSeparator)
                        {
                            // Parsing is delegated to CoreHelper.ConvertToDecimal. If it yields a
                            // different value, the TxtAmount setter below writes the string form
                            // back into this property.
                            TxtAmount = CoreHelper.ConvertToDecimal(TxtAmountString);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The numeric amount. The field keeps full precision and only reads are rounded, so the
        /// stored value and the value returned can differ.
        /// </summary>
        public decimal TxtAmount
        {
            // AwayFromZero moves midpoints outward: a stored 12.345 reads as 12.35, and -12.345
            // reads as -12.35, instead of banker's rounding to the even digit.
            get => Math.Round(txtAmount, 2, MidpointRounding.AwayFromZero);

            set
            {
                // The write-back to TxtAmountString happens only when the decimal really changed,
                // which together with the string setter's own Set check stops the mutual updates.
                if (Set(ref txtAmount, value))
                {
                    // ToString uses the current culture, which matches the separator
                    // DecimalSeparator reports. The unrounded value is written, so setting 12.345
                    // gives the string "12.345" while the TxtAmount getter returns 12.35.
                    TxtAmountString = value.ToString();
                }
            }
        }

        /// <summary>
        /// Visibility text for the footer under the tiles.
        /// </summary>
        public string IsVisibleTilesFooter
        {
            get => _IsVisibleTilesFooterProperty;
            set
            {
                if (_IsVisibleTilesFooterProperty == value)
                    return;

                _IsVisibleTilesFooterProperty = value;
                RaisePropertyChanged(IsVisibleTilesFooterPropertyName);
            }
        }

        /// <summary>
        /// Reads the separator from the current culture on every access, so it follows culture
        /// changes without any stored state.
        /// </summary>
        public string DecimalSeparator
        {
            get => System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            // The assigned value is never stored. Assigning anything only raises the change
            // notification, which makes bindings read the culture's separator again.
            set
            {
                RaisePropertyChanged(DecimalSeparatorPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the take-away button. It is stored separately from the take-away
        /// labels and from the button image and text below.
        /// </summary>
        public string IsVisibleTakeAwayButton
        {
            get => _IsVisibleTakeAwayButtonProperty;
            set
            {
                if (_IsVisibleTakeAwayButtonProperty == value)
                    return;

                _IsVisibleTakeAwayButtonProperty = value;
                RaisePropertyChanged(IsVisibleTakeAwayButtonPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the take-away labels, independent of IsVisibleTakeAwayButton.
        /// </summary>
        public string IsVisibleTakeAwayLabels
        {
            get => _IsVisibleTakeAwayLabelsProperty;
            set
            {
                if (_IsVisibleTakeAwayLabelsProperty == value)
                    return;

                _IsVisibleTakeAwayLabelsProperty = value;
                RaisePropertyChanged(IsVisibleTakeAwayLabelsPropertyName);
            }
        }

        /// <summary>
        /// Uses the Visibility enum through Set, unlike the many string-typed visibility
        /// properties, so bindings here receive an enum value.
        /// </summary>
        public Visibility IsVisibleGiftCardButton
        {
            get => _isVisibleGiftCardButton;
            set => Set(ref _isVisibleGiftCardButton, value);
        }

        /// <summary>
        /// Raises with a literal name, which must stay identical to the property name.
        /// </summary>
        public string RoundOffVisibility
        {
            get => _roundOffVisibility;
            set
            {
                if (_roundOffVisibility == value)
                    return;

                _roundOffVisibility = value;
                RaisePropertyChanged("RoundOffVisibility");
            }
        }

        /// <summary>
        /// Free-text remarks. The equality guard means re-entering the same text raises no change.
        /// </summary>
        public string RemarksText
        {
            get => _RemarksTextProperty;
            set
            {
                if (_RemarksTextProperty == value)
                    return;
                _RemarksTextProperty = value;
                RaisePropertyChanged(RemarksTextPropertyName);
            }
        }

        /// <summary>
        /// Order reference text, stored and notified like the other string fields.
        /// </summary>
        public string OrderReference
        {
            get => _OrderReferenceProperty;
            set
            {
                if (_OrderReferenceProperty == value)
                    return;
                _OrderReferenceProperty = value;
                RaisePropertyChanged(OrderReferencePropertyName);
            }
        }

        /// <summary>
        /// Read rounded to two places. A stored 49.995 reads as 50.00.
        /// </summary>
        public decimal GiftCardPaidAmount
        {
            get => Math.Round(_giftCardPaidAmountProperty, 2, MidpointRounding.AwayFromZero);
            set
            {
                // Set compares the unrounded field, so a change from 10.001 to 10.002 still raises
                // PropertyChanged even though both read as 10.00.
                Set(ref _giftCardPaidAmountProperty, value);
            }
        }

        /// <summary>
        /// The number of the gift card used for payment. It is kept apart from the gift card amount
        /// properties, which are not cleared when it changes.
        /// </summary>
        public string UsedGiftCardNumber
        {
            get => _UsedGiftCardNumberProperty;
            set
            {
                if (_UsedGiftCardNumberProperty == value)
                    return;
                _UsedGiftCardNumberProperty = value;
                RaisePropertyChanged(UsedGiftCardNumberPropertyName);
            }
        }

        /// <summary>
        /// The number of the credit note used for payment. It does not reset CreditNotePaidAmount
        /// or CreditNoteRestAmount.
        /// </summary>
        public string UsedCreditNoteNumber
        {
            get => _UsedCreditNoteNumberProperty;
            set
            {
                if (_UsedCreditNoteNumberProperty == value)
                    return;
                _UsedCreditNoteNumberProperty = value;
                RaisePropertyChanged(UsedCreditNoteNumberPropertyName);
            }
        }

        /// <summary>
        /// Flag for a gift card product. Nothing in this setter changes the gift card amounts or
        /// visibility.
        /// </summary>
        public bool IsGiftCardProduct
        {
            get => _IsGiftCardProductProperty;
            set
            {
                if (_IsGiftCardProductProperty == value)
                    return;
                _IsGiftCardProductProperty = value;
                RaisePropertyChanged(IsGiftCardProductPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the discount section, separate from the Grid*Visibility properties
        /// in the tile region.
        /// </summary>
        public string IsVisibleDiscountSection
        {
            get => _IsVisibleDiscountSectionProperty;
            set
            {
                if (_IsVisibleDiscountSectionProperty == value)
                    return;

                _IsVisibleDiscountSectionProperty = value;
                RaisePropertyChanged(IsVisibleDiscountSectionPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the change-quantity section. It is independent of TxtQuantity.
        /// </summary>
        public string IsVisibleChangeQuantitySection
        {
            get => _IsVisibleChangeQuantitySectionProperty;
            set
            {
                if (_IsVisibleChangeQuantitySectionProperty == value)
                    return;

                _IsVisibleChangeQuantitySectionProperty = value;
                RaisePropertyChanged(IsVisibleChangeQuantitySectionPropertyName);
            }
        }

        /// <summary>
        /// A percentage rounded to two places on read. A stored 12.125 reads as 12.13.
        /// </summary>
        public decimal AverageDiscountPercentage
        {
            get => Math.Round(_averageDiscountPercentageProperty, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _averageDiscountPercentageProperty, value);
            }
        }

        /// <summary>
        /// Bool flag compared with ==, so only a real true/false change raises PropertyChanged.
        /// </summary>
        public bool IsGiveCash
        {
            get => _IsGiveCashProperty;
            set
            {
                if (_IsGiveCashProperty == value)
                    return;
                _IsGiveCashProperty = value;
                RaisePropertyChanged(IsGiveCashPropertyName);
            }
        }

        /// <summary>
        /// Remaining gift card amount, rounded on read like the other money values. Nothing here
        /// derives it from GiftCardOriginalAmount and GiftCardPaidAmount, so callers must keep the
        /// three consistent.
        /// </summary>
        public decimal GiftCardRestAmount
        {
            get => Math.Round(_giftCardRestAmount, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _giftCardRestAmount, value);
            }
        }

        /// <summary>
        /// Visibility text for the to-pay button.
        /// </summary>
        public string VisibilityToPayButton
        {
            get => _VisibilityToPayButtonProperty;
            set
            {
                if (_VisibilityToPayButtonProperty == value)
                    return;
                _VisibilityToPayButtonProperty = value;
                RaisePropertyChanged(VisibilityToPayButtonPropertyName);
            }
        }

        /// <summary>
        /// Credit note amount paid, read rounded to two places. It is independent of the rest and
        /// original amounts.
        /// </summary>
        public decimal CreditNotePaidAmount
        {
            get => Math.Round(_creditNotePaidAmount, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _creditNotePaidAmount, value);
            }
        }

        /// <summary>
        /// Remaining credit note amount. No setter here recomputes it from the paid or original
        /// amounts.
        /// </summary>
        public decimal CreditNoteRestAmount
        {
            get => Math.Round(_creditNoteRestAmount, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _creditNoteRestAmount, value);
            }
        }

        /// <summary>
        /// List == compares references. Assigning the same list instance after changing its
        /// contents raises nothing, while a new list with equal contents does raise. Changes made
        /// inside the list are never reported by this property.
        /// </summary>
        public List<string> ListTempNumbers
        {
            get => _listTempNumbersProperty;
            set
            {
                if (_listTempNumbersProperty == value)
                    return;
                _listTempNumbersProperty = value;
                RaisePropertyChanged("ListTempNumbers");
            }
        }

        /// <summary>
        /// The gift card's starting amount, stored at full precision and rounded only on read.
        /// </summary>
        public decimal GiftCardOriginalAmount
        {
            get => Math.Round(_giftCardOriginalAmountProperty, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _giftCardOriginalAmountProperty, value);
            }
        }

        /// <summary>
        /// The credit note's starting amount, with the same rounding on read.
        /// </summary>
        public decimal CreditNoteOriginalAmount
        {
            get => Math.Round(_creditNoteOriginalAmount, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _creditNoteOriginalAmount, value);
            }
        }

        /// <summary>
        /// DateTime == compares ticks only and ignores Kind, so the same clock time in local and
        /// UTC kinds counts as equal and raises nothing.
        /// </summary>
        public DateTime GiftCardExpiryDate
        {
            get => _GiftCardExpiryDateProperty;
            set
            {
                if (_GiftCardExpiryDateProperty == value)
                    return;
                _GiftCardExpiryDateProperty = value;
                RaisePropertyChanged(GiftCardExpiryDatePropertyName);
            }
        }

        /// <summary>
        /// Same DateTime comparison as GiftCardExpiryDate.
        /// </summary>
        public DateTime CreditNoteExpiryDate
        {
            get => _CreditNoteExpiryDateProperty;
            set
            {
                if (_CreditNoteExpiryDateProperty == value)
                    return;
                _CreditNoteExpiryDateProperty = value;
                RaisePropertyChanged(CreditNoteExpiryDatePropertyName);
            }
        }

        /// <summary>
        /// Flag for a new gift card, separate from IsGiftCardProduct. Setting one does not change
        /// the other.
        /// </summary>
        public bool IsNewGiftCard
        {
            get => _IsNewGiftCardProperty;
            set
            {
                if (_IsNewGiftCardProperty == value)
                    return;
                _IsNewGiftCardProperty = value;
                RaisePropertyChanged(IsNewGiftCardPropertyName);
            }
        }

        /// <summary>
        /// Flag for a new credit note, with no link to the credit note amounts.
        /// </summary>
        public bool IsNewCreditNote
        {
            get => _IsNewCreditNoteProperty;
            set
            {
                if (_IsNewCreditNoteProperty == value)
                    return;
                _IsNewCreditNoteProperty = value;
                RaisePropertyChanged(IsNewCreditNotePropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the menu button.
        /// </summary>
        public string MenuButtonVisibility
        {
            get => _MenuButtonVisibilityProperty;
            set
            {
                if (_MenuButtonVisibilityProperty == value)
                    return;
                _MenuButtonVisibilityProperty = value;
                RaisePropertyChanged(MenuButtonVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Image source text for the take-away button. Like the other button sources and texts
        /// below, it raises with a literal that must match the property name.
        /// </summary>
        public string TakeAwayButtonSource
        {
            get => _takeAwayButtonSource;
            set
            {
                if (_takeAwayButtonSource == value)
                    return;

                _takeAwayButtonSource = value;
                RaisePropertyChanged("TakeAwayButtonSource");
            }
        }

        /// <summary>
        /// Image source for the return button, paired with ReturnButtonText but set separately.
        /// </summary>
        public string ReturnButtonSource
        {
            get => _returnButtonSource;
            set
            {
                if (_returnButtonSource == value)
                    return;

                _returnButtonSource = value;
                RaisePropertyChanged("ReturnButtonSource");
            }
        }

        /// <summary>
        /// Label text for the order-handling button.
        /// </summary>
        public string OrderHandlingButtonText
        {
            get => _orderHandlingButtonText;
            set
            {
                if (_orderHandlingButtonText == value)
                    return;

                _orderHandlingButtonText = value;
                RaisePropertyChanged("OrderHandlingButtonText");
            }
        }

        /// <summary>
        /// Image source for the order-handling button.
        /// </summary>
        public string OrderHandlingButtonSource
        {
            get => _orderHandlingButtonSource;
            set
            {
                if (_orderHandlingButtonSource == value)
                    return;

                _orderHandlingButtonSource = value;
                RaisePropertyChanged("OrderHandlingButtonSource");
            }
        }

        /// <summary>
        /// Label text for the return button.
        /// </summary>
        public string ReturnButtonText
        {
            get => _returnButtonText;
            set
            {
                if (_returnButtonText == value)
                    return;

                _returnButtonText = value;
                RaisePropertyChanged("ReturnButtonText");
            }
        }

        /// <summary>
        /// Label text for the take-away button.
        /// </summary>
        public string TakeAwayButtonText
        {
            get => _takeAwayButtonText;
            set
            {
                if (_takeAwayButtonText == value)
                    return;

                _takeAwayButtonText = value;
                RaisePropertyChanged("TakeAwayButtonText");
            }
        }

        /// <summary>
        /// Visibility text for the cancel-payment control.
        /// </summary>
        public string CancelPaymentVisibility
        {
            get => _CancelPaymentVisibilityProperty;
            set
            {
                if (_CancelPaymentVisibilityProperty == value)
                    return;
                _CancelPaymentVisibilityProperty = value;
                RaisePropertyChanged(CancelPaymentVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Enum visibility for the add-customer control. It is separate from IsAddCustAllow, which
        /// holds a string, and setting either leaves the other unchanged.
        /// </summary>
        public Visibility IsAddCustomerVisible
        {
            get => _isAddCustomerVisibleProperty;
            set => Set(ref _isAddCustomerVisibleProperty, value);
        }

        /// <summary>
        /// Gift card amount, rounded to two places on read.
        /// </summary>
        public decimal GiftCardAmount
        {
            get => Math.Round(_giftCardAmountProperty, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _giftCardAmountProperty, value);
            }
        } 


        /// <summary>
        /// Auto-property with no change notification, so a binding does not update when code
        /// changes this value after the binding has read it.
        /// </summary>
        public bool GiftCardIsGlobal { get; set; }

        /// <summary>
        /// String-typed permission value. Nothing here links it to IsAddCustomerVisible.
        /// </summary>
        public string IsAddCustAllow
        {
            get => _IsAddCustAllowProperty;
            set
            {
                if (_IsAddCustAllowProperty == value)
                    return;
                _IsAddCustAllowProperty = value;
                RaisePropertyChanged(IsAddCustAllowPropertyName);
            }
        }

        /// <summary>
        /// Reference comparison as with ListTempNumbers. Replace the list instance to make bound
        /// views refresh.
        /// </summary>
        public List<BriraDor.Categories> CategoriesList
        {
            get => _CategoriesListProperty;
            set
            {
                if (_CategoriesListProperty == value)
                    return;
                _CategoriesListProperty = value;
                RaisePropertyChanged("CategoriesList");
            }
        }

        #region tap tile properties

        /// <summary>
        /// Visibility text for the change-price section, separate from GridChangePriceVisibility.
        /// </summary>
        public string IsVisibleChangePriceSection
        {
            get => _IsVisibleChangePriceSectionProperty;
            set
            {
                if (_IsVisibleChangePriceSectionProperty == value)
                    return;

                _IsVisibleChangePriceSectionProperty = value;
                RaisePropertyChanged(IsVisibleChangePriceSectionPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the discount-percentage input.
        /// </summary>
        public string IsVisibleDiscountPercentage
        {
            get => _IsVisibleDiscountPercentageProperty;
            set
            {
                if (_IsVisibleDiscountPercentageProperty == value)
                    return;

                _IsVisibleDiscountPercentageProperty = value;
                RaisePropertyChanged(IsVisibleDiscountPercentagePropertyName);
            }
        }

        /// <summary>
        /// Image source for the place/table button, notified through its name constant.
        /// </summary>
        public string PlaceTableButtonSource
        {
            get => _PlaceTableButtonSourceProperty;
            set
            {
                if (_PlaceTableButtonSourceProperty == value)
                    return;
                _PlaceTableButtonSourceProperty = value;
                RaisePropertyChanged(PlaceTableButtonSourcePropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the SOH display, used as the name stands.
        /// </summary>
        public string IsVisibleSOH
        {
            get => _IsVisibleSOHProperty;
            set
            {
                if (_IsVisibleSOHProperty == value)
                    return;

                _IsVisibleSOHProperty = value;
                RaisePropertyChanged(IsVisibleSOHPropertyName);
            }
        }

        /// <summary>
        /// Besides its own notification, this setter also raises IsBoardsViewButtonVisible, because
        /// that computed property reads this value and has no setter of its own to signal changes.
        /// </summary>
        public string IsVisibleViewTables
        {
            get => _IsVisibleViewTablesProperty;
            set
            {
                if (_IsVisibleViewTablesProperty == value)
                    return;
                _IsVisibleViewTablesProperty = value;

                RaisePropertyChanged("IsVisibleViewTables");

                // Raise the property change for IsBoardsViewButtonVisible
                RaisePropertyChanged("IsBoardsViewButtonVisible");
            }
        }
        /// <summary>
        /// Computed only; it has no field. Bindings re-read it when IsVisibleViewTables changes
        /// through its setter. Changes to the basket contents or to connectivity alone do not raise
        /// a notification from this file.
        /// </summary>
        public bool IsBoardsViewButtonVisible
        {
            get
            {

                // All three must hold: the stored text equals "Visible", the selected basket has
                // no tile products, and CoreHelper.IsInternetAccessAvailable(true) returns true.
                // && short-circuits, so the connectivity check runs only when the first two pass,
                // and it runs again on every read. Example: "Visible" with 2 products in the
                // basket returns false without calling the connectivity check.
                if (IsVisibleViewTables.Equals(Visibility.Visible.ToString()) && SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Count == 0 && CoreHelper.IsInternetAccessAvailable(true))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The last room id accessed. An int guard means re-entering the same room raises nothing.
        /// </summary>
        public int LastAccessedRoomId
        {
            get => _LastAccessedRoomIdProperty;
            set
            {
                if (_LastAccessedRoomIdProperty == value)
                    return;

                _LastAccessedRoomIdProperty = value;
                RaisePropertyChanged(LastAccessedRoomIdPropertyName);
            }
        }

        /// <summary>
        /// Uses the Visibility enum. When it changes, it also raises notifications named
        /// IsMultipaymentPanelVisibility and SwitchMultipaymantButtonVisibility so bindings on
        /// those names re-read; those literal names must match exactly.
        /// </summary>
        public Visibility GridTilesVisibility
        {
            get => _GridTilesVisibility;
            set
            {
                // The extra notifications fire only when Set reports a real change, so assigning
                // the current visibility again triggers nothing.
                if (Set(ref _GridTilesVisibility, value))
                {
                    RaisePropertyChanged("IsMultipaymentPanelVisibility");
                    RaisePropertyChanged("SwitchMultipaymantButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Visibility text for the payment grid. Nothing here hides the other grids when it
        /// changes; callers switch them together.
        /// </summary>
        public string GridPaymentVisibility
        {
            get => _GridPaymentVisibilityProperty;
            set
            {
                if (_GridPaymentVisibilityProperty == value)
                    return;

                _GridPaymentVisibilityProperty = value;
                RaisePropertyChanged(GridPaymentVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the edit-product grid.
        /// </summary>
        public string GridEditProductVisibility
        {
            get => _GridEditProductVisibilityProperty;
            set
            {
                if (_GridEditProductVisibilityProperty == value)
                    return;

                _GridEditProductVisibilityProperty = value;
                RaisePropertyChanged(GridEditProductVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the discount grid.
        /// </summary>
        public string GridDiscountVisibility
        {
            get => _GridDiscountVisibilityProperty;
            set
            {
                if (_GridDiscountVisibilityProperty == value)
                    return;

                _GridDiscountVisibilityProperty = value;
                RaisePropertyChanged(GridDiscountVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the percentage-discount grid.
        /// </summary>
        public string GridPercentDiscountVisibility
        {
            get => _GridPercentDiscountVisibilityProperty;
            set
            {
                if (_GridPercentDiscountVisibilityProperty == value)
                    return;
                _GridPercentDiscountVisibilityProperty = value;
                RaisePropertyChanged(GridPercentDiscountVisibilityPropertyName);
            }
        } 

        /// <summary>
        /// Visibility text for the change-price grid.
        /// </summary>
        public string GridChangePriceVisibility
        {
            get => _GridChangePriceVisibilityProperty;
            set
            {
                if (_GridChangePriceVisibilityProperty == value)
                    return;
                _GridChangePriceVisibilityProperty = value;
                RaisePropertyChanged(GridChangePriceVisibilityPropertyName);
            }
        } 

        /// <summary>
        /// Name of the product being edited. The edit fields are independent and are each set by
        /// callers.
        /// </summary>
        public string EditProductName
        {
            get => _EditProductNameProperty;
            set
            {
                if (_EditProductNameProperty == value)
                    return;
                _EditProductNameProperty = value;
                RaisePropertyChanged(EditProductNamePropertyName);
            }
        }

        /// <summary>
        /// Code of the product being edited.
        /// </summary>
        public string EditProductCode
        {
            get => _EditProductCodeProperty;
            set
            {
                if (_EditProductCodeProperty == value)
                    return;
                _EditProductCodeProperty = value;
                RaisePropertyChanged(EditProductCodePropertyName);
            }
        }

        /// <summary>
        /// Price read rounded to two places, while the field keeps full precision.
        /// </summary>
        public decimal EditProductPrice
        {
            get => Math.Round(_editProductPriceProperty, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _editProductPriceProperty, value);
            }
        }

        /// <summary>
        /// Stock is also rounded to two places on read, so a stored 2.505 reads as 2.51.
        /// </summary>
        public decimal EditProductStock
        {
            get => Math.Round(_editProductStockProperty, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _editProductStockProperty, value);
            }
        }

        /// <summary>
        /// Image of the product being edited, with the same guard-and-notify pattern.
        /// </summary>
        public ImageSource EditProductImage
        {
            get => _EditProductImageProperty;
            set
            {
                if (_EditProductImageProperty == value)
                    return;

                _EditProductImageProperty = value;
                RaisePropertyChanged(EditProductImagePropertyName);
            }
        }

        /// <summary>
        /// The changed-price text. It is independent of TxtChangedPriceValue: neither setter
        /// updates the other.
        /// </summary>
        public string TxtChangedPrice
        {
            get => _TxtChangedPriceProperty;
            set
            {
                if (_TxtChangedPriceProperty == value)
                    return;
                _TxtChangedPriceProperty = value;
                RaisePropertyChanged(TxtChangedPricePropertyName);
            }
        }

        /// <summary>
        /// Label text for the normal price. The price labels hold preformatted strings, not
        /// numbers.
        /// </summary>
        public string LblNormalPrice
        {
            get => _LblNormalPriceProperty;
            set
            {
                if (_LblNormalPriceProperty == value)
                    return;

                _LblNormalPriceProperty = value;
                RaisePropertyChanged(LblNormalPricePropertyName);
            }
        }

        /// <summary>
        /// Label text for the new price.
        /// </summary>
        public string LblNewPrice
        {
            get => _LblNewPriceProperty;
            set
            {
                if (_LblNewPriceProperty == value)
                    return;
                _LblNewPriceProperty = value;
                RaisePropertyChanged(LblNewPricePropertyName);
            }
        }

        /// <summary>
        /// Label text for the discount.
        /// </summary>
        public string LblDiscount
        {
            get => _LblDiscountProperty;
            set
            {
                if (_LblDiscountProperty == value)
                    return;
                _LblDiscountProperty = value;
                RaisePropertyChanged(LblDiscountPropertyName);
            }
        }

        /// <summary>
        /// Label text for the price.
        /// </summary>
        public string LblPrice
        {
            get => _LblPriceProperty;
            set
            {
                if (_LblPriceProperty == value)
                    return;
                _LblPriceProperty = value;
                RaisePropertyChanged(LblPricePropertyName);
            }
        }

        /// <summary>
        /// The changed-price value held as text, separate from TxtChangedPrice.
        /// </summary>
        public string TxtChangedPriceValue
        {
            get => _TxtChangedPriceValueProperty;
            set
            {
                if (_TxtChangedPriceValueProperty == value)
                    return;
                _TxtChangedPriceValueProperty = value;
                RaisePropertyChanged(TxtChangedPriceValuePropertyName);
            }
        }

        #endregion

        /// <summary>
        /// Comment text, separate from RemarksText.
        /// </summary>
        public string CommentsText
        {
            get => _CommentsTextProperty;
            set
            {
                if (_CommentsTextProperty == value)
                    return;
                _CommentsTextProperty = value;
                RaisePropertyChanged(CommentsTextPropertyName);
            }
        }

        /// <summary>
        /// Quantity held as text. It also raises a notification named IsVisibleDivideButton so a
        /// binding that depends on the quantity re-evaluates.
        /// </summary>
        public string TxtQuantity
        {
            get => _TxtQuantityProperty;
            set
            {
                if (_TxtQuantityProperty == value)
                    return;

                _TxtQuantityProperty = value;
                RaisePropertyChanged(TxtQuantityPropertyName);
                // This literal name must match the dependent property exactly, or its binding will
                // not refresh when the quantity changes.
                RaisePropertyChanged("IsVisibleDivideButton");
            }
        }

        /// <summary>
        /// Only stores the search text and notifies. No search is started from this setter.
        /// </summary>
        public string TxtSearch
        {
            get => _TxtSearchProperty;
            set
            {
                if (_TxtSearchProperty == value)
                    return;

                _TxtSearchProperty = value;
                RaisePropertyChanged(TxtSearchPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the search results grid.
        /// </summary>
        public string GridSearchResultsVisibility
        {
            get => _GridSearchResultsVisibilityProperty;
            set
            {
                if (_GridSearchResultsVisibilityProperty == value)
                    return;

                _GridSearchResultsVisibilityProperty = value;
                RaisePropertyChanged(GridSearchResultsVisibilityPropertyName);
            }
        } 

        /// <summary>
        /// The previous folder id, stored as text rather than a number.
        /// </summary>
        public string LblPreviousFolderId
        {
            get => _LblPreviousFolderIdProperty;
            set
            {
                if (_LblPreviousFolderIdProperty == value)
                    return;

                _LblPreviousFolderIdProperty = value;
                RaisePropertyChanged(LblPreviousFolderIdPropertyName);
            }
        } 

        #region tap tile properties

        /// <summary>
        /// Its backing field has no underscore prefix, unlike the others, and the int guard
        /// suppresses repeated values.
        /// </summary>
        public int SearchOverheadStart
        {
            get => SearchOverheadStartProperty;
            set
            {
                if (SearchOverheadStartProperty == value)
                    return;

                SearchOverheadStartProperty = value;
                RaisePropertyChanged(SearchOverheadStartPropertyName);
            }
        }

        /// <summary>
        /// Int pair with SearchOverheadStart. Neither setter checks that start is not greater than
        /// end.
        /// </summary>
        public int SearchOverheadEnd
        {
            get => SearchOverheadEndProperty;
            set
            {
                if (SearchOverheadEndProperty == value)
                    return;

                SearchOverheadEndProperty = value;
                RaisePropertyChanged(SearchOverheadEndPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the back-to-tiles button.
        /// </summary>
        public string BtnBackToTilesVisibility
        {
            get => _BtnBackToTilesVisibilityProperty;
            set
            {
                if (_BtnBackToTilesVisibilityProperty == value)
                    return;

                _BtnBackToTilesVisibilityProperty = value;
                RaisePropertyChanged(BtnBackToTilesVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The discount input text. It is independent of TxtDiscountValue and
        /// TxtPercentageDiscount.
        /// </summary>
        public string TxtDiscount
        {
            get => _TxtDiscountProperty;
            set
            {
                if (_TxtDiscountProperty == value)
                    return;
                _TxtDiscountProperty = value;
                RaisePropertyChanged(TxtDiscountPropertyName);
            }
        }

        /// <summary>
        /// The discount value held as text.
        /// </summary>
        public string TxtDiscountValue
        {
            get => _TxtDiscountValueProperty;
            set
            {
                if (_TxtDiscountValueProperty == value)
                    return;

                _TxtDiscountValueProperty = value;
                RaisePropertyChanged(TxtDiscountValuePropertyName);
            }
        }

        /// <summary>
        /// The percentage discount held as text. Nothing here converts it to a number or checks its
        /// range.
        /// </summary>
        public string TxtPercentageDiscount
        {
            get => _TxtPercentageDiscountProperty;
            set
            {
                if (_TxtPercentageDiscountProperty == value)
                    return;
                _TxtPercentageDiscountProperty = value;
                RaisePropertyChanged(TxtPercentageDiscountPropertyName);
            }
        }

        /// <summary>
        /// Background value for group file names.
        /// </summary>
        public string GroupFileNameBackground
        {
            get => _GroupFileNameBackgroundProperty;
            set
            {
                if (_GroupFileNameBackgroundProperty == value)
                    return;

                _GroupFileNameBackgroundProperty = value;
                RaisePropertyChanged(GroupFileNameBackgroundPropertyName);
            }
        }

        /// <summary>
        /// Background value for the selected group file name.
        /// </summary>
        public string GroupFileNameBackgroundSelected
        {
            get => _GroupFileNameBackgroundSelectedProperty;
            set
            {
                if (_GroupFileNameBackgroundSelectedProperty == value)
                    return;
                _GroupFileNameBackgroundSelectedProperty = value;
                RaisePropertyChanged(GroupFileNameBackgroundSelectedPropertyName);
            }
        }

        /// <summary>
        /// Background value for folder file names.
        /// </summary>
        public string FolderFileNameBackground
        {
            get => _FolderFileNameBackgroundProperty;
            set
            {
                if (_FolderFileNameBackgroundProperty == value)
                    return;
                _FolderFileNameBackgroundProperty = value;
                RaisePropertyChanged(FolderFileNameBackgroundPropertyName);
            }
        }

        /// <summary>
        /// Cost price label text. IsVisibleCostPrice controls whether it is shown.
        /// </summary>
        public string LblCostPrice
        {
            get => _LblCostPriceProperty;
            set
            {
                if (_LblCostPriceProperty == value)
                    return;
                _LblCostPriceProperty = value;
                RaisePropertyChanged(LblCostPricePropertyName);
            }
        }   

        /// <summary>
        /// Label text stored under the name LblBf.
        /// </summary>
        public string LblBf
        {
            get => _LblBfProperty;
            set
            {
                if (_LblBfProperty == value)
                    return;
                _LblBfProperty = value;
                RaisePropertyChanged(LblBfPropertyName);
            }
        }

        /// <summary>
        /// Despite the label-style name, this holds a decimal rounded to two places on read, and
        /// Set compares the unrounded values.
        /// </summary>
        public decimal LblPriceExclTax
        {
            get => Math.Round(_lblPriceExclTaxProperty, 2, MidpointRounding.AwayFromZero);
            set
            {
                Set(ref _lblPriceExclTaxProperty, value);
            }
        }

        /// <summary>
        /// Visibility text for the department stock button.
        /// </summary>
        public string IsVisibleDepartmentStockButton
        {
            get => _IsVisibleDepartmentStockButtonProperty;
            set
            {
                if (_IsVisibleDepartmentStockButtonProperty == value)
                    return;

                _IsVisibleDepartmentStockButtonProperty = value;
                RaisePropertyChanged(IsVisibleDepartmentStockButtonPropertyName);
            }
        }

        /// <summary>
        /// Visibility text for the cost price.
        /// </summary>
        public string IsVisibleCostPrice
        {
            get => _IsVisibleCostPriceProperty;
            set
            {
                if (_IsVisibleCostPriceProperty == value)
                    return;

                _IsVisibleCostPriceProperty = value;
                RaisePropertyChanged(IsVisibleCostPricePropertyName);
            }
        }   
        
        /// <summary>
        /// Enum visibility set through Set, like GridTilesVisibility.
        /// </summary>
        public Visibility IsVisibleInvoiceButton
        {
            get => _IsVisibleInvoiceButtonProperty;
            set => Set(ref _IsVisibleInvoiceButtonProperty, value);
        }
        #endregion

        /// <summary>
        /// Enable flag for invoice payment. It is separate from IsVisibleInvoiceButton, so enabling
        /// it does not show the button.
        /// </summary>
        public bool IsEnableInvoicePayment
        {
            get => _IsEnableInvoicePaymentProperty;
            set
            {
                if (_IsEnableInvoicePaymentProperty == value)
                    return;

                _IsEnableInvoicePaymentProperty = value;
                RaisePropertyChanged(IsEnableInvoicePaymentPropertyName);
            }
        }

       /// <summary>
       /// Raises with nameof, so renaming the property keeps the notification name correct.
       /// </summary>
       public bool IsEnabledVippsPayments
        {
            get => _isEnabledVippsPayments;
            set
            {
                if (_isEnabledVippsPayments == value)
                    return;
                _isEnabledVippsPayments = value;
                RaisePropertyChanged(nameof(IsEnabledVippsPayments));
            }
        }
    }
}
