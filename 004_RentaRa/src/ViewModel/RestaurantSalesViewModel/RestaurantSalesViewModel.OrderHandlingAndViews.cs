/*
 * Turns the selected basket into an order payload, and runs the quick-pay and view-switching
 * commands of the restaurant sales screen. GenerateOrderToInsert reads the selected basket, the
 * recorded payments and several view model properties. From them it builds an order header and one
 * detail row per basket line, splits combo lines into child rows, and maps the result into an
 * OrderDTO that also carries customer data read from the database. QuickPayCommandExecute checks
 * the table lock and payment validation, then picks a flow by the sign of the amount to pay: the
 * configured quick-pay method, cash back or a credit note, or closing the order at once. The
 * Switch methods pass the current sales view to another view model and open a new window while
 * hiding the one it came from.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using RentaRa.Common;
using Enums = RentaRa.Common.Enums;
using RentaRa.BoardManagement;
using RentaRa.BoardManagement.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using TelreVo.DTO;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using BriraDor;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region Functions


        /// <summary>
        /// Generate order object to insert into table
        /// </summary>
        /// <returns></returns>
        private OrderDTO GenerateOrderToInsert()
        {
            // Round-off is kept on the order only when the payments add up to exactly the basket
            // total plus the round-off; otherwise it is dropped further down.
            bool isRoundOfCash = false;
            //check only round off payments done with cash
            if (SelectedBasketsViewModel.SelectedBasket.RoundOff != 0)
            {
                // Non-cash payments count by PaidAmount and cash payments by Amount. Example:
                // Total 10.03, RoundOff -0.03, a single cash payment with Amount 10.00 gives 10.00
                // - 10.03 = -0.03, which equals RoundOff, so the flag is set.
                if ((_listPayment.Where(x => x.PaymentTypeId != PaymentTypesHandler.CashPaymentTypeId).Sum(x => x.PaidAmount) +
                    _listPayment.Where(x => x.PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId).Sum(x => x.Amount))
                    - SelectedBasketsViewModel.SelectedBasket.Total == SelectedBasketsViewModel.SelectedBasket.RoundOff)
                {
                    isRoundOfCash = true;
                }
            }

         
            // Sums ProductPriceExclVat times Quantity over gift-card lines; this value is
            // subtracted from the order totals below.
            var prefillVoucherTotalProductPriceInclVAT = SelectedBasketsViewModel.SelectedBasket.ListTileProduct
                   .Where(x => x.IsGiftCard)
                   .Sum(x => x.ProductPriceExclVat * x.Quantity);

            // Same sum over prefill-voucher lines; both sums are taken off the header totals and
            // the amount to pay, while the detail rows below still list these lines.
            var prepaidGCTotalProductPriceInclVAT = SelectedBasketsViewModel.SelectedBasket.ListTileProduct
                   .Where(x => x.IsPrefillVoucher)
                   .Sum(x => x.ProductPriceExclVat * x.Quantity);

            // Header totals are the basket totals minus both voucher sums. Example: Total 50, one
            // gift card line at 20 with quantity 1 and no voucher lines gives TotalPriceInclVat
            // 30.
            var objOrderVM = new OrderVM
            {
                TotalPriceInclVat = SelectedBasketsViewModel.SelectedBasket.Total - (prefillVoucherTotalProductPriceInclVAT + prepaidGCTotalProductPriceInclVAT),
                TotalPriceExclVat = SelectedBasketsViewModel.SelectedBasket.CartTotalExclVat - (prefillVoucherTotalProductPriceInclVAT + prepaidGCTotalProductPriceInclVAT)
            };
            // Without cash round-off, the amount to pay equals the adjusted total and the
            // round-off is stored as zero.
            if (isRoundOfCash == false)
            {
                objOrderVM.TotalPay = SelectedBasketsViewModel.SelectedBasket.Total - (prefillVoucherTotalProductPriceInclVAT + prepaidGCTotalProductPriceInclVAT);
                objOrderVM.RoundOff = 0;
            }
            else
            {
                // With cash round-off, the basket's TotalPay, which already includes the rounding,
                // is used and the round-off amount is kept.
                objOrderVM.TotalPay = SelectedBasketsViewModel.SelectedBasket.TotalPay - (prefillVoucherTotalProductPriceInclVAT + prepaidGCTotalProductPriceInclVAT);
                objOrderVM.RoundOff = SelectedBasketsViewModel.SelectedBasket.RoundOff;
            }
            objOrderVM.TotalDiscount = SelectedBasketsViewModel.SelectedBasket.CartDiscount;
            objOrderVM.TotalVat = CartVat;
            objOrderVM.AverageDiscountPercentage = AverageDiscountPercentage;
            // The table number is set only when the basket is bound to a table; take-away or
            // counter baskets leave it unset.
            if (SelectedBasketsViewModel.SelectedBasket.CartTableObject != null)
            {
                objOrderVM.TableNumber = SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableNumber;
            } 
            objOrderVM.CustomerUuid = SelectedBasketsViewModel.SelectedBasket.CustomerUuid;
            // The customer name is looked up only for a real customer; Guid.Empty means the order
            // has no customer.
            if (SelectedBasketsViewModel.SelectedBasket.CustomerUuid != Guid.Empty)
            {
                objOrderVM.CustomerName = _salesOrderModel.GetCustomerName(SelectedBasketsViewModel.SelectedBasket.CustomerUuid);
            }
            objOrderVM.Comments = RemarksText;
            objOrderVM.OrderReference = OrderReference;
            objOrderVM.ReturnPaymentDescription = ReturnPaymentDescription;
            objOrderVM.PosId = PosHandler.PosId;
            objOrderVM.IsOrderTakeAway = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode;
            // The order time comes from ApplicationVariables.ServerDateTime and not from the local
            // clock.
            objOrderVM.OrderDateTime = ApplicationVariables.ServerDateTime;
            objOrderVM.PlacedBy = _salesOrderModel.GetSellerFirstName(UserInfoDTO.SellerId);
            objOrderVM.ReceiptType = ReceiptTypeDBTxt;
            objOrderVM.ReceiptTypeValue = ReceiptTypeValue;

            // The handling number is copied only when it is present; null or empty keeps the
            // default value.
            if (!String.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber))
            {
                objOrderVM.OrderHandlingReceiptNumber = SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber;
            }

            // The first pass copies each basket line into an OrderVM detail, rounding line totals
            // to two decimals with midpoint away from zero.
            var listOrderDetail = new List<OrderVM>();
            foreach (var productItem in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
            {
                // A line without a LineNumber gets the highest existing LineNumber in the basket
                // plus one, or 1 when no line has a number.
                var itemOrderDetail = new OrderVM
                {
                    LineNumber = productItem.LineNumber ?? (SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Max(t => t.LineNumber) ?? 0) + 1,
                    ProductId = productItem.ProductId,
                    Quantity = productItem.Quantity,
                    ProductPriceInclVat = productItem.BillUnitProductPriceInclVat,
                    ProductPriceExclVat = productItem.BillUnitProductPriceExclVat,
                    TotalProductPriceInclVat = Math.Round(productItem.Quantity * productItem.BillUnitProductPriceInclVat, 2, MidpointRounding.AwayFromZero),
                    TotalProductPriceExclVat = Math.Round(productItem.Quantity * productItem.BillUnitProductPriceExclVat, 2, MidpointRounding.AwayFromZero),
                    PurchasePrice = productItem.ProductPurchasePrice ?? 0,
                    VatRateMultiplier = Convert.ToDecimal(productItem.BillProductVatRateMultiplier),
                    VatRatePercent = Convert.ToDecimal(Math.Round(productItem.BillProductVatRateMultiplier * 100 - 100, 2, MidpointRounding.AwayFromZero)),
                    DiscountPercentage = productItem.ProductDiscountPercentage,
                    ProductDiscount = productItem.UnitProductDiscount,
                    TotalProductDiscount = Convert.ToDecimal(productItem.Quantity * productItem.UnitProductDiscount),
                    ProductName = productItem.ProductName,
                    IsCombo = productItem.IsCombo,
                    IsComboTakeAway = productItem.IsComboTakeAway,
                    ChildProductsOnReceipt = productItem.ChildProductsOnReceipt,
                    CartIndexUuid = productItem.CartIndexGuid,
                    WeightUnit = productItem.RequireWeight && ModulesHandler.IsActiveProductScale ? productItem.WeightUnit : String.Empty,
                    ProductComment = productItem.ProductComment,
                    PriceRuleId = productItem.PriceRuleId,
                    PriceRuleName = productItem.PriceRuleName,
                    ReceiptType = ReceiptTypeDBTxt,
                    ReceiptTypeValue = ReceiptTypeValue,
                    IsProductDefective = productItem.IsProductDefective,
                    WasteData = productItem.WasteData,
                };
                // Unit VAT is the difference of the rounded inclusive and exclusive unit prices.
                // VatRatePercent above comes from the multiplier, for example 1.21 * 100 - 100 =
                // 21.00.
                itemOrderDetail.VatAmount = Math.Round(itemOrderDetail.ProductPriceInclVat - itemOrderDetail.ProductPriceExclVat, 2, MidpointRounding.AwayFromZero);
                itemOrderDetail.TotalVatAmount = Math.Round(itemOrderDetail.TotalProductPriceInclVat - itemOrderDetail.TotalProductPriceExclVat, 2, MidpointRounding.AwayFromZero);
                // SubTotal of a detail row is its VAT-inclusive line total.
                itemOrderDetail.SubTotal = itemOrderDetail.TotalProductPriceInclVat;

                listOrderDetail.Add(itemOrderDetail);
            }

            // The data context stays open until the customer query below has run; FirstOrDefault
            // runs that query before the using block disposes it.
            using (var objDB = new BaseDA())
            {
                // One server timestamp is read once and shared by reportingDate, createdAt and
                // updatedAt, so all three are equal.
                var modifiedDateTime = ApplicationVariables.ServerDateTime;
                var listOrderDetails = new List<OrderDetails>();
                // The second pass maps each OrderVM detail to an OrderDetails entity; combo lines
                // also add their child products right after the parent row.
                foreach (var item in listOrderDetail)
                {
                    var itemDetails = new OrderDetails
                     {
                        OrderId = objOrderVM.OrderId,
                        LineNumber = item.LineNumber,
                        ProductId = item.ProductId,
                        Quantity = item.Quantity,
                        ProductPriceInclVat = item.ProductPriceInclVat,
                        ProductPriceExclVat = item.ProductPriceExclVat,
                        TotalProductPriceInclVat = item.TotalProductPriceInclVat,
                        TotalProductPriceExclVat = item.TotalProductPriceExclVat,
                        PurchasePrice = item.PurchasePrice,
                        VatRateMultiplier = Convert.ToDouble(item.VatRateMultiplier),
                        VatRatePercent = item.VatRatePercent,
                        VatAmount = item.VatAmount,
                        TotalVatAmount = item.TotalVatAmount,
                        DiscountPercentage = item.DiscountPercentage,
                        ProductDiscount = (decimal?)item.ProductDiscount,
                        TotalProductDiscount = item.TotalProductDiscount,
                        ProductName = item.ProductName,
                        SubTotal = item.SubTotal,
                        IsCombo = item.IsCombo,
                        ChildProductsOnReceipt = item.ChildProductsOnReceipt,
                        CartIndexUuid = item.CartIndexUuid,
                        WeightUnit = item.WeightUnit,
                        Comment = item.ProductComment,
                        IsProductDefective = item.IsProductDefective,
                        PriceRuleId = item.PriceRuleId,
                        PriceRuleName = item.PriceRuleName,
                    };
                    listOrderDetails.Add(itemDetails);

                    // For a combo, the child rows come from TilesModel.GetComboProducts, which is
                    // given the take-away flag, quantity, discount percentage and total discount
                    // of the parent line.
                    if (item.IsCombo)
                    {
                        int productId = item.ProductId;
                        var tilesModel = new TilesModel();
                        var comboChildProducts = tilesModel.GetComboProducts(productId, item.IsComboTakeAway, item.Quantity, item.DiscountPercentage, item.TotalProductDiscount);
                        if (comboChildProducts != null && comboChildProducts.Any())
                        {
                            foreach (var tilesVM in comboChildProducts)
                            {
                                // Each child row shares the parent's LineNumber and CartIndexUuid
                                // and records the parent in ComboParentProductId. That is how the
                                // children stay grouped with their combo in the details list.
                                var comboChildProductDetails = new OrderDetails()
                                {
                                    OrderId = objOrderVM.OrderId,
                                    LineNumber = itemDetails.LineNumber,
                                    ProductId = tilesVM.ProductId,
                                    Quantity = tilesVM.ComboChildQuantity,
                                    ProductPriceInclVat = tilesVM.BillUnitProductPriceInclVat,
                                    ProductPriceExclVat = tilesVM.BillUnitProductPriceExclVat,
                                    TotalProductPriceInclVat = item.IsComboTakeAway ? tilesVM.TotalTakeAwayPriceInclVat : tilesVM.TotalProductPriceInclVat,
                                    TotalProductPriceExclVat = tilesVM.BillUnitProductPriceExclVat * tilesVM.ComboChildQuantity,
                                    PurchasePrice = tilesVM.ProductPurchasePrice,
                                    VatRateMultiplier = Convert.ToDouble(tilesVM.BillProductVatRateMultiplier),
                                    VatRatePercent = Convert.ToDecimal(Math.Round((tilesVM.BillProductVatRateMultiplier * 100 - 100), 2, MidpointRounding.AwayFromZero)),
                                    DiscountPercentage = item.DiscountPercentage,
                                    ProductDiscount = Math.Round((tilesVM.TotalDiscount / tilesVM.ComboChildQuantity), 2, MidpointRounding.AwayFromZero),
                                    TotalProductDiscount = tilesVM.TotalDiscount,
                                    ProductName = tilesVM.ProductName,
                                    IsCombo = false,
                                    ComboParentProductId = item.ProductId,
                                    ChildProductsOnReceipt = false,
                                    CartIndexUuid = item.CartIndexUuid,
                                    PriceRuleId = item.PriceRuleId,
                                    PriceRuleName = item.PriceRuleName
                                };
                                // Unlike the top-level rows, the child VAT amounts are plain
                                // differences and are not rounded.
                                comboChildProductDetails.VatAmount = comboChildProductDetails.ProductPriceInclVat - comboChildProductDetails.ProductPriceExclVat;
                                comboChildProductDetails.TotalVatAmount = comboChildProductDetails.TotalProductPriceInclVat - comboChildProductDetails.TotalProductPriceExclVat;
                                comboChildProductDetails.SubTotal = comboChildProductDetails.TotalProductPriceInclVat;

                                listOrderDetails.Add(comboChildProductDetails);
                            }

                            // Once children exist, the parent's unit exclusive price and total VAT
                            // are recomputed from its own totals. This runs only when
                            // GetComboProducts returned at least one child.
                            itemDetails.ProductPriceExclVat = itemDetails.TotalProductPriceExclVat / itemDetails.Quantity;
                            itemDetails.TotalVatAmount = itemDetails.TotalProductPriceInclVat - itemDetails.TotalProductPriceExclVat;
                            
                            
                        }
                    }
                }

                // The header is built from objOrderVM and the server timestamp. The details list,
                // including combo children, goes through OrderHelper.MapToDetailsDtoList.
                var orderDTO = new OrderDTO
                {
                    orderId = objOrderVM.OrderId,
                    posId = objOrderVM.PosId,
                    posUserId = UserInfoDTO.SellerId,
                    totalPriceIncludingVat = objOrderVM.TotalPriceInclVat,
                    totalPriceExcludingVat = objOrderVM.TotalPriceExclVat,
                    totalDiscount = objOrderVM.TotalDiscount,
                    averageDiscountPercentage = (float?)objOrderVM.AverageDiscountPercentage,
                    roundOffAmount = objOrderVM.RoundOff,
                    totalPay = objOrderVM.TotalPay,
                    totalVat = objOrderVM.TotalVat,
                    comments = objOrderVM.Comments,
                    orderReference = objOrderVM.OrderReference,
                    returnPaymentDescription = objOrderVM.ReturnPaymentDescription,
                    reportingDate = modifiedDateTime,
                    isReturn = objOrderVM.IsReturn,
                    returnOrderNumber = objOrderVM.ReturnOrderNumber,
                    ReceiptCopyCount = 0,
                    createdAt = modifiedDateTime,
                    updatedAt = modifiedDateTime,
                    isTakeaway = objOrderVM.IsOrderTakeAway,

                    order_details = OrderHelper.MapToDetailsDtoList(listOrderDetails, objOrderVM.OrderId),
                    receiptType = objOrderVM.ReceiptType,
                    receiptTypeValue = objOrderVM.ReceiptTypeValue,
                    orderHandlingReceiptNumber = (!string.IsNullOrWhiteSpace(objOrderVM.OrderHandlingReceiptNumber)) ? objOrderVM.OrderHandlingReceiptNumber.Trim() : objOrderVM.OrderHandlingReceiptNumber
                };

                // With no customer the order is still saved, and customer_info stays unset.
                if (objOrderVM.CustomerUuid != Guid.Empty) // customerUuid can be empty and save !
                {
                    // Reads the customer row matching the basket's CustomerUuid and projects it to
                    // a CustomerDTO; when no row matches, FirstOrDefault leaves customer_info
                    // null.
                    orderDTO.customer_info = (from cu in objDB.PTDB.Customers
                                              where cu.CustomerUuid == objOrderVM.CustomerUuid
                                              select new CustomerDTO
                                              {
                                                  customerId = cu.CustomerId,
                                                  name = cu.CustomerName,
                                                  address = cu.Address,
                                                  zip = cu.ZipCode,
                                                  location = cu.Location,
                                                  phoneNumber = cu.PhoneNumber,
                                                  email = cu.Email,
                                                  customerUuid = cu.CustomerUuid,
                                                  isActive = cu.IsActive,
                                                  isDeleted = cu.IsDeleted,
                                                  createdAt = cu.CreatedDateTime,
                                                  createdBy = cu.CreatedBy,
                                                  updatedAt = cu.UpdatedDateTime,
                                                  updatedBy = cu.UpdatedBy,
                                                  comment = cu.Comment
                                              }).FirstOrDefault();
                }

                return orderDTO;
            }
        }
        #endregion
        #region Command Functions

        /// <summary>
        /// Proceeds for quick payments functionality. Shows payment dialog if any option is selected
        /// </summary>
        private void QuickPayCommandExecute()
        {
            // The quick-pay journal event is written before any check, so it is logged even when
            // the steps below stop the command.
            ApplicationVariables.ObjJournalModel.InsertJournalEvent(
                   Enums.EnumJournalEventCodes.Other.ToString(),
                   _langDataVM.GetLangDictValue(Enums.EnumJournalEventText.JournalQuickPayment.ToString(), "Quick payment entered") ?? "", UserInfoDTO.SellerId);

            // A table with a board option must allow interaction and accept an immutable lock
            // before payment can go on. Either failure ends the command before the wait cursor is
            // shown.
            if (SelectedBasketsViewModel.SelectedBasket.CartTableObject?.BoardOption != null)
            {
                var boardManagementViewModel = new ViewModelLocator().BoardManagementViewModel;
                bool boardInteractionCanBeDone = boardManagementViewModel.IsBoardInteractionCanBeDone(SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId);
                if (!boardInteractionCanBeDone)
                    return;
                bool successfull = boardManagementViewModel.TrySetImmutableLockForTable(SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId);
                if (!successfull)
                    return;

                // Once locked, the table's board option is set to regular sales.
                SelectedBasketsViewModel.SelectedBasket.CartTableObject.BoardOption = BoardOptions.RegularSales;
            }
            // A failed PaymentValidation also returns before the wait cursor, so no hide call is
            // needed on these early paths.
            if (!PaymentValidation())
            {
                return;
            }

            PTWindowStack.ShowWaitCursor();
            try
            {
                // Same as: adding customers is not allowed, or the basket has a customer name.
                // Otherwise the else branch shows a mandatory-customer alert.
                if (!PosHandler.IsAllowAddCustomer || (PosHandler.IsAllowAddCustomer && !String.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName)))
                {
                    // Both flags are reset before any payment flow starts.
                    _isModifiedValue = false;
                    _isCardButtonPressed = false;
                    // A positive amount to pay goes to the configured quick-pay method. Negative
                    // and zero amounts are handled by the branches below.
                    if (SelectedBasketsViewModel.SelectedBasket.TotalPay > 0)
                    {
                        if (PosHandler.UseCustomerDisplay)
                        {
                            CustomerDisplayHandler.SendToDisplay(SelectedBasketsViewModel.SelectedBasket.TotalPay, SelectedBasketsViewModel.SelectedBasket.TotalPay, false);
                        }

                        //if any product gets negative quantity then switch the basket to return mode
                        if (SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Any(p => p.Quantity < 0))
                        {
                            SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true, null);
                        }

                        // The amount box is prefilled with the remaining amount to pay before gift
                        // cards, credit notes and payment type visibility are set up.
                        TxtAmount = _leftToPay;

                        ManageGiftCardsAndCreditNotes();

                        PaymentTypesVisibilitySetup();

                        // QuickPayMethod is compared as a plain string. Any value other than the
                        // four handled here shows nothing more.
                        if (PosHandler.QuickPayMethod == "IntegratedTerminal")
                        {
                            // The integrated terminal flow first opens the payment view in quick
                            // mode, then starts the terminal payment.
                            PaymentCommandExecute(true);
                            TerminalPaymentCommandExecute();
                        }
                        else if (PosHandler.QuickPayMethod == "ManualTerminal")
                        {
                            TerminalManualPaymentCommandExecute();
                        }
                        else if (PosHandler.QuickPayMethod == "Cash")
                        {
                            CashPaymentCommandExecute();
                        }
                        else if (PosHandler.QuickPayMethod == "CustomerVoucher" &&
                                 ModulesHandler.IsActiveCustomerVoucher && !SelectedBasketsViewModel.SelectedBasket.IsHavePrefillVouchers)
                        {
                            CustomerVoucherPaymentCommandExecute();
                            SetFocusOnTxtSearch();
                        }
                    }
                    else if (SelectedBasketsViewModel.SelectedBasket.TotalPay < 0)
                    {
                        // A negative total asks whether to refund in cash or by credit note. The
                        // last two arguments are the keys later read back through OkText.
                        var continueToPay = new ucQuestionMessageBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), _langDataVM.GetLangDictValue("NeagtiveOrderTotalOption", "how do you want to handle the negative order value?"), _langDataVM.GetLangDictValue("GiveCashBack", "Give cash back"), String.Empty, true, _langDataVM.GetLangDictValue("GiveCreditNote", "Give credit note"), false, "GiveCashBack", "GiveCreditNote");

                        // When the dialog is not confirmed, nothing happens and the basket stays
                        // as it was.
                        if (continueToPay.ShowDialog() == true)
                        {
                            // Cash back records a cash payment whose Amount and PaidAmount equal
                            // the negative TotalPay, switches the basket to return mode, opens the
                            // drawer and closes the order view.
                            if (continueToPay.OkText == "GiveCashBack")
                            {
                                //hard coded value for adding Cash Type in list
                                _listPayment.Add(new PaymentVM
                                {
                                    PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                                    PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId,
                                    Amount = SelectedBasketsViewModel.SelectedBasket.TotalPay,
                                    PaidAmount = SelectedBasketsViewModel.SelectedBasket.TotalPay
                                });

                                SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true, null);
                                CoreHelper.OpenCashDrawer();
                                CloseOrderView(false, false);
                            }
                            else if (continueToPay.OkText == "GiveCreditNote")
                            {
                                // A credit note number is drawn again until it exists neither in
                                // the database nor in _listTempNumbers.
                                int intCreditLastNumber;
                                string newCreditNoteNumber;
                                do
                                {
                                    using (var randomNumber = RandomNumberGenerator.Create())
                                    {
                                        var randomBytes = new byte[4];
                                        randomNumber.GetBytes(randomBytes);
                                        // Four bytes from the cryptographic generator, taken
                                        // modulo 99999998 and plus one, give a value from 1 to
                                        // 99999998.
                                        intCreditLastNumber = (int)(BitConverter.ToUInt32(randomBytes, 0) % 99999998) + 1;
                                    }
                                    // The number is "2", then the POS number, then the random
                                    // value padded to eight digits. Example: POS number 3 and
                                    // random value 42 give "2300000042".
                                    newCreditNoteNumber = "2" + PosHandler.PosNumber + intCreditLastNumber.ToString().PadLeft(8, '0');
                                } while (_salesOrderModel.IsCreditNoteNumberExists(newCreditNoteNumber.Trim()) || _listTempNumbers.Contains(newCreditNoteNumber));

                                // The credit note value is the basket total with its sign flipped.
                                // Example: a total of -15.50 gives OriginalAmount and RestAmount
                                // of 15.50.
                                var creditNote = new CreditNotesVM
                                {
                                    CreditNoteNumber = newCreditNoteNumber,
                                    OriginalAmount = -SelectedBasketsViewModel.SelectedBasket.Total,
                                    RestAmount = -SelectedBasketsViewModel.SelectedBasket.Total
                                };
                                _listCreditNotes.Add(creditNote);

                                SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true, null);
                                // Closing the order view with the first argument set to true here,
                                // unlike the cash back path. The journal entry with the formatted
                                // credit note value is written after that.
                                CloseOrderView(true, false);
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(
                                                            Enums.EnumJournalEventCodes.Other.ToString(),
                                                            _langDataVM.GetLangDictValue(Enums.EnumJournalEventText.JournalCreditNotesGenerated.ToString(), "Credit note is generated.") + " " + _langDataVM.GetLangDictValue("CreditNoteValue", "Credit Note value") + ": " + creditNote.OriginalAmount.ToString("N", CultureInfo.CurrentCulture),
                                                            UserInfoDTO.SellerId);
                            }
                        }
                    }
                    else if (SelectedBasketsViewModel.SelectedBasket.TotalPay == 0 && SelectedBasketsViewModel.IsBasketIsNotEmpty)
                    {
                        // A zero total closes the order only when the basket holds products; a
                        // zero total on an empty basket does nothing.
                        CloseOrderView(false, false);
                    }
                }
                else
                {
                    var okMsg = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgOrderWithoutCustNotAllowed",
                    "Customer name is mandatory to create an order!"), true);
                    okMsg.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the wait cursor below is always hidden on
                // paths that reached ShowWaitCursor.
                AppLog.Error("RestaurantSalesViewModel", "QuickPayCommandExecute", ex.ToString(), "");
            }
            PTWindowStack.HideWaitCursor();
        }

        /// <summary>
        /// Invokes function for displaying the On Hold Orders view
        /// </summary>
        private void ViewOnHoldCommandExecute()
        {
            try
            {
                // A new ViewModelLocator is created here and passed on; SwitchToHoldOrdersView
                // reads HoldOrdersViewModel from it.
                var vml = new ViewModelLocator();
                SwitchToHoldOrdersView(vml);
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ViewOnHoldCommandExecute", ex.ToString(), "");
            }
        }


        #endregion

        /// <summary>
        /// Passes the current sales view to the hold-orders view model, then opens HoldOrdersView
        /// and hides the sales view. Errors are only logged.
        /// </summary>
        private void SwitchToHoldOrdersView(ViewModelLocator vml)
        {
            try
            {
                vml.HoldOrdersViewModel.m_rsView = this._restaurantSalesView;
                PTWindowStack.OpenAnotherWindowAndHideOld(new HoldOrdersView(), this._restaurantSalesView);
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SwitchToHoldOrdersView", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Opens the split bill window. It hides the board management view when one is current and
        /// active, and the sales view otherwise.
        /// </summary>
        private void SwitchToSplitBillView(ViewModelLocator vml)
        {
            try
            {
                BoardManagementView boardManagementView = null;
                if (BoardManagementView.Current?.IsActive == true)
                {
                    boardManagementView = BoardManagementView.Current;
                }

                vml.SplitBillViewModel.m_rsView = this._restaurantSalesView;
                // The split bill view model gets the board view, or null, alongside the sales
                // view, so it knows which window it was opened from.
                vml.SplitBillViewModel.boardManagementView = boardManagementView;
                SplitBillView splitBillView = new SplitBillView();
                // A "Clean" message is sent to SplitBillViewModel before the window is shown, so
                // the new window starts from reset state.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("Clean", "SplitBillViewModel");
                if (boardManagementView != null)
                {
                    PTWindowStack.OpenAnotherWindowAndHideOld(splitBillView, boardManagementView);
                }
                else
                {
                    PTWindowStack.OpenAnotherWindowAndHideOld(splitBillView, this._restaurantSalesView);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SwitchToSplitBillView", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Opens the split total window over the sales view, the same way: hand over the view, send
        /// "Clean", then open the window and hide the old one. Errors are only logged.
        /// </summary>
        private void SwitchToSplitTotalView(ViewModelLocator vml)
        {
            try
            {
                vml.SplitTotalViewModel._restaurantSalesView = this._restaurantSalesView;
                SplitTotalView splitTotalView = new SplitTotalView();
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("Clean", "SplitTotalViewModel");
                PTWindowStack.OpenAnotherWindowAndHideOld(splitTotalView, this._restaurantSalesView);
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SwitchToSplitTotalView", ex.ToString(), "");
            }
        }
    }
}
