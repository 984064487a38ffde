using RentaRa.Common.ApplicationCommonModel;
using RentaRa.Model;
using RentaRa.ViewModel;
using RentaRa.ViewModel.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;
using static RentaRa.Common.ApplicationCommonModel.ApplicationModel;
using PT.DataModel.CommonModel;
using BriraDor;
using BriraDor.Model;
using RentaRa.Common.ApplicationCommonModel.Request;
using static RentaRa.ViewModel.ViewModel.CommonVM;
using System.Windows.Xps.Packaging;
using RentaRa.Common.Util;
using PT.DataModel.CommonModel.UpdateDatabase;
using RentaRa.Common.LogFile;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Printing;
using static RentaRa.Common.ApplicationCommonModel.Response;
using static PT.ApplicationSettingModel.ApplicationXmlSettings;
using System.Windows.Threading;
using Verifone.Vim.Api.Parameters.PrintParameters;
using Verifone.Vim.Api.Common.Print;
using Verifone.Vim.Api.Common;
using Verifone.Vim.Api.Contracts;
using Verifone.Vim.Api.Common.TextFormatting;
using TextAlignment = Verifone.Vim.Api.Common.TextFormatting.TextAlignment;

namespace RentaRa.Common
{
    internal partial class CashSettlementReport : Receipt
    {
        private LanguageDataViewModel _langDataVM;
        public PrintParameters.Builder GetCashSettlementReportV400m(CashSettlement cashSettlementDetails, List<VatTurnover> listVatTurnover, List<PaymentMethodTurnover> listPaymentWiseTurnover, List<CategoryTurnover> listCategoryTurnOverDetails, List<CategoryWiseProductSales> listCategoryWiseProductSalesDetails, List<ReturnVatTurnover> listReturnVatTurnover, bool isPrint, List<UserTurnover> listUserTurnover, List<NetTurnover> listNetTurnover, List<ZReportCounters> listZReportCounters = null, List<CashTransactions> listCashTransactions = null, List<CardProviders> listCardProviders = null)
        {
            ApplicationVariables.IntegratedVerifonePrinterLength = 29;
            PrintParameters.Builder builder = new PrintParameters.Builder();

            builder.EcrId(PosHandler.PosId.ToString());
            AddEmptyLineV400m(builder);
            AddHeaderV400m(builder);
            AddEmptyLineV400m(builder);
            AddTitleOfReceiptV400m(builder, cashSettlementDetails.IsZReport ? "Z-rapport" : "X-rapport");
            AddSubTitleIfZReport(builder, cashSettlementDetails);
            AddAvdV400m(builder);
            AddKaV400m(builder);
            AddNrV400m(builder, cashSettlementDetails.CashSettlementNumber.ToString());
            AddDatoV400m(builder, cashSettlementDetails.CashSettlementDate);
            AddSeparationLineV400m(builder, 29);
            AddNettoVatV400m(builder, listNetTurnover, cashSettlementDetails, 6, 9, 14);
            AddEmptyLineV400m(builder);
            AddBruttoVatV400m(builder, listVatTurnover, cashSettlementDetails, 6, 9, 14);
            AddEmptyLineV400m(builder);
            AddReturnVatV400m(builder, listReturnVatTurnover, cashSettlementDetails, 9, 10, 10);
            AddEmptyLineV400m(builder);
            AddCategoryVatV400m(builder, listCategoryTurnOverDetails);
            AddEmptyLineV400m(builder);
            AddSellerVatV400m(builder, listUserTurnover);
            AddEmptyLineV400m(builder);
            AddMiscellaneousVatV500m(builder, cashSettlementDetails);
            AddEmptyLineV400m(builder);
            AddPaymentTypesInfoV400m(builder, listPaymentWiseTurnover);
            AddEmptyLineV400m(builder);
            AddTotalRoundOffV400m(builder, cashSettlementDetails);
            AddCashBalanceInfoV400m(builder, cashSettlementDetails);

            if (cashSettlementDetails.IsZReport)
            {
                AddEmptyLineV400m(builder);
                AddTerminalSumV400m(builder, cashSettlementDetails);
                AddEmptyLineV400m(builder);
                AddCardProvidersV400m(builder, listCardProviders, cashSettlementDetails);
            }

            AddEmptyLineV400m(builder);
            AddCountersV400m(builder, listZReportCounters, cashSettlementDetails);
            AddCashDrawerTransactionsV400m(builder, listCashTransactions);
            AddEmptyLineV400m(builder);
            AddRemarkV400m(builder, cashSettlementDetails);
            AddEmptyLineV400m(builder);
            AddEmptyLineV400m(builder);
            AddEmptyLineV400m(builder);
            return builder;
        }

        private void AddCashDrawerTransactionsV400m(PrintParameters.Builder builder, List<CashTransactions> listCashTransactions)
        {
            if (listCashTransactions == null || listCashTransactions.Count <= 0)
            {
                return;
            }
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.DoubleWide).TextHeight(TextHeight.Normal).Text("Kasseskuff").EndOfLineFlag(true).Build());
            foreach (CashTransactions item in listCashTransactions)
            {
                SetFont(8);
                AddText("Kasseskuff" + CR(1));

                AddText(FillString("Brukere", 17, 1, false) + FillString("Dato", 16, 1, false) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") ? 14 : 12, 2, false) + CR(1));
                SetFont(0);

                string userName = item.Users.FirstName + " " + item.Users.LastName;
                if (userName.Length > (PosHandler.ReceiptPrinter.Contains("HP H300") ? 15 : 17))
                {
                    userName = userName.Substring(0, PosHandler.ReceiptPrinter.Contains("HP H300") ? 15 : 17);
                }
                AddText(FillString(userName, 17, 1, false) + FillString(item.CreatedDateTime.ToString("dd'/'MM'/'yyyy HH:mm").Trim(), 16, 1, false) + FillString(Math.Round(item.Amount, 2).ToString("0.00"), 12, 2, false) + CR(1));

                AddText("(" + item.Description + ")" + CR(1));
            }
            LF(1);
        }

        private void AddRemarkV400m(PrintParameters.Builder builder, CashSettlement cashSettlementDetails)
        {
            if (cashSettlementDetails == null)
            {
                return;
            }
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.DoubleWide).TextHeight(TextHeight.Normal).Text(_langDataVM.GetLangDictValue("lblRemarks", "Remarks")).EndOfLineFlag(true).Build());
            SalesOrderModel salesOrderModel = new SalesOrderModel();
            string content = "Generert av  " + (!string.IsNullOrEmpty(cashSettlementDetails.UserName) ? salesOrderModel.GetSellerFirstName(cashSettlementDetails.UserId) : string.Empty) + "(" + cashSettlementDetails.UserId + ")";
            foreach (string item in TextLineBreakToVerifonePrinterLine(content, 0))
            {
                builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(item).EndOfLineFlag(true).Build());
            }
            if (string.IsNullOrEmpty(cashSettlementDetails.Comments))
            {
                return;
            }
            foreach (string item2 in TextLineBreakToVerifonePrinterLine(cashSettlementDetails.Comments, 0))
            {
                builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(item2).EndOfLineFlag(true).Build());
            }
        }

        private void AddSubTitleIfZReport(PrintParameters.Builder builder, CashSettlement cashSettlementDetails)
        {
            if (!cashSettlementDetails.IsZReport)
            {
                return;
            }
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Double).Text("Dagsoppgjør").EndOfLineFlag(true).Build());
        }

        private void AddCountersV400m(PrintParameters.Builder builder, List<ZReportCounters> listZReportCounters, CashSettlement cashSettlementDetails)
        {
            if (cashSettlementDetails == null)
            {
                return;
            }
            if (listZReportCounters != null && listZReportCounters.Count > 0)
            {
                builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.DoubleWide).TextHeight(TextHeight.Normal).Text("Tellere").EndOfLineFlag(true).Build());
                foreach (ZReportCounters item in listZReportCounters)
                {
                    if (item.Counter.HasValue)
                    {
                        string content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue(item.CounterCode, item.CounterCode), 29);
                        builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content).EndOfLineFlag(true).Build());
                        string content2 = (item.CounterCode.EndsWith("Value") ? item.Value.Value.ToString("0.00") : string.Empty);
                        if (content2 != string.Empty)
                        {
                            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(("Antall:" + item.Counter.Value.ToString()).PadRight(14) + ("Beløp:" + content2).PadLeft(15)).EndOfLineFlag(true).Build());
                        }
                        else
                        {
                            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text("Antall:" + item.Counter).EndOfLineFlag(true).Build());
                        }
                        AddEmptyLineV400m(builder);
                    }
                }
            }
            string content3 = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("GrandTotalSales", "Grand Total Sales"), 15);
            string content4 = ((cashSettlementDetails.GrandTotalSales.HasValue ? cashSettlementDetails.GrandTotalSales.Value.ToString("0.00") : string.Empty));
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content3.PadRight(15) + content4.PadLeft(14)).EndOfLineFlag(true).Build());
            content3 = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("GrandTotalReturns", "Grand Total Returns"), 15);
            content4 = ((cashSettlementDetails.GrandTotalReturns.HasValue ? cashSettlementDetails.GrandTotalReturns.Value.ToString("0.00") : string.Empty));
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content3.PadRight(15) + content4.PadLeft(14)).EndOfLineFlag(true).Build());
            content3 = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("GrandTotalNet", "Grand Total Net"), 15);
            content4 = ((cashSettlementDetails.GrandTotalNet.HasValue ? cashSettlementDetails.GrandTotalNet.Value.ToString("0.00") : string.Empty));
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content3.PadRight(15) + content4.PadLeft(14)).EndOfLineFlag(true).Build());
        }

        private void AddCardProvidersV400m(PrintParameters.Builder builder, List<CardProviders> listCardProviders, CashSettlement cashSettlementDetails)
        {
            if (listCardProviders == null || listCardProviders.Count <= 0)
            {
                decimal? sumTerminalManual = cashSettlementDetails.SumTerminalManual;
                if (!sumTerminalManual.HasValue || sumTerminalManual.GetValueOrDefault() == default(decimal))
                {
                    return;
                }
            }
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.DoubleWide).TextHeight(TextHeight.Normal).Text("Korttyper").EndOfLineFlag(true).Build());
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text("Navn".PadRight(10) + "Antall".PadLeft(6) + "Beløp".PadLeft(13)).EndOfLineFlag(true).Build());
            foreach (CardProviders listCardProvider in listCardProviders ?? new List<CardProviders>())
            {
                string content = CutStringToVerifonePrinterLine(listCardProvider.CardProviderName, 10);
                if (content.ToLower() != "undefined")
                {
                    builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(10) + listCardProvider.NumberOfTransactions.ToString().PadLeft(6) + Math.Round(listCardProvider.Amount, 2).ToString("0.00").PadLeft(13)).EndOfLineFlag(true).Build());
                }
                else
                {
                    builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(_langDataVM.GetLangDictValue("Undefined", "Undefined").PadRight(10) + "".PadLeft(6) + Math.Round(listCardProvider.Amount, 2).ToString("0.00").PadLeft(13)).EndOfLineFlag(true).Build());
                }
            }
        }

        private void AddTerminalSumV400m(PrintParameters.Builder builder, CashSettlement cashSettlementDetails)
        {
            if (cashSettlementDetails == null)
            {
                return;
            }
            if (PosHandler.IsIntegratedTerminal || PosHandler.IsManualTerminal)
            {
                builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.DoubleWide).TextHeight(TextHeight.Normal).Text("Terminal").EndOfLineFlag(true).Build());
                builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text("Terminal".PadRight(15) + "Beløp".PadLeft(14)).EndOfLineFlag(true).Build());
                if (PosHandler.IsIntegratedTerminal)
                {
                    string content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("SumTerminal", "Sum Terminal(Integrated)"), 15);
                    string content2 = (cashSettlementDetails.SumTerminal.HasValue ? cashSettlementDetails.SumTerminal.Value.ToString("0.00") : string.Empty);
                    builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(15) + content2.PadLeft(14)).EndOfLineFlag(true).Build());
                }
                if (PosHandler.IsManualTerminal)
                {
                    string content3 = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("SumTerminalManual", "Sum Terminal(Manual)"), 15);
                    string content4 = (cashSettlementDetails.SumTerminalManual.HasValue ? cashSettlementDetails.SumTerminalManual.Value.ToString("0.00") : string.Empty);
                    builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content3.PadRight(15) + content4.PadLeft(14)).EndOfLineFlag(true).Build());
                }
            }
        }

        private void AddCashBalanceInfoV400m(PrintParameters.Builder builder, CashSettlement cashSettlementDetails)
        {
            if (cashSettlementDetails == null)
            {
                return;
            }
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.DoubleWide).TextHeight(TextHeight.Normal).Text("Vekselkasse").EndOfLineFlag(true).Build());
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text("Vekselkasse".PadRight(15) + "Beløp".PadLeft(14)).EndOfLineFlag(true).Build());
            string content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("lblOpeningBalance", "Opening Balance"), 15);
            string content2 = (cashSettlementDetails.OpeningBalance.HasValue ? cashSettlementDetails.OpeningBalance.Value.ToString("0.00") : string.Empty);
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(15) + content2.PadLeft(14)).EndOfLineFlag(true).Build());
            content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("lblCalculatedCashBalance", "Calculated Cash Balance"), 15);
            content2 = (cashSettlementDetails.CalculatedCashBalance.HasValue ? cashSettlementDetails.CalculatedCashBalance.Value.ToString("0.00") : string.Empty);
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(15) + content2.PadLeft(14)).EndOfLineFlag(true).Build());
            if (!cashSettlementDetails.IsZReport)
            {
                return;
            }
            content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("lblCountedCashBalance", "Counted Cash Balance"), 15);
            content2 = (cashSettlementDetails.CountedCash.HasValue ? cashSettlementDetails.CountedCash.Value.ToString("0.00") : string.Empty);
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(15) + content2.PadLeft(14)).EndOfLineFlag(true).Build());
            content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("lblCashBalanceDifference", "Cash Balance Difference"), 15);
            content2 = (cashSettlementDetails.DifferenceInCashBalance.HasValue ? cashSettlementDetails.DifferenceInCashBalance.Value.ToString("0.00") : string.Empty);
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(15) + content2.PadLeft(14)).EndOfLineFlag(true).Build());
            content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("lblNightSafeAmount", "Night Safe Amount"), 15);
            content2 = (cashSettlementDetails.NightSafeCash.HasValue ? cashSettlementDetails.NightSafeCash.Value.ToString("0.00") : string.Empty);
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(15) + content2.PadLeft(14)).EndOfLineFlag(true).Build());
            content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("lblRemainingBalance", "Remaining Balance"), 15);
            content2 = (cashSettlementDetails.RemainingCash.HasValue ? cashSettlementDetails.RemainingCash.Value.ToString("0.00") : string.Empty);
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(15) + content2.PadLeft(14)).EndOfLineFlag(true).Build());
        }

        private void AddTotalRoundOffV400m(PrintParameters.Builder builder, CashSettlement cashSettlementDetails)
        {
            if (cashSettlementDetails == null)
            {
                return;
            }
            decimal? totalRoundOff = cashSettlementDetails.TotalRoundOff;
            if (!(totalRoundOff.GetValueOrDefault() == default(decimal)))
            {
                totalRoundOff = cashSettlementDetails.TotalRoundOff;
                if (!totalRoundOff.HasValue)
                {
                    return;
                }
                string content = CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("lblRoundOff", "Round off"), 15);
                builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(content.PadRight(15) + totalRoundOff.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(true).Build());
            }
        }
    }
}
