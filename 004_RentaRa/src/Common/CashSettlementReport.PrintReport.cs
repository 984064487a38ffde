/*
 * Builds a cash-settlement report, titled "Z-rapport" or "X-rapport" depending on IsZReport, as a
 * WPF FlowDocument sized for a narrow receipt page, and then either prints it or saves it as a PDF
 * and opens that file. PrintReport adds tables to one Section in a fixed order: header, net sales,
 * sales, returns, payments, categories, products, users, miscellaneous, round-off, cash, terminal
 * and card types, counters, grand totals, cash-drawer entries, remarks and terminal response. Each
 * list-driven table appears only when its list is non-null and non-empty, and several rows and
 * tables appear only on Z reports. Payment labels and shortened names are written back into the
 * objects the caller passed in, so the caller sees those changes afterwards. Every exception, from
 * a null value in the data to a file error, is caught and logged, and the caller gets no result or
 * signal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using System.Drawing.Printing;
using PdfSharp.Xps;
using RentaRa.Model;
using RentaRa.Model.VM;
using BriraDor;


namespace RentaRa.Common
{
    partial class CashSettlementReport : Receipt
    {
        /// <summary>
        /// Builds the whole report in one pass and then prints it or writes and opens a PDF,
        /// depending on isPrint. cashSettlementDetails supplies the title, the header numbers, the
        /// SUM totals and every single-value row, while each list feeds one table that is left out
        /// when the list is null or empty. The three trailing list parameters are optional and
        /// default to null, which simply leaves their tables out. Nothing is returned, so success
        /// shows only as a print job or an opened PDF.
        /// </summary>
        public void PrintReport(CashSettlement cashSettlementDetails, List<VatTurnover> listVatTurnover, List<PaymentMethodTurnover> listPaymentWiseTurnover, List<CategoryTurnover> listCategoryTurnOverDetails, List<CategoryWiseProductSales> listCategoryWiseProductSalesDetails, List<ReturnVatTurnover> listReturnVatTurnover, bool isPrint, List<UserTurnover> listUserTurnover, List<NetTurnover> listNetTurnover, List<ZReportCounters> listZReportCounters = null, List<CashTransactions> listCashTransactions = null, List<CardProviders> listCardProviders = null)
        {
            // One try block covers all building, printing and file work. Any exception, including
            // a null dereference in the data or a file-system error, ends the method early and is
            // only logged by the catch at the bottom, so no partial document is printed or saved.
            try
            {
                // cashSettlementDetails is dereferenced here before any null test, so it must be
                // non-null for anything to be produced. IsZReport chooses the title here and
                // further down decides which Z-only rows and tables are added.
                string Title = cashSettlementDetails.IsZReport ? "Z-rapport" : "X-rapport";
                FlowDocument doc = new FlowDocument();
                // Implicit styles keyed by element type (Paragraph, TableCell, Table) are placed
                // in the document's resources. Every such element added later without its own
                // setting then gets zero margin or padding, which keeps rows packed tightly on the
                // narrow page instead of getting the default paragraph spacing between every cell
                // line.
                Style paraStyle = new Style(typeof(Paragraph));
                paraStyle.Setters.Add(new Setter(Block.MarginProperty, new Thickness(0)));
                doc.Resources.Add(typeof(Paragraph), paraStyle);
                Style cellStyle = new Style(typeof(TableCell));
                cellStyle.Setters.Add(new Setter(TableCell.PaddingProperty, new Thickness(0)));
                doc.Resources.Add(typeof(TableCell), cellStyle);
                // Tables get zero padding and zero margin by default. Individual tables below
                // override Padding, usually with 8 at the top, to separate the sections, and the
                // header table also sets its own Margin.
                Style tableStyle = new Style(typeof(Table));
                tableStyle.Setters.Add(new Setter(Block.PaddingProperty, new Thickness(0)));
                tableStyle.Setters.Add(new Setter(Block.MarginProperty, new Thickness(0)));
                doc.Resources.Add(typeof(Table), tableStyle);
                // Courier New is fixed-pitch, so padded numbers and right-aligned amounts line up.
                // WPF measures FontSize 9 in 1/96-inch units, so each character is about 5.4 units
                // wide, and the 17- and 22-character name cuts below fit into their columns.
                doc.FontFamily = new System.Windows.Media.FontFamily("Courier New");
                doc.FontSize = 9;
                // Page width is in WPF units of 1/96 inch, the same scale the 2mm and 4mm padding
                // comments use (2 × 96 / 25.4 = 7.559). On that scale 298.58 is 79 mm.
                doc.PageWidth = 298.58267716535433;
                // Only left and right padding is set. The usable width is 298.58 − 7.56 − 15.12 ≈
                // 275.9 units, and every table below uses fixed column widths that add up to 255,
                // which leaves some slack on the right.
                doc.PagePadding = new Thickness(7.559055118110236 /*2mm*/, 0, 15.118110236220472 /*4mm*/, 0);

                // All content goes into this one Section, which is added to the document only at
                // the end, after every conditional table has been appended in report order.
                Section sec1 = new Section();

                // The shared header helper receives the section before anything else is added, so
                // whatever it appends sits above the spacer and the title added next.
                CoreHelper.Print_header(sec1);
                // An empty paragraph acts as a spacer between the header and the title.
                Paragraph pblank = new Paragraph(new Run(""));
                sec1.Blocks.Add(pblank);
                // The title is centred, bold and size 16, larger than the size-9 body, with 10
                // units of top padding.
                Paragraph newLine = new Paragraph(new Run(Title));
                newLine.Padding = new Thickness(0, 10, 0, 0);
                newLine.TextAlignment = TextAlignment.Center;
                newLine.FontSize = 16;
                newLine.FontWeight = FontWeights.Bold;

                sec1.Blocks.Add(newLine);
                // Z reports get a second centred, bold heading line under the title, with 5 units
                // of top padding; X reports go straight to the header table.
                if (cashSettlementDetails.IsZReport)
                {
                    Paragraph Dagsoppgjør = new Paragraph(new Run("Dagsoppgjør"));
                    Dagsoppgjør.Padding = new Thickness(0, 5, 0, 0);
                    Dagsoppgjør.TextAlignment = TextAlignment.Center;
                    Dagsoppgjør.FontSize = 16;
                    Dagsoppgjør.FontWeight = FontWeights.Bold;
                    sec1.Blocks.Add(Dagsoppgjør);
                }

               
                // The header table has a caption row, a value row with department, POS number,
                // settlement number and date, and then a dashed rule. Its top padding and top
                // margin of 8 each separate it from the title.
                Table table1 = new Table();
                table1.Padding = new Thickness(0, 8, 0, 0);
                table1.Margin = new Thickness(0, 8, 0, 0);
                // Four columns of 50 + 50 + 50 + 105 = 255 units; the wider last column holds the
                // date and time string.
                int totalColumns = 4;
                for (int x = 0; x < totalColumns; x++)
                {
                    table1.Columns.Add(new TableColumn());
                }
                // Only one row group is used. Rows are appended to it and then fetched back by
                // index to fill their cells, the same pattern every table below follows.
                table1.RowGroups.Add(new TableRowGroup());
                table1.RowGroups[0].FontFamily = new System.Windows.Media.FontFamily("Courier New");
                table1.RowGroups[0].FontSize = 9;

                // One converter is reused for every table in the method. ConvertFromString on a
                // plain number such as "50" gives a fixed GridLength of 50 device-independent
                // units, not a star or auto width.
                GridLengthConverter gridLengthConvertor = new GridLengthConverter();
                table1.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("50");
                table1.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("50");
                table1.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("50");
                table1.Columns[3].Width = (GridLength)gridLengthConvertor.ConvertFromString("105");
                // Row 0 holds the column captions; rows 1 and 2 are added and filled in the same
                // way below.
                table1.RowGroups[0].Rows.Add(new TableRow());
                //Headers                
                TableRow currentRow = table1.RowGroups[0].Rows[0];
                Paragraph terminalNumberPara = new Paragraph(new Run("AVD"));
                terminalNumberPara.Foreground = System.Windows.Media.Brushes.Black;

                currentRow.Cells.Add(new TableCell(terminalNumberPara));
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run("KA."))));
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run("NR."))));
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run("DATO"))));
                table1.RowGroups[0].Rows.Add(new TableRow());
                currentRow = table1.RowGroups[0].Rows[1];
                // A department number that CoreHelper.IsNumericInteger accepts is left-padded with
                // zeros to four characters, so 7 becomes 0007. Any other value prints unchanged,
                // so a longer or non-numeric identifier keeps its own length.
                string deptno = CoreHelper.IsNumericInteger(DepartmentHandler.DepartmentNumber) ? DepartmentHandler.DepartmentNumber.ToString().PadLeft(4, '0') : DepartmentHandler.DepartmentNumber;
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run(deptno))));
                // The POS number is padded to four characters like the department, so 3 becomes
                // 0003. Values that are already four or more characters long are not cut.
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run((PosHandler.PosNumber.ToString()).PadLeft(4, '0')))));
                // The settlement number is padded to six characters, so 42 prints as 000042.
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.CashSettlementNumber.ToString()).PadLeft(6, '0')))));
                // The slashes are quoted in the format string so they print literally instead of
                // being replaced by the current culture's date separator. The result is dd/MM/yyyy
                // followed by a 24-hour HH:mm time.
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.CashSettlementDate.ToString("dd'/'MM'/'yyyy HH:mm")).Trim()))));
                table1.RowGroups[0].Rows.Add(new TableRow());
                currentRow = table1.RowGroups[0].Rows[2];
                // A single cell spanning all four columns holds the 48-dash separator line under
                // the header values.
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run("------------------------------------------------"))));
                currentRow.Cells[0].ColumnSpan = 4;

                sec1.Blocks.Add(table1);

               
                // The net sales table is shown only for a non-null, non-empty listNetTurnover. It
                // has a title row, a caption row, one row per entry and a bold SUM row.
                if ((listNetTurnover != null) && (listNetTurnover.Count > 0))
                {
                    // row counts the rows already added. Each step adds a TableRow and then reads
                    // Rows[row], so the increment after each filled row is what keeps the index
                    // pointing at the row just added.
                    int row = 0;
                    Table tableTurnOverList = new Table();

                    int columns = 3;
                    for (int x = 0; x < columns; x++)
                    {
                        tableTurnOverList.Columns.Add(new TableColumn());
                    }
                    // Three columns of 97 + 73 + 85 = 255 units, the same total as the header
                    // table. The sales, returns, payments, category, product and user tables reuse
                    // these widths, so their amount columns line up.
                    tableTurnOverList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                    tableTurnOverList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("73");
                    tableTurnOverList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");
                    // This table has no top padding, unlike the later sections that use 8, so it
                    // sits directly under the header's dashed rule.
                    tableTurnOverList.Padding = new Thickness(0, 0, 0, 0);
                    tableTurnOverList.RowGroups.Add(new TableRowGroup());
                    tableTurnOverList.RowGroups[0].Rows.Add(new TableRow());

                    row = 0;
                    TableRow currentRowTableTurnOverList = tableTurnOverList.RowGroups[0].Rows[row];

                    // The section title row is one bold cell spanning all three columns.
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Salg netto"))));
                    currentRowTableTurnOverList.Cells[0].ColumnSpan = 3;
                    currentRowTableTurnOverList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                    row++;
                    tableTurnOverList.RowGroups[0].Rows.Add(new TableRow());
                    currentRowTableTurnOverList = tableTurnOverList.RowGroups[0].Rows[row];

                    // Caption row: the first caption comes from _langDataVM.GetLangDictValue and
                    // the other two are fixed strings. The amount captions are right-aligned to
                    // match the data rows.
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage")))));
                    currentRowTableTurnOverList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Herav MVA"))));
                    currentRowTableTurnOverList.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Totalt inkl MVA"))));
                    currentRowTableTurnOverList.Cells[2].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowTableTurnOverList.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowTableTurnOverList.Cells[2].TextAlignment = TextAlignment.Right;
                    row++;
                    // The SUM row uses the settlement's own net totals, not a sum of the rows
                    // printed above, so it does not depend on the per-row rounding. A null total
                    // counts as 0, and the printed total is net turnover plus VAT, e.g. 800.00 +
                    // 200.00 = 1000.00.
                    decimal sumVat = cashSettlementDetails.SumNetVat ?? 0;
                    decimal Total = (cashSettlementDetails.SumNetTurnover ?? 0) + sumVat;
                    decimal inclVatAmount = 0;
                    decimal vatAmount = 0;
                    foreach (var turnover in listNetTurnover)
                    {
                        tableTurnOverList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowTableTurnOverList = tableTurnOverList.RowGroups[0].Rows[row];
                        // Per-rate values are rounded to two places with
                        // MidpointRounding.AwayFromZero, so 12.345 becomes 12.35, and a null Vat
                        // or Turnover counts as 0. The inclusive amount is the rounded turnover
                        // plus the rounded VAT, e.g. 100.00 + 25.00 = 125.00.
                        vatAmount = Math.Round(turnover.Vat ?? 0, 2, MidpointRounding.AwayFromZero);
                        inclVatAmount = Math.Round(turnover.Turnover ?? 0, 2, MidpointRounding.AwayFromZero) + vatAmount;
                        currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(turnover.VatRateTitle.ToString()))));
                        currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(vatAmount.ToString("0.00")))));
                        currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(inclVatAmount.ToString("0.00")))));
                        currentRowTableTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowTableTurnOverList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowTableTurnOverList.Cells[2].TextAlignment = TextAlignment.Right;
                        row++;
                    }
                    // The closing row has the label SUM with the settlement-level VAT and total
                    // computed above, and all three cells are bold.
                    tableTurnOverList.RowGroups[0].Rows.Add(new TableRow());
                    currentRowTableTurnOverList = tableTurnOverList.RowGroups[0].Rows[row];
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("SUM"))));
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(sumVat.ToString("0.00")))));
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(Total.ToString("0.00")))));
                    currentRowTableTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowTableTurnOverList.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowTableTurnOverList.Cells[2].TextAlignment = TextAlignment.Right;
                    currentRowTableTurnOverList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells[2].FontWeight = FontWeights.Bold;
                    sec1.Blocks.Add(tableTurnOverList);

                }


                // rowTurnOver is one counter shared by every later table. Each table resets it to
                // 0 before adding its first row, so its value never carries over from one table to
                // the next.
                int rowTurnOver = 0;
                // The gross sales table is built like the net table, but from listVatTurnover and
                // the settlement's SumVat and SumTurnover, and with 8 units of top padding.
                if ((listVatTurnover != null) && (listVatTurnover.Count > 0))
                {
                    Table tableSalesList = new Table();

                    int columns = 3;
                    for (int x = 0; x < columns; x++)
                    {
                        tableSalesList.Columns.Add(new TableColumn());
                    }
                    tableSalesList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                    tableSalesList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("73");
                    tableSalesList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");
                    tableSalesList.Padding = new Thickness(0, 8, 0, 0);
                    tableSalesList.RowGroups.Add(new TableRowGroup());
                    tableSalesList.RowGroups[0].Rows.Add(new TableRow());

                    rowTurnOver = 0;
                    TableRow currentRowTurnOverList = tableSalesList.RowGroups[0].Rows[rowTurnOver];

                    currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Salg"))));
                    currentRowTurnOverList.Cells[0].ColumnSpan = 3;
                    currentRowTurnOverList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                    rowTurnOver++;
                    tableSalesList.RowGroups[0].Rows.Add(new TableRow());
                    currentRowTurnOverList = tableSalesList.RowGroups[0].Rows[rowTurnOver];

                    currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage")))));
                    currentRowTurnOverList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Herav MVA"))));
                    currentRowTurnOverList.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Totalt inkl MVA"))));
                    currentRowTurnOverList.Cells[2].FontWeight = FontWeights.Bold;
                    currentRowTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowTurnOverList.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowTurnOverList.Cells[2].TextAlignment = TextAlignment.Right;
                    rowTurnOver++;
                    // A null SumVat or SumTurnover counts as 0 in the SUM row; the total is
                    // turnover plus VAT.
                    decimal sumVat = cashSettlementDetails.SumVat ?? 0;
                    decimal Total = (cashSettlementDetails.SumTurnover ?? 0) + sumVat;
                    decimal inclVatAmount = 0;
                    decimal vatAmount = 0;
                    foreach (var turnover in listVatTurnover)
                    {
                        tableSalesList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowTurnOverList = tableSalesList.RowGroups[0].Rows[rowTurnOver];
                        // Unlike the net table, rounding here uses Math.Round's default, which
                        // rounds a midpoint to the even digit, so 12.345 gives 12.34 here but
                        // 12.35 above. Vat and Turnover are read with .Value, so a null in either
                        // throws and the catch ends the whole report.
                        vatAmount = Math.Round(turnover.Vat.Value, 2);
                        inclVatAmount = Math.Round(turnover.Turnover.Value, 2) + vatAmount;
                        currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(turnover.VatRateTitle.ToString()))));
                        currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(vatAmount.ToString("0.00")))));
                        currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(inclVatAmount.ToString("0.00")))));
                        currentRowTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowTurnOverList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowTurnOverList.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                    }
                    tableSalesList.RowGroups[0].Rows.Add(new TableRow());
                    currentRowTurnOverList = tableSalesList.RowGroups[0].Rows[rowTurnOver];
                    currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("SUM"))));
                    currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(sumVat.ToString("0.00")))));
                    currentRowTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(Total.ToString("0.00")))));
                    currentRowTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowTurnOverList.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowTurnOverList.Cells[2].TextAlignment = TextAlignment.Right;
                    currentRowTurnOverList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowTurnOverList.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowTurnOverList.Cells[2].FontWeight = FontWeights.Bold;
                    sec1.Blocks.Add(tableSalesList);

                }




                // The returns table is shown only when listReturnVatTurnover has entries. Its rows
                // print amounts as absolute values, and on a Z report the SUM label carries the
                // total number of returned products.
                if ((listReturnVatTurnover != null) && (listReturnVatTurnover.Count > 0))
                {
                    Table tableReturnList = new Table();

                    int columns = 3;
                    for (int x = 0; x < columns; x++)
                    {
                        tableReturnList.Columns.Add(new TableColumn());
                    }
                    tableReturnList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                    tableReturnList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("73");
                    tableReturnList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");
                    tableReturnList.Padding = new Thickness(0, 8, 0, 0);
                    tableReturnList.RowGroups.Add(new TableRowGroup());
                    tableReturnList.RowGroups[0].Rows.Add(new TableRow());

                    rowTurnOver = 0;
                    TableRow currentRowReturnList = tableReturnList.RowGroups[0].Rows[rowTurnOver];
                    currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run("Returer"))));
                    currentRowReturnList.Cells[0].ColumnSpan = 3;
                    currentRowReturnList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowReturnList.Cells[0].TextAlignment = TextAlignment.Left;

                    rowTurnOver++;
                    tableReturnList.RowGroups[0].Rows.Add(new TableRow());
                    currentRowReturnList = tableReturnList.RowGroups[0].Rows[rowTurnOver];

                    currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("ZReportSalesTitle", "VAT Percentage")))));
                    currentRowReturnList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run("Herav MVA"))));
                    currentRowReturnList.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run("Totalt inkl MVA"))));
                    currentRowReturnList.Cells[2].FontWeight = FontWeights.Bold;
                    currentRowReturnList.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowReturnList.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowReturnList.Cells[2].TextAlignment = TextAlignment.Right;
                    rowTurnOver++;
                    // Totals come from the settlement's SumReturnVat and SumReturnTurnover, with
                    // null counted as 0.
                    decimal sumVat = cashSettlementDetails.SumReturnVat ?? 0;
                    decimal Total = (cashSettlementDetails.SumReturnTurnover ?? 0) + sumVat;
                    // numberOfProducts holds the current entry's count, and totalNumberOfProducts
                    // adds these counts up for the Z-report SUM label.
                    int numberOfProducts = 0;
                    decimal inclVatAmount = 0;
                    decimal vatAmount = 0;
                    int totalNumberOfProducts = 0;
                    foreach (var turnover in listReturnVatTurnover)
                    {
                        tableReturnList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowReturnList = tableReturnList.RowGroups[0].Rows[rowTurnOver];
                        // Default midpoint-to-even rounding and .Value reads apply here as in the
                        // sales table, so a null Vat or Turnover throws.
                        vatAmount = Math.Round(turnover.Vat.Value, 2);
                        inclVatAmount = Math.Round(turnover.Turnover.Value, 2) + vatAmount;
                        // A null TotalProducts adds nothing to the running count.
                        numberOfProducts = turnover.TotalProducts ?? 0;
                        currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run(turnover.VatRateTitle.ToString()))));
                        // Row amounts are printed through Math.Abs, so a stored -25.00 shows as
                        // 25.00. The SUM row below prints sumVat and Total without Math.Abs, so
                        // its sign follows the stored totals.
                        currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run(Math.Abs(vatAmount).ToString("0.00")))));
                        currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run(Math.Abs(inclVatAmount).ToString("0.00")))));
                        totalNumberOfProducts += numberOfProducts;
                        currentRowReturnList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowReturnList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowReturnList.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                    }
                    if (cashSettlementDetails != null)
                    {
                        tableReturnList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowReturnList = tableReturnList.RowGroups[0].Rows[rowTurnOver];
                        // On a Z report the label includes the product count, so entries with 2, 1
                        // and 4 products give SUM(7). An X report prints just SUM.
                        currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run(cashSettlementDetails.IsZReport ? "SUM(" + totalNumberOfProducts + ")" : "SUM"))));
                        currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run(sumVat.ToString("0.00")))));
                        currentRowReturnList.Cells.Add(new TableCell(new Paragraph(new Run(Total.ToString("0.00")))));
                        currentRowReturnList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowReturnList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowReturnList.Cells[2].TextAlignment = TextAlignment.Right;
                        currentRowReturnList.Cells[0].FontWeight = FontWeights.Bold;
                        currentRowReturnList.Cells[1].FontWeight = FontWeights.Bold;
                        currentRowReturnList.Cells[2].FontWeight = FontWeights.Bold;
                        rowTurnOver++;
                    }
                    sec1.Blocks.Add(tableReturnList);

                }



                // The payments table shows a count and an amount per payment type. The display
                // name for each row is resolved from PaymentTypeId before the row is filled.
                if ((listPaymentWiseTurnover != null) && (listPaymentWiseTurnover.Count > 0))
                {
                    Table tableTurnOverList = new Table();

                    int columns = 3;
                    for (int x = 0; x < columns; x++)
                    {
                        tableTurnOverList.Columns.Add(new TableColumn());
                    }
                    tableTurnOverList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                    tableTurnOverList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("73");
                    tableTurnOverList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");
                    tableTurnOverList.Padding = new Thickness(0, 8, 0, 0);
                    tableTurnOverList.RowGroups.Add(new TableRowGroup());
                    tableTurnOverList.RowGroups[0].Rows.Add(new TableRow());

                    rowTurnOver = 0;
                    TableRow currentRowTableTurnOverList = tableTurnOverList.RowGroups[0].Rows[rowTurnOver];
                    // This table has no spanning title row; the first caption cell doubles as the
                    // section heading.
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Betaling"))));
                    currentRowTableTurnOverList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Antall"))));
                    currentRowTableTurnOverList.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run("Beløp"))));
                    currentRowTableTurnOverList.Cells[2].FontWeight = FontWeights.Bold;
                    currentRowTableTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowTableTurnOverList.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowTableTurnOverList.Cells[2].TextAlignment = TextAlignment.Right;
                    rowTurnOver++;
                    // Each PaymentMethodTurnover gets exactly one row, in list order, and no total
                    // row is added.
                    foreach (PaymentMethodTurnover payment in listPaymentWiseTurnover)
                    {
                        tableTurnOverList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowTableTurnOverList = tableTurnOverList.RowGroups[0].Rows[rowTurnOver];
                        // The comparisons run in order and the first matching id wins. The chosen
                        // label is assigned to payment.PaymentType, so the objects in the caller's
                        // list keep the report label after this call.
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

                        currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(payment.PaymentType))));
                        // A null transaction count or amount prints as an empty cell rather than
                        // as 0.
                        currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(payment.NumberOfTransactions == null ? string.Empty : payment.NumberOfTransactions.Value.ToString()))));
                        currentRowTableTurnOverList.Cells.Add(new TableCell(new Paragraph(new Run(payment.Amount == null ? string.Empty : payment.Amount.Value.ToString("0.00")))));
                        currentRowTableTurnOverList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowTableTurnOverList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowTableTurnOverList.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                    }
                    sec1.Blocks.Add(tableTurnOverList);
                }




                // The category table shows the name, with the VAT percent on a second line when
                // known, then the VAT with the product count, then the total including VAT.
                if (listCategoryTurnOverDetails != null && listCategoryTurnOverDetails.Count > 0)
                {
                    Table tableCategorywiseList = new Table();

                    int columns = 3;
                    for (int x = 0; x < columns; x++)
                    {
                        tableCategorywiseList.Columns.Add(new TableColumn());
                    }
                    tableCategorywiseList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                    tableCategorywiseList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("73");
                    tableCategorywiseList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");
                    tableCategorywiseList.Padding = new Thickness(0, 8, 0, 0);
                    tableCategorywiseList.RowGroups.Add(new TableRowGroup());
                    tableCategorywiseList.RowGroups[0].Rows.Add(new TableRow());

                    rowTurnOver = 0;
                    TableRow currentRowCategorywiseList = tableCategorywiseList.RowGroups[0].Rows[rowTurnOver];

                    // As in the payments table, the first caption serves as the heading, and there
                    // is no title or SUM row.
                    currentRowCategorywiseList.Cells.Add(new TableCell(new Paragraph(new Run("Kategori"))));
                    currentRowCategorywiseList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowCategorywiseList.Cells.Add(new TableCell(new Paragraph(new Run("Herav MVA"))));
                    currentRowCategorywiseList.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowCategorywiseList.Cells.Add(new TableCell(new Paragraph(new Run("Totalt inkl MVA"))));
                    currentRowCategorywiseList.Cells[2].FontWeight = FontWeights.Bold;
                    currentRowCategorywiseList.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowCategorywiseList.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowCategorywiseList.Cells[2].TextAlignment = TextAlignment.Right;
                    rowTurnOver++;
                    foreach (CategoryTurnover CategoryTurnOverDetails in listCategoryTurnOverDetails)
                    {
                        tableCategorywiseList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowCategorywiseList = tableCategorywiseList.RowGroups[0].Rows[rowTurnOver];
                        // Names longer than 17 characters are cut to their first 17, which at
                        // about 5.4 units each take roughly 92 of the 97-unit column. The cut name
                        // is written back into the caller's CategoryTurnover object, and a null
                        // CategoryName throws here.
                        if (CategoryTurnOverDetails.CategoryName.Length > 17)
                        {
                            CategoryTurnOverDetails.CategoryName = CategoryTurnOverDetails.CategoryName.Substring(0, 17);
                        }
                        // When VatRatePercent has a value, it is appended after a line break in
                        // parentheses with two decimals, so 25 prints as (25.00%). Without a
                        // value, only the name is printed.
                        if (CategoryTurnOverDetails.VatRatePercent.HasValue)
                        {
                            currentRowCategorywiseList.Cells.Add(new TableCell(new Paragraph(new Run(CategoryTurnOverDetails.CategoryName + Environment.NewLine + "(" + Convert.ToDouble(CategoryTurnOverDetails.VatRatePercent).ToString("0.00") + "%)"))));
                        }
                        else
                        {
                            currentRowCategorywiseList.Cells.Add(new TableCell(new Paragraph(new Run(CategoryTurnOverDetails.CategoryName))));
                        }

                        // The middle cell shows the VAT rounded to two places, with null counted
                        // as 0, and on a second line the product count in parentheses. A null
                        // TotalProducts concatenates as empty text, giving ().
                        currentRowCategorywiseList.Cells.Add(new TableCell(new Paragraph(new Run((Math.Round((CategoryTurnOverDetails.Vat ?? 0M), 2)).ToString("0.00") + Environment.NewLine + "(" + CategoryTurnOverDetails.TotalProducts + ")"))));
                        // The total including VAT is the rounded turnover plus the rounded VAT,
                        // each null counted as 0, so 80.004 and 20.001 print 100.00.
                        currentRowCategorywiseList.Cells.Add(new TableCell(new Paragraph(new Run((Math.Round((CategoryTurnOverDetails.Turnover ?? 0m), 2) + Math.Round((CategoryTurnOverDetails.Vat ?? 0M), 2)).ToString("0.00")))));
                        currentRowCategorywiseList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowCategorywiseList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowCategorywiseList.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                    }
                    sec1.Blocks.Add(tableCategorywiseList);
                }




                // Product sales are grouped by category: a bold header row, the products, then a
                // bold SUM row. Grouping relies on entries with the same CategoryId being next to
                // each other, since headers and sums are triggered only by a change in CategoryId
                // between neighbours.
                if (listCategoryWiseProductSalesDetails != null && listCategoryWiseProductSalesDetails.Count > 0)
                {
                    Table tableProductSalesList = new Table();
                    int columns = 3;

                    for (int x = 0; x < columns; x++)
                    {
                        tableProductSalesList.Columns.Add(new TableColumn());
                    }
                    tableProductSalesList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                    tableProductSalesList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("73");
                    tableProductSalesList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");
                    tableProductSalesList.Padding = new Thickness(0, 8, 0, 0);
                    tableProductSalesList.RowGroups.Add(new TableRowGroup());
                    tableProductSalesList.RowGroups[0].Rows.Add(new TableRow());

                    rowTurnOver = 0;

                    tableProductSalesList.RowGroups[0].Rows.Add(new TableRow());
                    TableRow currentRowCategorywiseProductSales = tableProductSalesList.RowGroups[0].Rows[rowTurnOver];

                    // The caption row doubles as the section heading, with count and amount
                    // captions over the right-aligned columns.
                    currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run("Produktsalg"))));
                    currentRowCategorywiseProductSales.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run("Antall"))));
                    currentRowCategorywiseProductSales.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run("Beløp"))));
                    currentRowCategorywiseProductSales.Cells[2].FontWeight = FontWeights.Bold;
                    currentRowCategorywiseProductSales.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowCategorywiseProductSales.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowCategorywiseProductSales.Cells[2].TextAlignment = TextAlignment.Right;
                    rowTurnOver++;
                    // currentCategoryId starts at 0, which never equals a positive id, so the
                    // first entry with a positive id always opens a header.
                    int currentCategoryId = 0;
                    for (int i = 0; i < listCategoryWiseProductSalesDetails.Count; i++)
                    {
                        // A header row is added when the entry has a positive CategoryId that
                        // differs from the previous entry's. Entries with a CategoryId of 0 or
                        // less get neither a header nor a SUM row and appear only as product rows.
                        if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && listCategoryWiseProductSalesDetails[i].CategoryId != currentCategoryId)
                        {
                            tableProductSalesList.RowGroups[0].Rows.Add(new TableRow());
                            currentRowCategorywiseProductSales = tableProductSalesList.RowGroups[0].Rows[rowTurnOver];
                            currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run(listCategoryWiseProductSalesDetails[i].CategoryName))));
                            currentRowCategorywiseProductSales.Cells[0].ColumnSpan = 3;
                            currentRowCategorywiseProductSales.Cells[0].FontWeight = FontWeights.Bold;
                            currentRowCategorywiseProductSales.Cells[0].TextAlignment = TextAlignment.Left;
                            rowTurnOver++;
                        }
                        tableProductSalesList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowCategorywiseProductSales = tableProductSalesList.RowGroups[0].Rows[rowTurnOver];
                        // Product names are cut to 17 characters and written back to the caller's
                        // object, like category names.
                        if (listCategoryWiseProductSalesDetails[i].ProductName.Length > 17)
                        {
                            listCategoryWiseProductSalesDetails[i].ProductName = listCategoryWiseProductSalesDetails[i].ProductName.Substring(0, 17);
                        }
                        currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run(listCategoryWiseProductSalesDetails[i].ProductName))));
                        // A null TotalProducts prints as an empty count cell.
                        currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run(listCategoryWiseProductSalesDetails[i].TotalProducts == null ? string.Empty : listCategoryWiseProductSalesDetails[i].TotalProducts.ToString()))));
                        // The amount is the rounded Turnover plus the rounded Vat. Both are read
                        // with .Value, so a null in either throws.
                        currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run((Math.Round(listCategoryWiseProductSalesDetails[i].Turnover.Value, 2) + Math.Round(listCategoryWiseProductSalesDetails[i].Vat.Value, 2)).ToString("0.00")))));
                        currentRowCategorywiseProductSales.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowCategorywiseProductSales.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowCategorywiseProductSales.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                        // The id is stored after the row is written, so the next iteration's
                        // header test compares against this entry.
                        currentCategoryId = listCategoryWiseProductSalesDetails[i].CategoryId;
                        // A SUM row closes the group when the next entry's CategoryId differs, and
                        // the else branch closes the final group at the last entry. For ids 3, 3,
                        // 5 the rows are: header 3, product, product, SUM 3, header 5, product,
                        // SUM 5. If ids are not adjacent, e.g. 3, 5, 3, category 3 gets two
                        // headers and two SUM rows.
                        if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && i < (listCategoryWiseProductSalesDetails.Count - 1) && listCategoryWiseProductSalesDetails[i].CategoryId != listCategoryWiseProductSalesDetails[i + 1].CategoryId)
                        {
                            tableProductSalesList.RowGroups[0].Rows.Add(new TableRow());
                            currentRowCategorywiseProductSales = tableProductSalesList.RowGroups[0].Rows[rowTurnOver];
                            currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run("SUM " + listCategoryWiseProductSalesDetails[i].CategoryName))));
                            // The SUM count and amount come from the group's last entry, through
                            // SumTotalProducts and SumTurnover, not from adding up the rows
                            // printed above. SumTurnover is read with .Value, so it must be set on
                            // that entry.
                            currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run(listCategoryWiseProductSalesDetails[i].SumTotalProducts == null ? string.Empty : listCategoryWiseProductSalesDetails[i].SumTotalProducts.ToString()))));
                            currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run(Math.Round(listCategoryWiseProductSalesDetails[i].SumTurnover.Value, 2).ToString("0.00")))));
                            currentRowCategorywiseProductSales.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowCategorywiseProductSales.Cells[1].TextAlignment = TextAlignment.Right;
                            currentRowCategorywiseProductSales.Cells[2].TextAlignment = TextAlignment.Right;
                            currentRowCategorywiseProductSales.Cells[0].FontWeight = FontWeights.Bold;
                            currentRowCategorywiseProductSales.Cells[1].FontWeight = FontWeights.Bold;
                            currentRowCategorywiseProductSales.Cells[2].FontWeight = FontWeights.Bold;
                            rowTurnOver++;
                        }
                        else if (listCategoryWiseProductSalesDetails[i].CategoryId > 0 && i == (listCategoryWiseProductSalesDetails.Count - 1))
                        {
                            tableProductSalesList.RowGroups[0].Rows.Add(new TableRow());
                            currentRowCategorywiseProductSales = tableProductSalesList.RowGroups[0].Rows[rowTurnOver];
                            currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run("SUM " + listCategoryWiseProductSalesDetails[i].CategoryName))));
                            currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run(listCategoryWiseProductSalesDetails[i].SumTotalProducts == null ? string.Empty : listCategoryWiseProductSalesDetails[i].SumTotalProducts.ToString()))));
                            currentRowCategorywiseProductSales.Cells.Add(new TableCell(new Paragraph(new Run(Math.Round(listCategoryWiseProductSalesDetails[i].SumTurnover.Value, 2).ToString("0.00")))));
                            currentRowCategorywiseProductSales.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowCategorywiseProductSales.Cells[1].TextAlignment = TextAlignment.Right;
                            currentRowCategorywiseProductSales.Cells[2].TextAlignment = TextAlignment.Right;
                            currentRowCategorywiseProductSales.Cells[0].FontWeight = FontWeights.Bold;
                            currentRowCategorywiseProductSales.Cells[1].FontWeight = FontWeights.Bold;
                            currentRowCategorywiseProductSales.Cells[2].FontWeight = FontWeights.Bold;
                            rowTurnOver++;
                        }
                    }
                    sec1.Blocks.Add(tableProductSalesList);
                }




                // The user table has one row per user with VAT and the total including VAT, and no
                // SUM row.
                if ((listUserTurnover != null) && (listUserTurnover.Count > 0))
                {
                    Table tableUserList = new Table();

                    int columns = 3;
                    for (int x = 0; x < columns; x++)
                    {
                        tableUserList.Columns.Add(new TableColumn());
                    }
                    tableUserList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                    tableUserList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("73");
                    tableUserList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");
                    tableUserList.Padding = new Thickness(0, 8, 0, 0);
                    tableUserList.RowGroups.Add(new TableRowGroup());
                    tableUserList.RowGroups[0].Rows.Add(new TableRow());

                    rowTurnOver = 0;
                    TableRow currentRowUserList = tableUserList.RowGroups[0].Rows[rowTurnOver];

                    currentRowUserList.Cells.Add(new TableCell(new Paragraph(new Run("Brukere"))));
                    currentRowUserList.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowUserList.Cells.Add(new TableCell(new Paragraph(new Run("Herav MVA"))));
                    currentRowUserList.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowUserList.Cells.Add(new TableCell(new Paragraph(new Run("Totalt inkl MVA"))));
                    currentRowUserList.Cells[2].FontWeight = FontWeights.Bold;
                    currentRowUserList.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowUserList.Cells[1].TextAlignment = TextAlignment.Right;
                    currentRowUserList.Cells[2].TextAlignment = TextAlignment.Right;


                    rowTurnOver++;
                    foreach (UserTurnover UserTurnOverDetails in listUserTurnover)
                    {
                        tableUserList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowUserList = tableUserList.RowGroups[0].Rows[rowTurnOver];
                        // User names are cut to 17 characters and written back to the caller's
                        // UserTurnover object; a null Name throws.
                        if (UserTurnOverDetails.Name.Length > 17)
                        {
                            UserTurnOverDetails.Name = UserTurnOverDetails.Name.Substring(0, 17);
                        }
                        currentRowUserList.Cells.Add(new TableCell(new Paragraph(new Run(UserTurnOverDetails.Name))));
                        // Vat and Turnover are read with .Value and rounded to two places with
                        // default rounding. The total is the sum of the two rounded values.
                        currentRowUserList.Cells.Add(new TableCell(new Paragraph(new Run((Math.Round(UserTurnOverDetails.Vat.Value, 2)).ToString("0.00")))));
                        currentRowUserList.Cells.Add(new TableCell(new Paragraph(new Run((Math.Round(UserTurnOverDetails.Turnover.Value, 2) + Math.Round(UserTurnOverDetails.Vat.Value, 2)).ToString("0.00")))));
                        currentRowUserList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowUserList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowUserList.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                    }
                    sec1.Blocks.Add(tableUserList);
                }

                // Everything from here up to the terminal response belongs to this block: the
                // miscellaneous, round-off, cash, terminal, card-type, counter, grand-total and
                // cash-drawer tables, then the remarks.
                if (cashSettlementDetails != null)
                {
                    // The miscellaneous table appears only if at least one of the five transaction
                    // counts is positive, and each of its rows appears only for its own positive
                    // count. A settlement with all five counts at zero shows no such table.
                    if (cashSettlementDetails.IssuedCreditNotesTransactions > 0 || cashSettlementDetails.IssuedGiftCardsTransactions > 0
                        || cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0 || cashSettlementDetails.TotalCashDepositTransactionsCount > 0 ||
                        cashSettlementDetails.PrefillVouchersTransactions > 0)
                    {
                        Table missCellanousList = new Table();
                        for (int x = 0; x < 3; x++)
                        {
                            missCellanousList.Columns.Add(new TableColumn());
                        }
                        missCellanousList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                        missCellanousList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("73");
                        missCellanousList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");
                        missCellanousList.Padding = new Thickness(0, 8, 0, 0);
                        missCellanousList.RowGroups.Add(new TableRowGroup());
                        missCellanousList.RowGroups[0].Rows.Add(new TableRow());

                        rowTurnOver = 0;
                        TableRow currentRowMissCellanousList = missCellanousList.RowGroups[0].Rows[rowTurnOver];

                        // Caption row: the heading text is looked up through _langDataVM, and the
                        // count and amount captions are fixed strings.
                        currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("Miscellaneous", "Miscellaneous")))));
                        currentRowMissCellanousList.Cells[0].FontWeight = FontWeights.Bold;
                        currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run("Antall"))));
                        currentRowMissCellanousList.Cells[1].FontWeight = FontWeights.Bold;
                        currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run("Beløp"))));
                        currentRowMissCellanousList.Cells[2].FontWeight = FontWeights.Bold;
                        currentRowMissCellanousList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowMissCellanousList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowMissCellanousList.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                        // For credit notes issued, the count prints as given and IssuedCreditNotes
                        // is read with .Value, so the amount must be set whenever the count is
                        // positive.
                        if (cashSettlementDetails.IssuedCreditNotesTransactions > 0)
                        {
                            missCellanousList.RowGroups[0].Rows.Add(new TableRow());
                            currentRowMissCellanousList = missCellanousList.RowGroups[0].Rows[rowTurnOver];
                            // The label joins two looked-up texts, the credit-note label and the
                            // sold label in parentheses, with no space between them.
                            string Description = _langDataVM.GetLangDictValue("CreditNotePaymentTypeRpt", "Tilgodelapp") + "(" + _langDataVM.GetLangDictValue("Sold", "Sold") + ")";
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(Description))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(cashSettlementDetails.IssuedCreditNotesTransactions.ToString()))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(cashSettlementDetails.IssuedCreditNotes.Value.ToString("0.00")))));
                            currentRowMissCellanousList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowMissCellanousList.Cells[1].TextAlignment = TextAlignment.Right;
                            currentRowMissCellanousList.Cells[2].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }

                        // Gift cards sold follow the same rule: a positive
                        // IssuedGiftCardsTransactions requires IssuedGiftCards to have a value.
                        if (cashSettlementDetails.IssuedGiftCardsTransactions > 0)
                        {
                            missCellanousList.RowGroups[0].Rows.Add(new TableRow());
                            string Description = _langDataVM.GetLangDictValue("GiftCardPaymentTypeRpt", "Gavekort") + "(" + _langDataVM.GetLangDictValue("Sold", "Sold") + ")";
                            currentRowMissCellanousList = missCellanousList.RowGroups[0].Rows[rowTurnOver];
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(Description))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(cashSettlementDetails.IssuedGiftCardsTransactions.ToString()))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.IssuedGiftCards).Value.ToString("0.00")))));
                            currentRowMissCellanousList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowMissCellanousList.Cells[1].TextAlignment = TextAlignment.Right;
                            currentRowMissCellanousList.Cells[2].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }

                        // Cash withdrawals pair TotalCashWithdrawTransactionsCount with
                        // TotalCashWithdrawTransactionsAmount, and the amount is read with .Value.
                        if (cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0)
                        {
                            missCellanousList.RowGroups[0].Rows.Add(new TableRow());
                            string Description = _langDataVM.GetLangDictValue("CashWithdraw", "Cash Withdraw");
                            currentRowMissCellanousList = missCellanousList.RowGroups[0].Rows[rowTurnOver];
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(Description))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(cashSettlementDetails.TotalCashWithdrawTransactionsCount.ToString()))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.TotalCashWithdrawTransactionsAmount).Value.ToString("0.00")))));
                            currentRowMissCellanousList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowMissCellanousList.Cells[1].TextAlignment = TextAlignment.Right;
                            currentRowMissCellanousList.Cells[2].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }

                        // Cash deposits pair TotalCashDepositTransactionsCount with
                        // TotalCashDepositTransactionsAmount, under the same rule.
                        if (cashSettlementDetails.TotalCashDepositTransactionsCount > 0)
                        {
                            missCellanousList.RowGroups[0].Rows.Add(new TableRow());
                            string Description = _langDataVM.GetLangDictValue("CashDeposit", "Cash Deposit");
                            currentRowMissCellanousList = missCellanousList.RowGroups[0].Rows[rowTurnOver];
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(Description))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(cashSettlementDetails.TotalCashDepositTransactionsCount.ToString()))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.TotalCashDepositTransactionsAmount).Value.ToString("0.00")))));
                            currentRowMissCellanousList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowMissCellanousList.Cells[1].TextAlignment = TextAlignment.Right;
                            currentRowMissCellanousList.Cells[2].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }

                        // Prefilled vouchers pair PrefillVouchersTransactions with
                        // PrefillVouchersValue, which must have a value when the count is
                        // positive.
                        if (cashSettlementDetails.PrefillVouchersTransactions > 0)
                        {
                            missCellanousList.RowGroups[0].Rows.Add(new TableRow());
                            string Description = _langDataVM.GetLangDictValue("PrefillVoucher", "Påfylling kundekort");
                            currentRowMissCellanousList = missCellanousList.RowGroups[0].Rows[rowTurnOver];
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(Description))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run(cashSettlementDetails.PrefillVouchersTransactions.ToString()))));
                            currentRowMissCellanousList.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.PrefillVouchersValue).Value.ToString("0.00")))));
                            currentRowMissCellanousList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowMissCellanousList.Cells[1].TextAlignment = TextAlignment.Right;
                            currentRowMissCellanousList.Cells[2].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }
                        sec1.Blocks.Add(missCellanousList);
                    }


                    // The round-off table appears only when TotalRoundOff is set and not zero. A
                    // null compares as not equal to 0 in C#, so the second test is what leaves
                    // null out.
                    if (cashSettlementDetails.TotalRoundOff != 0 && cashSettlementDetails.TotalRoundOff != null)
                    {
                        Table roundOffList = new Table();
                        rowTurnOver = 0;
                        for (int x = 0; x < 2; x++)
                        {
                            roundOffList.Columns.Add(new TableColumn());
                        }
                        // Two columns of 170 + 85 = 255 units. The first has the width of the
                        // first two columns of the three-column tables, so the amount lines up
                        // with their right column.
                        roundOffList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("170");
                        roundOffList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");

                        roundOffList.Padding = new Thickness(0, 8, 0, 0);
                        roundOffList.RowGroups.Add(new TableRowGroup());
                        roundOffList.RowGroups[0].Rows.Add(new TableRow());
                        rowTurnOver = 0;
                        TableRow currentRowRoundOff = roundOffList.RowGroups[0].Rows[0];

                        currentRowRoundOff.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("lblRoundOff", "Round off")))));
                        currentRowRoundOff.Cells[0].FontWeight = FontWeights.Bold;
                        currentRowRoundOff.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.TotalRoundOff).Value.ToString("0.00")))));
                        currentRowRoundOff.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowRoundOff.Cells[1].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;

                        sec1.Blocks.Add(roundOffList);
                    }

                    // The cash table is added whenever this point is reached. It shows opening and
                    // calculated balance on every report and, on Z reports, also counted cash,
                    // difference, night-safe and remaining amounts, with each null printed as an
                    // empty cell.
                    Table petiteCashList = new Table();
                    for (int x = 0; x < 2; x++)
                    {
                        petiteCashList.Columns.Add(new TableColumn());
                    }
                    petiteCashList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("170");
                    petiteCashList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");

                    petiteCashList.Padding = new Thickness(0, 8, 0, 0);
                    petiteCashList.RowGroups.Add(new TableRowGroup());
                    petiteCashList.RowGroups[0].Rows.Add(new TableRow());
                    rowTurnOver = 0;
                    TableRow currentRowPetiteCash = petiteCashList.RowGroups[0].Rows[0];

                    // The caption row holds a fixed heading and the amount caption.
                    currentRowPetiteCash.Cells.Add(new TableCell(new Paragraph(new Run("Vekselkasse"))));
                    currentRowPetiteCash.Cells[0].FontWeight = FontWeights.Bold;
                    currentRowPetiteCash.Cells.Add(new TableCell(new Paragraph(new Run("Beløp"))));
                    currentRowPetiteCash.Cells[1].FontWeight = FontWeights.Bold;
                    currentRowPetiteCash.Cells[0].TextAlignment = TextAlignment.Left;
                    currentRowPetiteCash.Cells[1].TextAlignment = TextAlignment.Right;
                    rowTurnOver++;
                    if (cashSettlementDetails != null)
                    {
                        // Data rows are indexed from 1, after the caption row at index 0.
                        rowTurnOver = 1;
                        petiteCashList.RowGroups[0].Rows.Add(new TableRow());
                        TableRow currentRowPetiteCash1 = petiteCashList.RowGroups[0].Rows[rowTurnOver];

                        // The opening balance prints as an empty cell when OpeningBalance is null.
                        currentRowPetiteCash1.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("lblOpeningBalance", "Opening Balance")))));

                        currentRowPetiteCash1.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.OpeningBalance == null ? string.Empty : cashSettlementDetails.OpeningBalance.Value.ToString("0.00"))))));

                        currentRowPetiteCash1.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowPetiteCash1.Cells[1].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;

                        petiteCashList.RowGroups[0].Rows.Add(new TableRow());
                        TableRow currentRowPetiteCash2 = petiteCashList.RowGroups[0].Rows[rowTurnOver];

                        // The calculated balance follows on every report, X or Z, with null
                        // printed as empty.
                        currentRowPetiteCash2.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("lblCalculatedCashBalance", "Calculated Cash Balance")))));

                        currentRowPetiteCash2.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.CalculatedCashBalance == null ? string.Empty : cashSettlementDetails.CalculatedCashBalance.Value.ToString("0.00"))))));

                        currentRowPetiteCash2.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowPetiteCash2.Cells[1].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;

                        // The four Z-only rows are added in this order: counted cash, difference,
                        // night-safe amount, remaining cash. Each has its own IsZReport test, so
                        // the order of these blocks is the printed order.
                        if (cashSettlementDetails.IsZReport)
                        {
                            petiteCashList.RowGroups[0].Rows.Add(new TableRow());
                            TableRow currentRowPetiteCash3 = petiteCashList.RowGroups[0].Rows[rowTurnOver];

                            currentRowPetiteCash3.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("lblCountedCashBalance", "Counted Cash Balance")))));

                            currentRowPetiteCash3.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.CountedCash == null ? string.Empty : cashSettlementDetails.CountedCash.Value.ToString("0.00"))))));

                            currentRowPetiteCash3.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowPetiteCash3.Cells[1].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }

                        if (cashSettlementDetails.IsZReport)
                        {
                            petiteCashList.RowGroups[0].Rows.Add(new TableRow());
                            TableRow currentRowPetiteCash5 = petiteCashList.RowGroups[0].Rows[rowTurnOver];

                            currentRowPetiteCash5.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("lblCashBalanceDifference", "Cash Balance Difference")))));

                            currentRowPetiteCash5.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.DifferenceInCashBalance == null ? string.Empty : cashSettlementDetails.DifferenceInCashBalance.Value.ToString("0.00"))))));
                            currentRowPetiteCash5.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowPetiteCash5.Cells[1].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }

                        if (cashSettlementDetails.IsZReport)
                        {
                            petiteCashList.RowGroups[0].Rows.Add(new TableRow());
                            TableRow currentRowPetiteCash6 = petiteCashList.RowGroups[0].Rows[rowTurnOver];

                            currentRowPetiteCash6.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("lblNightSafeAmount", "Night Safe Amount")))));

                            currentRowPetiteCash6.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.NightSafeCash == null ? string.Empty : cashSettlementDetails.NightSafeCash.Value.ToString("0.00"))))));
                            currentRowPetiteCash6.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowPetiteCash6.Cells[1].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }



                        if (cashSettlementDetails.IsZReport)
                        {
                            petiteCashList.RowGroups[0].Rows.Add(new TableRow());
                            TableRow currentRowPetiteCash6 = petiteCashList.RowGroups[0].Rows[rowTurnOver];

                            currentRowPetiteCash6.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("lblRemainingBalance", "Remaining Balance")))));

                            currentRowPetiteCash6.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.RemainingCash == null ? string.Empty : cashSettlementDetails.RemainingCash.Value.ToString("0.00"))))));
                            currentRowPetiteCash6.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowPetiteCash6.Cells[1].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }
                        sec1.Blocks.Add(petiteCashList);
                    }


                    // The terminal table needs a Z report and at least one of SumTerminal or
                    // SumTerminalManual to be non-null. The ?? null leaves each value unchanged,
                    // so this comes down to two null tests.
                    if (((cashSettlementDetails.IsZReport) && (cashSettlementDetails.SumTerminal ?? null) != null) || ((cashSettlementDetails.IsZReport) && (cashSettlementDetails.SumTerminalManual ?? null) != null))
                    {
                        Table TerminalList = new Table();
                        for (int x = 0; x < 2; x++)
                        {
                            TerminalList.Columns.Add(new TableColumn());
                        }
                        TerminalList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("170");
                        TerminalList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");

                        TerminalList.Padding = new Thickness(0, 8, 0, 0);
                        TerminalList.RowGroups.Add(new TableRowGroup());
                        TerminalList.RowGroups[0].Rows.Add(new TableRow());
                        rowTurnOver = 0;
                        TableRow currentRowTerminalList = TerminalList.RowGroups[0].Rows[0];

                        currentRowTerminalList.Cells.Add(new TableCell(new Paragraph(new Run("Terminal"))));
                        currentRowTerminalList.Cells[0].FontWeight = FontWeights.Bold;
                        currentRowTerminalList.Cells.Add(new TableCell(new Paragraph(new Run("Beløp"))));
                        currentRowTerminalList.Cells[1].FontWeight = FontWeights.Bold;
                        currentRowTerminalList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowTerminalList.Cells[1].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                        TableRow currentRowTerminalList1 = null;
                        if (cashSettlementDetails.IsZReport)
                        {
                            // The integrated-terminal row appears only when SumTerminal has a
                            // value; the IsZReport test repeats the outer condition.
                            if (cashSettlementDetails.SumTerminal != null)
                            {
                                TerminalList.RowGroups[0].Rows.Add(new TableRow());
                                currentRowTerminalList1 = TerminalList.RowGroups[0].Rows[rowTurnOver];

                                currentRowTerminalList1.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("SumTerminal", "Sum Terminal(Integrated)")))));

                                currentRowTerminalList1.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.SumTerminal).Value.ToString("0.00")))));

                                currentRowTerminalList1.Cells[0].TextAlignment = TextAlignment.Left;
                                currentRowTerminalList1.Cells[1].TextAlignment = TextAlignment.Right;
                                rowTurnOver++;
                            }
                        }
                        if (cashSettlementDetails.IsZReport)
                        {
                            // The manual-terminal row appears only when SumTerminalManual has a
                            // value.
                            if (cashSettlementDetails.SumTerminalManual != null)
                            {
                                TerminalList.RowGroups[0].Rows.Add(new TableRow());
                                TableRow currentRowTerminalList2 = TerminalList.RowGroups[0].Rows[rowTurnOver];

                                currentRowTerminalList2.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("SumTerminalManual", "Sum Terminal(Manual)")))));

                                currentRowTerminalList2.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.SumTerminalManual).Value.ToString("0.00")))));

                                currentRowTerminalList2.Cells[0].TextAlignment = TextAlignment.Left;
                                currentRowTerminalList2.Cells[1].TextAlignment = TextAlignment.Right;
                                rowTurnOver++;
                            }
                        }
                        // The terminal table is added before the card-type table, so card types
                        // print under it.
                        sec1.Blocks.Add(TerminalList);

                        // Card types appear when there is at least one card provider or a non-zero
                        // manual terminal sum. In the second case, with a null or empty list, the
                        // table has only its title and caption rows.
                        if ((listCardProviders != null && listCardProviders.Count > 0) || (cashSettlementDetails.SumTerminalManual != null && cashSettlementDetails.SumTerminalManual != 0))
                        {
                            Table CardProviderList = new Table();
                            for (int x = 0; x < 3; x++)
                            {
                                CardProviderList.Columns.Add(new TableColumn());
                            }
                            // 125 + 45 + 85 = 255 units. The narrower count column leaves room for
                            // names up to 22 characters, about 119 units at 5.4 each.
                            CardProviderList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("125");
                            CardProviderList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("45");
                            CardProviderList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");

                            CardProviderList.Padding = new Thickness(0, 8, 0, 0);
                            CardProviderList.RowGroups.Add(new TableRowGroup());
                            CardProviderList.RowGroups[0].Rows.Add(new TableRow());
                            rowTurnOver = 0;
                            TableRow currentRowCardProviderList = CardProviderList.RowGroups[0].Rows[rowTurnOver];
                            currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run("Korttyper"))));
                            currentRowCardProviderList.Cells[0].ColumnSpan = 3;
                            currentRowCardProviderList.Cells[0].FontWeight = FontWeights.Bold;
                            currentRowCardProviderList.Cells[0].TextAlignment = TextAlignment.Left;
                            rowTurnOver++;

                            CardProviderList.RowGroups[0].Rows.Add(new TableRow());
                            currentRowCardProviderList = CardProviderList.RowGroups[0].Rows[rowTurnOver];
                            currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run("Navn"))));
                            currentRowCardProviderList.Cells[0].FontWeight = FontWeights.Bold;
                            currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run("Antall"))));
                            currentRowCardProviderList.Cells[1].FontWeight = FontWeights.Bold;
                            currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run("Beløp"))));
                            currentRowCardProviderList.Cells[2].FontWeight = FontWeights.Bold;
                            currentRowCardProviderList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowCardProviderList.Cells[1].TextAlignment = TextAlignment.Right;
                            currentRowCardProviderList.Cells[2].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                            // ?? substitutes an empty list, so a null listCardProviders yields no
                            // rows instead of throwing.
                            foreach (CardProviders cardProvider in listCardProviders ?? new List<CardProviders>())
                            {
                                CardProviderList.RowGroups[0].Rows.Add(new TableRow());
                                currentRowCardProviderList = CardProviderList.RowGroups[0].Rows[rowTurnOver];
                                // Names are cut to 22 characters in a local copy, so unlike the
                                // category and user names the caller's object is not changed. A
                                // null CardProviderName throws on Length.
                                string cardName = cardProvider.CardProviderName;
                                if (cardName.Length > 22)
                                {
                                    cardName = cardName.Substring(0, 22);
                                }
                                // The comparison lowercases the name, so Undefined, UNDEFINED and
                                // undefined all take the else branch. That branch prints the
                                // looked-up Undefined label, leaves the count blank and still
                                // prints the amount.
                                if (cardName.ToLower() != "undefined")
                                {
                                    currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run(cardName))));
                                    currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run((cardProvider.NumberOfTransactions).ToString()))));
                                    currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run((Math.Round(cardProvider.Amount, 2)).ToString("0.00")))));
                                }
                                else
                                {
                                    currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("Undefined", "Undefined")))));
                                    currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run(""))));
                                    currentRowCardProviderList.Cells.Add(new TableCell(new Paragraph(new Run((Math.Round(cardProvider.Amount, 2)).ToString("0.00")))));
                                }
                                currentRowCardProviderList.Cells[0].TextAlignment = TextAlignment.Left;
                                currentRowCardProviderList.Cells[1].TextAlignment = TextAlignment.Right;
                                currentRowCardProviderList.Cells[2].TextAlignment = TextAlignment.Right;
                                rowTurnOver++;
                            }
                            sec1.Blocks.Add(CardProviderList);
                        }
                    }

                    // The counter table is Z-only and needs a non-empty listZReportCounters.
                    if (cashSettlementDetails.IsZReport && listZReportCounters != null && listZReportCounters.Count > 0)
                    {
                        Table counterTable = new Table();
                        for (int x = 0; x < 3; x++)
                        {
                            counterTable.Columns.Add(new TableColumn());
                        }
                        counterTable.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("125");
                        counterTable.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("45");
                        counterTable.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");

                        counterTable.Padding = new Thickness(0, 8, 0, 0);
                        counterTable.RowGroups.Add(new TableRowGroup());
                        counterTable.RowGroups[0].Rows.Add(new TableRow());
                        rowTurnOver = 0;
                        TableRow currentRowCounterList = counterTable.RowGroups[0].Rows[rowTurnOver];
                        // The caption row doubles as the heading, as in the payments table.
                        currentRowCounterList.Cells.Add(new TableCell(new Paragraph(new Run("Tellere"))));
                        currentRowCounterList.Cells[0].FontWeight = FontWeights.Bold;
                        currentRowCounterList.Cells.Add(new TableCell(new Paragraph(new Run("Antall"))));
                        currentRowCounterList.Cells[1].FontWeight = FontWeights.Bold;
                        currentRowCounterList.Cells.Add(new TableCell(new Paragraph(new Run("Beløp"))));
                        currentRowCounterList.Cells[2].FontWeight = FontWeights.Bold;
                        currentRowCounterList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowCounterList.Cells[1].TextAlignment = TextAlignment.Right;
                        currentRowCounterList.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                        foreach (ZReportCounters zReportCounter in listZReportCounters)
                        {
                            // Counters with a null Counter are skipped entirely and add no row.
                            if (zReportCounter.Counter != null)
                            {
                                counterTable.RowGroups[0].Rows.Add(new TableRow());
                                currentRowCounterList = counterTable.RowGroups[0].Rows[rowTurnOver];
                                // CounterCode is passed as both the lookup key and the second
                                // argument. The result is then cut to 22 characters for the
                                // 125-unit column.
                                var counterCode = _langDataVM.GetLangDictValue(zReportCounter.CounterCode, zReportCounter.CounterCode);
                                currentRowCounterList.Cells.Add(new TableCell(new Paragraph(new Run(counterCode.Length > 22 ? counterCode.Substring(0, 22) : counterCode))));
                                currentRowCounterList.Cells.Add(new TableCell(new Paragraph(new Run((zReportCounter.Counter).Value.ToString()))));
                                // An amount is printed only when the code ends in Value. For those
                                // entries Value is read with .Value and must be set; for the
                                // others the amount cell stays empty.
                                currentRowCounterList.Cells.Add(new TableCell(new Paragraph(new Run(zReportCounter.CounterCode.EndsWith("Value") ? (zReportCounter.Value).Value.ToString("0.00") : string.Empty))));
                                currentRowCounterList.Cells[0].TextAlignment = TextAlignment.Left;
                                currentRowCounterList.Cells[1].TextAlignment = TextAlignment.Right;
                                currentRowCounterList.Cells[2].TextAlignment = TextAlignment.Right;
                                rowTurnOver++;
                            }
                        }
                        sec1.Blocks.Add(counterTable);
                    }

                    // The grand-total table is added whenever this point is reached. On an X
                    // report none of its rows are created, so it is added empty.
                    Table turnOverIndicatorsList = new Table();
                    for (int x = 0; x < 2; x++)
                    {
                        turnOverIndicatorsList.Columns.Add(new TableColumn());
                    }
                    turnOverIndicatorsList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("170");
                    turnOverIndicatorsList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("85");

                    // No top padding, so the grand totals follow directly under the preceding
                    // table.
                    turnOverIndicatorsList.Padding = new Thickness(0, 0, 0, 0);
                    turnOverIndicatorsList.RowGroups.Add(new TableRowGroup());
                    rowTurnOver = 0;

                    // Up to three rows appear in fixed order: grand total sales, returns and net.
                    // Each needs a Z report and its own non-null value.
                    if (cashSettlementDetails.IsZReport)
                    {
                        if (cashSettlementDetails.GrandTotalSales != null)
                        {
                            turnOverIndicatorsList.RowGroups[0].Rows.Add(new TableRow());
                            TableRow currentRowTurnOverIndicatorsList = turnOverIndicatorsList.RowGroups[0].Rows[rowTurnOver];
                            currentRowTurnOverIndicatorsList.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("GrandTotalSales", "Grand Total Sales")))));

                            currentRowTurnOverIndicatorsList.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.GrandTotalSales).Value.ToString("0.00")))));
                            currentRowTurnOverIndicatorsList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowTurnOverIndicatorsList.Cells[1].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }
                    }
                    if (cashSettlementDetails.IsZReport)
                    {
                        if (cashSettlementDetails.GrandTotalReturns != null)
                        {
                            turnOverIndicatorsList.RowGroups[0].Rows.Add(new TableRow());
                            TableRow currentRowTurnOverIndicatorsList = turnOverIndicatorsList.RowGroups[0].Rows[rowTurnOver];
                            currentRowTurnOverIndicatorsList.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("GrandTotalReturns", "Grand Total Returns")))));

                            currentRowTurnOverIndicatorsList.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.GrandTotalReturns).Value.ToString("0.00")))));
                            currentRowTurnOverIndicatorsList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowTurnOverIndicatorsList.Cells[1].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }
                    }
                    if (cashSettlementDetails.IsZReport)
                    {
                        if (cashSettlementDetails.GrandTotalNet != null)
                        {
                            turnOverIndicatorsList.RowGroups[0].Rows.Add(new TableRow());
                            TableRow currentRowTurnOverIndicatorsList = turnOverIndicatorsList.RowGroups[0].Rows[rowTurnOver];
                            currentRowTurnOverIndicatorsList.Cells.Add(new TableCell(new Paragraph(new Run(_langDataVM.GetLangDictValue("GrandTotalNet", "Grand Total Net")))));

                            currentRowTurnOverIndicatorsList.Cells.Add(new TableCell(new Paragraph(new Run((cashSettlementDetails.GrandTotalNet).Value.ToString("0.00")))));
                            currentRowTurnOverIndicatorsList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowTurnOverIndicatorsList.Cells[1].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                        }

                    }
                    sec1.Blocks.Add(turnOverIndicatorsList);

                    // The cash-drawer table is shown only when listCashTransactions has entries.
                    if (listCashTransactions != null && listCashTransactions.Count > 0)
                    {
                        Table CashDrawList = new Table();
                        for (int x = 0; x < 3; x++)
                        {
                            CashDrawList.Columns.Add(new TableColumn());
                        }
                        // 97 + 103 + 55 = 255 units. The middle column fits the 16-character
                        // dd/MM/yyyy HH:mm date (about 86 units), and the amount column is
                        // narrower than in the other tables.
                        CashDrawList.Columns[0].Width = (GridLength)gridLengthConvertor.ConvertFromString("97");
                        CashDrawList.Columns[1].Width = (GridLength)gridLengthConvertor.ConvertFromString("103");
                        CashDrawList.Columns[2].Width = (GridLength)gridLengthConvertor.ConvertFromString("55");
                        CashDrawList.Padding = new Thickness(0, 8, 0, 0);
                        CashDrawList.RowGroups.Add(new TableRowGroup());
                        CashDrawList.RowGroups[0].Rows.Add(new TableRow());
                        rowTurnOver = 0;
                        TableRow currentRowCashDrawList = CashDrawList.RowGroups[0].Rows[rowTurnOver];
                        currentRowCashDrawList.Cells.Add(new TableCell(new Paragraph(new Run("Kasseskuff"))));
                        currentRowCashDrawList.Cells[0].ColumnSpan = 3;
                        currentRowCashDrawList.Cells[0].FontWeight = FontWeights.Bold;
                        currentRowCashDrawList.Cells[0].TextAlignment = TextAlignment.Left;
                        rowTurnOver++;
                        CashDrawList.RowGroups[0].Rows.Add(new TableRow());
                        currentRowCashDrawList = CashDrawList.RowGroups[0].Rows[rowTurnOver];
                        currentRowCashDrawList.Cells.Add(new TableCell(new Paragraph(new Run("Brukere"))));
                        currentRowCashDrawList.Cells[0].FontWeight = FontWeights.Bold;
                        currentRowCashDrawList.Cells.Add(new TableCell(new Paragraph(new Run("Dato"))));
                        currentRowCashDrawList.Cells[1].FontWeight = FontWeights.Bold;
                        currentRowCashDrawList.Cells.Add(new TableCell(new Paragraph(new Run("Beløp"))));
                        currentRowCashDrawList.Cells[2].FontWeight = FontWeights.Bold;
                        currentRowCashDrawList.Cells[0].TextAlignment = TextAlignment.Left;
                        currentRowCashDrawList.Cells[1].TextAlignment = TextAlignment.Left;
                        currentRowCashDrawList.Cells[2].TextAlignment = TextAlignment.Right;
                        rowTurnOver++;
                        // Each transaction produces two rows, so the counter advances twice per
                        // entry. The first row holds user, date and amount; the second holds the
                        // description in parentheses across all three columns.
                        foreach (CashTransactions cashTransactions in listCashTransactions)
                        {
                            CashDrawList.RowGroups[0].Rows.Add(new TableRow());
                            currentRowCashDrawList = CashDrawList.RowGroups[0].Rows[rowTurnOver];
                            // The user's first and last names are joined with a space and cut to
                            // 17 characters, so cashTransactions.Users must be non-null.
                            var name = cashTransactions.Users.FirstName + " " + cashTransactions.Users.LastName;
                            if (name.Length > 17)
                            {
                                name = name.Substring(0, 17);
                            }
                            currentRowCashDrawList.Cells.Add(new TableCell(new Paragraph(new Run(name))));
                            // The date uses the same literal-slash format as the header, so it
                            // does not vary with culture.
                            currentRowCashDrawList.Cells.Add(new TableCell(new Paragraph(new Run((cashTransactions.CreatedDateTime.ToString("dd'/'MM'/'yyyy HH:mm")).Trim()))));
                            currentRowCashDrawList.Cells.Add(new TableCell(new Paragraph(new Run((Math.Round(cashTransactions.Amount, 2)).ToString("0.00")))));
                            currentRowCashDrawList.Cells[0].TextAlignment = TextAlignment.Left;
                            currentRowCashDrawList.Cells[1].TextAlignment = TextAlignment.Left;
                            currentRowCashDrawList.Cells[2].TextAlignment = TextAlignment.Right;
                            rowTurnOver++;
                            CashDrawList.RowGroups[0].Rows.Add(new TableRow());
                            currentRowCashDrawList = CashDrawList.RowGroups[0].Rows[rowTurnOver];
                            // A null or empty Description still prints as ().
                            currentRowCashDrawList.Cells.Add(new TableCell(new Paragraph(new Run("(" + cashTransactions.Description + ")"))));
                            currentRowCashDrawList.Cells[0].ColumnSpan = 3;
                            currentRowCashDrawList.Cells[0].TextAlignment = TextAlignment.Left;
                            rowTurnOver++;
                        }
                        sec1.Blocks.Add(CashDrawList);
                    }

                    // The remarks heading is bold with 5 units of top padding. It is followed by
                    // the generated-by line and, when present, the settlement comments.
                    Paragraph remarks = new Paragraph(new Run(_langDataVM.GetLangDictValue("lblRemarks", "Remarks")));
                    remarks.TextAlignment = TextAlignment.Left;
                    remarks.Padding = new Thickness(0, 5, 0, 0);
                    remarks.FontWeight = FontWeights.Bold;
                    sec1.Blocks.Add(remarks);
                    SalesOrderModel salesOrderModel = new SalesOrderModel();
                    // GetSellerFirstName is called with UserId only when UserName is non-empty.
                    // The user id is always appended in square brackets, so with an empty UserName
                    // and UserId 12 the line reads Generert av  [12], with two spaces after the
                    // label.
                    Paragraph remarks1 = new Paragraph(new Run("Generert av  " + (!string.IsNullOrEmpty(cashSettlementDetails.UserName) ? salesOrderModel.GetSellerFirstName(cashSettlementDetails.UserId) : string.Empty) +
                        "[" + cashSettlementDetails.UserId + "]"));
                    remarks1.TextAlignment = TextAlignment.Left;
                    sec1.Blocks.Add(remarks1);

                    // The comments paragraph is added only when Comments is non-empty.
                    if (!string.IsNullOrEmpty(cashSettlementDetails.Comments))
                    {
                        Paragraph remarks2 = new Paragraph(new Run(!string.IsNullOrEmpty(cashSettlementDetails.Comments) ? cashSettlementDetails.Comments : string.Empty));
                        remarks2.TextAlignment = TextAlignment.Left;
                        sec1.Blocks.Add(remarks2);
                    }
                }


                // This paragraph sits outside the block above, so it comes after the remarks, with
                // a top margin of 8 separating them.
                if (!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse))
                {
                    Paragraph terminalResponse = new Paragraph(new Run(!string.IsNullOrEmpty(cashSettlementDetails.TerminalResponse) ? cashSettlementDetails.TerminalResponse : string.Empty));
                    terminalResponse.TextAlignment = TextAlignment.Left;
                    terminalResponse.Margin = new Thickness(0, 8, 0, 0);
                    sec1.Blocks.Add(terminalResponse);
                }

                // The section joins the document only now, after every conditional block has been
                // appended to it.
                doc.Blocks.Add(sec1);
                // isPrint picks the output. True prints the document directly; false renders it to
                // XPS, converts that to PDF under the application folder and opens it.
                if (isPrint)
                {
                    // The dialog is never shown, so PrintDocument sends the job to the dialog's
                    // default print queue without asking the user. The job name combines fixed
                    // text with the current time in yyyyMMdd HHmmss form.
                    System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
                    pd.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, "Cash Settlement -" + DateTime.Now.ToString("yyyyMMdd HHmmss"));
                }
                else
                {
                    // Padding is set to 10 on every side for the file version. That gives 298.58 −
                    // 20 = 278.58 units of content width, plus top and bottom margins that the
                    // printed version does not have.
                    doc.PagePadding = new Thickness(10);
                    // The paginator is taken after the padding change, so the file layout uses the
                    // new padding.
                    DocumentPaginator paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;

                    Package package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
                    Uri documentUri = new Uri("pack://temp.xps");
                    System.IO.Packaging.PackageStore.RemovePackage(documentUri);
                    System.IO.Packaging.PackageStore.AddPackage(documentUri, package);

                    //We have to save the document to file and read it again due to expired user's stream
                    string tempPath = Path.GetTempPath();
                    // The temporary file name is the current date and time as DateTime.ToString
                    // renders it in the current culture, with dots, colons and slashes replaced by
                    // underscores, so a time of 14:05:09 becomes 14_05_09. Other characters, such
                    // as spaces, stay as they are.
                    string path = tempPath + DateTime.Now.ToString().Replace(".", "_").Replace(":", "_").Replace("/", "_") + ".xps";
                    // File.Delete does nothing if the file does not exist, so this only clears a
                    // leftover file with the same name.
                    File.Delete(path);

                    // The paginated document is written into an XPS file at that path, and the
                    // file is closed so it can be read back in the next step.
                    XpsDocument xpsd = new XpsDocument(path, FileAccess.ReadWrite);
                    XpsDocument.CreateXpsDocumentWriter(xpsd).Write(paginator);
                    xpsd.Close();

                    // The saved XPS file is copied into a new in-memory package through the
                    // writer's Write(path) overload. Closing the XPS document and the package
                    // writes their parts into memoryStream before PdfSharp reads it.
                    MemoryStream memoryStream = new MemoryStream();
                    Package package2 = Package.Open(memoryStream, FileMode.Create);
                    XpsDocument clonedXpsDoc = new XpsDocument(package2);
                    XpsDocument.CreateXpsDocumentWriter(clonedXpsDoc).Write(path);
                    clonedXpsDoc.Close();
                    package2.Close();

                    // PdfSharp.Xps opens the XPS content held in memoryStream as its own document
                    // model for conversion.
                    PdfSharp.Xps.XpsModel.XpsDocument doctopdf = PdfSharp.Xps.XpsModel.XpsDocument.Open(memoryStream);
                    string pdfPath = string.Empty;
                    // X and Z reports go into separate subfolders under
                    // ApplicationVariables.ApplicationPath, and each subfolder is created when it
                    // is missing.
                    if (!cashSettlementDetails.IsZReport)
                    {
                        // The folder path is built by plain string concatenation, so
                        // ApplicationPath needs a trailing separator for it to match the folder
                        // that Path.Combine targets below.
                        DirectoryInfo d = new DirectoryInfo(ApplicationVariables.ApplicationPath + @"Cash Settlement Reports\X Reports");
                        if (!d.Exists)
                        {
                            d.Create();
                        }

                        // X-report file names start with X-Report_ and carry the same
                        // culture-formatted time stamp as the temporary file, followed by a space
                        // before .pdf.
                        pdfPath = Path.Combine(ApplicationVariables.ApplicationPath, @"Cash Settlement Reports\X Reports\X-Report_" + DateTime.Now.ToString().Replace(".", "_").Replace(":", "_").Replace("/", "_") + " .pdf");
                    }
                    else
                    {
                        DirectoryInfo d = new DirectoryInfo(ApplicationVariables.ApplicationPath + @"Cash Settlement Reports\Z Reports");
                        if (!d.Exists)
                        {
                            d.Create();
                        }

                        // For Z reports the slash replacement is applied to the whole combined
                        // path, after Path.Combine, rather than to the time stamp alone. Dots and
                        // colons are still replaced in the time stamp only.
                        pdfPath = Path.Combine(ApplicationVariables.ApplicationPath, @"Cash Settlement Reports\Z Reports\Z-Report_" + DateTime.Now.ToString().Replace(".", "_").Replace(":", "_") + " .pdf").Replace("/", "_");
                    }
                    // The converted PDF is written to pdfPath, overwriting nothing but a file with
                    // the same time-stamped name.
                    PdfSharp.Xps.XpsConverter.Convert(doctopdf, pdfPath, 0);
                    // The PDF is opened by starting a process with the file path as FileName,
                    // leaving the choice of program to the system's file association.
                    Process pr = new Process
                    {
                        StartInfo = { FileName = pdfPath }
                    };
                    pr.Start();
                }

            }
            catch (Exception ex)
            {
                // Errors are logged with the class name, the method name and the full exception
                // text, then swallowed. The caller gets no exception and no sign that nothing was
                // printed or saved.
                AppLog.Error("CashSettlementReport", "PrintReport", ex.ToString());
            }
        }
    }
}
