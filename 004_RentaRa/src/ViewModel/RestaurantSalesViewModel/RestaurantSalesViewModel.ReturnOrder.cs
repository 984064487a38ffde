/*
 * Turns the selected basket into a return of an earlier order and checks how much of that order
 * may still be refunded. ReturnOrder loads the original order and puts the basket into return
 * mode. It runs the OrderHelper checks and CheckAlreadyReturnedOrders, carries over the customer,
 * may offer a refund through a manual or integrated terminal, and copies the order's lines into
 * the basket. Every amount check relies on GetAlreadyReturnOrderTotalPriceAbs, which totals
 * earlier returns fetched by GetAlreadyReturnedOrders. ReturnIsValid, IsReturnPaymentValidation
 * and ReturnAmountByTypeValidate compare the basket total with what is still refundable; on
 * failure they show an alert and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.DialogProviders;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using TelreVo;
using TelreVo.DTO;
using RentaRa.Services;
using BriraDor;
using RentaRa.ViewModel.ViewModel;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region Properties

        public List<string> GetReturnValues { get; set; }

        public decimal TipsAmount { get; set; }

        #endregion

        #region System Collections


        #endregion

        #region Commands

        /// <summary>
        /// Get-only auto-properties, so each command can only be assigned in a constructor or
        /// initializer of this class.
        /// </summary>
        public ICommand OrderDiscountCommand { get; }
        public ICommand BtnBackCommand { get; }
        public ICommand BtnHomeCommand { get; }
        public ICommand CustomerCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand PaymentCommand { get; }
        public ICommand MinusFiveProductQuantityCommand { get; }
        public ICommand PlusFiveProductQuantityCommand { get; }
        public ICommand MinusProductQuantityCommand { get; }
        public ICommand PlusProductQuantityCommand { get; }
        public ICommand NumberPadCommand { get; }
        public ICommand PercentNumberPadCommand { get; }
        public ICommand DiscountPercentageCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand PercentClearCommand { get; }
        public ICommand KrButtonCommand { get; }
        public ICommand DeleteEditProductCommand { get; }
        public ICommand CloseEditProductCommand { get; }
        public ICommand OkEditProductCommand { get; }
        public ICommand CloseDiscountCommand { get; }
        public ICommand ClosePercentDiscountCommand { get; }
        public ICommand ConfirmPercentDiscountCommand { get; }
        public ICommand SelectionChangedCommand { get; }
        public ICommand SearchSelectionChangedCommand { get; }
        public ICommand BackToTilesCommand { get; }
        public ICommand NumberPadPaymentCommand { get; }
        public ICommand TerminalPaymentCommand { get; }
        public ICommand CashPaymentCommand { get; }
        public ICommand GiftCardPaymentCommand { get; }
        public ICommand CreditNotePaymentCommand { get; }
        public ICommand SplitBillCommand { get; }
        public ICommand ReturnProductCommand { get; }
        public ICommand CloseSearchResultsCommand { get; }
        public ICommand TakeAwayCommand { get; }
        public ICommand UpSearchProductCommand { get; }
        public ICommand DownSearchProductCommand { get; }
        public ICommand SplitBillByProductsCommand { get; }
        public ICommand SplitBillByPersonsCommand { get; }
        public ICommand SplitCloseCommand { get; }
        public ICommand RemoveCustomer { get; }
        public ICommand GiftCardCommand { get; }
        public ICommand GiftCardValueCheckCommand { get; }
        public ICommand TerminalManualPaymentCommand { get; }
        public ICommand CancelPaymentCommand { get; }
        public ICommand OpenDrawerCommand { get; }
        public ICommand AddCustomer { get; }
        public ICommand CalculatorCommand { get; }
        public ICommand CategorySelectionChangedCommand { get; }
        public ICommand ChangePriceNumberPadCommand { get; }
        public ICommand ChangePriceClearCommand { get; }

		#endregion
        #region Ctor



        #endregion

        #region private methods related to return order

        /// <summary>
        /// Needs an internet connection; offline it only shows an alert and leaves the basket as it
        /// is. The basket is switched into return mode before the checks run and switched back if
        /// the order lookup or any check fails.
        /// </summary>
        private void ReturnOrder(BasketViewModel basketViewModel, string returnOrderNumber)
        {
            if (ApplicationVariables.IsInternetAvailable)
            {

                // Cleared at the start of every online return attempt, before any terminal work in
                // this flow.
                _isCardPaymentDone = false;
                bool isSendReturnToIntegratedTerminal = false;

                // Fetches a token when none is held, because the server calls below pass
                // ApplicationVariables.AccessToken.
                if (string.IsNullOrEmpty(ApplicationVariables.AccessToken))
                    CommonSettings.GetAccessToken();

                // A null result or status false counts as an unknown order number and takes the
                // alert branch at the end.
                var returnOrderInfo = GetReturnOrderInfo(returnOrderNumber);
                if (returnOrderInfo != null && returnOrderInfo.status)
                {
                    // Return mode is set before validation, so the failure branch below has to
                    // undo it with ChangeReturnMode(false, null).
                    basketViewModel.ChangeReturnMode(true, returnOrderNumber);

                    // The conditions short-circuit in order, so the dialogs inside
                    // CheckAlreadyReturnedOrders appear only when both OrderHelper checks pass.
                    if (OrderHelper.IsOrderIsReturn(returnOrderInfo.order_info) &&
                        OrderHelper.CheckOrderDifferentPaymentTypes(returnOrderInfo.order_info) &&
                        CheckAlreadyReturnedOrders(returnOrderInfo.order_info)) //Check that the order has not been returned before and that the amount fits the original
                    {
                        // With no customer_info the null-conditional yields null, the comparison
                        // is false, and the basket customer is left unchanged.
                        if (returnOrderInfo.order_info.customer_info?.customerId > 0)
                        {
                            RefreshCustomer(returnOrderInfo.order_info.customer_info);
                        }

                        // Only the first payment's terminal operator decides which refund prompt,
                        // if any, is offered.
                        string terminalOperator = returnOrderInfo.order_info.payment_details[0].terminalOperator;
                        // The manual-terminal prompt appears only for an empty basket and an order
                        // with no earlier returns. The answer is kept in a field because the steps
                        // below and the early return read it.
                        if (terminalOperator.Equals("Terminal (Manual)") && basketViewModel.ListTileProduct.Count == 0 && 
                            GetAlreadyReturnOrderTotalPriceAbs(returnOrderInfo.order_info.orderId) == decimal.Zero)
                        {
                            _isTerminalManualAndReturnOrder = MessageBoxManager.ShowQuestionDialog("ManualOrderReturn",
                                "This order is paid by manual terminal. Do you want to return order and manually terminate transaction on terminal?") == true;
                        }
                        else if (basketViewModel.ListTileProduct.Count == 0 && (
                                                        terminalOperator == EnumTerminalOperators.verifone.ToString()
                                                     || terminalOperator == EnumTerminalOperators.paypoint.ToString()
                                                     || (terminalOperator == EnumTerminalOperators.baxi.ToString() &&
                                                        GetAlreadyReturnOrderTotalPriceAbs(returnOrderInfo.order_info.orderId) == decimal.Zero))
                        )
                        {
                            // Shown only for an empty basket. For one of the three operators it
                            // additionally requires that nothing was returned before. When no
                            // prompt is shown, the flag stays false and no terminal request is
                            // sent.
                            isSendReturnToIntegratedTerminal = MessageBoxManager.ShowQuestionDialog("IntegratedOrderReturn",
                                    "This order is paid by integrated terminal. Do you want to return order from integrated terminal?") == true;
                        }


                        // The original lines are copied, and totals refreshed, only when the order
                        // carries line details.
                        if (returnOrderInfo.order_info.order_details != null)
                        {
                            // The lines go to SelectedBasketsViewModel.SelectedBasket, while the
                            // totals used below are read from basketViewModel.
                            AddTileToReturn(returnOrderInfo);

                            if (_isTerminalManualAndReturnOrder)
                            {
                                // A payment is recorded only for a negative total, i.e. money
                                // going back to the customer.
                                if (basketViewModel.TotalPay < decimal.Zero)
                                {
                                    _isModifiedValue = false;
                                    _isCardButtonPressed = false;

                                    // Amount and PaidAmount both take the negative total; for
                                    // example, TotalPay -250 records a terminal payment of -250
                                    // that is marked as manual.
                                    PaymentVM payment = new PaymentVM()
                                    {
                                        PaymentType = _langDataVM.GetLangDictValue(nameof(LangConst.TerminalPaymentType), "TERMINAL"),
                                        PaymentTypeId = PaymentTypesHandler.CardPaymentTypeId,
                                        Amount = basketViewModel.TotalPay,
                                        PaidAmount = basketViewModel.TotalPay,
                                        IsTerminalManual = true,
                                    };

                                    _listPayment.Add(payment);

                                    // Closes the order with the manual refund payment just added
                                    // to _listPayment.
                                    CloseOrderView(false);
                                    // Set again after CloseOrderView so that the check below still
                                    // ends this method.
                                    _isTerminalManualAndReturnOrder = true;

                                }
                            }
                            else if (isSendReturnToIntegratedTerminal)
                            {//send return requst to integrated terminal
                                // When the POS is not set up with an integrated terminal, no
                                // request is sent and the flow goes on to the visuals update.
                                if (PosHandler.IsIntegratedTerminal)
                                {
                                    IsVisibleReturnProgressBar = "Visible";

                                    // The outstanding amount starts at the full (negative) return
                                    // total before the terminal replies.
                                    _leftToPay = basketViewModel.TotalPay;

                                    if (basketViewModel.TotalPay < decimal.Zero)
                                    {
                                        _bankAxept.Clear();

                                        // The connection comes from the POS's configured operator,
                                        // not from the operator stored on the original payment.
                                        var connectionString = GetTerminalConnectionServerByOperator(PosHandler.TerminalOperator);

                                        //subscribe
                                        SubscribePOSOnTerminalPaymentServiceEvents(terminalPaymentService);

                                        // Two operators get the refund request directly; the third
                                        // first needs the cashier to confirm the card. Any other
                                        // operator gets no request. The request passes Total
                                        // twice, while the sign check above uses TotalPay.
                                        if (PosHandler.TerminalOperator == EnumTerminalOperators.baxi.ToString())
                                        {
                                            terminalPaymentService.ReturnOrderTransaction(connectionString, basketViewModel.Total, basketViewModel.Total);
                                        }
                                        else if (PosHandler.TerminalOperator == EnumTerminalOperators.paypoint.ToString())
                                        {
                                            terminalPaymentService.ReturnOrderTransaction(connectionString, basketViewModel.Total, basketViewModel.Total);
                                        }
                                        else if (PosHandler.TerminalOperator == EnumTerminalOperators.verifone.ToString())
                                        {

                                            // If the cashier answers No, no refund request is
                                            // sent, but the basket stays in return mode with the
                                            // lines added.
                                            if (CheckCardBrandAndMask(returnOrderInfo.order_info))
                                            {
                                                terminalPaymentService.ReturnOrderTransaction(connectionString, basketViewModel.Total, basketViewModel.Total);
                                            }
                                        }
                                    }
                                }
                            }

                            // Ends here whenever the manual flag is set, including when TotalPay
                            // was not negative and no payment was recorded, so the visuals and the
                            // customer display are not updated.
                            if (_isTerminalManualAndReturnOrder)
                                return;

                            UpdateRestaurantVisuals(true, false, false, false);

                            // The customer display shows the return total in both amount slots.
                            if (PosHandler.UseCustomerDisplay)
                            {
                                CustomerDisplayHandler.SendToDisplay(basketViewModel.TotalPay, basketViewModel.TotalPay, false);
                            }
                        }
                    }
                    else
                    {
                        // A failed check leaves return mode; any message came from the check
                        // itself.
                        basketViewModel.ChangeReturnMode(false, null);
                    }
                }
                else
                {
                    basketViewModel.ChangeReturnMode(false, null);
                    MessageBoxManager.ShowAlertDialog("msgInvalidOrderNum", "Please enter valid Order No.");
                }
            }
            else
            {
                MessageBoxManager.ShowAlertDialog("msgInternetConnectionNotAvailable", "Internet connection is not available.!");
            }
        }

        /// <summary>
        /// Prefers the local customer row matched by UUID and keeps the server id from the DTO. A
        /// customer not found locally is built from the DTO and the customer box is disabled. A
        /// database error is logged and also falls back to the DTO, but the box state is left
        /// alone. The result is then pushed to the basket, split-bill, split-total and add-customer
        /// view models, with the add and remove customer buttons hidden.
        /// </summary>
        private void RefreshCustomer(CustomerDTO customerDto)
        {
            CustomersVM customerVM = new CustomersVM();

            try
            {
                using (var bda = new BaseDA())
                {
                    // Matches on UUID only and takes the first match.
                    Customers existingCustomers = bda.PTDB.Customers.FirstOrDefault(x => x.CustomerUuid == customerDto.customerUuid);

                    if (existingCustomers != null)
                    {
                        customerVM.CustomerId = existingCustomers.CustomerId;
                        customerVM.CustomerUuid = existingCustomers.CustomerUuid;
                        // The local record holds only the local key, so the server id comes from
                        // the DTO.
                        customerVM.ServerCustomerId = customerDto.customerId;
                        customerVM.CustomerName = existingCustomers.CustomerName;
                        customerVM.Email = existingCustomers.Email;
                        customerVM.PhoneNumber = existingCustomers.PhoneNumber;
                        customerVM.Address = existingCustomers.Address;
                        customerVM.ZipCode = existingCustomers.ZipCode;
                        customerVM.Location = existingCustomers.Location;
                        customerVM.Comments = existingCustomers.Comment;
                        customerVM.CustomerGroupId = existingCustomers.CustomerGroupId;
                        customerVM.IsSmartWaves = existingCustomers.IsSmartWaves;
                    }
                    else
                    {
                        customerVM = GetCustomerVm(customerDto);
                        // Set only in the not-found branch, not in the error fallback.
                        IsEnableCustomerBox = false;
                    }
                }
            }
            catch (Exception exception)
            {
                AppLog.Error(nameof(_restaurantSalesView), nameof(RefreshCustomer), exception.ToString(), "");
                // On any exception the DTO values are used instead, so the order's customer is
                // still applied.
                customerVM = GetCustomerVm(customerDto);
            }

            IsRemoveCustomerVisible = Visibility.Collapsed;
            IsAddCustomerVisible = Visibility.Collapsed;

            ViewModelLocator viewModelLocator = new ViewModelLocator();

            // The third argument is passed as null here.
            viewModelLocator.SelectedBasketsViewModel.SetCustomerToCurrent(customerVM.CustomerUuid, customerVM.CustomerName, null);

            viewModelLocator.SplitBillViewModel.CustomerName = customerVM.CustomerName;
            viewModelLocator.SplitBillViewModel.CustomerUuid = customerVM.CustomerUuid;
            // These view models take visibility as strings, unlike the Visibility enum used above.
            viewModelLocator.SplitBillViewModel.IsRemoveCustomerVisible = "Collapsed";
            viewModelLocator.SplitBillViewModel.IsAddCustomerVisible = "Collapsed";

            viewModelLocator.SplitTotalViewModel.CustomerName = customerVM.CustomerName;
            viewModelLocator.SplitTotalViewModel.CustomerUuid = customerVM.CustomerUuid;
            viewModelLocator.SplitTotalViewModel.IsRemoveCustomerVisible = "Collapsed";
            viewModelLocator.SplitTotalViewModel.IsAddCustomerVisible = "Collapsed";

            viewModelLocator.AddCustomersViewModel.CustomerUuid = customerVM.CustomerUuid;

            // Sends the "Clean" message with the AddCustomersViewModel name as token; only
            // recipients registered for that token receive it.
            Messenger.Default.Send<string>("Clean", nameof(viewModelLocator.AddCustomersViewModel));
        }

        /// <summary>
        /// Maps only the server fields; CustomerId and IsSmartWaves stay at their defaults.
        /// </summary>
        private static CustomersVM GetCustomerVm(CustomerDTO customerDto)
        {
            return new CustomersVM
            {
                CustomerUuid = customerDto.customerUuid,
                ServerCustomerId = customerDto.customerId,
                CustomerName = customerDto.name,
                Email = customerDto.email,
                PhoneNumber = customerDto.phoneNumber,
                Address = customerDto.address,
                ZipCode = customerDto.zip,
                Location = customerDto.location,
                Comments = customerDto.comment,
                CustomerGroupId = customerDto.customerGroupId
            };
        }

        /// <summary>
        /// Fills the currently selected basket with the lines of the original order.
        /// </summary>
        private void AddTileToReturn(OrderInfoClass returnOrderInfo)
        {
            BasketHelper.AddTilesFromReturnOrderToBasket(SelectedBasketsViewModel.SelectedBasket, returnOrderInfo);
        }

        /// <summary>
        /// A paymentTypeId of 0 counts all payment methods. Each earlier return adds the absolute
        /// value of its matching payment sum, or of totalPay when it has no payment details, plus
        /// its signed round-off. Example: return A pays -100 by card and -50 in cash with round-off
        /// -0.5, and return B has no details and totalPay -30. With all methods: 150 - 0.5 + 30 =
        /// 179.5. With the card filter: 100 - 0.5 + 30 = 129.5, since B has no details to filter. A
        /// null or failed response gives 0.
        /// </summary>
        private decimal GetAlreadyReturnOrderTotalPriceAbs(int orderId, int paymentTypeId = 0)
        {
            decimal sumPayment = 0;

            var alreadyReturned = GetAlreadyReturnedOrders(orderId); //get already returned orders

            if (alreadyReturned != null && alreadyReturned.status)
            {
                IList<OrderDTO> orderInfos = alreadyReturned.orders;
                if (orderInfos.Count > 0)
                {
                    foreach (var order in orderInfos)
                    {
                        decimal totalAbsValue;
                        if (order.payment_details != null)
                        {
                            // Summing before taking the absolute value means payments of opposite
                            // sign inside one return cancel out.
                            totalAbsValue = order.payment_details
                                .Where(d=>paymentTypeId == 0 || paymentTypeId == d.paymentMethodId)
                                .Sum(s => s.amount);
                            sumPayment += Math.Abs(totalAbsValue);
                        }
                        else
                        {
                            sumPayment += Math.Abs(order.totalPay);
                        }
                        // The round-off is added with its sign and regardless of the payment
                        // filter; a null round-off counts as 0.
                        sumPayment = sumPayment + (order.roundOffAmount ?? 0);
                    }
                }
            }

            return sumPayment;
        }

        /// <summary>
        /// Only restricts orders with exactly two payments, one card and one gift voucher; every
        /// other order, and a null order, passes. The card part minus all earlier returns must
        /// cover the basket total. Example: card 300, voucher 200, earlier returns 100, basket
        /// TotalPay -250 gives 300 - 100 = 200 &lt; 250, so it alerts with 200 and returns false.
        /// </summary>
        private bool ReturnIsValid(OrderDTO returnOrderInfo)
        {

            if (returnOrderInfo != null && returnOrderInfo.payment_details.Count == 2)
            {
                if (returnOrderInfo.payment_details.Any(p => p.paymentMethodId == PaymentTypesHandler.CardPaymentTypeId))
                {
                    if (returnOrderInfo.payment_details.Any(p => p.paymentMethodId == PaymentTypesHandler.GiftVoucherPaymentTypeId))
                    {
                        decimal returnedSum = GetAlreadyReturnOrderTotalPriceAbs(returnOrderInfo.orderId);
                        decimal sumReturn = returnOrderInfo.payment_details.Where(p => p.paymentMethodId == PaymentTypesHandler.CardPaymentTypeId).Sum(s => s.amount);
                        if (sumReturn - returnedSum < Math.Abs(SelectedBasketsViewModel.SelectedBasket.TotalPay))
                        {
                            var str = (sumReturn - returnedSum).ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                            var text2 = "You can return no more than " + str + ", the rest is returned";
                            MessageBoxManager.ShowAlertDialog("ReturnPaymentValidationRestReturned", text2, str);
                            return false;
                        }
                    }
                }
                
            }

            return true;
        }

        private bool IsReturnPaymentValidation()
        {
            // Uses the parameterless GetReturnOrderInfo; without order info every check is skipped
            // and the result is true.
            var returnOrderInfo = GetReturnOrderInfo();

            if (returnOrderInfo?.order_info != null)
            {
                OrderDTO order = returnOrderInfo.order_info;

                // A zero total means nothing is being returned, so the payment is refused.
                if (SelectedBasketsViewModel.SelectedBasket.TotalPay == 0)
                {
                    MessageBoxManager.ShowAlertDialog("ReturnPaymentValidationReturnSumEqualThanZero", "Enter return sum greater than 0.");
                    return false;
                }

                // The cap is the order total plus the order's own round-off when that is positive;
                // otherwise the basket's RoundOff is used. Example: order total 199.60 with
                // round-off 0.40 gives a cap of 200, so a basket of -200.50 is blocked.
                if (order.roundOffAmount != null && order.roundOffAmount > 0 ? Math.Abs(SelectedBasketsViewModel.SelectedBasket.TotalPay) > Math.Abs(order.totalPriceIncludingVat) + Math.Abs((decimal)order.roundOffAmount) : Math.Abs(SelectedBasketsViewModel.SelectedBasket.TotalPay) > Math.Abs(order.totalPriceIncludingVat) + Math.Abs(SelectedBasketsViewModel.SelectedBasket.RoundOff))
                {
                    MessageBoxManager.ShowAlertDialog("ReturnPaymentValidationMoreThenOriginal", "Сan not return more than the original order");
                    return false;
                }

                decimal alreadyReturnedBySum = GetAlreadyReturnOrderTotalPriceAbs(order.orderId);

                // Applies only when earlier returns exist and do not exceed the order total.
                // Example: total 500, earlier returns 300, basket -250 gives a remainder of 200 <
                // 250, so an alert offers 200.
                if (alreadyReturnedBySum > 0 && alreadyReturnedBySum <= Math.Abs(order.totalPriceIncludingVat) && Math.Abs(SelectedBasketsViewModel.SelectedBasket.TotalPay) > Math.Abs(order.totalPriceIncludingVat) - alreadyReturnedBySum)
                {
                    alreadyReturnedBySum = Math.Abs(order.totalPriceIncludingVat) - alreadyReturnedBySum;
                    var returnRest = alreadyReturnedBySum.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                    var text2 = "You can return no more than " + returnRest + ", the rest is returned";
                    MessageBoxManager.ShowAlertDialog("ReturnPaymentValidationRestReturned", text2, returnRest);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for a null order, otherwise a new list of the order's payment details.
        /// </summary>
        private static List<PaymentDTO> GetListOfPaymentTypes(OrderDTO orderInfo)
        {
            if (orderInfo == null)
                return null;

            return orderInfo.payment_details.ToList();
        }

        /// <summary>
        /// Two independent limits. For card, or for cash when the order also used a voucher, the
        /// limit is that method's paid sum minus earlier returns of that method, compared with the
        /// basket's Total. When the order has both voucher and cash, the cash sum minus all earlier
        /// returns is also compared with TotalPay. Example: cash 150, voucher 100, earlier returns
        /// 50 gives 100, so a basket of -120 fails.
        /// </summary>
        private bool ReturnAmountByTypeValidate(OrderDTO orderInfo, int paymentMethod)
        {
            if (orderInfo == null)
                return true;

            if (paymentMethod == PaymentTypesHandler.CardPaymentTypeId ||
                (paymentMethod == PaymentTypesHandler.CashPaymentTypeId && orderInfo.payment_details.Any(p => p.paymentMethodId == PaymentTypesHandler.GiftVoucherPaymentTypeId)))
            {
                var cardTotalMinusReturned = orderInfo.payment_details.Where(p => p.paymentMethodId == paymentMethod).Sum(m => m.amount) - GetAlreadyReturnOrderTotalPriceAbs(orderInfo.orderId, paymentMethod);
                if (cardTotalMinusReturned < Math.Abs(SelectedBasketsViewModel.SelectedBasket.Total))
                {
                    // The alert text uses default number formatting, while the value passed for
                    // the localized message uses the culture "N" format.
                    var text = string.Format("You can return no more than {0}", cardTotalMinusReturned);
                    MessageBoxManager.ShowAlertDialog("ReturnAmountByTypeValidate", text, cardTotalMinusReturned.ToString("N", System.Globalization.CultureInfo.CurrentCulture));
                    return false;
                }
            }

            if (orderInfo.payment_details.Any(p => p.paymentMethodId == PaymentTypesHandler.GiftVoucherPaymentTypeId) &&
                orderInfo.payment_details.Any(p => p.paymentMethodId == PaymentTypesHandler.CashPaymentTypeId))
            {
                var giftcardTotalMinusReturned = orderInfo.payment_details.Where(p => p.paymentMethodId == PaymentTypesHandler.CashPaymentTypeId).Sum(m => m.amount) - GetAlreadyReturnOrderTotalPriceAbs(orderInfo.orderId);

                if (giftcardTotalMinusReturned < Math.Abs(SelectedBasketsViewModel.SelectedBasket.TotalPay))
                {
                    var text = string.Format("You can return no more than {0}", giftcardTotalMinusReturned);
                    MessageBoxManager.ShowAlertDialog("ReturnAmountByTypeValidate", text, giftcardTotalMinusReturned.ToString("N", System.Globalization.CultureInfo.CurrentCulture));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Scans every payment, and the last non-empty brand and the last non-empty masked card
        /// number win, possibly from different payments. If either is found, a Yes/No dialog asks
        /// whether the refund card is correct, and only Yes confirms. With no such data, or no
        /// payments, it returns true without asking.
        /// </summary>
        private bool CheckCardBrandAndMask(OrderDTO originalOrder)
        {
            bool isConfirmedVerifoneReturn = true;

            if (originalOrder != null && originalOrder.payment_details != null && originalOrder.payment_details.Any())
            {
                string CardPaymentBrand1 = String.Empty;
                string CardPaymentMaskedPan = String.Empty;
                bool needCheckBrandAndMask = false;
                foreach (var item in originalOrder.payment_details)
                {
                    if (!String.IsNullOrEmpty(item.cardPaymentBrand))
                    {
                        CardPaymentBrand1 = item.cardPaymentBrand;
                        needCheckBrandAndMask = true;
                    }
                    if (!String.IsNullOrEmpty(item.cardMaskedPan))
                    {
                        CardPaymentMaskedPan = item.cardMaskedPan;
                        needCheckBrandAndMask = true;
                    }
                }

                if (needCheckBrandAndMask)
                {
                    var msg = new ucQuestionMessageBox(_langDataVM.GetLangDictValue(nameof(LangConst.ApplicationTitle), "SelviNix"),
                                                        _langDataVM.GetLangDictValueWithParameters(nameof(LangConst.ShowCardBrandAndMaskBeforeReturn), $"Refund is possible to the {CardPaymentBrand1} {CardPaymentMaskedPan} card. Card is correct?", CardPaymentBrand1, CardPaymentMaskedPan),
                                                        _langDataVM.GetLangDictValue(nameof(LangConst.lblYes), "Yes"), _langDataVM.GetLangDictValue(nameof(LangConst.lblNo), "No"));
                    bool? dialogResult = msg.ShowDialog();

                    isConfirmedVerifoneReturn = dialogResult == true;
                }
            }

            return isConfirmedVerifoneReturn;
        }

        /// <summary>
        /// Everything except gift-voucher payments counts as refundable; for example, card 300 plus
        /// voucher 200 allows 300.
        /// </summary>
        private decimal AllowedToReturn(OrderDTO order)
        {
            decimal allowedTotal = order.payment_details.Where(o => !(o.paymentMethodId == PaymentTypesHandler.GiftVoucherPaymentTypeId)).Sum(p => p.amount);
            return allowedTotal;
        }

        /// <summary>
        /// Compares earlier returns with the refundable (non-voucher) amount. More than that, or
        /// exactly that, blocks with an alert. Some earlier returns below it lead to a Yes/No
        /// continue prompt. An order with no non-voucher payments and no returns has both sums at 0
        /// and stops at the equal check.
        /// </summary>
        private bool CheckAlreadyReturnedOrders(OrderDTO originalOrder)
        {
            decimal sumPayment = GetAlreadyReturnOrderTotalPriceAbs(originalOrder.orderId); //get already returned orders
            decimal allowedTotal = AllowedToReturn(originalOrder);

            if (sumPayment > allowedTotal) //The sum of the returned is greater than the refund amount
            {
                var text = "This order has been returned already. The sum of the return " + sumPayment.ToString("N", System.Globalization.CultureInfo.CurrentCulture)
                    + " is greater than the order amount " + allowedTotal.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                MessageBoxManager.ShowAlertDialog("AlreadyReturnedOrdersPriceMore", text, sumPayment.ToString("N", System.Globalization.CultureInfo.CurrentCulture), allowedTotal.ToString("N", System.Globalization.CultureInfo.CurrentCulture));
                return false;
            }

            if (sumPayment == allowedTotal) //Return sum equaly payment sum
            {
                var text = "Returns have already been made for this order. The sum of the return "
                    + sumPayment.ToString("N", System.Globalization.CultureInfo.CurrentCulture) + " corresponds to the order payment amount " + allowedTotal.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                MessageBoxManager.ShowAlertDialog("AlreadyReturnedOrdersPriceEqually", text, sumPayment.ToString("N", System.Globalization.CultureInfo.CurrentCulture), allowedTotal.ToString("N", System.Globalization.CultureInfo.CurrentCulture));
                return false;
            }

            if (sumPayment > 0) //Return sum lower than payment sum
            {
                var text = "Returns are already made for this order. Order payment amount " + allowedTotal.ToString("N", System.Globalization.CultureInfo.CurrentCulture)
                    + ". The sum of the returns " + sumPayment.ToString("N", System.Globalization.CultureInfo.CurrentCulture) + ". Continue?";

                var msg = new ucQuestionMessageBox(_langDataVM.GetLangDictValue(nameof(LangConst.ApplicationTitle), "SelviNix"),
                                                       _langDataVM.GetLangDictValueWithParameters("AlreadyReturnedOrdersPriceSmaller", text,
                                                           allowedTotal.ToString("N", System.Globalization.CultureInfo.CurrentCulture), sumPayment.ToString("N", System.Globalization.CultureInfo.CurrentCulture)),
                                                       _langDataVM.GetLangDictValue(nameof(LangConst.lblYes), "Yes"),
                                                       _langDataVM.GetLangDictValue(nameof(LangConst.lblNo), "No"));

                bool? dialogResult = msg.ShowDialog();
                return dialogResult == true;
            }

            // Reached only when the earlier-return sum is at most zero and below the allowed
            // total; an order without line details is then refused.
            if (originalOrder.order_details.Count == 0)
            {
                MessageBoxManager.ShowAlertDialog("ReturnOrdersWithGiftcardOnly", "Order with a giftcard only cannot be returned.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called with the original order's id. On an unauthorized reply it refreshes the token and
        /// retries once; the second reply is returned as it is, and a null reply is passed through.
        /// </summary>
        private ReturnOrdersResponse GetAlreadyReturnedOrders(int returnOrderNumber)
        {
            ReturnOrdersResponse alreadyReturnedOrders = _syncClass.ReceiveReturnOrdersInfo(returnOrderNumber, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);

            if (alreadyReturnedOrders != null && alreadyReturnedOrders.isUnauthorized)
            {
                CommonSettings.GetAccessToken();
                alreadyReturnedOrders = _syncClass.ReceiveReturnOrdersInfo(returnOrderNumber, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);
            }

            return alreadyReturnedOrders;
        }

        #endregion
    }
}
