using RentaRa.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RentaRa.Data;
using RentaRa.Model.Payment;
using RentaRa.ModelView;
using RentaRa.StockOperationModel;
using BriraDor;
using RentaRa.Model;
using static RentaRa.Common.ThermalPrint;
namespace RentaRa.Common
{
    partial class CashSettlementReport : Receipt
    {

        /// <summary>
        /// Latest report
        /// </summary>
        public void PrintReportLatest(CashSettlement cashSettlementDetails, List<VatTurnover> listVatTurnover,
            List<PaymentMethodTurnover> listPaymentWiseTurnover, List<CategoryTurnover> listCategoryTurnOverDetails,
            List<CategoryWiseProductSales> listCategoryWiseProductSalesDetails, List<ReturnVatTurnover> listReturnVatTurnover, bool isPrint,
            List<UserTurnover> listUserTurnover, List<NetTurnover> listNetTurnover, List<ZReportCounters> listZReportCounters = null,
            List<CashTransactions> listCashTransactions = null, List<CardProviders> listCardProviders = null)
        {

            try
            {
                String reportHeading = cashSettlementDetails.IsZReport == true ? "Z-rapport" : "X-rapport";

                bool istoFile = true;

                if (PosHandler.ReceiptPrinter.Contains("HP H300"))
                {
                    RawPrinterHelper.ClearPrinter(PosHandler.ReceiptPrinter);
                }

                InitPrint();
                SetFont(20);
                Align("center");

                Print_header();


                SetFont(126);
                LF(1);

                AddText(reportHeading + CR(1));
                if (cashSettlementDetails.IsZReport)
                {
                    AddText("Dagsoppgjør" + CR(1));
                }
                LF(1);
                Align("left");

                SetFont(0);
                string row1 = string.Empty;

                row1 += FillString("AVD", 9, 1) + FillString("KA.", 9, 1) + FillString("NR.", 9, 1) + FillString("DATO", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 17, 1) + CR(1);

                string DepartmentNumber = CoreHelper.IsNumericInteger(DepartmentHandler.DepartmentNumber) == true ? DepartmentHandler.DepartmentNumber.ToString().PadLeft(4, '0') : DepartmentHandler.DepartmentNumber;
                row1 += FillString(DepartmentNumber, 9, 1) + FillString(PosHandler.PosNumber.ToString().PadLeft(4, '0'), 9, 1) + FillString(cashSettlementDetails.CashSettlementNumber.ToString().PadLeft(6, '0'), 9, 1) + FillString(cashSettlementDetails.CashSettlementDate.ToString("dd'/'MM'/'yyyy HH:mm").Trim(), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 17, 1) + CR(1);
                AddText(row1);

                if (PosHandler.ReceiptPrinter.Contains("HP H300"))
                {
                    AddText(AddSeparatorLine_NEW('-') + CR(1));
                }
                else
                {
                    AddText("-----------------------------------------------" + CR(1));
                }


                if (listNetTurnover != null && listNetTurnover.Count > 0)
                {
                    SetFont(8);
                    AddText("Salg netto" + CR(1));
                    row1 = FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 17, 1) + FillString("Herav MVA", 13, 2) + FillString("Totalt inkl MVA", 15, 2);
                    AddText(string.Concat(row1, CR(1)));

                    decimal sumVat = cashSettlementDetails.SumNetVat ?? 0;
                    decimal sumTotal = (cashSettlementDetails.SumNetTurnover ?? 0) + sumVat;

                    decimal amt = 0;
                    decimal vat = 0;
                    SetFont(0);
                    foreach (var sr in listNetTurnover)
                    {
                        vat = decimal.Round(sr.Vat ?? 0, 2, MidpointRounding.AwayFromZero);
                        amt = decimal.Round(sr.Turnover ?? 0, 2, MidpointRounding.AwayFromZero) + vat;

                        row1 = FillString(sr.VatRateTitle.ToString(), 17, 1);
                        row1 += FillString(Convert.ToString(vat.ToString("0.00")), 13, 2) + FillString(Convert.ToString(amt.ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row1, CR(1)));
                    }
                    SetFont(8);
                    row1 = FillString("SUM", 17, 1);
                    row1 += FillString(Convert.ToString(sumVat.ToString("0.00")), 13, 2) + FillString(Convert.ToString(sumTotal.ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row1, CR(1)));

                    LF(1);
                }

                if (listVatTurnover != null && listVatTurnover.Count > 0)
                {
                    SetFont(8);
                    AddText("Salg" + CR(1));
                    row1 = FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 17, 1) + FillString("Herav MVA", 13, 2) + FillString("Totalt inkl MVA", 15, 2);
                    AddText(string.Concat(row1, CR(1)));

                    decimal sumVat = cashSettlementDetails.SumVat ?? 0;
                    decimal sumTotal = (cashSettlementDetails.SumTurnover ?? 0) + sumVat;

                    decimal amt = 0;
                    decimal vat = 0;
                    SetFont(0);
                    foreach (var sr in listVatTurnover)
                    {
                        vat = decimal.Round(sr.Vat ?? 0, 2, MidpointRounding.AwayFromZero);
                        amt = decimal.Round(sr.Turnover ?? 0, 2, MidpointRounding.AwayFromZero) + vat;

                        row1 = FillString(sr.VatRateTitle.ToString(), 17, 1);
                        row1 += FillString(Convert.ToString(vat.ToString("0.00")), 13, 2) + FillString(Convert.ToString(amt.ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row1, CR(1)));
                    }
                    SetFont(8);
                    row1 = FillString("SUM", 17, 1);
                    row1 += FillString(Convert.ToString(sumVat.ToString("0.00")), 13, 2) + FillString(Convert.ToString(sumTotal.ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row1, CR(1)));

                    LF(1);
                }

                if (listReturnVatTurnover != null && listReturnVatTurnover.Count > 0)
                {
                    AddText("Returer" + CR(1));
                    string heading = FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 17, 1) + FillString("Herav MVA", 13, 2) + FillString("Totalt inkl MVA", 15, 2);
                    AddText(string.Concat(heading, CR(1)));
                    decimal sumVat = cashSettlementDetails.SumReturnVat ?? 0;
                    decimal sumTotal = (cashSettlementDetails.SumReturnTurnover ?? 0) + sumVat;


                    string row2;
                    int returnItemsCount = 0;
                    decimal amt = 0;
                    decimal vat = 0;

                    int returnItemCount = 0;
                    SetFont(0);
                    foreach (var sr in listReturnVatTurnover)
                    {
                        vat = decimal.Round(sr.Vat ?? 0, 2, MidpointRounding.AwayFromZero);
                        amt = decimal.Round(sr.Turnover ?? 0, 2, MidpointRounding.AwayFromZero) + vat;
                        returnItemCount = sr.TotalProducts ?? 0;
                        string row5 = FillString(sr.VatRateTitle.ToString(), 17, 1);
                        row5 += FillString(Convert.ToString(Math.Abs(vat).ToString("0.00")), 13, 2) + FillString(Convert.ToString(Math.Abs(amt).ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row5, CR(1)));
                        returnItemsCount += returnItemCount;
                    }
                    if (cashSettlementDetails != null)
                    {
                        SetFont(8);
                        row2 = FillString("SUM(" + returnItemsCount + ")", 17, 1);
                        row2 += FillString(Convert.ToString(sumVat.ToString("0.00")), 13, 2) + FillString(Convert.ToString(sumTotal.ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row2, CR(1)));
                    }

                    LF(1);
                }

                if (listPaymentWiseTurnover != null && listPaymentWiseTurnover.Count > 0)
                {
                    SetFont(8);
                    row1 = FillString("Betaling", 17, 1) + FillString("Antall", 13, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row1, CR(1)));
                    SetFont(0);
                    foreach (PaymentMethodTurnover payment in listPaymentWiseTurnover)
                    {
                        if (payment.PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("TerminalPaymentTypeRpt", "Terminal");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("CashPaymentTypeRpt", "Kontant");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.GiftVoucherPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("GiftCardPaymentTypeRpt", "Gavekort");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.CreditNotePaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentTypeRpt", "Tilgodelapp");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("Invoice", "Invoice");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.CustomerVoucherPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("VoucherCode", "CUSTOMER VOUCHER");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.VippsIntegratedPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("VippsPaymentType", "Vipps");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsVippsIntegratedPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("TipsVippsPaymentType", "Tips (Vipps)");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("Tips", "Tips");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsCashPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("TipsCash", "Tips (Cash)");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsManualTerminalPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("TipsManualTerminal", "Tips (Manual Terminal)");
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId)
                        {
                            payment.PaymentType = _langDataVM.GetLangDictValue("TipsIntegratedTerminal", "Tips (Integrated Terminal)");
                        }
                        else if (ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == payment.PaymentTypeId).Any())
                        {
                            payment.PaymentType = ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == payment.PaymentTypeId).Select(x => x.PaymentMethodName).FirstOrDefault();
                        }

                        row1 = FillString(payment.PaymentType, 17, 1);
                        row1 += FillString(payment.NumberOfTransactions == null ? string.Empty : payment.NumberOfTransactions.Value.ToString(), 13, 2) + FillString(payment.Amount == null ? string.Empty : payment.Amount.Value.ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row1, CR(1)));
                    }

                    LF(1);
                }

                if (listCategoryTurnOverDetails != null && listCategoryTurnOverDetails.Count > 0)
                {
                    SetFont(8);
                    row1 = FillString("Kategori", 17, 1) + FillString("Herav MVA", 13, 2) + FillString("Totalt inkl MVA", 15, 2);
                    AddText(string.Concat(row1, CR(1)));
                    SetFont(0);
                    foreach (CategoryTurnover ct in listCategoryTurnOverDetails)
                    {

                        string tempCategoryName = ct.CategoryName;
                        if (ct.CategoryName.Length > (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17))
                            tempCategoryName = tempCategoryName.Substring(0, (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17));
                        if (ct.VatRatePercent != null)
                        {
                            row1 = FillString(tempCategoryName, 17, 1);
                            row1 += FillString(Math.Round(ct.Vat.Value, 2).ToString("0.00"), 13, 2) + FillString((Math.Round(ct.Turnover.Value, 2) + Math.Round(ct.Vat.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);

                            AddText(string.Concat(row1, CR(1)));

                            string row2 = FillString("(" + Convert.ToDouble(ct.VatRatePercent).ToString("0.00") + "%)", 17, 1);
                            row2 += FillString("(" + ct.TotalProducts.ToString() + ")", 13, 2);

                            AddText(string.Concat(row2, CR(1)));
                        }
                        else
                        {
                            row1 = FillString(tempCategoryName, 17, 1);
                            row1 += FillString(Math.Round(ct.Vat.Value, 2).ToString("0.00"), 13, 2) + FillString((Math.Round(ct.Turnover.Value, 2) + Math.Round(ct.Vat.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                            AddText(string.Concat(row1, CR(1)));
                        }




                    }

                    LF(1);
                }

                if (listCategoryWiseProductSalesDetails != null && listCategoryWiseProductSalesDetails.Count > 0)
                {
                    SetFont(8);
                    row1 = FillString("Produktsalg", 17, 1) + FillString("Antall", 13, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row1, CR(1)));
                    SetFont(0);

                    int temp = 0;
                    for (int i = 0; i < listCategoryWiseProductSalesDetails.Count; i++)
                    {
                        if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && listCategoryWiseProductSalesDetails[i].CategoryId != temp)
                        {
                            SetFont(8);
                            AddText(listCategoryWiseProductSalesDetails[i].CategoryName + CR(1));
                            SetFont(0);
                        }

                        string tempProductName = listCategoryWiseProductSalesDetails[i].ProductName;
                        if (listCategoryWiseProductSalesDetails[i].ProductName.Length > (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17))
                            tempProductName = tempProductName.Substring(0, (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17));
                        row1 = FillString(tempProductName, 17, 1);
                        row1 += FillString(listCategoryWiseProductSalesDetails[i].TotalProducts == null ? string.Empty : listCategoryWiseProductSalesDetails[i].TotalProducts.Value.ToString(), 13, 2) + FillString((Math.Round(listCategoryWiseProductSalesDetails[i].Turnover.Value, 2) + Math.Round(listCategoryWiseProductSalesDetails[i].Vat.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row1, CR(1)));
                        temp = listCategoryWiseProductSalesDetails[i].CategoryId;

                        if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && i < listCategoryWiseProductSalesDetails.Count - 1 && listCategoryWiseProductSalesDetails[i].CategoryId != listCategoryWiseProductSalesDetails[i + 1].CategoryId)
                        {
                            SetFont(8);
                            string row2 = FillString("SUM " + listCategoryWiseProductSalesDetails[i].CategoryName, 17, 1);
                            row2 += FillString(listCategoryWiseProductSalesDetails[i].SumTotalProducts == null ? string.Empty : listCategoryWiseProductSalesDetails[i].SumTotalProducts.Value.ToString(), 13, 2) + FillString((Math.Round(listCategoryWiseProductSalesDetails[i].SumTurnover.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                            AddText(string.Concat(row2, CR(1)));
                            SetFont(0);
                        }
                        else if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && i == listCategoryWiseProductSalesDetails.Count - 1)
                        {
                            SetFont(8);
                            string row2 = FillString("SUM " + listCategoryWiseProductSalesDetails[i].CategoryName, 17, 1);
                            row2 += FillString(listCategoryWiseProductSalesDetails[i].SumTotalProducts == null ? string.Empty : listCategoryWiseProductSalesDetails[i].SumTotalProducts.Value.ToString(), 13, 2) + FillString((Math.Round(listCategoryWiseProductSalesDetails[i].SumTurnover.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                            AddText(string.Concat(row2, CR(1)));
                            SetFont(0);
                        }
                    }

                    LF(1);
                }


                if (listUserTurnover != null && listUserTurnover.Count > 0)
                {
                    SetFont(8);
                    String strRow = FillString("Brukere", 17, 1) + FillString("Herav MVA", 13, 2) + FillString("Totalt inkl MVA", 15, 2);
                    AddText(string.Concat(strRow, CR(1)));
                    SetFont(0);
                    foreach (UserTurnover ct in listUserTurnover)
                    {
                        string tempName = ct.Name;
                        if (ct.Name.Length > (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17))
                            tempName = tempName.Substring(0, (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17));
                        string strRow1 = FillString(tempName, PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17, 1);
                        strRow1 += FillString(Math.Round(ct.Vat.Value, 2).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 11 : 13, 2, true) + FillString((Math.Round(ct.Turnover.Value, 2) + Math.Round(ct.Vat.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(strRow1, CR(1)));
                    }
                    LF(1);
                }

                if (cashSettlementDetails != null && (cashSettlementDetails.IssuedCreditNotesTransactions > 0 || cashSettlementDetails.IssuedGiftCardsTransactions > 0 || cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0 || cashSettlementDetails.TotalCashDepositTransactionsCount > 0 || cashSettlementDetails.PrefillVouchersTransactions > 0))
                {
                    SetFont(8);
                    string row11 = FillString(_langDataVM.GetLangDictValue("Miscellaneous", "Miscellaneous"), 17, 1) + FillString("Antall", 13, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row11, CR(1)));
                    SetFont(0);

                    if (cashSettlementDetails.IssuedCreditNotesTransactions > 0)
                    {
                        string creditChangeColumnValue = _langDataVM.GetLangDictValue("CreditNotePaymentTypeRpt", "Tilgodelapp") + "(" + _langDataVM.GetLangDictValue("Sold", "Sold") + ")";
                        string sRow1 = FillString(creditChangeColumnValue, 17, 1);
                        sRow1 += FillString(Convert.ToString(cashSettlementDetails.IssuedCreditNotesTransactions), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 11 : 13, 2) + FillString(cashSettlementDetails.IssuedCreditNotes.Value.ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(sRow1, CR(1)));
                    }

                    if (cashSettlementDetails.IssuedGiftCardsTransactions > 0)
                    {
                        string giftCardsColumnValue = _langDataVM.GetLangDictValue("GiftCardPaymentTypeRpt", "Gavekort") + "(" + _langDataVM.GetLangDictValue("Sold", "Sold") + ")";
                        String sRow2 = FillString(giftCardsColumnValue, 17, 1);
                        sRow2 += FillString(Convert.ToString(cashSettlementDetails.IssuedGiftCardsTransactions), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 11 : 13, 2) + FillString(cashSettlementDetails.IssuedGiftCards.Value.ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(sRow2, CR(1)));
                    }

                    if (cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0)
                    {
                        string cashWithdrawColumnValue = _langDataVM.GetLangDictValue("CashWithdraw", "Cash Withdraw");
                        String sRow2 = FillString(cashWithdrawColumnValue, 17, 1);
                        sRow2 += FillString(Convert.ToString(cashSettlementDetails.TotalCashWithdrawTransactionsCount), 13, 2) + FillString(cashSettlementDetails.TotalCashWithdrawTransactionsAmount.Value.ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(sRow2, CR(1)));
                    }

                    if (cashSettlementDetails.TotalCashDepositTransactionsCount > 0)
                    {
                        string cashDepositColumnValue = _langDataVM.GetLangDictValue("CashDeposit", "Cash Deposit");

                        String sRow2 = FillString(cashDepositColumnValue, 17, 1);
                        sRow2 += FillString(Convert.ToString(cashSettlementDetails.TotalCashDepositTransactionsCount), 13, 2) + FillString(cashSettlementDetails.TotalCashDepositTransactionsAmount.Value.ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(sRow2, CR(1)));
                    }

                    if (cashSettlementDetails.PrefillVouchersTransactions > 0)
                    {

                        string columnValue = _langDataVM.GetLangDictValue("PrefillVoucher", "Påfylling kundekort");

                        String sRow2 = FillString(columnValue, 17, 1);
                        sRow2 += FillString(Convert.ToString(cashSettlementDetails.PrefillVouchersTransactions), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 11 : 13, 2) + FillString(cashSettlementDetails.PrefillVouchersValue.Value.ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(sRow2, CR(1)));
                    }
                    LF(1);

                }


                if (cashSettlementDetails != null && cashSettlementDetails.TotalRoundOff != 0 && cashSettlementDetails.TotalRoundOff != null)
                {
                    SetFont(8);
                    String roundOffrRow = FillString(_langDataVM.GetLangDictValue("lblRoundOff", "Round off"), 30, 1) + FillString(cashSettlementDetails.TotalRoundOff.Value.ToString("0.00"), 16, 2);
                    AddText(string.Concat(roundOffrRow, CR(1)));

                    LF(1);
                }



                SetFont(8);
                row1 = FillString("Vekselkasse", 30, 1) + FillString("Beløp", 16, 2);
                AddText(string.Concat(row1, CR(1)));

                if (cashSettlementDetails != null)
                {
                    SetFont(0);
                    String sRow11 = FillString(_langDataVM.GetLangDictValue("lblOpeningBalance", "Opening Balance"), 30, 1) + FillString((cashSettlementDetails.OpeningBalance == null ? string.Empty : cashSettlementDetails.OpeningBalance.Value.ToString("0.00")), 16, 2);
                    AddText(string.Concat(sRow11, CR(1)));

                    String sRow3 = FillString((_langDataVM.GetLangDictValue("lblCalculatedCashBalance", "Calculated Cash Balance")), 30, 1) + FillString((cashSettlementDetails.CalculatedCashBalance == null ? string.Empty : cashSettlementDetails.CalculatedCashBalance.Value.ToString("0.00")), 16, 2);
                    AddText(string.Concat(sRow3, CR(1)));

                    if (cashSettlementDetails.IsZReport)
                    {
                        String sRow2 = FillString(_langDataVM.GetLangDictValue("lblCountedCashBalance", "Counted Cash Balance"), 30, 1) + FillString(cashSettlementDetails.CountedCash == null ? string.Empty : cashSettlementDetails.CountedCash.Value.ToString("0.00"), 16, 2);
                        AddText(string.Concat(sRow2, CR(1)));



                        String sRow5 = FillString(_langDataVM.GetLangDictValue("lblCashBalanceDifference", "Cash Balance Difference"), 30, 1) + FillString(cashSettlementDetails.DifferenceInCashBalance == null ? string.Empty : cashSettlementDetails.DifferenceInCashBalance.Value.ToString("0.00"), 16, 2);
                        AddText(string.Concat(sRow5, CR(1)));

                        String sRow8 = FillString(_langDataVM.GetLangDictValue("lblNightSafeAmount", "Night Safe Amount"), 30, 1) + FillString(cashSettlementDetails.NightSafeCash == null ? string.Empty : cashSettlementDetails.NightSafeCash.Value.ToString("0.00"), 16, 2);
                        AddText(string.Concat(sRow8, CR(1)));

                        String sRow7 = FillString(_langDataVM.GetLangDictValue("lblRemainingBalance", "Remaining Balance"), 30, 1) + FillString(cashSettlementDetails.RemainingCash == null ? string.Empty : cashSettlementDetails.RemainingCash.Value.ToString("0.00"), 16, 2);
                        AddText(string.Concat(sRow7, CR(1)));

                        if ((cashSettlementDetails.SumTerminal > 0) || (cashSettlementDetails.SumTerminalManual > 0))
                        {
                            LF(1);
                            SetFont(8);
                            row1 = FillString("Terminal", 30, 1) + FillString("Beløp", 16, 2);
                            AddText(string.Concat(row1, CR(1)));
                            SetFont(0);
                            if (cashSettlementDetails.SumTerminal > 0)
                            {
                                if (!cashSettlementDetails.IsReconciliationFromMultipayment)
                                {
                                    string sumTerminalLableText = _langDataVM.GetLangDictValue("SumTerminal", "Sum Terminal(Integrated)");
                                    string sRow1 = FillString(sumTerminalLableText, 30, 1) + FillString(cashSettlementDetails.SumTerminal.Value.ToString("0.00"), 16, 2);
                                    AddText(string.Concat(sRow1, CR(1)));
                                }
                                else
                                {
                                    string sumTerminalLableText = _langDataVM.GetLangDictValue("SumTerminalMultipayment", "Sum Terminal(Multipayment)");
                                    string sRow1 = FillString(sumTerminalLableText, 30, 1) + FillString(cashSettlementDetails.SumTerminal.Value.ToString("0.00"), 16, 2);
                                    AddText(string.Concat(sRow1, CR(1)));
                                }
                            }
                            if (cashSettlementDetails.SumTerminalManual > 0)
                            {
                                string sumTerminalManualLableText = _langDataVM.GetLangDictValue("SumTerminalManual", "Sum Terminal(Manual)");
                                string sRow1 = FillString(sumTerminalManualLableText, 30, 1) + FillString(cashSettlementDetails.SumTerminalManual.Value.ToString("0.00"), 16, 2);
                                AddText(string.Concat(sRow1, CR(1)));
                            }
                        }

                        //------- start-- Card dif------------------
                        if (listCardProviders != null && listCardProviders.Count > 0 || cashSettlementDetails.SumTerminalManual != null && cashSettlementDetails.SumTerminalManual != 0)
                        {
                            LF(1);
                            SetFont(8);
                            AddText("Korttyper" + CR(1));
                            AddText(FillString("Navn", 22, 1) + FillString("Antall", 8, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2) + CR(1));
                            SetFont(0);

                            foreach (CardProviders ct in listCardProviders ?? new List<CardProviders>())
                            {
                                string tempName = ct.CardProviderName;
                                if (tempName.Length > (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 22))
                                    tempName = tempName.Substring(0, (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 22));
                                if (tempName.ToLower() != "undefined")
                                {
                                    String strRow20 = FillString(tempName, PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 22, 1);
                                    strRow20 += FillString(Convert.ToString(ct.NumberOfTransactions), 8, 2) + FillString((Math.Round(ct.Amount, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                                    AddText(string.Concat(strRow20, CR(1)));
                                }
                                else
                                {
                                    String strRow20 = FillString(_langDataVM.GetLangDictValue("Undefined", "Undefined"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 22, 1);
                                    strRow20 += FillString("", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 10 : 8, 2) + FillString((Math.Round(ct.Amount, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                                    AddText(string.Concat(strRow20, CR(1)));
                                }
                            }
                        }
                        //------ end --card dif ----------------//
                    }


                    //---- Start --- Cashier Z rapp------------

                    if (listZReportCounters != null && listZReportCounters.Count > 0)
                    {
                        LF(1);
                        SetFont(8);
                        AddText(FillString("Tellere", 22, 1) + FillString("Antall", 8, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2) + CR(1));
                        SetFont(0);

                        foreach (ZReportCounters ct in listZReportCounters)
                        {
                            if (ct.Counter != null)
                            {
                                string lblcounterCode = _langDataVM.GetLangDictValue(ct.CounterCode, ct.CounterCode);
                                string tempName = lblcounterCode.Length > (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 22) ? lblcounterCode.Substring(0, (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 22)) : lblcounterCode;
                                String strRow20 = FillString(tempName, 22, 1);
                                strRow20 += FillString(Convert.ToString(ct.Counter), 8, 2) + FillString(ct.CounterCode.EndsWith("Value") ? ct.Value.Value.ToString("0.00") : string.Empty, PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                                AddText(string.Concat(strRow20, CR(1)));
                            }
                        }
                    }

                    //------- end---- Cashier Z rapp--------------


                    String sRow9 = FillString(_langDataVM.GetLangDictValue("GrandTotalSales", "Grand Total Sales"), 30, 1) + FillString(cashSettlementDetails.GrandTotalSales == null ? string.Empty : cashSettlementDetails.GrandTotalSales.Value.ToString("0.00"), 16, 2);
                    AddText(string.Concat(sRow9, CR(1)));

                    String sRow10 = FillString(_langDataVM.GetLangDictValue("GrandTotalReturns", "Grand Total Returns"), 30, 1) + FillString(cashSettlementDetails.GrandTotalReturns == null ? string.Empty : cashSettlementDetails.GrandTotalReturns.Value.ToString("0.00"), 16, 2);
                    AddText(string.Concat(sRow10, CR(1)));

                    String sRow12 = FillString(_langDataVM.GetLangDictValue("GrandTotalNet", "Grand Total Net"), 30, 1) + FillString(cashSettlementDetails.GrandTotalNet == null ? string.Empty : cashSettlementDetails.GrandTotalNet.Value.ToString("0.00"), 16, 2);
                    AddText(string.Concat(sRow12, CR(1)));

                    SetFont(8);
                    LF(1);

                    if (listCashTransactions != null && listCashTransactions.Count > 0)
                    {
                        SetFont(8);
                        AddText("Kasseskuff" + CR(1));
                        AddText(FillString("Brukere", 17, 1) + FillString("Dato", 16, 1) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 14 : 12, 2) + CR(1));
                        SetFont(0);
                        foreach (CashTransactions ct in listCashTransactions)
                        {
                            string tempName = ct.Users.FirstName + " " + ct.Users.LastName;
                            if (tempName.Length > (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17))
                                tempName = tempName.Substring(0, (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17));
                            string strRow1 = FillString(tempName, 17, 1);
                            strRow1 += FillString(ct.CreatedDateTime.ToString("dd'/'MM'/'yyyy HH:mm").Trim(), 16, 1) + FillString((Math.Round(ct.Amount, 2)).ToString("0.00"), 12, 2);
                            AddText(string.Concat(strRow1, CR(1)));
                            AddText("(" + ct.Description + ")" + CR(1));
                        }
                        LF(1);
                    }

                    AddText(_langDataVM.GetLangDictValue("lblRemarks", "Remarks") + CR(1));
                    SetFont(0);
                    SalesOrderModel salesOrder = new SalesOrderModel();
                    AddText("Generert av " + (!string.IsNullOrEmpty(cashSettlementDetails.UserName) ? salesOrder.GetSellerFirstName(cashSettlementDetails.UserId) : string.Empty) + "(" + cashSettlementDetails.UserId + ")" + CR(1));
                    if (!string.IsNullOrEmpty(cashSettlementDetails.Comments))
                    {
                        if (PosHandler.ReceiptPrinter.Contains("HP H300"))  // special for HP H300 96 box termo and others                        
                        {
                            string reason2 = string.Empty;
                            List<string> lines2 = IndentWordWrap(cashSettlementDetails.Comments.Replace("  ", " "), 45, false, false);
                            for (int y = 0; y < lines2.Count; y++)
                            {
                                reason2 += lines2[y];
                                if (y < lines2.Count - 1)
                                    reason2 += "\n";
                            }
                            AddText(reason2 + CR(1));
                        }  // special for HP H300 96 box termo and others
                        else
                        {
                            AddText((!string.IsNullOrEmpty(cashSettlementDetails.Comments) ? cashSettlementDetails.Comments : string.Empty + CR(1)));
                        }
                        LF(1);
                    }
                    if (!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse))
                    {
                        LF(1);
                        AddText((!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse) ? cashSettlementDetails.TerminalResponse : string.Empty + CR(1)));
                    }
                }

                AddText(Convert.ToChar(27).ToString() + "@");
                Encoding currentEnconding = Encoding.Default;
                CutPrint();
                if (istoFile)
                {
                    string text = currentEnconding.GetString(currentEnconding.GetBytes(m_Output.ToCharArray()));
                    RawPrinterHelper.SendStringToPrinter(PosHandler.ReceiptPrinter, ChangeCodePage + text);
                    if (PosHandler.ReceiptPrinter.Contains("HP H300"))  // special for HP H300 96 box termo and others
                    {
                        RawPrinterHelper.ClearPrinter(PosHandler.ReceiptPrinter);
                    }
                }
            }

            catch (Exception ex)
            {
                AppLog.Error("CashSettlementReport", "PrintReportLatest", ex.ToString(), "");
            }
        }

    }
}
