/*
 * Resets the sales screen after a transaction and recomputes the cart totals. CleanUpExecute
 * empties the basket, customer, table, hold-order and payment state, sets module-dependent
 * buttons, returns to the tile grid through VisibleGridTiles, and adds a button for each allowed
 * custom payment method to _ufgPaymentMethods. UpdateRestaurantVisuals runs after cart changes.
 * For a basket with items, or a fetched empty board, it sums line totals and tips, sets rounding
 * through SetRoundOffAndTotalCartPay, computes an average discount percentage and refreshes the
 * amount to pay; for an empty basket it zeroes VAT, discount, voucher and tips.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using RentaRa.BoardManagement.Enums;
using RentaRa.Common;
using RentaRa.CustomKeyboard;
using RentaRa.Model.VM;
using RentaRa.Views;
using GalaSoft.MvvmLight.Command;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using ToolTip = System.Windows.Controls.ToolTip;
using RentaRa.Common.Enums;
using System.Windows.Threading;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region PartialMethods
        #region ManagePartialMethods
        /// <summary>
        /// If you tap on a tile after Return Transaction, clean up the application 
        /// and set the focus to tile and shows orders
        /// </summary>
        /// <param name="e"></param>
        private void CleanUpExecute(string e)
        {
            try
            {
                new ViewModelLocator().MasterPageViewModel.ShutdownButtonVisibility = Visibility.Hidden;

                ReturnSwitchValue = "No";
                SelectedBasketsViewModel.SelectedBasket.Reset();
                // OnSelectedBasketChanged runs after Reset so that it works against the emptied
                // basket.
                OnSelectedBasketChanged();
                _isModifiedValue = false;

                _totalPaid = 0;
                TotalPaid = string.Empty;
                RemarksText = string.Empty;
                OrderReference = string.Empty;
                ReturnPaymentDescription = string.Empty;
                ManageNavigationButtons(null);
                // The search window is set to 0..0 so the search navigation buttons reflect an
                // empty page.
                SearchOverheadStart = 0;
                SearchOverheadEnd = 0;
                ManageSearchNavigationButtons();
                RoundOffVisibility = "Collapsed";

                // The discount label goes back to plain text; UpdateRestaurantVisuals appends
                // "(n%)" only when the cart has a discount.
                SelectedBasketsViewModel.SelectedBasket.CartDiscountPercent = _langDataVM.GetLangDictValue("lblDiscount", "Discount");

                // To replace the seller which was changed from Customer link
                SellerId = UserInfoDTO.SellerId;
                SellerName = UserInfoDTO.SellerName;

                SelectedBasketsViewModel.DropCurrentCustomer();
                IsEnableCustomerBox = true;

                //Board Management stuff
                SelectedBasketsViewModel.SelectedBasket.DropTableObject();

                SelectedBasketsViewModel.SelectedBasket.DropOrderOnHoldReferenceNumber();
                StringHoldOrderUuid = string.Empty;

                PlaceTableButtonSource = _placeTableButtonGray;

                IsRemoveCustomerVisible = Visibility.Collapsed;
                IsAddCustomerVisible = Visibility.Visible;

                if (PosHandler.UseCustomerDisplay)
                {
                    CustomerDisplayHandler.SetDefaultLogo(false);
                }
                
                // The secondary screen is asked to show the default logo whether or not
                // UseCustomerDisplay is set.
                CoreHelper.OpenSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo);

                //Take Away Text
                IsVisibleTakeAwayButton = ModulesHandler.IsActiveTakeAway ? "Visible" : "Collapsed";

                ManageGiftCardsAndCreditNotes();
                PaymentTypesVisibilitySetup();
                IsVisibleOrderHandlingButton = ModulesHandler.IsActiveOrderAndHandling ? "Visible" : "Collapsed";
                IsVisibleByttelappButton = ModulesHandler.IsActiveByttelapp ? Visibility.Visible : Visibility.Collapsed;

                //Board Management stuff

                if (ModulesHandler.IsActiveBoardManagement)
                {
                    IsVisibleSOH = "Collapsed";
                }

                if (ModulesHandler.IsActiveHoldOrder)
                {
                    IsVisibleOnHold = "Visible";

                    RefreshTotalOrders();
                }
                else
                {
                    IsVisibleOnHold = "Collapsed";
                    ViewOnHoldVisibility = "Collapsed";
                }

                // Called after the basket reset, so VisibleGridTiles takes its empty-basket
                // branch: pay hidden and menu shown.
                VisibleGridTiles();

                if (ModulesHandler.IsActiveCustomPaymentMethods)
                {
                    // More than six active payment methods get three rows with a negative bottom
                    // margin; otherwise two rows are used.
                    if (ApplicationVariables.TotalActivePaymentMethodsCount > 6)
                    {
                        _ufgPaymentMethods!.Rows = 3;
                        _ufgPaymentMethods.Margin = new Thickness(0, 0, 0, -20);
                    }
                    else
                    {
                        _ufgPaymentMethods!.Rows = 2;
                    }

                    // Keeps only active, undeleted, non-default methods, and leaves out the five
                    // tips payment types.
                    var customPaymentCollection = ApplicationVariables.staticListPaymentMethods
                        .Where(x => x.IsDefaultPaymentMethod == false && x.IsActive && x.IsDeleted == false && 
                                        x.PaymentTypeId != PaymentTypesHandler.TipsPaymentTypeId &&
                                        x.PaymentTypeId != PaymentTypesHandler.TipsCashPaymentTypeId &&
                                        x.PaymentTypeId != PaymentTypesHandler.TipsManualTerminalPaymentTypeId &&
                                        x.PaymentTypeId != PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId &&
                                        x.PaymentTypeId != PaymentTypesHandler.TipsVippsIntegratedPaymentTypeId)
                        .ToList();

                    // Caps all payment buttons, defaults included, at nine. With 12 active and 4
                    // default methods, 9 - 4 = 5 custom buttons are made; with 7 active and 4
                    // default, 7 - 4 = 3.
                    var totalActiveCustomButtonsCount = ApplicationVariables.TotalActivePaymentMethodsCount <= 9
                        ? ApplicationVariables.TotalActivePaymentMethodsCount -
                          ApplicationVariables.TotalActiveDefaultPaymentMethodsCount
                        : (9 - ApplicationVariables.TotalActiveDefaultPaymentMethodsCount);

                    // One binding object is used for every new button, so each button's IsEnabled
                    // follows the property named by IsEnableCashPaymentPropertyName on this view
                    // model, one way.
                    System.Windows.Data.Binding binding = new()
                    {
                        Path = new PropertyPath(IsEnableCashPaymentPropertyName),
                        Source = this,
                        Mode = System.Windows.Data.BindingMode.OneWay,
                        NotifyOnSourceUpdated = true
                    };

                    for (int i = 0; i < customPaymentCollection.Count; i++)
                    {
                        // Stops once the cap is reached, even if more custom methods qualify.
                        if (i == totalActiveCustomButtonsCount)
                            break;

                        Button newCustomButton = new Button();
                        newCustomButton.SetValue(ContentControl.ContentProperty, customPaymentCollection[i].PaymentMethodName);

                        // The Tag holds the image path built from AppPathImagesPaymentMethods and
                        // the method's image name.
                        newCustomButton.SetValue(FrameworkElement.TagProperty, Path.Combine(ApplicationVariables.AppPathImagesPaymentMethods + customPaymentCollection[i].PaymentMethodImage));

                        newCustomButton.SetValue(FrameworkElement.WidthProperty, 78.0);
                        newCustomButton.SetValue(FrameworkElement.HeightProperty, 110.0);

                        System.Windows.Data.BindingOperations.SetBinding(newCustomButton, UIElement.IsEnabledProperty, binding);
                        newCustomButton.SetValue(ButtonBase.CommandProperty, CustomPaymentCommand);
                        // The command parameter joins the id and name with "~"; for example id 7
                        // and name Gift give "7~Gift".
                        newCustomButton.SetValue(ButtonBase.CommandParameterProperty,
                            customPaymentCollection[i].PaymentTypeId + "~" +
                            customPaymentCollection[i].PaymentMethodName);
                        newCustomButton.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 5, 5, 0));
                        newCustomButton.SetResourceReference(FrameworkElement.StyleProperty, "pt_custom_payment_button");

                        _ufgPaymentMethods.Children.Add(newCustomButton);
                        // Each new button is added to the grid and also recorded in
                        // CustomPaymentButtonList.
                        CustomPaymentButtonList.Add(newCustomButton);
                    }
                }

                // The master page footer is collapsed to zero height.
                Application.Current.Resources["MasterPageFooterHeight"] = new GridLength(0, GridUnitType.Pixel);
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(CleanUpExecute), ex.ToString(), "");
            }
        }
        #endregion ManagePartialMethods

        #region ManagePaymentButtonsPartialMethods
        public void UpdateRestaurantVisuals(bool isTileClicked = false, bool isFromUpButton = false, bool isFromDownButton = false, bool isFromHoldOrder = false)
        {
            // Set before the try, so the flag is raised even if the recalculation throws.
            _isCartChanged = true;

            try
            {
                //If cart is empty(CLEANUP-> delivery not clicked on multiple orders also)
                if (SelectedBasketsViewModel.IsBasketIsNotEmpty || SelectedBasketsViewModel.SelectedBasket.CartTableObject?.BoardOption == BoardOptions.EmptyBoardFetched)
                {
                    // reset last receipt - don't show cancel button
                    ApplicationVariables.LastTerminalReceipt = null;

                    // Cart buttons and the basket header are enabled only while the payment grid
                    // is collapsed, compared by the enum name "Collapsed".
                    IsEnableCartButtons = GridPaymentVisibility == Visibility.Collapsed.ToString();
                    IsEnableBasketsHeader = GridPaymentVisibility == Visibility.Collapsed.ToString();

                    // reset last receipt - don't show cancel button
                    ApplicationVariables.LastVerifoneReceipt = null;

                    if (GridPaymentVisibility == nameof(Visibility.Collapsed))
                    {
                        VisibilityToPayButton = "Visible";
                    }

                    // Uses the same quick-pay choice as VisibleGridTiles; the check below then
                    // hides quick-pay again while the payment grid is visible.
                    if (PosHandler.QuickPayMethod.ToLower() == "none")
                    {
                        VisibilityQuickPayButton = "Collapsed";
                    }
                    else if (PosHandler.QuickPayMethod == "CustomerVoucher" && ModulesHandler.IsActiveCustomerVoucher)
                    {
                        VisibilityQuickPayButton = SelectedBasketsViewModel.SelectedBasket.IsHavePrefillVouchers ? "Collapsed" : "Visible";
                    }
                    else if (PosHandler.QuickPayMethod == "CustomerVoucher" && !ModulesHandler.IsActiveCustomerVoucher)
                    {
                        VisibilityQuickPayButton = "Collapsed";
                    }
                    else if (PosHandler.QuickPayMethod == "IntegratedTerminal") 
                        VisibilityQuickPayButton = PosHandler.IsIntegratedTerminal ? (PosHandler.TerminalOperator == RentaRa.Common.Enums.EnumTerminalOperators.paypoint.ToString() || PosHandler.TerminalOperator == RentaRa.Common.Enums.EnumTerminalOperators.baxi.ToString() || PosHandler.TerminalOperator == RentaRa.Common.Enums.EnumTerminalOperators.verifone.ToString()) ? "Visible" : "Collapsed" : "Collapsed";
                    else
                    {
                        VisibilityQuickPayButton = "Visible";
                    }

                    if (GridPaymentVisibility == "Visible")
                    {
                        VisibilityQuickPayButton = "Collapsed";
                    }
                    MenuButtonVisibility = "Collapsed";
                    if (TelreVo.Common.ApplicationVariables.IsMultiClientMode)
                    {
                        SwitchClientsButtonVisibility = "Collapsed";
                    }

                    if (ModulesHandler.IsActiveBoardManagement)
                    {
                        IsVisibleViewTables = "Collapsed";
                        IsVisibleSOH = "Visible";
                    }

                    // Totals come from the lines. For example, lines of 125 incl / 100 excl and 50
                    // incl / 40 excl, one with a unit discount of 5 and quantity 2, give a final
                    // total of 175, 140 excl, VAT of 35 and a discount of 10.
                    decimal totalVat = 0, cartTotalExclVat = 0, discountVat = 0;
                    decimal finalTotal = 0, cartDiscount = 0;

                    foreach (var singleTile in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
                    {
                        finalTotal += singleTile.CartTotalProductPriceInclVat;
                        cartTotalExclVat += singleTile.CartTotalProductPriceExclVat;
                        totalVat += (singleTile.CartTotalProductPriceInclVat - singleTile.CartTotalProductPriceExclVat);
                        cartDiscount += (singleTile.UnitProductDiscount * singleTile.Quantity);
                    }

                    // Tips are added to both the incl and excl totals, so they add nothing to VAT.
                    finalTotal += TipsAmount;
                    cartTotalExclVat += TipsAmount;

                    SelectedBasketsViewModel.SelectedBasket.Total = finalTotal;
                    SelectedBasketsViewModel.SelectedBasket.CartTotalExclVat = cartTotalExclVat;

                    SetRoundOffAndTotalCartPay(finalTotal);

                    RoundOffVisibility = SelectedBasketsViewModel.SelectedBasket.RoundOff != 0 ? "Visible" : "Collapsed";

                    CartVat = totalVat;

                    SelectedBasketsViewModel.SelectedBasket.CartDiscount = cartDiscount;

                    if (cartDiscount != 0)
                    {
                        var totalBeforeDiscount = finalTotal + cartDiscount;

                        // The average is the discount relative to the pre-discount total, rounded
                        // to a whole percent with midpoints away from zero; a total of 90 with a
                        // discount of 10 gives 10 / 100 = 10%. A pre-discount total of 0 gives 0
                        // and avoids dividing by zero.
                        if (totalBeforeDiscount != 0)
                        {
                            AverageDiscountPercentage =
                                Math.Round((cartDiscount * 100) / totalBeforeDiscount, 0, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            AverageDiscountPercentage = 0;
                        }

                        SelectedBasketsViewModel.SelectedBasket.CartDiscountPercent = _langDataVM.GetLangDictValue("lblDiscount", "Discount") + "\n(" + AverageDiscountPercentage + "%)";
                    }
                    else
                    {
                        SelectedBasketsViewModel.SelectedBasket.CartDiscountPercent = _langDataVM.GetLangDictValue("lblDiscount", "Discount");
                    }

                    // The amount left to pay is taken from the unrounded basket Total, not
                    // TotalPay.
                    _leftToPay = SelectedBasketsViewModel.SelectedBasket.Total;
                    ToPay = _leftToPay.ToString("N", CultureInfo.CurrentCulture);
                    TxtAmount = _leftToPay;
                    // CartProductChanged is reset while AddFromTiles is true, and AddFromTiles is
                    // then turned back off.
                    AddFromTiles = true;
                    CartProductChanged = false;
                    AddFromTiles = false;
                }
                else
                {
                    //-----For multiple selected card while no tile was selected(deleting all order --> shows blank)---//
                    if (string.IsNullOrEmpty(ApplicationVariables.LastTerminalReceipt) && ApplicationVariables.LastVerifoneReceipt == null)
                    {
                        IsEnableCartButtons = false;
                    }
                    else
                    {
                        IsEnableCartButtons = true;
                    }
                    VisibilityToPayButton = "Collapsed";
                    VisibilityQuickPayButton = "Collapsed";
                    MenuButtonVisibility = "Visible";
                    if (TelreVo.Common.ApplicationVariables.IsMultiClientMode)
                    {
                        SwitchClientsButtonVisibility = "Visible";
                    }

                    if (ModulesHandler.IsActiveBoardManagement)
                    {
                        IsVisibleViewTables = "Visible";
                        IsVisibleSOH = "Collapsed";
                    }

                    //----For multiple selected card while no tile was selected ENDS HERE---//
                    CartVat = 0m;
                    _discountPercentage = 0;
                    AverageDiscountPercentage = 0;
                    _voucherValue = 0;
                    TipsAmount = 0m;
                }
            }
            catch (Exception e)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(UpdateRestaurantVisuals), e.ToString(), "");
            }
        }

        /// <summary>
        /// Rounds the total to whole units with midpoints away from zero and keeps the difference.
        /// For example, 123.50 gives TotalPay 124 and RoundOff 0.50; 123.49 gives 123 and -0.49;
        /// -2.5 gives -3 and -0.5.
        /// </summary>
        private void SetRoundOffAndTotalCartPay(decimal cartTotal)
        {
            SelectedBasketsViewModel.SelectedBasket.RoundOff = (Math.Round(cartTotal, 0, MidpointRounding.AwayFromZero) - cartTotal);
            SelectedBasketsViewModel.SelectedBasket.TotalPay = Math.Round(cartTotal, 0, MidpointRounding.AwayFromZero);
        }
        #endregion
        #endregion
    }
}
