/*
 * Builds a sales receipt for a finished order and prints it along with its companion slips: gift
 * cards, credit notes, Byttelapp slips and kitchen Bong tickets. The constructor only stores the
 * order context. PrintReceipt then uses the receipt type and order flags to decide whether a
 * receipt is built at all, and sends it either to a payment terminal (paypoint or verifone
 * operator) or to local printing. On the paypoint path the work runs on a background task that
 * feeds lines one at a time to the shared ApplicationVariables.PointObject, polling isInBankMode
 * until the terminal is free. GenerateGiftCards and GenerateCreditNotes follow the same
 * terminal-or-local split for each item and also add Z-report counters, so every call adds counts
 * again.
 */
using RalraLio.SharedClasses;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model.VM;
using RentaRa.SmartWaves;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Verifone.Vim.Api.Parameters;

namespace RentaRa.Print
{
    public class Printing
    {

        /// <summary>
        /// Set to true while the paypoint background task runs, and set back to false both on
        /// success and in its catch block.
        /// </summary>
        bool isPrintNGoInProcess { get; set; }
        /// <summary>
        /// Holds the caller's list reference, so clearing it after a kitchen ticket prints also
        /// empties the caller's list.
        /// </summary>
        private List<TilesVM> listBongChangeProduct { get; }
        private Model.SalesOrderModel salesOrderModel { get; }
        private bool isActiveTakeAwayMode { get; }
        private List<CreditNotesVM> listCreditNotes { get; }
        /// <summary>
        /// Replaced by GenerateGiftCards whenever that method is given a list, so after the
        /// paypoint flow it points at the task's copy.
        /// </summary>
        public List<GiftCardsVM> listGiftCards { get; private set; }
        private List<TilesVM> listComboProduct { get; }
        private List<PaymentVM> listPayment { get; }
        private OrderVM orderVM { get; }
        private List<TilesVM> listTileProduct { get; }
        private Guid customerUuid { get; }
        private string receiptTypeDBTxt { get; }
        /// <summary>
        /// Printed as the voucher rest amount only when one of the payments used the customer
        /// voucher payment type.
        /// </summary>
        private decimal giftCardRestAmount { get; }
        /// <summary>
        /// Compared with the localized "On" text, so the Byttelapp slip depends on the same
        /// language dictionary that produced this value.
        /// </summary>
        private string switchIsByttelapp { get; }
        private LanguageDataViewModel langDataVM { get; }
        private string customerName { get; }
        private TablesVM cartTableObject { get; }
        /// <summary>
        /// Optional; when it or its Data is null, the receipt carries no SmartWaves loyalty totals
        /// for this order.
        /// </summary>
        private RegisterPurchaseResponse smartWavesPurchaseRequest { get; }

        /// <summary>
        /// Stores the references it is given without copying them, so name stamping on gift cards
        /// and credit notes, and the clearing of the Bong change list, are visible to the caller.
        /// </summary>
        public Printing(List<TilesVM> listBongChangeProduct, Model.SalesOrderModel salesOrderModel, bool isActiveTakeAwayMode, List<CreditNotesVM> listCreditNotes, List<GiftCardsVM> listGiftCards, List<TilesVM> listComboProduct, List<PaymentVM> listPayment, OrderVM orderVM, List<TilesVM> listTileProduct, Guid customerUuid, string receiptTypeDBTxt, decimal giftCardRestAmount, string switchIsByttelapp, LanguageDataViewModel langDataVM, string customerName, TablesVM cartTableObject,RegisterPurchaseResponse smartWavesPurchaseRequest=null)
        {
            this.listBongChangeProduct = listBongChangeProduct;
            this.salesOrderModel = salesOrderModel;
            this.isActiveTakeAwayMode = isActiveTakeAwayMode;
            this.listCreditNotes = listCreditNotes;
            this.listGiftCards = listGiftCards;
            this.listComboProduct = listComboProduct;
            this.listPayment = listPayment;
            this.orderVM = orderVM;
            this.listTileProduct = listTileProduct;
            this.customerUuid = customerUuid;
            this.receiptTypeDBTxt = receiptTypeDBTxt;
            this.giftCardRestAmount = giftCardRestAmount;
            this.switchIsByttelapp = switchIsByttelapp;
            this.langDataVM = langDataVM;
            this.customerName = customerName;
            this.cartTableObject = cartTableObject;
            this.smartWavesPurchaseRequest = smartWavesPurchaseRequest;
        }

        /// <summary>
        /// bankAxept lines go onto the receipt. isSplit skips the prefill-voucher balance.
        /// isConnectionToTermialForPrintNGo requests terminal printing, which is honoured only when
        /// PosHandler.IsPrintNGoReadyToPrint is also true. isFromIntegratedTerminal applies the
        /// auto-print rule and keeps the receipt text when printing is declined.
        /// </summary>
        public void PrintReceipt(List<string> bankAxept, bool isSplit = false, bool isConnectionToTermialForPrintNGo = false,bool isFromIntegratedTerminal=false)
        {
            try
            {
                // Starts as true, so only the integrated-terminal flow ever consults the
                // auto-print rule.
                bool isPrint = true;

                if (isFromIntegratedTerminal)
                {
                    isPrint = CheckFotPrining();
                }

                Common.Receipt receipt = null;
                var receiptString = string.Empty;

                    // A receipt is built for type "print", or for "email"/"sms" only when the
                    // order is negative, an invoice payment or offline; for example, an ordinary
                    // online "sms" order goes to the else branch and gets at most a Byttelapp
                    // slip. A null receiptTypeDBTxt throws here and is logged by the outer catch.
                    if (((receiptTypeDBTxt.Equals("email") || receiptTypeDBTxt.Equals("sms"))
                        && (orderVM.IsNegativeOrder || orderVM.IsInvoicePaymentOrder || orderVM.IsOfflineTransaction))
                        || (receiptTypeDBTxt.Equals("print")))

                {
                    #region Gerenarte Receipt
                    receipt = new Common.Receipt(listTileProduct, 1, listComboProduct);
                    receipt.AddOrder(orderVM);
                    receipt.AddPayments(listPayment);
                    receipt.AddBankAxept(bankAxept);


                    // Adds the voucher rest amount only if some payment's type id matches the
                    // customer voucher type.
                    if (listPayment.Exists(x => x.PaymentTypeId == PaymentTypesHandler.CustomerVoucherPaymentTypeId))
                    {
                        receipt.AddVoucherRestAmount(giftCardRestAmount);
                    }

                    if (!isSplit)
                    {
                        // Sums price excluding VAT times quantity over prefill-voucher lines. For
                        // example, one line at 200 with quantity 1 gives 200, which is above 0, so
                        // the server voucher balance is added. Split payments never reach this
                        // check.
                        if (listTileProduct.Where(x => x.IsPrefillVoucher).Sum(x => x.ProductPriceExclVat * x.Quantity) > 0)
                        {
                            receipt.AddVoucherRestAmount(ApplicationVariables.ServerVoucherBalance);
                        }
                    }

                    //check bytteapp active or not
                    if (ModulesHandler.IsActiveByttelapp && switchIsByttelapp == langDataVM.GetLangDictValue("On", "On"))
                    {
                        // Marks the receipt so it also carries the Byttelapp state; the same
                        // module and "On" switch test gates PrintByttelapp.
                        receipt.SetByttelappStatus(true);
                    }

                    //check smart waves activated or not
                    if (ModulesHandler.IsActiveSmartWaves && smartWavesPurchaseRequest != null && smartWavesPurchaseRequest.Data != null)
                    {
                        //will add smartwaves info in receipt
                        receipt.AddSmartWavesInfo(smartWavesPurchaseRequest.Data.TotalAppliedLoyaltyDiscount, smartWavesPurchaseRequest.Data.TotalBonusPointsEarned);
                    }
                    else
                    {
                        // Reached when the SmartWaves module is off or when there is no purchase
                        // response or response Data.
                        receipt.RemoveSmartWavesInfo();
                    }
                    #endregion

                    // With no product lines nothing is printed, not even the Byttelapp slip, and
                    // receiptString stays empty.
                    if (listTileProduct.Count > 0)
                    {

                        // The single & evaluates both flags; since both are plain bools, the
                        // result equals &&. Terminal printing needs both the ready flag and the
                        // caller's request.
                        if (PosHandler.IsPrintNGoReadyToPrint & isConnectionToTermialForPrintNGo)
                        {
                            
                            // Each string in this list is sent to the terminal as a separate job.
                            // If the list is null or empty, or the operator is neither paypoint
                            // nor verifone, nothing at all is printed: no receipt, gift cards,
                            // credit notes or kitchen ticket.
                            var tempListDataToPrint = receipt.PrintReceiptPrintNGo();

                            if (tempListDataToPrint != null && tempListDataToPrint.Count > 0)
                            {
                                // Shallow copies taken before the background task starts, so it
                                // iterates a fixed set of entries even if the caller later changes
                                // the member lists; the items themselves are still shared with the
                                // originals.
                                List<GiftCardsVM> tempGiftCards = new List<GiftCardsVM>(listGiftCards);
                                List<CreditNotesVM> tempCreditNotes = new List<CreditNotesVM>(listCreditNotes);
                                List<TilesVM> tempListTileProduct = new List<TilesVM>(listTileProduct);
                                TablesVM tempCartTableObject = cartTableObject;
                                string tempCustomer = customerName;
                                bool tempIsActiveTakeAwayMode = isActiveTakeAwayMode;
                                List<TilesVM> tempListComboProduct = new List<TilesVM>(listComboProduct);
                                List<TilesVM> tempListBongChangeProduct = new List<TilesVM>(listBongChangeProduct);

                                // The operator setting is a string, compared here with the enum
                                // member's name.
                                if (PosHandler.TerminalOperator == EnumTerminalOperators.paypoint.ToString()) // terminal operator
                                {
                                    // PrintReceipt returns without waiting for this task, so its
                                    // exceptions never reach the outer catch; they are logged by
                                    // the inner one instead.
                                    Task.Run(() =>
                                    {
                                        try
                                        {
                                            isPrintNGoInProcess = true;

                                            // An empty Guid means the order has no customer, so
                                            // the names are left unchanged.
                                            if (customerUuid != default(Guid))
                                            {
                                                string tempCustomerName = salesOrderModel.GetCustomerName(customerUuid);
                                                tempGiftCards.ForEach(g => g.CustomerName = tempCustomerName);
                                                tempCreditNotes.ForEach(g =>
                                                {
                                                    g.CustomerUuid = customerUuid;
                                                    g.CustomerName = tempCustomerName;
                                                });
                                            }

                                            foreach (var item in tempListDataToPrint)
                                            {
                                                // A line is sent only if the terminal is idle at
                                                // that moment; a line met while the terminal is busy
                                                // is skipped, not retried.
                                                if (ApplicationVariables.PointObject.isInBankMode == 0)
                                                {
                                                    ApplicationVariables.PointObject.setAdminData(item, (int)Forms.RECEIPTS);
                                                    ApplicationVariables.PointObject.startAdmin(12344);
                                                    // The display text is read right after starting the
                                                    // job, before the wait loop below, and is checked
                                                    // after the terminal returns to idle.
                                                    var displayText = ApplicationVariables.PointObject.display;
                                                    // Polls every 100 ms until the terminal leaves bank
                                                    // mode, with no timeout, so a terminal that stays
                                                    // busy keeps this task waiting.
                                                    while (ApplicationVariables.PointObject.isInBankMode != 0)
                                                    {
                                                        Thread.Sleep(100);
                                                    }
                                                    // On this display text or result value the terminal
                                                    // path is abandoned. The flag is cleared so that
                                                    // gift cards, credit notes and the kitchen ticket
                                                    // below print locally, the receipt prints locally,
                                                    // and break skips the remaining lines.
                                                    if (displayText == "PRINT'N GO IKKE AKTIVERT" || ApplicationVariables.PointObject.result.ToString() == "33")
                                                    {
                                                        AppLog.Info("print n go is not active. Printing => PrintReceipt");
                                                        isConnectionToTermialForPrintNGo = false;
                                                        receiptString = receipt.PrintReceiptLatest(isPrint);
                                                        if (ModulesHandler.IsActiveByttelapp && switchIsByttelapp == langDataVM.GetLangDictValue("On", "On"))
                                                        {
                                                            Byttelapp byttelapp5 = new Byttelapp(listTileProduct, 1, listComboProduct);//Byttelapp
                                                            byttelapp5.AddOrder(orderVM);
                                                            byttelapp5.PrintByttelapp(true);
                                                        }
                                                        break;
                                                    }

                                                }
                                            }

                                            //generate Gift card

                                            if (tempGiftCards != null && tempGiftCards.Count > 0)
                                            {
                                                // Passing the copy makes GenerateGiftCards replace
                                                // listGiftCards with it, so the names stamped above
                                                // are kept.
                                                GenerateGiftCards(isConnectionToTermialForPrintNGo, tempGiftCards);
                                            }
                                            if (tempCreditNotes != null && tempCreditNotes.Count > 0)
                                            {
                                                // GenerateCreditNotes works on listCreditNotes
                                                // itself; its items are the same objects as the
                                                // copy's, so the names stamped above are already on
                                                // them.
                                                GenerateCreditNotes(isConnectionToTermialForPrintNGo);
                                            }

                                            if (ModulesHandler.IsActiveKitchenPrinters)
                                            {
                                                // A kitchen ticket is needed if any line marked for
                                                // Bong printing is not yet bonged, or else if any
                                                // change line is not bonged. For example, if all
                                                // tiles are bonged but one change line is not, a
                                                // ticket still prints.
                                                bool anyBongNotBonged = tempListTileProduct.Any(t => t.IsPrintOnBong && !t.IsBonged);
                                                if (!anyBongNotBonged)
                                                {
                                                    anyBongNotBonged = tempListBongChangeProduct.Any(m => !m.IsBonged);
                                                }
                                                if (anyBongNotBonged)
                                                {
                                                    Bong bong = new Bong(tempListTileProduct, tempCartTableObject, tempCustomer, tempIsActiveTakeAwayMode, tempListComboProduct, tempListBongChangeProduct);
                                                    bong.Print(isConnectionToTermialForPrintNGo);
                                                    // Clears the member list, which is the caller's
                                                    // list; the Bong keeps its own copy of the entries.
                                                    listBongChangeProduct.Clear();
                                                }
                                            }
                                            isPrintNGoInProcess = false;
                                        }
                                        catch (Exception ex)
                                        {
                                            isPrintNGoInProcess = false;
                                            RentaRa.Common.AppLog.Error("Printing", "PrintReceipt", "Error in Print n Go: " + ex.ToString(), "");
                                        }
                                    });
                                }

                                else if (PosHandler.TerminalOperator== EnumTerminalOperators.verifone.ToString())
                                {

                                     // The verifone path runs on the calling thread: the receipt
                                     // is queued with the printing service and also kept in
                                     // ApplicationVariables.LastVerifoneReceipt.
                                     PrintParameters printParameters = receipt.GetReceiptForV400mTerminal();
                                     PosHandler.VerifonePrintingService.AddToPrint(printParameters);
                                     ApplicationVariables.LastVerifoneReceipt = printParameters;



                                    // Same customer stamping as on the paypoint path; it changes
                                    // items shared with listGiftCards and listCreditNotes.
                                    if (customerUuid != default(Guid))
                                    {
                                        string tempCustomerName = salesOrderModel.GetCustomerName(customerUuid);
                                        tempGiftCards.ForEach(g => g.CustomerName = tempCustomerName);
                                        tempCreditNotes.ForEach(g =>
                                        {
                                            g.CustomerUuid = customerUuid;
                                            g.CustomerName = tempCustomerName;
                                        });
                                    }

                                    // The copy is only used for the count; GenerateGiftCards is
                                    // called without it and iterates listGiftCards.
                                    if (tempGiftCards.Count > 0)
                                    {
                                        //generate gift card
                                        GenerateGiftCards(isConnectionToTermialForPrintNGo);
                                    }

                                    if (tempCreditNotes.Count > 0)
                                    {
                                        GenerateCreditNotes(isConnectionToTermialForPrintNGo);
                                    }

                                    // Queued after the receipt, gift cards and credit notes, so
                                    // the Byttelapp slip comes later in the verifone print queue.
                                    if (receipt.IsByttelapp())
                                    {
                                        Byttelapp byttelapp = new Byttelapp(listTileProduct, 1, listComboProduct);//Byttelapp
                                        byttelapp.AddOrder(orderVM);
                                        PrintParameters printParametersByttelapp = byttelapp.GetExchangeReceiptV400m();
                                        PosHandler.VerifonePrintingService.AddToPrint(printParametersByttelapp);
                                    }

                                    if (ModulesHandler.IsActiveKitchenPrinters)
                                    {
                                        bool anyBongNotBonged = tempListTileProduct.Any(t => t.IsPrintOnBong && !t.IsBonged);
                                        if (!anyBongNotBonged)
                                        {
                                            anyBongNotBonged = tempListBongChangeProduct.Any(m => !m.IsBonged);
                                        }
                                        if (anyBongNotBonged)
                                        {
                                            // The same not-yet-bonged test as on the paypoint
                                            // path, followed by the same clearing of the caller's
                                            // change list.
                                            Bong bong = new Bong(tempListTileProduct, tempCartTableObject, tempCustomer, tempIsActiveTakeAwayMode, tempListComboProduct, tempListBongChangeProduct);
                                            bong.Print(isConnectionToTermialForPrintNGo);
                                            listBongChangeProduct.Clear();
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // For local printing the Byttelapp slip is printed before the receipt.
                            PrintByttelapp();

                            // Keeps the receipt text returned by PrintReceiptLatest so it can be
                            // stored below when printing was declined.
                            receiptString = receipt.PrintReceiptLatest(isPrint);
                        }
                    }

                }

                else
                {
                    // No receipt is built here; only the Byttelapp slip prints, if that module is
                    // active and switched on.
                    PrintByttelapp();
                }

                // On the terminal branches receiptString is still empty at this point, so only the
                // local branch stores real text.
                if (isFromIntegratedTerminal && !isPrint)
                {
                    ApplicationVariables.LastTerminalReceipt = receiptString;
                }

            }
            catch (Exception ex)
            {
                RentaRa.Common.AppLog.Error("Printing", "PrintReceipt", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Returns false for the NotPrint rule. For Ask it shows a modal question and returns false
        /// unless ShowDialog returns exactly true, so closing the dialog counts as no. Any other
        /// rule returns true.
        /// </summary>
        private bool CheckFotPrining()
        {
            if (PosHandler.AutoPrintReceiptRule == EnumAutoPrintReceiptRule.NotPrint)
            {
                return false;
            }

            if (PosHandler.AutoPrintReceiptRule == EnumAutoPrintReceiptRule.Ask)
            {
                ucQuestionMessageBox confirmPrint = new ucQuestionMessageBox(langDataVM.GetLangDictValue("lblPrintReceipt", "Print receipt"), langDataVM.GetLangDictValue("msgConfirmPrintReceipt", "Do you want to print the receipt?"), langDataVM.GetLangDictValue("lblYes", "Yes"), langDataVM.GetLangDictValue("lblNo", "No"));
                if (confirmPrint.ShowDialog() != true)
                {
                    return false;
                }
            }

            return true;
        }



        /// <summary>
        /// Prints the Byttelapp slip locally only when the module is active and the switch equals
        /// the localized "On" text.
        /// </summary>
        private void PrintByttelapp()
        {
            if (ModulesHandler.IsActiveByttelapp && switchIsByttelapp == langDataVM.GetLangDictValue("On", "On"))
            {
                Byttelapp byttelapp6 = new Byttelapp(listTileProduct, 1, listComboProduct);//Byttelapp
                byttelapp6.AddOrder(orderVM);
                byttelapp6.PrintByttelapp(true);
            }
        }

        /// <summary>
        /// A non-null list replaces listGiftCards for this and later calls. Each loop pass stamps
        /// the customer name and seller on every card, so the stamping repeats without changing the
        /// result. Only cards that are not give-cash and have RestAmount above 0 are counted and
        /// printed; for example, cards with rest 100 and 0 yield one counter entry worth 100 and
        /// one printout.
        /// </summary>
        public void GenerateGiftCards(bool isConnectionToTermialForPrintNGo = false, List<GiftCardsVM> giftCards = null)
        {
            try
            {
                if (giftCards != null)
                {
                    listGiftCards = giftCards;
                }
                for (int i = 0; i < listGiftCards.Count; i++)
                {
                    if (customerUuid != default(Guid))
                    {
                        string tempCustomerName = salesOrderModel.GetCustomerName(customerUuid);
                        listGiftCards.ForEach(g => g.CustomerName = tempCustomerName);
                    }
                    listGiftCards.ForEach(g => g.SellerName = orderVM.PlacedBy);

                    if (!listGiftCards[i].IsGiveCash && listGiftCards[i].RestAmount > 0)
                    {
                        // The counter is recorded before printing is attempted, so a card is
                        // counted even if printing it then fails.
                        ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfGiftCardsValue.ToString(), 1, UserInfoDTO.SellerId, listGiftCards[i].RestAmount);
                        GiftCard printGiftCard = new GiftCard();
                        printGiftCard.AddGiftCard(listGiftCards[i]);
                        printGiftCard.AddOrderInGiftCard(orderVM);
                        // Decided per card: the terminal needs both the ready flag and the
                        // caller's request, otherwise the card prints locally.
                        if (PosHandler.IsPrintNGoReadyToPrint & isConnectionToTermialForPrintNGo)
                        {
                            if (PosHandler.TerminalOperator == EnumTerminalOperators.paypoint.ToString())
                            {
                                // Waits for the terminal to go idle before building the lines,
                                // then checks again before sending each line.
                                while (ApplicationVariables.PointObject.isInBankMode != 0)
                                {
                                    Thread.Sleep(100);
                                }
                                List<string> listDataToPrint = new List<string>();
                                listDataToPrint = printGiftCard.GenerateGiftCardPrintNGo();
                                if (listDataToPrint != null && listDataToPrint.Count > 0)
                                {
                                    for (int j = 0; j < listDataToPrint.Count; j++)
                                    {
                                        if (ApplicationVariables.PointObject.isInBankMode == 0)
                                        {
                                            ApplicationVariables.PointObject.setAdminData(listDataToPrint[j], (int)Forms.RECEIPTS);
                                            ApplicationVariables.PointObject.startAdmin(12344);
                                            while (ApplicationVariables.PointObject.isInBankMode != 0)
                                            {
                                                Thread.Sleep(100);
                                            }
                                        }
                                    }
                                }
                            }

                            // A separate if rather than else; TerminalOperator holds one string,
                            // so at most one branch runs, and if neither matches the card was
                            // counted but not printed.
                            if (PosHandler.TerminalOperator == EnumTerminalOperators.verifone.ToString())
                            {
                                PrintParameters printParameters = printGiftCard.GetGiftCardV400m();
                                PosHandler.VerifonePrintingService.AddToPrint(printParameters);
                            }
                        }
                        else
                        {
                            // Local printing, used whenever terminal printing was not both ready
                            // and requested.
                            printGiftCard.GenerateGiftCardLatest();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RentaRa.Common.AppLog.Error("Printing", "GenerateGiftCards", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Follows the same flow as GenerateGiftCards but always iterates listCreditNotes, and also
        /// copies customerUuid onto each note.
        /// </summary>
        public void GenerateCreditNotes(bool isConnectionToTermialForPrintNGo = false)
        {
            try
            {
                for (int i = 0; i < listCreditNotes.Count; i++)
                {
                    if (customerUuid != default(Guid))
                    {
                        string tempCustomerName = salesOrderModel.GetCustomerName(customerUuid);
                        listCreditNotes.ForEach(c =>
                        {
                            c.CustomerUuid = customerUuid;
                            c.CustomerName = tempCustomerName;
                        });
                    }
                    listCreditNotes.ForEach(g => g.SellerName = orderVM.PlacedBy);
                    if (!listCreditNotes[i].IsGiveCash && listCreditNotes[i].RestAmount > 0)
                    {
                        // Adds one credit note with its rest amount to the Z-report counters
                        // before the note is printed.
                        ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfCreditNotesValue.ToString(), 1, UserInfoDTO.SellerId, listCreditNotes[i].RestAmount);
                        CreditNote printCreditNote = new CreditNote();
                        printCreditNote.AddCreditNote(listCreditNotes[i]);
                        printCreditNote.AddOrderInCreditNote(orderVM);
                        if (PosHandler.IsPrintNGoReadyToPrint & isConnectionToTermialForPrintNGo)
                        {
                            if (PosHandler.TerminalOperator == EnumTerminalOperators.paypoint.ToString())
                            {
                                while (ApplicationVariables.PointObject.isInBankMode != 0)
                                {
                                    Thread.Sleep(100);
                                }
                                List<string> listDataToPrint = new List<string>();
                                listDataToPrint = printCreditNote.GenerateCreditNotePrintNGo();
                                if (listDataToPrint != null && listDataToPrint.Count > 0)
                                {
                                    for (int j = 0; j < listDataToPrint.Count; j++)
                                    {
                                        if (ApplicationVariables.PointObject.isInBankMode == 0)
                                        {
                                            ApplicationVariables.PointObject.setAdminData(listDataToPrint[j], (int)Forms.RECEIPTS);
                                            ApplicationVariables.PointObject.startAdmin(12344);
                                            while (ApplicationVariables.PointObject.isInBankMode != 0)
                                            {
                                                Thread.Sleep(100);
                                            }
                                        }
                                    }
                                }
                            }
                            // As with gift cards, only one operator branch can match; for any
                            // other operator the note is counted but not printed.
                            if (PosHandler.TerminalOperator == EnumTerminalOperators.verifone.ToString())
                            {
                                PrintParameters printParameters = printCreditNote.GetCreditNoteV400m();
                                PosHandler.VerifonePrintingService.AddToPrint(printParameters);
                            }
                        }
                        else
                        {
                            // Local printing of the credit note, used when terminal printing was
                            // not both ready and requested.
                            printCreditNote.GenerateCreditNoteLatest();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RentaRa.Common.AppLog.Error("Printing", "GenerateCreditNotes", ex.ToString(), "");
            }
        }
    }
}
