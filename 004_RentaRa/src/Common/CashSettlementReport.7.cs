using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PT = BriraDor;
using RentaRa.Model;
using common = RentaRa.Common;

namespace RentaRa.Common
{
    class CashSettlementReport : Receipt
    {


        /// <summary>
        /// For Cash Settlement
        /// </summary>
        public List<string> PrintReportPrintNGo(PT.CashSettlement cashSettlementDetails, List<PT.VatTurnover> listVatTurnover, List<PT.PaymentMethodTurnover> listPaymentWiseTurnover, List<PT.CategoryTurnover> listCategoryTurnOverDetails, List<PT.CategoryWiseProductSales> listCategoryWiseProductSalesDetails, List<PT.ReturnVatTurnover> listReturnVatTurnover, bool isPrint, List<PT.UserTurnover> listUserTurnover, List<PT.NetTurnover> listNetTurnover, List<PT.ZReportCounters> listZReportCounters = null, List<PT.CashTransactions> listCashTransactions = null, List<PT.CardProviders> listCardProviders = null)
        {
            try
            {
                InitPrintNGo();
                Print_header_PrintNGo();
                string ReportType = cashSettlementDetails.IsZReport ? "Z-rapport" : "X-rapport";
                AddTextPrintNGo(FillString(ReportType, tempLargeFontLimit, 3, true).Substring(0, tempLargeFontLimit) + CRPrintNGo(1), "bold");
                if (cashSettlementDetails.IsZReport)
                {
                    AddTextPrintNGo(FillString("Dagsoppgjør", tempLargeFontLimit, 3, true).Substring(0, tempLargeFontLimit), "bold");
                }
                LFPrintNGo(2);
                AddTextPrintNGo(FillString("AVD", 8, 1, true) + FillString("KA.", 6, 1, true) + FillString("NR.", 8, 1, true) + FillString("DATO", 16, 1, true), "small");
                string DeptNo = CoreHelper.IsNumericInteger(DepartmentHandler.DepartmentNumber) ? DepartmentHandler.DepartmentNumber.ToString().PadLeft(4, '0') : DepartmentHandler.DepartmentNumber;
                string deptNo = FillString(DeptNo, 8, 1, true);
                string posNo = FillString(PosHandler.PosNumber.ToString().PadLeft(4, '0'), 6, 1, true);
                string settlementNos = FillString(Convert.ToString(cashSettlementDetails.CashSettlementNumber).PadLeft(6, '0'), 8, 1, true);
                string settlementDates = FillString(cashSettlementDetails.CashSettlementDate.ToString("dd'/'MM'/'yyyy HH:mm").Trim(), 16, 1, true);
                AddTextPrintNGo(deptNo + posNo + settlementNos + settlementDates, "small");
                AddTextPrintNGo("------------------------------------------" + CRNewLinePrintNGo(1), "small");
                if ((listNetTurnover != null) && (listNetTurnover.Count > 0))
                {
                    ManagePrintNGoLimit();
                    AddTextPrintNGo(FillString("Salg netto", tempSmallFontLimit - 1, 1, true), "small");
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 12, 1, true) + FillString("Herav MVA", 12, 2, true) + FillString("Totalt inkl MVA", 15, 2, true), "small");
                    // TotalSumNetTurnover with (VAT), so further is no need to add the Vat
                    ManagePrintNGoLimit();
                    decimal TotalSumNetVat = cashSettlementDetails.SumNetVat ?? 0;
                    decimal TotalSumNetTurnover = (cashSettlementDetails.SumNetTurnover ?? 0) + TotalSumNetVat;
                    double dblNetTotal = 0;
                    double dblNetVat = 0;
                    foreach (PT.NetTurnover Item in listNetTurnover)
                    {
                        dblNetVat = Math.Round((double)Item.Vat.Value, 2);
                            dblNetTotal = Math.Round((double)Item.Turnover.Value, 2) + dblNetVat;
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(Item.VatRateTitle.ToString(), 12, 1, true) + FillString(dblNetVat.ToString("0.00"), 12, 2, true) + FillString(dblNetTotal.ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString("SUM", 12, 1, true) + FillString(TotalSumNetVat.ToString("0.00"), 12, 2, true) + FillString(TotalSumNetTurnover.ToString("0.00"), 15, 2, true), "small");
                    LFPrintNGo(1);
                }
                // Vat
                if ((listVatTurnover != null) && (listVatTurnover.Count > 0))
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);

                    AddTextPrintNGo(FillString("Salg", tempSmallFontLimit - 1, 1, true), "small");
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 12, 1, true) + FillString("Herav MVA", 12, 2, true) + FillString("Totalt inkl MVA", 15, 2, true), "small");
                    // TotalSumTurnover with (VAT), so further is no need to add the Vat
                    decimal TotalSumVat = cashSettlementDetails.SumVat ?? 0;
                    decimal TotalSumTurnover = (cashSettlementDetails.SumTurnover ?? 0) + TotalSumVat;
                    double dblTotal = 0;
                    double dblVat = 0;
                    SetFont(0);
                    foreach (PT.VatTurnover Item in listVatTurnover)
                    {
                        dblVat = Math.Round((double)Item.Vat.Value, 2);

                        dblTotal = Math.Round((double)Item.Turnover.Value, 2) + dblVat;
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(Item.VatRateTitle.ToString(), 12, 1, true) + FillString(dblVat.ToString("0.00"), 12, 2, true) + FillString(dblTotal.ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString("SUM", 12, 1, true) + FillString(TotalSumVat.ToString("0.00"), 12, 2, true) + FillString(TotalSumTurnover.ToString("0.00"), 15, 2, true), "small");
                    LFPrintNGo(1);
                }

                // Return Vat
                if ((listReturnVatTurnover != null) && (listReturnVatTurnover.Count > 0))
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString("Returer", tempSmallFontLimit - 1, 1, true), "small");
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 12, 1, true) + FillString("Herav MVA", 12, 2, true) + FillString("Totalt inkl MVA", 15, 2, true), "small");

                    // TotalSumReturnTurnover with (VAT), so further is no need to add the Vat
                    decimal TotalSumReturnVat = cashSettlementDetails.SumReturnVat ?? 0;
                    decimal TotalSumReturnTurnover = (cashSettlementDetails.SumReturnTurnover ?? 0) + TotalSumReturnVat;
                    int rtPaymentType = 0;
                    double dblReturnTotal = 0;
                    double dblReturnVat = 0;
                    int rtTotalPaymentTurnover = 0;
                    foreach (PT.ReturnVatTurnover item in listReturnVatTurnover)
                    {
                        dblReturnVat = Math.Round((double)item.Vat.Value, 2);
                        dblReturnTotal = Math.Round((double)item.Turnover.Value, 2) + dblReturnVat;
                        rtTotalPaymentTurnover = item.TotalProducts != null ? (int)item.TotalProducts : 0;
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(item.VatRateTitle.ToString(), 12, 1, true) + FillString(Math.Abs(dblReturnVat).ToString("0.00"), 12, 2, true) + FillString(Math.Abs(dblReturnTotal).ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                        rtPaymentType = rtPaymentType + rtTotalPaymentTurnover;
                    }


                    if (cashSettlementDetails != null)
                    {
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString("SUM(" + rtPaymentType + ")", 12, 1, true) + FillString(TotalSumReturnVat.ToString("0.00"), 12, 2, true) + FillString(TotalSumReturnTurnover.ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();

                    }
                    LFPrintNGo(1);
                }

                // Payment

                if ((listPaymentWiseTurnover != null) && (listPaymentWiseTurnover.Count > 0))
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString("Betaling", 12, 1, true) + FillString("Antall", 12, 2, true) + FillString("Beløp", 15, 2, true), "small");
                    foreach (PT.PaymentMethodTurnover payment in listPaymentWiseTurnover)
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
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(payment.PaymentType, 12, 1, true) + FillString(payment.NumberOfTransactions != null ? payment.NumberOfTransactions.Value.ToString() : string.Empty, 12, 2, true) + FillString(payment.Amount != null ? payment.Amount.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }
                    LFPrintNGo(1);
                }


                if ((listCategoryTurnOverDetails != null) && (listCategoryTurnOverDetails.Count > 0))
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString("Kategori", 12, 1, true) + FillString("Herav MVA", 12, 2, true) + FillString("Totalt inkl MVA", 15, 2, true), "small");

                    foreach (PT.CategoryTurnover item in listCategoryTurnOverDetails)
                    {

                        string catName = item.CategoryName;
                        if (item.CategoryName.Length > 17)
                        {
                            catName = catName.Substring(0, 17);
                        }

                        if (item.VatRatePercent != null)
                        {
                            ManagePrintNGoLimit();
                            LFPrintNGo(1);
                            AddTextPrintNGo(FillString(catName, 12, 1, true) + FillString(Math.Round((decimal)item.Vat, 2).ToString("0.00"), 12, 2, true) + FillString((Math.Round((decimal)item.Turnover, 2) + Math.Round((decimal)item.Vat, 2)).ToString("0.00"), 15, 2, true), "small");
                            ManagePrintNGoLimit();
                            AddTextPrintNGo(FillString("(" + Convert.ToDouble(item.VatRatePercent).ToString("0.00") + "%)", 12, 1, true) + FillString("(" + item.TotalProducts + ")", 12, 2, true), "small");
                            ManagePrintNGoLimit();
                        }
                        else
                        {
                            ManagePrintNGoLimit();
                            LFPrintNGo(1);
                            AddTextPrintNGo(FillString(catName, 12, 1, true) + FillString(Math.Round((decimal)item.Vat, 2).ToString("0.00"), 12, 2, true) + FillString((Math.Round((decimal)item.Turnover, 2) + Math.Round((decimal)item.Vat, 2)).ToString("0.00"), 15, 2, true), "small");
                            ManagePrintNGoLimit();
                        }
                    }
                    LFPrintNGo(1);
                }

                var PreviousProdctCategoryId = 0;
                if ((listCategoryWiseProductSalesDetails != null) && (listCategoryWiseProductSalesDetails.Count > 0))
                {
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString("Produktsalg", 12, 1, true) + FillString("Antall", 12, 2, true) + FillString("Beløp", 15, 2, true), "small");

                    for (int i = 0; i < listCategoryWiseProductSalesDetails.Count; i++)
                    {
                        string prodName = listCategoryWiseProductSalesDetails[i].ProductName;
                        if (listCategoryWiseProductSalesDetails[i].ProductName.Length > 17)
                        {
                            prodName = prodName.Substring(0, 17);
                        }
                        if (listCategoryWiseProductSalesDetails[i].CategoryId > 0)
                        {
                            if (listCategoryWiseProductSalesDetails[i].CategoryId != PreviousProdctCategoryId)
                            {
                                AddTextPrintNGo(FillString(listCategoryWiseProductSalesDetails[i].CategoryName, tempSmallFontLimit - 1, 1, true), "small");
                                ManagePrintNGoLimit();
                            }
                        }
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(prodName, 12, 1, true) + FillString(listCategoryWiseProductSalesDetails[i].TotalProducts != null ? listCategoryWiseProductSalesDetails[i].TotalProducts.Value.ToString() : string.Empty, 12, 2, true) + FillString((Math.Round((decimal)listCategoryWiseProductSalesDetails[i].Turnover, 2) + Math.Round((decimal)listCategoryWiseProductSalesDetails[i].Vat, 2)).ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();

                        PreviousProdctCategoryId = listCategoryWiseProductSalesDetails[i].CategoryId;
                        if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && i < (listCategoryWiseProductSalesDetails.Count - 1) && listCategoryWiseProductSalesDetails[i].CategoryId != listCategoryWiseProductSalesDetails[i + 1].CategoryId)
                        {
                            AddTextPrintNGo(FillString("SUM " + listCategoryWiseProductSalesDetails[i].CategoryName, 12, 1, true) + FillString(listCategoryWiseProductSalesDetails[i].SumTotalProducts != null ? listCategoryWiseProductSalesDetails[i].SumTotalProducts.Value.ToString() : string.Empty, 12, 2, true) + FillString((Math.Round((decimal)listCategoryWiseProductSalesDetails[i].SumTurnover, 2)).ToString("0.00"), 15, 2, true), "small");
                        }
                        else if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && i == (listCategoryWiseProductSalesDetails.Count - 1))
                        {
                            AddTextPrintNGo(FillString("SUM " + listCategoryWiseProductSalesDetails[i].CategoryName, 12, 1, true) + FillString(listCategoryWiseProductSalesDetails[i].SumTotalProducts != null ? listCategoryWiseProductSalesDetails[i].SumTotalProducts.Value.ToString() : string.Empty, 12, 2, true) + FillString((Math.Round((decimal)listCategoryWiseProductSalesDetails[i].SumTurnover, 2)).ToString("0.00"), 15, 2, true), "small");
                        }
                        ManagePrintNGoLimit();
                    }

                    LFPrintNGo(1);
                }

                // Users
                if ((listUserTurnover != null) && (listUserTurnover.Count > 0))
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString("Brukere", 12, 1, true) + FillString("Herav MVA", 12, 2, true) + FillString("Totalt inkl MVA", 15, 2, true), "small");
                    foreach (PT.UserTurnover item in listUserTurnover)
                    {
                        string userName = item.Name;
                        if (item.Name.Length > 17)
                        {
                            userName = userName.Substring(0, 17);
                        }
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(userName, 12, 1, true) + FillString(Math.Round((decimal)item.Vat, 2).ToString("0.00"), 12, 2, true) + FillString((Math.Round((decimal)item.Turnover, 2) + Math.Round((decimal)item.Vat, 2)).ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }

                    LFPrintNGo(1);
                }


                if ((cashSettlementDetails != null) && ((cashSettlementDetails.IssuedCreditNotesTransactions > 0) || (cashSettlementDetails.IssuedGiftCardsTransactions > 0)
                    || (cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0) || (cashSettlementDetails.TotalCashDepositTransactionsCount > 0) || (cashSettlementDetails.PrefillVouchersTransactions > 0)))
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("Miscellaneous", "Miscellaneous"), 16, 1, true) + FillString("Antall", 8, 2, true) + FillString("Beløp", 15, 2, true), "small");

                    if (cashSettlementDetails.IssuedCreditNotesTransactions > 0)
                    {
                        string creditNote = _langDataVM.GetLangDictValue("CreditNotePaymentTypeRpt", "Tilgodelapp") + "(" + _langDataVM.GetLangDictValue("Sold", "Sold") + ")";
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(creditNote, 16, 1, true) + FillString(cashSettlementDetails.IssuedCreditNotesTransactions.ToString(), 8, 2, true) + FillString(cashSettlementDetails.IssuedCreditNotes.Value.ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }
                    if (cashSettlementDetails.IssuedGiftCardsTransactions > 0)
                    {
                        string giftCardNo = _langDataVM.GetLangDictValue("GiftCardPaymentTypeRpt", "Gavekort") + "(" + _langDataVM.GetLangDictValue("Sold", "Sold") + ")";
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(giftCardNo, 16, 1, true) + FillString(cashSettlementDetails.IssuedGiftCardsTransactions.ToString(), 8, 2, true) + FillString(cashSettlementDetails.IssuedGiftCards.Value.ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }
                    if (cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0)
                    {
                        string CashWithdraw = _langDataVM.GetLangDictValue("CashWithdraw", "Cash Withdraw");
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(CashWithdraw, 16, 1, true) + FillString(cashSettlementDetails.TotalCashWithdrawTransactionsCount.ToString(), 8, 2, true) + FillString(cashSettlementDetails.TotalCashWithdrawTransactionsAmount.Value.ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }
                    if (cashSettlementDetails.TotalCashDepositTransactionsCount > 0)
                    {
                        string CashDeposit = _langDataVM.GetLangDictValue("CashDeposit", "Cash Deposit");
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(CashDeposit, 16, 1, true) + FillString(cashSettlementDetails.TotalCashDepositTransactionsCount.ToString(), 8, 2, true) + FillString(cashSettlementDetails.TotalCashDepositTransactionsAmount.Value.ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }
                    if (cashSettlementDetails.PrefillVouchersTransactions > 0)
                    {
                        string PrefillVouchers = _langDataVM.GetLangDictValue("PrefillVoucher", "Påfylling kundekort");
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(PrefillVouchers, 16, 1, true) + FillString(cashSettlementDetails.PrefillVouchersTransactions.ToString(), 8, 2, true) + FillString(cashSettlementDetails.PrefillVouchersValue.Value.ToString("0.00"), 15, 2, true), "small");
                        ManagePrintNGoLimit();
                    }

                    LFPrintNGo(1);
                }

                if ((cashSettlementDetails != null) && (cashSettlementDetails.TotalRoundOff != null) && (cashSettlementDetails.TotalRoundOff != 0) && (cashSettlementDetails.TotalRoundOff != null))
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblRoundOff", "Round off"), 24, 1, true) + FillString(cashSettlementDetails.TotalRoundOff.Value.ToString("0.00"), 15, 2, true), "small");
                    LFPrintNGo(1);
                    ManagePrintNGoLimit();
                }

                LFPrintNGo(1);
                AddTextPrintNGo(FillString("Vekselkasse", 24, 1, true) + FillString("Beløp", 15, 2, true), "small");
                ManagePrintNGoLimit();
                if (cashSettlementDetails != null)
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblOpeningBalance", "Opening Balance"), 24, 1, true) + FillString(cashSettlementDetails.OpeningBalance != null ? cashSettlementDetails.OpeningBalance.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                    ManagePrintNGoLimit();
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblCalculatedCashBalance", "Calculated Cash Balance"), 24, 1, true) + FillString(cashSettlementDetails.CalculatedCashBalance != null ? cashSettlementDetails.CalculatedCashBalance.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                    ManagePrintNGoLimit();

                    // Counted Cash Balance, Difference, Night Deposit, Remaining Cash  for Z-Report
                    if (cashSettlementDetails.IsZReport)
                    {
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblCountedCashBalance", "Counted Cash Balance"), 24, 1, true) + FillString(cashSettlementDetails.CountedCash != null ? cashSettlementDetails.CountedCash.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                        ManagePrintNGoLimit();
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblCashBalanceDifference", "Cash Balance Difference"), 24, 1, true) + FillString(cashSettlementDetails.DifferenceInCashBalance != null ? cashSettlementDetails.DifferenceInCashBalance.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                        ManagePrintNGoLimit();
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblNightSafeAmount", "Night Safe Amount"), 24, 1, true) + FillString(cashSettlementDetails.NightSafeCash != null ? cashSettlementDetails.NightSafeCash.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                        ManagePrintNGoLimit();
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblRemainingBalance", "Remaining Balance"), 24, 1, true) + FillString(cashSettlementDetails.RemainingCash != null ? cashSettlementDetails.RemainingCash.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                        ManagePrintNGoLimit();
                        // Sum Terminal(Integrated)
                        if (PosHandler.IsIntegratedTerminal || PosHandler.IsManualTerminal)
                        {
                            ManagePrintNGoLimit();
                            LFPrintNGo(2);
                            AddTextPrintNGo(FillString("Terminal", 24, 1, true) + FillString("Beløp", 15, 2, true), "small");
                            ManagePrintNGoLimit();
                        }
                        if (PosHandler.IsIntegratedTerminal)
                        {
                            ManagePrintNGoLimit();
                            LFPrintNGo(1);
                            AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("SumTerminal", "Sum Terminal(Integrated)"), 24, 1, true) + FillString(cashSettlementDetails.SumTerminal != null ? cashSettlementDetails.SumTerminal.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                            ManagePrintNGoLimit();
                        }
                        // Sum Terminal(Manual)                    
                        if (PosHandler.IsManualTerminal)
                        {
                            ManagePrintNGoLimit();
                            LFPrintNGo(1);
                            AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("SumTerminalManual", "Sum Terminal(Manual)"), 24, 1, true) + FillString(cashSettlementDetails.SumTerminalManual != null ? cashSettlementDetails.SumTerminalManual.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                            ManagePrintNGoLimit();
                        }

                        if ((listCardProviders != null && listCardProviders.Count > 0) || (cashSettlementDetails.SumTerminalManual != null && cashSettlementDetails.SumTerminalManual != 0))
                        {
                            ManagePrintNGoLimit();
                            LFPrintNGo(2);
                            AddTextPrintNGo(FillString("Korttyper", tempSmallFontLimit - 1, 1, true), "small");
                            AddTextPrintNGo(FillString("Navn", 18, 1, true) + FillString("Antall", 6, 2, true) + FillString("Beløp", 15, 2, true), "small");
                            foreach (PT.CardProviders item in listCardProviders ?? new List<PT.CardProviders>())
                            {
                                string cpName = item.CardProviderName;
                                if (item.CardProviderName.Length > 18)
                                {
                                    cpName = cpName.Substring(0, 18);
                                }
                                if (cpName.ToLower() != "undefined")
                                {
                                    ManagePrintNGoLimit();
                                    AddTextPrintNGo(FillString(cpName, 18, 1, true) + FillString(item.NumberOfTransactions.ToString(), 6, 2, true) + FillString((Math.Round(item.Amount, 2)).ToString("0.00"), 15, 2, true), "small");
                                    ManagePrintNGoLimit();
                                }
                                else
                                {
                                    ManagePrintNGoLimit();
                                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("Undefined", "Undefined"), 18, 1, true) + FillString("", 6, 2, true) + FillString((Math.Round(item.Amount, 2)).ToString("0.00"), 15, 2, true), "small");
                                    ManagePrintNGoLimit();
                                }



                            }


                        }
                    }
                    if (listZReportCounters != null && listZReportCounters.Count > 0)
                    {
                        ManagePrintNGoLimit();
                        LFPrintNGo(2);
                        AddTextPrintNGo(FillString("Tellere", 18, 1, true) + FillString("Antall", 6, 2, true) + FillString("Beløp", 15, 2, true), "small");
                        ManagePrintNGoLimit();
                        foreach (PT.ZReportCounters zc in listZReportCounters)
                        {
                            if (zc.Counter != null)
                            {
                                string counterName = _langDataVM.GetLangDictValue(zc.CounterCode, zc.CounterCode);
                                ManagePrintNGoLimit();
                                LFPrintNGo(1);
                                ManagePrintNGoLimit();
                                AddTextPrintNGo(FillString(counterName.Length > 18 ? counterName.Substring(0, 18) : counterName, 18, 1, true) + FillString(zc.Counter.Value.ToString(), 6, 2, true) + FillString(!zc.CounterCode.EndsWith("Value") ? string.Empty : zc.Value.Value.ToString("0.00"), 15, 2, true), "small");
                                ManagePrintNGoLimit();
                            }
                        }

                    }
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("GrandTotalSales", "Grand Total Sales"), 25, 1, true) + FillString(cashSettlementDetails.GrandTotalSales != null ? cashSettlementDetails.GrandTotalSales.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                    ManagePrintNGoLimit();
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("GrandTotalReturns", "Grand Total Returns"), 25, 1, true) + FillString(cashSettlementDetails.GrandTotalReturns != null ? cashSettlementDetails.GrandTotalReturns.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                    ManagePrintNGoLimit();
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("GrandTotalNet", "Grand Total Net"), 25, 1, true) + FillString(cashSettlementDetails.GrandTotalNet != null ? cashSettlementDetails.GrandTotalNet.Value.ToString("0.00") : string.Empty, 15, 2, true), "small");
                    ManagePrintNGoLimit();
                    // Cash Transactions 
                    if ((listCashTransactions != null) && (listCashTransactions.Count > 0))
                    {
                        ManagePrintNGoLimit();
                        LFPrintNGo(1);
                        AddTextPrintNGo(FillString("Kasseskuff", tempSmallFontLimit - 1, 1, true), "small");
                        AddTextPrintNGo(FillString("Brukere", 12, 1, true) + FillString("Dato", 16, 1, true) + FillString("Beløp", 11, 2, true), "small");
                        foreach (PT.CashTransactions item in listCashTransactions)
                        {

                            string userName = item.Users.FirstName + " " + item.Users.LastName;
                            if (userName.Length > 17)
                            {
                                userName = userName.Substring(0, 17);
                            }

                            ManagePrintNGoLimit();
                            LFPrintNGo(1);
                            AddTextPrintNGo(FillString(userName, 12, 1, true) + FillString(item.CreatedDateTime.ToString("dd'/'MM'/'yyyy HH:mm").Trim(), 16, 1, true) + FillString(Math.Round(item.Amount, 2).ToString("0.00"), 11, 2, true), "small");
                            AddTextPrintNGo("(" + item.Description + ")", "small");

                            ManagePrintNGoLimit();
                        }
                        LFPrintNGo(1);
                    }


                    ManagePrintNGoLimit();
                    LFPrintNGo(2);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblRemarks", "Remarks"), tempSmallFontLimit - 1, 1, true), "small");
                    ManagePrintNGoLimit();

                    // Created User
                    var saleOrderVM = new SalesOrderModel();
                    AddTextPrintNGo(FillString("Generert av  " + (!string.IsNullOrEmpty(cashSettlementDetails.UserName) ? saleOrderVM.GetSellerFirstName(cashSettlementDetails.UserId) : string.Empty) + "(" + cashSettlementDetails.UserId + ")", tempSmallFontLimit - 1, 1, true), "small");

                    if (!string.IsNullOrEmpty(cashSettlementDetails.Comments))
                    {
                        if (!string.IsNullOrEmpty(cashSettlementDetails.Comments) && IsPrintNGoLimitExist(cashSettlementDetails.Comments))
                        {
                            ManagePrintNGoLimit(true);
                        }
                        AddTextPrintNGo(!string.IsNullOrEmpty(cashSettlementDetails.Comments) ? cashSettlementDetails.Comments : string.Empty, "small");
                        LFPrintNGo(1);
                        ManagePrintNGoLimit();
                    }
                    if (!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse))
                    {
                        if (!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse) && IsPrintNGoLimitExist(cashSettlementDetails.TerminalResponse))
                        {
                            ManagePrintNGoLimit(true);
                        }
                        LFPrintNGo(1);
                        AddTextPrintNGo(!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse) ? cashSettlementDetails.TerminalResponse.Replace("\r\n", "\n\u001B!") : string.Empty, "small");
                        ManagePrintNGoLimit();
                    }
                }

                LFPrintNGo(2);
                CutPrintNGo();

                LFPrintNGo(3);
                ManagePrintNGoLimit();
                LFPrintNGo(4);
                ManagePrintNGoLimit();
                m_List_PrintNGo.Add(m_Output_PrintNGo);
                return m_List_PrintNGo;                
            }
            catch (Exception ex)
            {
                AppLog.Error("CashSettlementReport", "PrintReportPrintNGo", ex.ToString(), "");
                return null;
            }
        }
    }
}
