/*
 * Renders one cash settlement, an X or a Z report, from a CashSettlement record and its turnover
 * lists, in three output forms. PrintReportLatest writes fixed-width text into the Receipt base
 * buffers and sends it to PosHandler.ReceiptPrinter through RawPrinterHelper.
 * GetCashSettlementReportV400m instead fills a PrintParameters.Builder with 29-column text
 * elements through the private Add*V400m helpers. PrintReportPrintNGo returns a list of text
 * chunks built with the PrintNGo helpers. Each path lays its sections out in a fixed order and
 * skips a section whose list is null or empty. All three get labels from _langDataVM, and their
 * payment sections overwrite PaymentType on the caller's objects.
 */
using RentaRa.ViewModel.ViewModel;
using RentaRa.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BriraDor;
using RentaRa.Model;
using static RentaRa.Common.ThermalPrint;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;
using System.Windows.Xps.Packaging;
using System.Windows.Threading;
using Verifone.Vim.Api.Parameters;
using static Verifone.Vim.Api.Parameters.PrintParameters;
using Verifone.Vim.Api.Common.Print;
using Verifone.Vim.Api.Common;
using Verifone.Vim.Api.Common.TextFormatting;
using TextAlignment = Verifone.Vim.Api.Common.TextFormatting.TextAlignment;
using RentaRa.Model.VM;
using RentaRa.Print.ESCPOSPrintingVariables;
using PT = BriraDor;
using common = RentaRa.Common;

namespace RentaRa.Common
{
    /// <summary>
    /// Defines the <see cref="CashSettlementReport" />
    /// </summary>
    internal partial class CashSettlementReport : Receipt
    {
        /// <summary>
        /// Label source shared by every section of all three paths. Each lookup passes a key plus a
        /// second text; counter rows pass their CounterCode as both. One instance exists per report
        /// object, so reusing the object reuses it.
        /// </summary>
        LanguageDataViewModel _langDataVM = new LanguageDataViewModel();
    

        /// <summary>
        /// Does no setup of its own. The buffers and print helpers used below come from the Receipt
        /// base or another part of this partial class.
        /// </summary>
        public CashSettlementReport() : base()
        {

        }

        /// <summary>
        /// Latest report
        /// </summary>
        public void PrintReportLatest(CashSettlement cashSettlementDetails, List<VatTurnover> listVatTurnover,
            List<PaymentMethodTurnover> listPaymentWiseTurnover, List<CategoryTurnover> listCategoryTurnOverDetails,
            List<CategoryWiseProductSales> listCategoryWiseProductSalesDetails, List<ReturnVatTurnover> listReturnVatTurnover, bool isPrint,
            List<UserTurnover> listUserTurnover, List<NetTurnover> listNetTurnover, List<ZReportCounters> listZReportCounters = null,
            List<CashTransactions> listCashTransactions = null, List<CardProviders> listCardProviders = null)
        {

            // Builds the whole report into the receipt buffer in one pass and sends it only at the
            // end. Any exception is caught below, logged through AppLog.Error, and ends the method
            // before the report text is sent. That includes a null cashSettlementDetails or a
            // .Value read on a null amount. Callers get no return value and no exception, so a
            // failed report is visible only in the log.
            try
            {
                // IsZReport picks the title here. It is read again later to add the 'Dagsoppgjør'
                // subtitle and the Z-only cash count, terminal and card-type blocks.
                String reportHeading = cashSettlementDetails.IsZReport == true ? "Z-rapport" : "X-rapport";

                // Fixed to true, so the send block after CutPrint runs whenever the method gets
                // that far without an exception.
                bool istoFile = true;

                // Printers whose name contains this model string get ClearPrinter before and after
                // the job. Several columns below are also two characters wider for them, for
                // example 17 instead of 15 for amounts, or 20 instead of 17 for the date.
                if (PosHandler.ReceiptPrinter.Contains("HP H300"))
                {
                    RawPrinterHelper.ClearPrinter(PosHandler.ReceiptPrinter);
                }

                // InitPrint runs before any text is added. m_Output is what gets encoded and sent
                // at the end, so everything from here to CutPrint accumulates before anything
                // reaches the printer.
                InitPrint();
                // The title block uses its own font codes. Later sections each set font 8 for
                // their header and SUM lines and font 0 for data rows, rather than relying on the
                // font left by the section before.
                SetFont(20);
                Align("center");

                // Print_header adds the common receipt header while alignment is still centred, so
                // it prints above the report title.
                Print_header();


                // Font 126 applies only to the title lines. SetFont(0) is restored before the
                // identification row.
                SetFont(126);
                LF(1);

                AddText(reportHeading + CR(1));
                // Only Z reports carry the second title line.
                if (cashSettlementDetails.IsZReport)
                {
                    AddText("Dagsoppgjør" + CR(1));
                }
                LF(1);
                // From here on every row is left-aligned. Columns are positioned by the widths
                // passed to FillString, not by alignment commands.
                Align("left");

                SetFont(0);
                // row1 is reused as a scratch string by most sections below. Each section assigns
                // it fresh before appending.
                string row1 = string.Empty;

                // Labels and values on the two identification lines use the same widths, 9+9+9+17
                // = 44 characters, or 9+9+9+20 = 47 on the wider model. This keeps each value
                // under its label.
                row1 += FillString("AVD", 9, 1) + FillString("KA.", 9, 1) + FillString("NR.", 9, 1) + FillString("DATO", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 17, 1) + CR(1);

                // A department number that parses as an integer is zero-padded to four characters,
                // so 7 becomes 0007. Anything else prints unchanged, such as a code containing
                // letters.
                string DepartmentNumber = CoreHelper.IsNumericInteger(DepartmentHandler.DepartmentNumber) == true ? DepartmentHandler.DepartmentNumber.ToString().PadLeft(4, '0') : DepartmentHandler.DepartmentNumber;
                // The POS number is padded to 4 digits and the settlement number to 6, so 42
                // prints as 000042. The date pattern quotes its slashes, so they print literally
                // in the dd/MM/yyyy HH:mm shape whatever the culture's date separator is.
                row1 += FillString(DepartmentNumber, 9, 1) + FillString(PosHandler.PosNumber.ToString().PadLeft(4, '0'), 9, 1) + FillString(cashSettlementDetails.CashSettlementNumber.ToString().PadLeft(6, '0'), 9, 1) + FillString(cashSettlementDetails.CashSettlementDate.ToString("dd'/'MM'/'yyyy HH:mm").Trim(), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 20 : 17, 1) + CR(1);
                AddText(row1);

                // The separator line is built by AddSeparatorLine_NEW on the wider model and is a
                // fixed run of dashes everywhere else.
                if (PosHandler.ReceiptPrinter.Contains("HP H300"))
                {
                    AddText(AddSeparatorLine_NEW('-') + CR(1));
                }
                else
                {
                    AddText("-----------------------------------------------" + CR(1));
                }


                // Net sales section, skipped when the list is null or empty. Rows come from
                // listNetTurnover, but the SUM line uses SumNetVat and SumNetTurnover from the
                // settlement. The sum is therefore not recomputed from the printed rows and can
                // differ from their total by rounding.
                if (listNetTurnover != null && listNetTurnover.Count > 0)
                {
                    SetFont(8);
                    AddText("Salg netto" + CR(1));
                    // Header width is 17+13+15 = 45 characters. The first column label is looked
                    // up; the other two are fixed text.
                    row1 = FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 17, 1) + FillString("Herav MVA", 13, 2) + FillString("Totalt inkl MVA", 15, 2);
                    AddText(string.Concat(row1, CR(1)));

                    // Null settlement totals count as 0. The total column is turnover plus VAT:
                    // SumNetTurnover 800.00 and SumNetVat 200.00 print 200.00 and 1000.00 on the
                    // SUM line.
                    decimal sumVat = cashSettlementDetails.SumNetVat ?? 0;
                    decimal sumTotal = (cashSettlementDetails.SumNetTurnover ?? 0) + sumVat;

                    decimal amt = 0;
                    decimal vat = 0;
                    // Font 8 was used for the title and header; rows switch to font 0 until the
                    // SUM line.
                    SetFont(0);
                    foreach (var sr in listNetTurnover)
                    {
                        // Each value is rounded to 2 decimals with midpoint away from zero before
                        // adding. For example, Vat 12.345 becomes 12.35 and Turnover 49.384
                        // becomes 49.38, giving a row total of 61.73. A null Vat or Turnover
                        // counts as 0.
                        vat = decimal.Round(sr.Vat ?? 0, 2, MidpointRounding.AwayFromZero);
                        amt = decimal.Round(sr.Turnover ?? 0, 2, MidpointRounding.AwayFromZero) + vat;

                        // VatRateTitle is called with ToString(), so a null title throws and the
                        // outer catch abandons the report.
                        row1 = FillString(sr.VatRateTitle.ToString(), 17, 1);
                        // The amount column is 15 wide, or 17 on the wider model. Both numeric
                        // columns receive mode 2, while the label column receives mode 1.
                        row1 += FillString(Convert.ToString(vat.ToString("0.00")), 13, 2) + FillString(Convert.ToString(amt.ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row1, CR(1)));
                    }
                    // The SUM line switches back to font 8, like the header, to set it apart from
                    // the rows.
                    SetFont(8);
                    row1 = FillString("SUM", 17, 1);
                    row1 += FillString(Convert.ToString(sumVat.ToString("0.00")), 13, 2) + FillString(Convert.ToString(sumTotal.ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row1, CR(1)));

                    // One blank line separates each section from the next. Every section in this
                    // method ends this way.
                    LF(1);
                }

                // Gross sales section, with the same layout and rounding as the net section. It is
                // fed by listVatTurnover and summed from SumVat and SumTurnover, where SumTurnover
                // 400.00 and SumVat 100.00 print 100.00 and 500.00.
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

                // Returns section. Rows print absolute values, so a stored Vat of -5.00 and
                // Turnover of -20.00 show as 5.00 and 25.00. The SUM line prints SumReturnVat and
                // SumReturnVat plus SumReturnTurnover as stored, sign included.
                if (listReturnVatTurnover != null && listReturnVatTurnover.Count > 0)
                {
                    AddText("Returer" + CR(1));
                    string heading = FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 17, 1) + FillString("Herav MVA", 13, 2) + FillString("Totalt inkl MVA", 15, 2);
                    AddText(string.Concat(heading, CR(1)));
                    decimal sumVat = cashSettlementDetails.SumReturnVat ?? 0;
                    decimal sumTotal = (cashSettlementDetails.SumReturnTurnover ?? 0) + sumVat;


                    string row2;
                    // returnItemsCount accumulates TotalProducts across the rows, with null
                    // counted as 0. It ends up in the SUM(n) label, so rows with 2, null and 3
                    // products give SUM(5).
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
                        // Math.Abs is applied after rounding and adding, so the magnitude printed
                        // equals the rounded signed total.
                        row5 += FillString(Convert.ToString(Math.Abs(vat).ToString("0.00")), 13, 2) + FillString(Convert.ToString(Math.Abs(amt).ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row5, CR(1)));
                        returnItemsCount += returnItemCount;
                    }
                    if (cashSettlementDetails != null)
                    {
                        SetFont(8);
                        // The product count sits inside the 17-wide label column, so a long count
                        // shortens the space left for 'SUM'.
                        row2 = FillString("SUM(" + returnItemsCount + ")", 17, 1);
                        row2 += FillString(Convert.ToString(sumVat.ToString("0.00")), 13, 2) + FillString(Convert.ToString(sumTotal.ToString("0.00")), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row2, CR(1)));
                    }

                    LF(1);
                }

                // Payment section. Each row's label is chosen by comparing PaymentTypeId against
                // the PaymentTypesHandler ids in the order written, and the first match wins.
                if (listPaymentWiseTurnover != null && listPaymentWiseTurnover.Count > 0)
                {
                    SetFont(8);
                    row1 = FillString("Betaling", 17, 1) + FillString("Antall", 13, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row1, CR(1)));
                    SetFont(0);
                    foreach (PaymentMethodTurnover payment in listPaymentWiseTurnover)
                    {
                        // The chain writes the chosen label into PaymentType on the caller's
                        // object, so the label stays on the item after printing. An id matching
                        // none of the handler ids is looked up in
                        // ApplicationVariables.staticListPaymentMethods. If it is not there
                        // either, whatever PaymentType the item already had is printed.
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
                            // The first matching entry's PaymentMethodName is used, so if the
                            // static list holds duplicate ids the earliest one wins.
                            payment.PaymentType = ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == payment.PaymentTypeId).Select(x => x.PaymentMethodName).FirstOrDefault();
                        }

                        row1 = FillString(payment.PaymentType, 17, 1);
                        // A null count or amount leaves its column blank instead of printing 0.
                        // Non-null amounts use the 0.00 pattern, so 1500 prints as 1500.00.
                        row1 += FillString(payment.NumberOfTransactions == null ? string.Empty : payment.NumberOfTransactions.Value.ToString(), 13, 2) + FillString(payment.Amount == null ? string.Empty : payment.Amount.Value.ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row1, CR(1)));
                    }

                    LF(1);
                }

                // Category section. Names are cut to 17 characters, or 15 on the wider model,
                // before being padded to 17. A category with a VatRatePercent gets a second line
                // with the rate and product count, so 25 and 14 print as '(25.00%)' and '(14)'.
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
                            // Vat and Turnover are read with .Value, so both must be non-null
                            // here. Math.Round on decimal rounds midpoints to even, so 2.345
                            // becomes 2.34. The VAT sections above use away-from-zero rounding,
                            // which would give 2.35.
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

                // Product sales grouped by category. The list must arrive ordered by CategoryId. A
                // heading prints whenever a row's id differs from the previous row's, and a SUM
                // line prints when it differs from the next row's.
                if (listCategoryWiseProductSalesDetails != null && listCategoryWiseProductSalesDetails.Count > 0)
                {
                    SetFont(8);
                    row1 = FillString("Produktsalg", 17, 1) + FillString("Antall", 13, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row1, CR(1)));
                    SetFont(0);

                    // temp holds the previous row's CategoryId. Starting at 0 makes the first
                    // categorised row print its heading.
                    int temp = 0;
                    for (int i = 0; i < listCategoryWiseProductSalesDetails.Count; i++)
                    {
                        // Rows with CategoryId 0 or less never get a heading or a SUM line. Trace
                        // for ids 3, 3, 5: row 0 prints heading 3, and row 1 has no heading but
                        // prints SUM 3 because 5 follows. Row 2 then prints heading 5 and, being
                        // last, SUM 5.
                        if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && listCategoryWiseProductSalesDetails[i].CategoryId != temp)
                        {
                            SetFont(8);
                            AddText(listCategoryWiseProductSalesDetails[i].CategoryName + CR(1));
                            SetFont(0);
                        }

                        string tempProductName = listCategoryWiseProductSalesDetails[i].ProductName;
                        // Product names are cut to 17 characters, or 15 on the wider model, before
                        // padding to 17.
                        if (listCategoryWiseProductSalesDetails[i].ProductName.Length > (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17))
                            tempProductName = tempProductName.Substring(0, (PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 15 : 17));
                        row1 = FillString(tempProductName, 17, 1);
                        // The count column is blank when TotalProducts is null. The amount is
                        // rounded Turnover plus rounded Vat, and both must be non-null.
                        row1 += FillString(listCategoryWiseProductSalesDetails[i].TotalProducts == null ? string.Empty : listCategoryWiseProductSalesDetails[i].TotalProducts.Value.ToString(), 13, 2) + FillString((Math.Round(listCategoryWiseProductSalesDetails[i].Turnover.Value, 2) + Math.Round(listCategoryWiseProductSalesDetails[i].Vat.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(row1, CR(1)));
                        temp = listCategoryWiseProductSalesDetails[i].CategoryId;

                        // This group-ending SUM takes its count and amount from SumTotalProducts
                        // and SumTurnover on the current row, not from adding up the printed rows.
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
                            // The last row has no next row to compare with, so its group's SUM
                            // line prints here. The last row only counts when its CategoryId is
                            // above zero.
                            SetFont(8);
                            string row2 = FillString("SUM " + listCategoryWiseProductSalesDetails[i].CategoryName, 17, 1);
                            row2 += FillString(listCategoryWiseProductSalesDetails[i].SumTotalProducts == null ? string.Empty : listCategoryWiseProductSalesDetails[i].SumTotalProducts.Value.ToString(), 13, 2) + FillString((Math.Round(listCategoryWiseProductSalesDetails[i].SumTurnover.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                            AddText(string.Concat(row2, CR(1)));
                            SetFont(0);
                        }
                    }

                    LF(1);
                }


                // Users section. Names are cut and padded to 15 or 17 characters, and the VAT
                // column shrinks to 11 on the wider model. Rows therefore total 15+11+17 = 43 or
                // 17+13+15 = 45 characters.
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
                        // Vat and Turnover must be non-null. The total is rounded turnover plus
                        // rounded VAT, the same as in the category rows.
                        strRow1 += FillString(Math.Round(ct.Vat.Value, 2).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 11 : 13, 2, true) + FillString((Math.Round(ct.Turnover.Value, 2) + Math.Round(ct.Vat.Value, 2)).ToString("0.00"), PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                        AddText(string.Concat(strRow1, CR(1)));
                    }
                    LF(1);
                }

                // Miscellaneous prints only when at least one of the five counts is above zero.
                // Each count above zero then adds its own row, and its matching amount must have a
                // value because .Value is read.
                if (cashSettlementDetails != null && (cashSettlementDetails.IssuedCreditNotesTransactions > 0 || cashSettlementDetails.IssuedGiftCardsTransactions > 0 || cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0 || cashSettlementDetails.TotalCashDepositTransactionsCount > 0 || cashSettlementDetails.PrefillVouchersTransactions > 0))
                {
                    SetFont(8);
                    string row11 = FillString(_langDataVM.GetLangDictValue("Miscellaneous", "Miscellaneous"), 17, 1) + FillString("Antall", 13, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2);
                    AddText(string.Concat(row11, CR(1)));
                    SetFont(0);

                    if (cashSettlementDetails.IssuedCreditNotesTransactions > 0)
                    {
                        // The label joins two lookups, giving a credit-note text followed by the
                        // sold text in parentheses.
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

                    // Withdraw and deposit rows keep their count column at 13 even on the wider
                    // model. The credit note, gift card and prefill rows use 11 there.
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


                // Round-off prints only when the value is non-zero and non-null. For a nullable
                // decimal, null != 0 is true, so the null test is what keeps a missing value away
                // from .Value.
                if (cashSettlementDetails != null && cashSettlementDetails.TotalRoundOff != 0 && cashSettlementDetails.TotalRoundOff != null)
                {
                    SetFont(8);
                    String roundOffrRow = FillString(_langDataVM.GetLangDictValue("lblRoundOff", "Round off"), 30, 1) + FillString(cashSettlementDetails.TotalRoundOff.Value.ToString("0.00"), 16, 2);
                    AddText(string.Concat(roundOffrRow, CR(1)));

                    LF(1);
                }



                // The cash-balance header always prints. It and the rows below use a 30+16 = 46
                // character layout.
                SetFont(8);
                row1 = FillString("Vekselkasse", 30, 1) + FillString("Beløp", 16, 2);
                AddText(string.Concat(row1, CR(1)));

                if (cashSettlementDetails != null)
                {
                    SetFont(0);
                    // A null balance prints a blank amount, not 0.00.
                    String sRow11 = FillString(_langDataVM.GetLangDictValue("lblOpeningBalance", "Opening Balance"), 30, 1) + FillString((cashSettlementDetails.OpeningBalance == null ? string.Empty : cashSettlementDetails.OpeningBalance.Value.ToString("0.00")), 16, 2);
                    AddText(string.Concat(sRow11, CR(1)));

                    String sRow3 = FillString((_langDataVM.GetLangDictValue("lblCalculatedCashBalance", "Calculated Cash Balance")), 30, 1) + FillString((cashSettlementDetails.CalculatedCashBalance == null ? string.Empty : cashSettlementDetails.CalculatedCashBalance.Value.ToString("0.00")), 16, 2);
                    AddText(string.Concat(sRow3, CR(1)));

                    // Z reports add counted cash, difference, night safe and remaining cash,
                    // followed by the terminal and card-type blocks. X reports skip straight to
                    // the counters.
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

                        // The terminal block appears when either sum is above zero. A zero,
                        // negative or null sum hides its own row, and the whole block is hidden if
                        // both are.
                        if ((cashSettlementDetails.SumTerminal > 0) || (cashSettlementDetails.SumTerminalManual > 0))
                        {
                            LF(1);
                            SetFont(8);
                            row1 = FillString("Terminal", 30, 1) + FillString("Beløp", 16, 2);
                            AddText(string.Concat(row1, CR(1)));
                            SetFont(0);
                            if (cashSettlementDetails.SumTerminal > 0)
                            {
                                // IsReconciliationFromMultipayment only chooses the label. The
                                // amount printed is SumTerminal either way.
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
                            // This block runs when card providers exist, or when SumTerminalManual
                            // is neither null nor zero; && binds tighter than ||. In the second
                            // case the list may be null, which is why the loop iterates over an
                            // empty list instead.
                            LF(1);
                            SetFont(8);
                            AddText("Korttyper" + CR(1));
                            AddText(FillString("Navn", 22, 1) + FillString("Antall", 8, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2) + CR(1));
                            SetFont(0);

                            foreach (CardProviders ct in listCardProviders ?? new List<CardProviders>())
                            {
                                string tempName = ct.CardProviderName;
                                // Names are cut to 20 or 22 characters. A name equal to
                                // 'undefined' in any letter case gets the looked-up label and a
                                // blank count instead of its NumberOfTransactions.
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
                                    // The blank count column is 10 wide on the wider model, so
                                    // 20+10 keeps the amount at the same 30-character offset as
                                    // 22+8.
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
                        // Counters print for X and Z reports alike, after any Z-only blocks. The
                        // layout is 22+8 plus a 15- or 17-wide amount.
                        LF(1);
                        SetFont(8);
                        AddText(FillString("Tellere", 22, 1) + FillString("Antall", 8, 2) + FillString("Beløp", PosHandler.ReceiptPrinter.Contains("HP H300") == true ? 17 : 15, 2) + CR(1));
                        SetFont(0);

                        foreach (ZReportCounters ct in listZReportCounters)
                        {
                            // Counters with a null Counter are skipped entirely. Only codes ending
                            // in 'Value' print an amount, and for those Value must be non-null.
                            // Other codes leave the amount blank.
                            if (ct.Counter != null)
                            {
                                // The code is passed as both lookup arguments, and the result is
                                // cut to 20 or 22 characters before padding to 22.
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
                    // Grand totals print for every report, whether X or Z. A null total leaves its
                    // amount blank.
                    AddText(string.Concat(sRow9, CR(1)));

                    String sRow10 = FillString(_langDataVM.GetLangDictValue("GrandTotalReturns", "Grand Total Returns"), 30, 1) + FillString(cashSettlementDetails.GrandTotalReturns == null ? string.Empty : cashSettlementDetails.GrandTotalReturns.Value.ToString("0.00"), 16, 2);
                    AddText(string.Concat(sRow10, CR(1)));

                    String sRow12 = FillString(_langDataVM.GetLangDictValue("GrandTotalNet", "Grand Total Net"), 30, 1) + FillString(cashSettlementDetails.GrandTotalNet == null ? string.Empty : cashSettlementDetails.GrandTotalNet.Value.ToString("0.00"), 16, 2);
                    AddText(string.Concat(sRow12, CR(1)));

                    SetFont(8);
                    LF(1);

                    // Cash-drawer transactions. Each one needs a non-null Users, since first and
                    // last names are read. The row is name, date and amount at 17+16+12, or
                    // 17+16+14 on the wider model, followed by the description in parentheses on
                    // its own line.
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

                    // The remarks title keeps the font 8 set just above. The lines after it switch
                    // to font 0.
                    AddText(_langDataVM.GetLangDictValue("lblRemarks", "Remarks") + CR(1));
                    SetFont(0);
                    // A SalesOrderModel is created only to call GetSellerFirstName.
                    SalesOrderModel salesOrder = new SalesOrderModel();
                    // The first name is looked up by UserId only when UserName is non-empty.
                    // UserId is always shown in parentheses, so an empty UserName with UserId 12
                    // prints 'Generert av (12)'.
                    AddText("Generert av " + (!string.IsNullOrEmpty(cashSettlementDetails.UserName) ? salesOrder.GetSellerFirstName(cashSettlementDetails.UserId) : string.Empty) + "(" + cashSettlementDetails.UserId + ")" + CR(1));
                    if (!string.IsNullOrEmpty(cashSettlementDetails.Comments))
                    {
                        // On the wider model the comment is word-wrapped to 45 characters. Double
                        // spaces are collapsed once beforehand, so four spaces become two, not
                        // one.
                        if (PosHandler.ReceiptPrinter.Contains("HP H300"))  // special for HP H300 96 box termo and others                        
                        {
                            string reason2 = string.Empty;
                            List<string> lines2 = IndentWordWrap(cashSettlementDetails.Comments.Replace("  ", " "), 45, false, false);
                            // Wrapped lines are joined with \n and no newline after the last one,
                            // so the single CR(1) that follows ends the block.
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
                            // Other printers get the comment as one unwrapped string.
                            AddText((!string.IsNullOrEmpty(cashSettlementDetails.Comments) ? cashSettlementDetails.Comments : string.Empty + CR(1)));
                        }
                        LF(1);
                    }
                    // Any terminal response text prints after a blank line, with no wrapping.
                    if (!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse))
                    {
                        LF(1);
                        AddText((!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse) ? cashSettlementDetails.TerminalResponse : string.Empty + CR(1)));
                    }
                }

                // ESC @ is the ESC/POS initialise command. It is appended after all report text
                // and before CutPrint.
                AddText(Convert.ToChar(PrintCommands.ESC).ToString() + "@");
                // The round trip through GetBytes and GetString with Encoding.Default replaces any
                // character that encoding cannot represent with its fallback character. The string
                // sent therefore holds only what that encoding can carry.
                Encoding currentEnconding = Encoding.Default;
                CutPrint();
                if (istoFile)
                {
                    string text = currentEnconding.GetString(currentEnconding.GetBytes(m_Output.ToCharArray()));
                    // ChangeCodePage goes out in the same string, ahead of the report text.
                    RawPrinterHelper.SendStringToPrinter(PosHandler.ReceiptPrinter, ChangeCodePage + text);
                    if (PosHandler.ReceiptPrinter.Contains("HP H300"))  // special for HP H300 96 box termo and others
                    {
                        RawPrinterHelper.ClearPrinter(PosHandler.ReceiptPrinter);
                    }
                }
            }

            catch (Exception ex)
            {
                // Errors are only logged, and the caller gets no signal. If the failure came
                // before the send above, none of the report text reaches the printer.
                AppLog.Error("CashSettlementReport", "PrintReportLatest", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Builds the report as a PrintParameters.Builder and returns it, printing nothing itself.
        /// There is no try/catch, so exceptions reach the caller. That covers a null
        /// cashSettlementDetails, which is read right away, and a .Value read on a null amount
        /// inside a helper. Each helper appends its elements in call order, so the order of the
        /// calls below is the printed order.
        /// </summary>
        public PrintParameters.Builder GetCashSettlementReportV400m(CashSettlement cashSettlementDetails, List<VatTurnover> listVatTurnover, List<PaymentMethodTurnover> listPaymentWiseTurnover, List<CategoryTurnover> listCategoryTurnOverDetails, List<CategoryWiseProductSales> listCategoryWiseProductSalesDetails, List<ReturnVatTurnover> listReturnVatTurnover, bool isPrint, List<UserTurnover> listUserTurnover, List<NetTurnover> listNetTurnover, List<ZReportCounters> listZReportCounters = null, List<CashTransactions> listCashTransactions = null, List<CardProviders> listCardProviders = null)
        {
            // Sets the shared static line length to 29 before anything is built. Every hand-padded
            // row in this path is sized to that width: 6+9+14, 9+10+10, 9+6+14 and 15+14 all make
            // 29.
            ApplicationVariables.IntegratedVerifonePrinterLength = 29;
            PrintParameters.Builder builder = new PrintParameters.Builder();

            // EcrId is taken from PosHandler.PosId.
            builder.EcrId(PosHandler.PosId.ToString());
            AddEmptyLineV400m(builder);
            AddHeaderV400m(builder);
            AddEmptyLineV400m(builder);
            // Uses the same Z/X title choice as PrintReportLatest. The subtitle helper adds
            // 'Dagsoppgjør' for Z reports only.
            AddTitleOfReceiptV400m(builder, cashSettlementDetails.IsZReport ? "Z-rapport" : "X-rapport");
            AddSubTitleIfZReport(builder, cashSettlementDetails);
            AddAvdV400m(builder);
            AddKaV400m(builder);
            AddNrV400m(builder, cashSettlementDetails.CashSettlementNumber.ToString());
            AddDatoV400m(builder, cashSettlementDetails.CashSettlementDate);
            AddSeparationLineV400m(builder, 29);
            // Net and gross VAT sections use columns 6+9+14. Returns use 9+10+10, because their
            // SUM label carries a product count: 'SUM(12)' needs 7 of the 9 characters.
            AddNettoVatV400m(builder, listNetTurnover, cashSettlementDetails, 6, 9, 14);
            AddEmptyLineV400m(builder);
            AddBruttoVatV400m(builder, listVatTurnover, cashSettlementDetails, 6, 9, 14);
            AddEmptyLineV400m(builder);
            AddReturnVatV400m(builder, listReturnVatTurnover, cashSettlementDetails, 9, 10, 10);
            AddEmptyLineV400m(builder);
            // Categories, users and miscellaneous come before payment types in this path.
            // PrintReportLatest prints payment types right after returns.
            AddCategoryVatV400m(builder, listCategoryTurnOverDetails);
            AddEmptyLineV400m(builder);
            AddSellerVatV400m(builder, listUserTurnover);
            AddEmptyLineV400m(builder);
            AddMiscellaneousVatV500m(builder, cashSettlementDetails);
            AddEmptyLineV400m(builder);
            AddPaymentTypesInfoV400m(builder, listPaymentWiseTurnover);
            AddEmptyLineV400m(builder);
            // Round-off and the cash balance are written back to back, with no blank line between
            // them.
            AddTotalRoundOffV400m(builder, cashSettlementDetails);
            AddCashBalanceInfoV400m(builder, cashSettlementDetails);

            // Terminal sums and card types are Z-only, as in PrintReportLatest. The blank lines
            // around them are Z-only too.
            if (cashSettlementDetails.IsZReport)
            {
                AddEmptyLineV400m(builder);
                AddTerminalSumV400m(builder, cashSettlementDetails);
                AddEmptyLineV400m(builder);
                AddCardProvidersV400m(builder, listCardProviders, cashSettlementDetails);
            }

            AddEmptyLineV400m(builder);
            // Counters and the three grand totals come from one helper, so the totals print even
            // when there are no counters.
            AddCountersV400m(builder, listZReportCounters, cashSettlementDetails);
            AddCashDrawerTransactionsV400m(builder, listCashTransactions);
            AddEmptyLineV400m(builder);
            AddRemarkV400m(builder, cashSettlementDetails);
            AddEmptyLineV400m(builder);
            // The receipt ends with three blank lines after the remarks.
            AddEmptyLineV400m(builder);
            AddEmptyLineV400m(builder);
            return builder;
        }

        /// <summary>
        /// Adds nothing when there are no transactions. Each transaction becomes a bold name line
        /// cut to 29, a date-and-amount line at 16+13, and one or more description lines from
        /// TextLineBreakToVerifonePrinterLine. Users must be non-null.
        /// </summary>
        private void AddCashDrawerTransactionsV400m(PrintParameters.Builder builder, List<CashTransactions> listCashTransactions)
        {
            if (listCashTransactions == null || listCashTransactions.Count <= 0)
            {
                return;
            }
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.DoubleWide).TextHeight(TextHeight.Normal).Text("Kasseskuff").EndOfLineFlag(true).Build());
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text("Brukere/Dato".PadRight(16) + "Beløp".PadLeft(13)).EndOfLineFlag(true).Build());
            foreach (CashTransactions item in listCashTransactions)
            {
                string userName = CutStringToVerifonePrinterLine(item.Users.FirstName + " " + item.Users.LastName, 29);
                builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(userName).EndOfLineFlag(true).Build());

                // The date uses quoted slashes, so it prints in the dd/MM/yyyy HH:mm shape
                // regardless of culture. The amount is rounded to 2 decimals before padding to 13.
                builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(item.CreatedDateTime.ToString("dd'/'MM'/'yyyy HH:mm").Trim().PadRight(16) + Math.Round(item.Amount, 2).ToString("0.00").PadLeft(13)).EndOfLineFlag(true).Build());

                foreach (string descLine in TextLineBreakToVerifonePrinterLine("(" + item.Description + ")", 0))
                {
                    builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Normal).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(descLine).EndOfLineFlag(true).Build());
                }
            }
            LF(1);
        }

        /// <summary>
        /// A null settlement adds nothing. Otherwise the looked-up remarks title and the 'Generert
        /// av' line always print. Comments follow as wrapped, centred lines only when non-empty.
        /// </summary>
        private void AddRemarkV400m(PrintParameters.Builder builder, CashSettlement cashSettlementDetails)
        {
            if (cashSettlementDetails == null)
            {
                return;
            }
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.DoubleWide).TextHeight(TextHeight.Normal).Text(_langDataVM.GetLangDictValue("lblRemarks", "Remarks")).EndOfLineFlag(true).Build());
            SalesOrderModel salesOrderModel = new SalesOrderModel();
            // The first name appears only when UserName is non-empty. UserId is always shown in
            // parentheses.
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

        /// <summary>
        /// Z reports only. The subtitle uses double height, where section titles use double width.
        /// </summary>
        private void AddSubTitleIfZReport(PrintParameters.Builder builder, CashSettlement cashSettlementDetails)
        {
            if (!cashSettlementDetails.IsZReport)
            {
                return;
            }
            builder.AddPrintElement(new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold).TextWidth(TextWidth.Normal).TextHeight(TextHeight.Double).Text("Dagsoppgjør").EndOfLineFlag(true).Build());
        }

        /// <summary>
        /// A null settlement adds nothing, not even the grand totals. Each counter with a value
        /// prints its cut label centred and bold, then either a two-part line or a centred count,
        /// then a blank line.
        /// </summary>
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
                        // Only codes ending in 'Value' carry an amount, and an empty content2
                        // marks a count-only counter. For example, Counter 3 with Value 150.5
                        // gives 'Antall:3' padded to 14 and 'Beløp:150.50' padded to 15, 29 in
                        // all. Such a code with a null Value throws.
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
            // Grand totals print after the counters regardless of the counter list. Labels are cut
            // to 15 and amounts padded to 14.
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

        /// <summary>
        /// Returns early only when the provider list is null or empty and SumTerminalManual is also
        /// null or zero. GetValueOrDefault maps null to 0 for that test. A non-zero manual sum with
        /// no providers prints just the title and header.
        /// </summary>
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
                // Names are cut to 10 before the 'undefined' test, which is case-insensitive
                // through ToLower. Rows are 10+6+13 = 29, and an undefined provider gets a blank
                // count.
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

        /// <summary>
        /// The block depends on PosHandler.IsIntegratedTerminal and IsManualTerminal, not on the
        /// sums. A configured terminal therefore prints its row even when the sum is zero, and
        /// prints a blank amount when it is null. PrintReportLatest instead shows rows only for
        /// sums above zero.
        /// </summary>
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

        /// <summary>
        /// Opening and calculated balances print for every report. The method returns before the
        /// four Z-only rows when IsZReport is false. Labels are cut to 15 and amounts padded to 14,
        /// with a null amount left blank.
        /// </summary>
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

        /// <summary>
        /// GetValueOrDefault turns null into 0, so a null round-off and a zero round-off both add
        /// nothing. Only a non-zero amount prints, as a bold 15+14 line.
        /// </summary>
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

        /// <summary>
        /// Builder here is PrintParameters.Builder, reachable through the using static import. The
        /// method uses the same five-count gate as PrintReportLatest and returns unless at least
        /// one count is above zero. Its title is the fixed text 'Miscellaneous' rather than a
        /// lookup.
        /// </summary>
        private void AddMiscellaneousVatV500m(Builder builder, CashSettlement cashSettlementDetails)
        {
            if (cashSettlementDetails == null)
            {
                return;
            }

            if ((!(cashSettlementDetails.IssuedCreditNotesTransactions > 0))&&
                (!(cashSettlementDetails.IssuedGiftCardsTransactions > 0))&&
                (!(cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0)) &&
                (!(cashSettlementDetails.TotalCashDepositTransactionsCount > 0))&&
                (!(cashSettlementDetails.PrefillVouchersTransactions > 0))
                )
            {
                return;
            }

            builder.AddPrintElement(
            new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                    "Miscellaneous").EndOfLineFlag(true).Build());
            

                // Header and rows are 9+6+14 = 29 characters.
                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                        .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            "Miscell.".PadRight(9) + "Antall".PadLeft(6) + "Beløp".PadLeft(14)).EndOfLineFlag(
                            true).Build());

                if (cashSettlementDetails.IssuedCreditNotesTransactions > 0)
                {
                    // The joined credit-note and sold label is passed through
                    // CutStringToVerifonePrinterLine with width 9, then padded to 9. Only the
                    // first characters of the combination can fit.
                    string cashLinetext =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("CreditNotePaymentTypeRpt", "Tilgodelapp") + "(" + 
                                                                      _langDataVM.GetLangDictValue("Sold", "Sold") + ")", 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            cashLinetext.PadRight(9) + cashSettlementDetails.IssuedCreditNotesTransactions.ToString().PadLeft(6) + cashSettlementDetails.IssuedCreditNotes.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

                if (cashSettlementDetails.IssuedGiftCardsTransactions > 0)
                {
                    string kortLineText =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("GiftCardPaymentTypeRpt", "Gavekort") + "(" + 
                                                                                    _langDataVM.GetLangDictValue("Sold", "Sold") + ")", 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            kortLineText.PadRight(9) + cashSettlementDetails.IssuedGiftCardsTransactions.ToString().PadLeft(6) + cashSettlementDetails.IssuedGiftCards.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

                // Withdraw, deposit and prefill rows follow the same 9+6+14 pattern. Each needs
                // its amount to be non-null when its count is above zero.
                if (cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0)
                {
                    string kortLineText =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("CashWithdraw", "Cash Withdraw"), 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            kortLineText.PadRight(9) + cashSettlementDetails.TotalCashWithdrawTransactionsCount.ToString().PadLeft(6) + cashSettlementDetails.TotalCashWithdrawTransactionsAmount.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

                if (cashSettlementDetails.TotalCashDepositTransactionsCount > 0)
                {
                    string kortLineText =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("CashDeposit", "Cash Deposit"), 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            kortLineText.PadRight(9) + cashSettlementDetails.TotalCashDepositTransactionsCount.ToString().PadLeft(6) + cashSettlementDetails.TotalCashDepositTransactionsAmount.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

                if (cashSettlementDetails.PrefillVouchersTransactions > 0)
                {
                    string kortLineText =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("PrefillVoucher", "Påfylling kundekort"), 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            kortLineText.PadRight(9) + cashSettlementDetails.PrefillVouchersTransactions.ToString().PadLeft(6) + cashSettlementDetails.PrefillVouchersValue.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

        }



        /// <summary>
        /// Users section. Each row has a nine-character name, VAT padded to 9, and rounded turnover
        /// plus rounded VAT padded to 11, making 29. Vat and Turnover must be non-null.
        /// </summary>
        private void AddSellerVatV400m(Builder builder,
            List<UserTurnover> listUserTurnover)
        {

            if (listUserTurnover == null || listUserTurnover.Count <= 0)
            {
                return;
            }

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Brukere").EndOfLineFlag(true).Build());

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        "Brukere".PadRight(9) + "MVA".PadLeft(9) + "Total+MVA".PadLeft(11)).EndOfLineFlag(
                        true).Build());

            foreach (var sellerLine in listUserTurnover)
            {
                string sellerName = CutStringToVerifonePrinterLine(sellerLine.Name, 9);


                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        sellerName.PadRight(9)
                        + Math.Round(sellerLine.Vat.Value, 2).ToString("0.00").PadLeft(9)
                        + (Math.Round(sellerLine.Turnover.Value, 2) + Math.Round(sellerLine.Vat.Value, 2))
                        .ToString("0.00").PadLeft(11)).EndOfLineFlag(
                        true).Build());
            }

        }



        /// <summary>
        /// Categories use the same 9+9+11 layout as users.
        /// </summary>
        private void AddCategoryVatV400m(Builder builder,
            List<CategoryTurnover> listCategoryTurnOverDetails)
        {
            if (listCategoryTurnOverDetails == null || listCategoryTurnOverDetails.Count <= 0)
            {
                return;
            }


            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Kategori").EndOfLineFlag(true).Build());

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        "Kategori".PadRight(9) + "MVA".PadLeft(9) + "Total+MVA".PadLeft(11)).EndOfLineFlag(
                        true).Build());

            foreach (var categoryLine in listCategoryTurnOverDetails)
            {
                string catName = CutStringToVerifonePrinterLine(categoryLine.CategoryName, 9);
                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        catName.PadRight(9)
                        + Math.Round(categoryLine.Vat.Value, 2).ToString("0.00").PadLeft(9)
                        + (Math.Round(categoryLine.Turnover.Value, 2) + Math.Round(categoryLine.Vat.Value, 2))
                        .ToString("0.00").PadLeft(11)).EndOfLineFlag(
                        true).Build());

                // A category with a VatRatePercent gets a second line with the rate and product
                // count, such as '(25.00)' and '(14)'. Unlike the other two paths, no % sign is
                // printed.
                if (categoryLine.VatRatePercent != null)
                {
                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            ("(" + Convert.ToDouble(categoryLine.VatRatePercent).ToString("0.00") + ")").PadRight(9)+
                            ("(" + categoryLine.TotalProducts + ")").PadLeft(9)
                        ).EndOfLineFlag(
                            true).Build());
                }
            }

        }




        /// <summary>
        /// Payment rows are 9+6+14. This chain checks fewer ids than the ones in PrintReportLatest
        /// and PrintReportPrintNGo, and passes 'Faktura' as the invoice text. Ids it does not match
        /// fall through to staticListPaymentMethods or keep their existing PaymentType.
        /// </summary>
        private void AddPaymentTypesInfoV400m(Builder builder,
            List<PaymentMethodTurnover> listPaymentWiseTurnover)
        {
            if (listPaymentWiseTurnover == null || listPaymentWiseTurnover.Count <= 0)
            {
                return;
            }

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Betalings").EndOfLineFlag(true).Build());

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        "Betaling".PadRight(9) + "Antall".PadLeft(6) + "Beløp".PadLeft(14)).EndOfLineFlag(
                        true).Build());

            foreach (var payment in listPaymentWiseTurnover)
            {

                if (payment.PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("TerminalPaymentTypeRpt", "Terminal");
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("CashPaymentTypeRpt", "Kontant"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.GiftVoucherPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("GiftCardPaymentTypeRpt", "Gavekort"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.CreditNotePaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentTypeRpt", "Tilgodelapp"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("Invoice", "Faktura"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.CustomerVoucherPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("VoucherCode", "CUSTOMER VOUCHER"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.TipsPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("Tips", "Tips"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.TipsCashPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("TipsCash", "Tips (Cash)"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.TipsManualTerminalPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("TipsManualTerminal", "Tips (Manual Terminal)"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("TipsIntegratedTerminal", "Tips (Integrated Terminal)"); ;
                }
                else if (ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == payment.PaymentTypeId).Any())
                {
                    payment.PaymentType = ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == payment.PaymentTypeId).Select(x => x.PaymentMethodName).FirstOrDefault();
                }
                // Null counts and amounts become blank fields of the same width, so the amount
                // column stays aligned.
                var numOfTra = payment.NumberOfTransactions.HasValue ? payment.NumberOfTransactions.Value.ToString().PadLeft(6) : string.Empty.PadLeft(6);
                var amount = payment.Amount.HasValue ? payment.Amount.Value.ToString("0.00").PadLeft(14) : string.Empty.PadLeft(14);
                // The cut label is written back to PaymentType on the caller's object. An item
                // printed again later keeps the cut name unless one of the branches above assigns
                // a new one.
                payment.PaymentType = CutStringToVerifonePrinterLine(payment.PaymentType, 9);


                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        payment.PaymentType.PadRight(9) + numOfTra + amount)
                        .EndOfLineFlag(
                            true).Build());
            }

        }




        /// <summary>
        /// Returns section for the builder. Totals come from SumReturnVat and SumReturnTurnover
        /// with nulls as 0, and rows print values with their stored sign; PrintReportLatest prints
        /// row values through Math.Abs. The SUM label carries the summed product count.
        /// </summary>
        private void AddReturnVatV400m(Builder builder, List<ReturnVatTurnover> listReturnVatTurnover,
            CashSettlement cashSettlementDetails, int padding1 = 9, int padding2 = 10, int padding3 = 10)
        {
            if (listReturnVatTurnover == null || listReturnVatTurnover.Count <= 0)
            {
                return;
            }

            var totalVatValue = cashSettlementDetails.SumReturnVat ?? 0;
            var totalTurnover = (cashSettlementDetails.SumReturnTurnover ?? 0) + totalVatValue;

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Returer").EndOfLineFlag(true).Build());

            AddMVAHeaderV400m(builder, padding1, padding2, padding3);

            AddReturnLinesV400m(builder, listReturnVatTurnover, padding1, padding2, padding3);

            AddMVAReturnSumV400m(builder, totalVatValue.ToString("0.00"), totalTurnover.ToString("0.00"),
                string.Format("SUM({0})", GetTotalProductsReturnAmount(listReturnVatTurnover)), padding1, padding2,
                padding3);
        }


        /// <summary>
        /// Sums TotalProducts, counting null as 0, so 2, null and 3 give 5.
        /// </summary>
        private int GetTotalProductsReturnAmount(List<ReturnVatTurnover> listReturnVatTurnover)
        {
            return listReturnVatTurnover.Sum(mva => mva.TotalProducts ?? 0);
        }

        /// <summary>
        /// Writes one line per return row. It uses the same rounding and layout as the gross-sales
        /// rows, including any sign the values carry.
        /// </summary>
        private void AddReturnLinesV400m(Builder builder, List<ReturnVatTurnover> listReturnVatTurnover, int padding1,
            int padding2, int padding3)
        {

            foreach (var mvaLine in listReturnVatTurnover)
            {

                // Values are cast to double before rounding, so Math.Round uses the double
                // overload with midpoints rounded to even. Vat must be non-null. VatRatePercent
                // takes a format string here, so it is a non-nullable number on this type.
                double vatRoundedValue = Math.Round((double)mvaLine.Vat.Value, 2);
                double turnoverRoundedVValue = Math.Round((double)mvaLine.Turnover.Value, 2) + vatRoundedValue;

                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        mvaLine.VatRatePercent.ToString("0.00").PadRight(padding1) +
                        vatRoundedValue.ToString("0.00").PadLeft(padding2) +
                        turnoverRoundedVValue.ToString("0.00").PadLeft(padding3)).EndOfLineFlag(
                        true).Build());
            }

        }

        /// <summary>
        /// Shared header for the three VAT-style sections. Callers pass the same paddings to the
        /// header, row and sum helpers so the columns line up.
        /// </summary>
        private void AddMVAHeaderV400m(Builder builder, int padding1, int padding2, int padding3)
        {

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        "MVA(%)".PadRight(padding1) + "MVA".PadLeft(padding2) +
                        "Total+MVA".PadLeft(padding3)).EndOfLineFlag(
                        true).Build());
        }


        /// <summary>
        /// Gross sales section, 6+9+14 by default. The SUM total is SumTurnover plus SumVat with
        /// nulls as 0, so 400.00 and 100.00 print 100.00 and 500.00.
        /// </summary>
        private void AddBruttoVatV400m(Builder builder, List<VatTurnover> listBruttoVatTurnover,
            CashSettlement cashSettlementDetails, int padding1 = 6, int padding2 = 9, int padding3 = 14)
        {
            if (listBruttoVatTurnover == null || listBruttoVatTurnover.Count <= 0)
            {
                return;
            }

            var totalVatValue = cashSettlementDetails.SumVat ?? 0;
            var totalTurnover = (cashSettlementDetails.SumTurnover ?? 0) + totalVatValue;

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Salg").EndOfLineFlag(true).Build());

            AddMVAHeaderV400m(builder, padding1, padding2, padding3);

            AddBruttoLinesV400m(builder, listBruttoVatTurnover, padding1, padding2, padding3);


            AddMVASumV400m(
                builder,
                totalVatValue.ToString("0.00"),
                totalTurnover.ToString("0.00"),
                padding1, padding2, padding3);

        }

        /// <summary>
        /// Sum line with a caller-supplied label in place of 'SUM'. The defaults of 5, 10 and 14
        /// apply only when a caller omits paddings, and the return section always passes its own.
        /// </summary>
        private void AddMVAReturnSumV400m(Builder builder, string totalVatValue, string totalTurnover,
            string yourOwnSumText, int padding1 = 5, int padding2 = 10, int padding3 = 14)
        {

            var lineCaption = string.Format("{0}"
                , yourOwnSumText.PadRight(padding1) +
                  totalVatValue.PadLeft(padding2) +
                  totalTurnover.PadLeft(padding3)
            );

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                    TextStyle(TextStyle.Bold).TextWidth(
                        TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                    lineCaption).EndOfLineFlag(
                    true).Build());
        }


        /// <summary>
        /// Prints 'SUM' unless yourOwnSumText is given. The amounts arrive already formatted, such
        /// as '200.00' and '1000.00' padded to 9 and 14.
        /// </summary>
        private void AddMVASumV400m(Builder builder, string totalVatValue, string totalTurnover,
            int padding1, int padding2, int padding3, string yourOwnSumText = null)
        {
            var lineCaption = string.Format("{0}"
                , "SUM".PadRight(padding1) +
                  totalVatValue.PadLeft(padding2) +
                  totalTurnover.PadLeft(padding3)
            );
            if (yourOwnSumText != null)
                lineCaption = string.Format("{0}"
                    , yourOwnSumText.PadRight(padding1) +
                      totalVatValue.PadLeft(padding2) +
                      totalTurnover.PadLeft(padding3)
                );
            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                    TextStyle(TextStyle.Bold).TextWidth(
                        TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                    lineCaption).EndOfLineFlag(
                    true).Build());
        }



        private void AddBruttoLinesV400m(Builder builder,
            List<VatTurnover> listBruttoVatTurnover, int padding1,
            int padding2, int padding3)
        {

            // ToList() makes a copy, so the loop walks a snapshot of the list.
            foreach (var mvaLine in listBruttoVatTurnover.ToList())
            {

                double vatRoundedValue = Math.Round((double)mvaLine.Vat.Value, 2);
                double turnoverRoundedVValue = Math.Round((double)mvaLine.Turnover.Value, 2) + vatRoundedValue;

                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        mvaLine.VatRatePercent.ToString("0.00").PadRight(padding1) +
                        vatRoundedValue.ToString("0.00").PadLeft(padding2) +
                        turnoverRoundedVValue.ToString("0.00").PadLeft(padding3)).EndOfLineFlag(
                        true).Build());
            }

        }

        /// <summary>
        /// Net sales section. It has the same structure as the gross one, with a stretched-width
        /// title and totals from SumNetVat and SumNetTurnover.
        /// </summary>
        private void AddNettoVatV400m(Verifone.Vim.Api.Parameters.PrintParameters.Builder builder, List<NetTurnover> listNettoVatTurnover, CashSettlement cashSettlementDetails, int padding1 = 6, int padding2 = 9, int padding3 = 14)
        {
            if (listNettoVatTurnover == null || listNettoVatTurnover.Count <= 0)
            {
                return;
            }

            var vat = cashSettlementDetails.SumNetVat ?? 0;
            var turnover = (cashSettlementDetails.SumNetTurnover ?? 0) + vat;

            builder.AddPrintElement(new Verifone.Vim.Api.Common.Print.TextPrintElement.Builder()
                .TextAlignment(Verifone.Vim.Api.Common.TextFormatting.TextAlignment.Center)
                .TextStyle(Verifone.Vim.Api.Common.TextFormatting.TextStyle.Bold)
                .TextWidth(Verifone.Vim.Api.Common.TextFormatting.TextWidth.Stretched)
                .TextHeight(Verifone.Vim.Api.Common.TextFormatting.TextHeight.Normal)
                .Text("Salg netto")
                .EndOfLineFlag(true)
                .Build());

            AddMVAHeaderV400m(builder, padding1, padding2, padding3);
            AddNettoLinesV400m(builder, listNettoVatTurnover, padding1, padding2, padding3);
            AddMVASumV400m(builder, vat.ToString("0.00"), turnover.ToString("0.00"), padding1, padding2, padding3, null);
        }

        /// <summary>
        /// Public row writer for net sales, using the same arithmetic as the gross rows. For
        /// example, Vat 200.004 and Turnover 800.0 print 200.00 and 1000.00. Vat and Turnover must
        /// be non-null.
        /// </summary>
        public void AddNettoLinesV400m(Verifone.Vim.Api.Parameters.PrintParameters.Builder builder, List<NetTurnover> listNettoVatTurnover,int padding1, int padding2, int padding3)
        {
            foreach (var item in listNettoVatTurnover)
            {
                var vat = Math.Round((double)item.Vat.Value, 2);
                var turnover = Math.Round((double)item.Turnover.Value, 2) + vat;

                builder.AddPrintElement(new Verifone.Vim.Api.Common.Print.TextPrintElement.Builder()
                    .TextAlignment(Verifone.Vim.Api.Common.TextFormatting.TextAlignment.Left)
                    .TextStyle(Verifone.Vim.Api.Common.TextFormatting.TextStyle.Regular)
                    .TextWidth(Verifone.Vim.Api.Common.TextFormatting.TextWidth.Normal)
                    .TextHeight(Verifone.Vim.Api.Common.TextFormatting.TextHeight.Normal)
                    .Text(item.VatRatePercent.ToString("0.00").PadRight(padding1) + vat.ToString("0.00").PadLeft(padding2) + turnover.ToString("0.00").PadLeft(padding3))
                    .EndOfLineFlag(true)
                    .Build());
            }
        }

        /// <summary>
        /// For Cash Settlement
        /// </summary>
        public List<string> PrintReportPrintNGo(PT.CashSettlement cashSettlementDetails, List<PT.VatTurnover> listVatTurnover, List<PT.PaymentMethodTurnover> listPaymentWiseTurnover, List<PT.CategoryTurnover> listCategoryTurnOverDetails, List<PT.CategoryWiseProductSales> listCategoryWiseProductSalesDetails, List<PT.ReturnVatTurnover> listReturnVatTurnover, bool isPrint, List<PT.UserTurnover> listUserTurnover, List<PT.NetTurnover> listNetTurnover, List<PT.ZReportCounters> listZReportCounters = null, List<PT.CashTransactions> listCashTransactions = null, List<PT.CardProviders> listCardProviders = null)
        {
            // Builds the report as PrintNGo output and returns m_List_PrintNGo after appending the
            // last buffer. On any exception it logs and returns null, so callers must handle a
            // null list. Most rows are laid out with FillString(..., true) in widths totalling 39,
            // such as 12+12+15, 16+8+15 or 24+15.
            try
            {
                // InitPrintNGo and the header run before any row. Every row after that is appended
                // with a style name, either 'bold' or 'small'.
                InitPrintNGo();
                Print_header_PrintNGo();
                string ReportType = cashSettlementDetails.IsZReport ? "Z-rapport" : "X-rapport";
                // The padded title is cut with Substring(0, tempLargeFontLimit). This relies on
                // FillString returning at least that many characters, since Substring throws
                // otherwise and the catch then returns null.
                AddTextPrintNGo(FillString(ReportType, tempLargeFontLimit, 3, true).Substring(0, tempLargeFontLimit) + CRPrintNGo(1), "bold");
                if (cashSettlementDetails.IsZReport)
                {
                    AddTextPrintNGo(FillString("Dagsoppgjør", tempLargeFontLimit, 3, true).Substring(0, tempLargeFontLimit), "bold");
                }
                LFPrintNGo(2);
                // The identification row is 8+6+8+16 = 38 characters. It uses the same
                // zero-padding as PrintReportLatest: department to 4, POS to 4 and settlement
                // number to 6.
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
                    // Rows in this method follow one pattern: ManagePrintNGoLimit, LFPrintNGo(1),
                    // AddTextPrintNGo, then ManagePrintNGoLimit again. New rows keep that
                    // sequence.
                    ManagePrintNGoLimit();
                    AddTextPrintNGo(FillString("Salg netto", tempSmallFontLimit - 1, 1, true), "small");
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage"), 12, 1, true) + FillString("Herav MVA", 12, 2, true) + FillString("Totalt inkl MVA", 15, 2, true), "small");
                    // TotalSumNetTurnover with (VAT), so further is no need to add the Vat
                    ManagePrintNGoLimit();
                    // Null totals count as 0. The rows use double rounding with midpoints to even,
                    // while the SUM line prints the decimal settlement totals. SumNetVat 200.00
                    // and SumNetTurnover 800.00 therefore print 200.00 and 1000.00.
                    decimal TotalSumNetVat = cashSettlementDetails.SumNetVat ?? 0;
                    decimal TotalSumNetTurnover = (cashSettlementDetails.SumNetTurnover ?? 0) + TotalSumNetVat;
                    double dblNetTotal = 0;
                    double dblNetVat = 0;
                    foreach (PT.NetTurnover Item in listNetTurnover)
                    {
                        // Vat and Turnover must be non-null. Each row's total is rounded turnover
                        // plus rounded VAT, in the 12+12+15 layout.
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
                    // Gross sales section, in the same shape as net sales and summed from SumVat
                    // and SumTurnover.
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
                    // Returns section. Rows print absolute values, and the SUM line shows the
                    // settlement totals with their sign. rtPaymentType adds up TotalProducts for
                    // the SUM(n) label, so 2, null and 3 give SUM(5).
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
                        // The (int) cast happens only after the null test, since casting a null
                        // nullable throws.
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
                    // Payment section. It uses the same id chain as PrintReportLatest and
                    // overwrites PaymentType on the caller's objects. A null count or amount
                    // prints blank.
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
                    // Category names are cut to 17 characters and then passed to FillString with
                    // width 12. Vat and Turnover are cast from their nullable form, so a null
                    // throws.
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

                        // Rows with a VatRatePercent add a line with the rate and count, such as
                        // '(25.00%)' and '(14)', with no blank line between the two.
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

                // PreviousProdctCategoryId plays the role of temp in PrintReportLatest. It starts
                // at 0, so the first categorised row prints its heading.
                var PreviousProdctCategoryId = 0;
                if ((listCategoryWiseProductSalesDetails != null) && (listCategoryWiseProductSalesDetails.Count > 0))
                {
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString("Produktsalg", 12, 1, true) + FillString("Antall", 12, 2, true) + FillString("Beløp", 15, 2, true), "small");

                    // This loop groups rows the same way as PrintReportLatest. A heading prints
                    // when the id changes from the previous row, and a SUM line prints when the
                    // next row's id differs or at the last row. Ids of 0 or less get neither, and
                    // the input must be ordered by CategoryId.
                    for (int i = 0; i < listCategoryWiseProductSalesDetails.Count; i++)
                    {
                        string prodName = listCategoryWiseProductSalesDetails[i].ProductName;
                        // Product names are cut to 17 characters before padding into the 12-wide
                        // first column.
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
                    // Users section. Names are cut to 17 before padding to 12, in the 12+12+15
                    // layout.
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


                // Same five-count gate and rows as the other two paths, here in a 16+8+15 = 39
                // layout.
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

                // Round-off prints only for a non-null, non-zero value.
                if ((cashSettlementDetails != null) && (cashSettlementDetails.TotalRoundOff != null) && (cashSettlementDetails.TotalRoundOff != 0) && (cashSettlementDetails.TotalRoundOff != null))
                {
                    ManagePrintNGoLimit();
                    LFPrintNGo(1);
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblRoundOff", "Round off"), 24, 1, true) + FillString(cashSettlementDetails.TotalRoundOff.Value.ToString("0.00"), 15, 2, true), "small");
                    LFPrintNGo(1);
                    ManagePrintNGoLimit();
                }

                // Cash-balance rows use 24+15 = 39. The header prints even before the null test on
                // the settlement.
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
                        // Z-only rows. The terminal block below follows PosHandler's terminal
                        // flags, as the builder path does. A configured terminal therefore prints
                        // its sum even when it is zero, and prints a blank amount when it is null.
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

                        // Card types print when providers exist or when the manual terminal sum is
                        // non-null and non-zero. The empty-list fallback covers a null list in the
                        // second case. Names are cut to 18, and 'undefined' in any letter case
                        // prints the looked-up label with a blank count.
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
                    // Counters print for both report types. Null Counters are skipped, and only
                    // codes ending in 'Value' show an amount, which must then be non-null. The
                    // layout is 18+6+15 = 39.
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
                    // Grand totals use a 25-wide label, so these rows are 25+15 = 40 characters,
                    // one more than most rows.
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
                        // Cash-drawer rows: the name is cut to 17 then padded to 12, the date
                        // takes 16 and the amount 11. Users must be non-null, and the description
                        // follows in parentheses.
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
                    // The remarks title and the 'Generert av' line are padded to
                    // tempSmallFontLimit - 1, like the other full-width labels in this method.
                    AddTextPrintNGo(FillString(_langDataVM.GetLangDictValue("lblRemarks", "Remarks"), tempSmallFontLimit - 1, 1, true), "small");
                    ManagePrintNGoLimit();

                    // Created User
                    var saleOrderVM = new SalesOrderModel();
                    AddTextPrintNGo(FillString("Generert av  " + (!string.IsNullOrEmpty(cashSettlementDetails.UserName) ? saleOrderVM.GetSellerFirstName(cashSettlementDetails.UserId) : string.Empty) + "(" + cashSettlementDetails.UserId + ")", tempSmallFontLimit - 1, 1, true), "small");

                    if (!string.IsNullOrEmpty(cashSettlementDetails.Comments))
                    {
                        // When IsPrintNGoLimitExist returns true for the comment text,
                        // ManagePrintNGoLimit(true) runs before the text is added. Otherwise the
                        // comment is added directly.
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
                        // Each CRLF in the terminal response is replaced by a newline followed by
                        // ESC '!', the ESC/POS select-print-mode command, before the text is
                        // added.
                        AddTextPrintNGo(!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse) ? cashSettlementDetails.TerminalResponse.Replace("\r\n", "\n\u001B!") : string.Empty, "small");
                        ManagePrintNGoLimit();
                    }
                }

                // Closing sequence: feed, cut, then further feeds with limit checks before the
                // final buffer is collected.
                LFPrintNGo(2);
                CutPrintNGo();

                LFPrintNGo(3);
                ManagePrintNGoLimit();
                LFPrintNGo(4);
                ManagePrintNGoLimit();
                // m_Output_PrintNGo is appended last, so the returned list ends with the text
                // still held in that buffer.
                m_List_PrintNGo.Add(m_Output_PrintNGo);
                return m_List_PrintNGo;                
            }
            catch (Exception ex)
            {
                // On failure the error is logged and null is returned in place of the list, so no
                // partial output reaches the caller.
                AppLog.Error("CashSettlementReport", "PrintReportPrintNGo", ex.ToString(), "");
                return null;
            }
        }
    }
}
