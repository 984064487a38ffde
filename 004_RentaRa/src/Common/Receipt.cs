/*
 * Builds a sales receipt from an order, its product tiles, payments and extra texts as one list of
 * ReceiptLine rows, then renders that list for one of three printers: ESC/POS text sent raw to the
 * receipt printer, Print'n Go text split into parts for the payment terminal, or a Verifone
 * PrintParameters object. Callers fill the content with the Add and Set methods first, then call
 * PrintReceiptLatest, PrintReceiptPrintNGo or GetReceiptForV400mTerminal. Each of these calls the
 * virtual GetReceiptLines, so a derived slip can replace the content and keep the renderers.
 * FormatLine fits each row to the width of the chosen printer. Each renderer resets its own buffer
 * (m_Output or the Print'n Go fields) before it starts.
 */
using RentaRa.Model.VM;
using RentaRa.Print.ESCPOSPrintingVariables;
using System;
using System.Collections.Generic;
using System.Linq;
using Verifone.Vim.Api.Common.Print;
using Verifone.Vim.Api.Common.TextFormatting;
using Verifone.Vim.Api.Parameters;

namespace RentaRa.Common
{
    /// <summary>
    /// The sales receipt of an order, printed on the receipt printer (ESC/POS), on the payment terminal's
    /// Print'n Go or on the Verifone V400m terminal printer; the base of the other printed slips and reports.
    /// </summary>
    public class Receipt : ThermalPrint
    {
        #region protected fields

        /// <summary>
        /// Product tiles of the cart. They are printed in this order and also grouped by VAT rate
        /// for the totals.
        /// </summary>
        protected List<TilesVM> listTileProduct;
        /// <summary>
        /// Child products of combos, matched to their combo tile by CartIndexGuid when the tile
        /// asks for its children on the receipt.
        /// </summary>
        protected List<TilesVM> listComboProduct;
        /// <summary>
        /// How many times the ESC/POS text is sent to the receipt printer. The constructor keeps it
        /// at 1 or more.
        /// </summary>
        protected int numberOfCopies;
        protected OrderVM order;
        protected List<PaymentVM> listPayment = new List<PaymentVM>();
        /// <summary>
        /// Terminal texts, one per card payment. Each is printed after the payments, following a
        /// blank line.
        /// </summary>
        protected List<string> listBankAxept = new List<string>();
        /// <summary>
        /// Null means no "Restbeløp" line is printed.
        /// </summary>
        protected decimal? voucherRestAmount;

        // Print'n Go: the text goes to the terminal in parts of at most PrintNGoDataLimit characters
        protected const int PrintNGoDataLimit = 1000;
        /// <summary>
        /// Characters per line in the large bold Print'n Go font. Large lines also end up at 20,
        /// because FormatLine halves the small limit of 40 for them.
        /// </summary>
        protected int tempLargeFontLimit = 20;
        /// <summary>
        /// Characters per line in the small Print'n Go font. ManagePrintNGoLimit also uses it to
        /// keep room for two such lines in the open part.
        /// </summary>
        protected int tempSmallFontLimit = 40;
        /// <summary>
        /// The Print'n Go part being filled. It moves to m_List_PrintNGo when it grows too long,
        /// and once more at the end.
        /// </summary>
        protected string m_Output_PrintNGo = string.Empty;
        protected List<string> m_List_PrintNGo = new List<string>();

        #endregion protected fields

        #region private fields

        /// <summary>
        /// Only stored and returned by IsByttelapp. The receipt content here does not read it.
        /// </summary>
        private bool isByttelapp;
        /// <summary>
        /// Set together with smartWavesBonusPoints. GetPaymentLines checks only this one before it
        /// reads both.
        /// </summary>
        private decimal? smartWavesDiscount;
        private decimal? smartWavesBonusPoints;

        #endregion private fields

        #region Constructors

        /// <summary>
        /// An empty receipt with one copy, for slips that fill their own lines.
        /// </summary>
        public Receipt() : this(new List<TilesVM>(), 1)
        {
        }

        public Receipt(List<TilesVM> listTileProduct, int numberOfCopies, List<TilesVM> listComboProduct = null)
        {
            // A null list becomes an empty one, so the line builders can loop without null checks.
            this.listTileProduct = listTileProduct ?? new List<TilesVM>();
            // A count of 0 or below still prints one copy, e.g. -2 becomes 1.
            this.numberOfCopies = Math.Max(1, numberOfCopies);
            this.listComboProduct = listComboProduct ?? new List<TilesVM>();
        }

        #endregion Constructors

        #region Receipt content

        public void AddOrder(OrderVM order)
        {
            // Null is accepted. GetOrderInfoLines then gives no lines, and GetTotalLines sums the
            // tiles instead of using TotalPay.
            this.order = order;
        }

        public void AddPayments(List<PaymentVM> listPayment)
        {
            // Replaces any earlier payments; it does not add to them. Null clears the payment
            // lines.
            this.listPayment = listPayment ?? new List<PaymentVM>();
        }

        public void AddBankAxept(List<string> listBankAxept)
        {
            this.listBankAxept = listBankAxept ?? new List<string>();
        }

        public void AddVoucherRestAmount(decimal restAmount)
        {
            // Any decimal, 0 included, makes the "Restbeløp" line appear. Only a fresh Receipt has
            // no rest amount.
            voucherRestAmount = restAmount;
        }

        public void SetByttelappStatus(bool isByttelapp)
        {
            this.isByttelapp = isByttelapp;
        }

        public bool IsByttelapp()
        {
            return isByttelapp;
        }

        public void AddSmartWavesInfo(decimal totalAppliedLoyaltyDiscount, decimal totalBonusPointsEarned)
        {
            smartWavesDiscount = totalAppliedLoyaltyDiscount;
            // Both values are printed only while they are set. RemoveSmartWavesInfo clears them so
            // the loyalty lines disappear.
            smartWavesBonusPoints = totalBonusPointsEarned;
        }

        public void RemoveSmartWavesInfo()
        {
            smartWavesDiscount = null;
            smartWavesBonusPoints = null;
        }

        /// <summary>
        /// A line of a slip: text on the left, an amount on the right (optional).
        /// </summary>
        protected class ReceiptLine
        {
            /// <summary>
            /// Left text. FormatLine may cut it when a Right text needs the room.
            /// </summary>
            public string Left = string.Empty;
            /// <summary>
            /// Right text, e.g. an amount. It is always printed whole, and empty means the Left
            /// text fills the line.
            /// </summary>
            public string Right = string.Empty;
            public bool IsBold;
            /// <summary>
            /// Large lines get half the line width in FormatLine, because they print at double
            /// width.
            /// </summary>
            public bool IsLarge;
            public bool IsCentered;
        }

        protected static ReceiptLine Line(string left, string right = null, bool isBold = false)
        {
            // Null texts become empty strings, so FormatLine can read Length without a check.
            return new ReceiptLine { Left = left ?? string.Empty, Right = right ?? string.Empty, IsBold = isBold };
        }

        protected static ReceiptLine Title(string title)
        {
            return new ReceiptLine { Left = title, IsBold = true, IsLarge = true, IsCentered = true };
        }

        protected static string Money(decimal amount)
        {
            // Two decimals in the current culture, e.g. 12.5 prints as "12.50", or "12,50" where a
            // comma is the separator.
            return amount.ToString("0.00");
        }

        protected virtual string GetTitle()
        {
            // A derived slip can override this. Without an order the title is "Kvittering".
            return order != null && order.IsReturn ? "Retur" : "Kvittering";
        }

        /// <summary>
        /// Receipt number, date, seller, table and customer of the order.
        /// </summary>
        protected List<ReceiptLine> GetOrderInfoLines()
        {
            var lines = new List<ReceiptLine>();
            if (order == null)
            {
                return lines;
            }
            lines.Add(Line("Kvittering nr.", order.ReceiptNumber));
            lines.Add(Line("Dato", order.OrderDateTime.ToString("dd'/'MM'/'yyyy HH:mm")));
            // The POS number is left-padded with zeros to four characters, e.g. "7" becomes
            // "0007". A null number prints as "0000".
            lines.Add(Line("Kasse", (PosHandler.PosNumber ?? string.Empty).PadLeft(4, '0')));
            if (!string.IsNullOrEmpty(order.PlacedBy))
            {
                lines.Add(Line("Selger", order.PlacedBy));
            }
            // No "Bord" line is added when the table number converts to null or an empty string.
            if (!string.IsNullOrEmpty(Convert.ToString(order.TableNumber)))
            {
                lines.Add(Line("Bord", Convert.ToString(order.TableNumber)));
            }
            if (!string.IsNullOrEmpty(order.CustomerName))
            {
                lines.Add(Line("Kunde", order.CustomerName));
            }
            if (!string.IsNullOrEmpty(order.OrderHandlingReceiptNumber))
            {
                lines.Add(Line("Ordre nr.", order.OrderHandlingReceiptNumber));
            }
            return lines;
        }

        /// <summary>
        /// The products: quantity, name and price, the discount, the comment and the products of a combo.
        /// </summary>
        protected List<ReceiptLine> GetProductLines(bool withPrices)
        {
            var lines = new List<ReceiptLine>();
            foreach (var tile in listTileProduct)
            {
                // Whole quantities print without decimals, e.g. "2 x Kaffe". A weighed item prints
                // its unit instead of "x", e.g. "0.5 kg Laks". Prices are left out when withPrices
                // is false.
                lines.Add(Line(tile.Quantity.ToString("0.###") + (string.IsNullOrEmpty(tile.WeightUnit) ? " x " : " " + tile.WeightUnit + " ") + tile.ProductName,
                    withPrices ? Money(tile.CartTotalProductPriceInclVat) : null));
                // The discount is printed negated, so a discount of 10 shows as "-10.00".
                if (withPrices && tile.TotalDiscount != 0)
                {
                    lines.Add(Line("  Rabatt", Money(-tile.TotalDiscount)));
                }
                if (!string.IsNullOrEmpty(tile.ProductComment))
                {
                    lines.Add(Line("  " + tile.ProductComment));
                }
                if (tile.IsCombo && tile.ChildProductsOnReceipt)
                {
                    // Only children that share the combo tile's CartIndexGuid are listed under it.
                    // They carry no price.
                    foreach (var child in listComboProduct.Where(c => c.CartIndexGuid == tile.CartIndexGuid))
                    {
                        lines.Add(Line("  " + child.Quantity.ToString("0.###") + " x " + child.ProductName));
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// The total and the VAT of the products per VAT rate.
        /// </summary>
        protected List<ReceiptLine> GetTotalLines()
        {
            var lines = new List<ReceiptLine>();
            // With an order, the total is its TotalPay, which may already include rounding.
            // Without one, it is the sum of the tile prices.
            decimal total = order != null ? order.TotalPay : listTileProduct.Sum(t => t.CartTotalProductPriceInclVat);
            if (order != null && order.RoundOff != 0)
            {
                // The rounding line comes before the total, so the reader sees what changed the
                // sum.
                lines.Add(Line("Øreavrunding", Money(order.RoundOff)));
            }
            lines.Add(Line("Totalt", Money(total), true));
            // The header's right part is 17 characters, as wide as each rate row's two padded
            // columns below it.
            lines.Add(Line("MVA%", "MVA".PadLeft(8) + "Grunnlag".PadLeft(9)));
            foreach (var vatGroup in listTileProduct.GroupBy(t => t.VatRatePercent).OrderBy(g => g.Key))
            {
                decimal inclVat = vatGroup.Sum(t => t.CartTotalProductPriceInclVat);
                decimal exclVat = vatGroup.Sum(t => t.CartTotalProductPriceExclVat);
                // For a 25 % group with 125 incl. and 100 excl. VAT, the row is "25.00" on the
                // left and "   25.00" plus "   100.00" on the right.
                lines.Add(Line(vatGroup.Key.ToString("0.00"), Money(inclVat - exclVat).PadLeft(8) + Money(exclVat).PadLeft(9)));
            }
            return lines;
        }

        /// <summary>
        /// The payments, the change, the rest on the voucher and the SmartWaves loyalty.
        /// </summary>
        protected List<ReceiptLine> GetPaymentLines()
        {
            var lines = new List<ReceiptLine>();
            foreach (var payment in listPayment)
            {
                lines.Add(Line(payment.PaymentType, Money(payment.PaidAmount)));
                if (!string.IsNullOrEmpty(payment.CardMaskedPan))
                {
                    lines.Add(Line("  " + payment.CardPaymentBrand + " " + payment.CardMaskedPan));
                }
            }
            // Change is paid minus due, over all payments. For 200 paid on 185 due, "Tilbake"
            // shows 15.00. Zero or less prints nothing.
            decimal change = listPayment.Sum(p => p.PaidAmount) - listPayment.Sum(p => p.Amount);
            if (change > 0)
            {
                lines.Add(Line("Tilbake", Money(change)));
            }
            if (voucherRestAmount.HasValue)
            {
                lines.Add(Line("Restbeløp", Money(voucherRestAmount.Value)));
            }
            if (smartWavesDiscount.HasValue)
            {
                lines.Add(Line("SmartWaves rabatt", Money(smartWavesDiscount.Value)));
                // Read without a HasValue check. AddSmartWavesInfo always sets it together with
                // the discount.
                lines.Add(Line("Bonuspoeng opptjent", smartWavesBonusPoints.Value.ToString("0.##")));
            }
            return lines;
        }

        protected virtual List<ReceiptLine> GetReceiptLines()
        {
            // The order of the sections here is the order on paper: title, order info, products,
            // totals, payments, then terminal texts.
            var lines = new List<ReceiptLine> { Title(GetTitle()) };
            lines.AddRange(GetOrderInfoLines());
            lines.Add(Line(string.Empty));
            lines.AddRange(GetProductLines(true));
            lines.Add(Line(string.Empty));
            lines.AddRange(GetTotalLines());
            lines.Add(Line(string.Empty));
            lines.AddRange(GetPaymentLines());
            foreach (var bankAxept in listBankAxept)
            {
                lines.Add(Line(string.Empty));
                // CRLF is turned into LF first, so splitting on '\n' leaves no stray '\r' at the
                // ends of the lines.
                lines.AddRange(bankAxept.Replace("\r\n", "\n").Split('\n').Select(l => Line(l)));
            }
            return lines;
        }

        /// <summary>
        /// A gift card or credit note: its number, amount, expiry date, customer and seller, and the sale it comes from.
        /// </summary>
        protected List<ReceiptLine> GetVoucherLines(string title, string number, decimal amount, DateTime? expiryDate, string customerName, string sellerName)
        {
            // Both the title and the number print large and centred, followed by the amount in
            // bold.
            var lines = new List<ReceiptLine> { Title(title), Title(number), Line(string.Empty), Line("Beløp", Money(amount), true) };
            if (expiryDate.HasValue)
            {
                lines.Add(Line("Gyldig til", expiryDate.Value.ToString("dd'/'MM'/'yyyy")));
            }
            if (!string.IsNullOrEmpty(customerName))
            {
                lines.Add(Line("Kunde", customerName));
            }
            if (!string.IsNullOrEmpty(sellerName))
            {
                lines.Add(Line("Selger", sellerName));
            }
            lines.Add(Line(string.Empty));
            // The voucher slip ends with the info of the order it comes from, or with nothing when
            // no order is set.
            lines.AddRange(GetOrderInfoLines());
            return lines;
        }

        /// <summary>
        /// A line set in the given width: the right text is kept whole, the left one is cut to the room left.
        /// </summary>
        protected string FormatLine(ReceiptLine line, int width)
        {
            if (line.IsLarge)
            {
                // Large text prints at double width, so only half the characters fit. A width of
                // 47 becomes 23.
                width /= 2;
            }
            if (string.IsNullOrEmpty(line.Right))
            {
                // Centred text is padded on both sides. Left text is returned as it is and is not
                // cut, even when it is longer than the width.
                return line.IsCentered ? FillString(line.Left, width, 3) : line.Left;
            }
            // One column is kept for the space before Right. With width 47 and Right "123.00",
            // room is 40 and the line is 40 + 1 + 6 = 47 characters.
            int room = Math.Max(0, width - line.Right.Length - 1);
            // The left text is cut to the room, then padded to it, so the right texts of all lines
            // end in the same column.
            return FillString(CutStringToVerifonePrinterLine(line.Left, room), room, 1) + " " + line.Right;
        }

        #endregion Receipt content

        #region Receipt printer

        /// <summary>
        /// Sets the receipt in ESC/POS; prints it when isPrint. Returns the ESC/POS text (to print it later).
        /// </summary>
        public string PrintReceiptLatest(bool isPrint)
        {
            try
            {
                // On an exception nothing is sent to the printer. The error is logged and an empty
                // string is returned instead of the ESC/POS text.
                return PrintLinesLatest(GetReceiptLines(), isPrint);
            }
            catch (Exception ex)
            {
                AppLog.Error("Receipt", "PrintReceiptLatest", ex.ToString(), "");
                return string.Empty;
            }
        }

        protected string PrintLinesLatest(List<ReceiptLine> lines, bool isPrint, string imagePath = null)
        {
            // Characters per line of the receipt printer at the normal font, the same 47 that
            // AddSeparatorLine_NEW uses.
            const int width = 47;
            InitPrint();
            Align("center");
            // Mode 56 is bold, double height and double width together, used for the company name.
            SetFont(56);
            Print_header();
            SetFont(0);
            LF(1);
            foreach (var line in lines)
            {
                Align(line.IsCentered ? "center" : "left");
                // Each line sets its own mode: bold is 8, large is 48 (double height and width). A
                // line that is neither goes back to 0.
                SetFont((line.IsBold ? 8 : 0) | (line.IsLarge ? 48 : 0));
                AddText(FormatLine(line, width) + CR(1));
            }
            // The picture is printed only when the path is given and the file exists, so a missing
            // logo just leaves the slip without it.
            if (!string.IsNullOrEmpty(imagePath) && System.IO.File.Exists(imagePath))
            {
                Align("center");
                AddImage(imagePath);
            }
            LF(3);
            CutPrint();
            if (isPrint)
            {
                for (int i = 0; i < numberOfCopies; i++)
                {
                    // The code page command goes in front of each copy sent. The full text is sent
                    // numberOfCopies times.
                    RawPrinterHelper.SendStringToPrinter(PosHandler.ReceiptPrinter, ChangeCodePage + m_Output);
                }
            }
            // The text is returned whether or not it was printed, so a caller can keep it and
            // print it later.
            return m_Output;
        }

        /// <summary>
        /// GS v 0: the picture as a raster bit image, at most 384 dots wide.
        /// </summary>
        protected void AddImage(string imagePath)
        {
            using (var image = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(imagePath))
            {
                byte[] raster = Extensions.ImageSharpExtensions.ToSingleBitPixelByteArray(image, true, 384);
                // The raster command counts width in bytes of 8 dots, rounded up, e.g. 300 dots
                // gives 38 bytes.
                int widthBytes = (image.Width + 7) / 8;
                int height = raster.Length / widthBytes;
                // Width and height are given low byte first. A height of 300 dots is sent as 44
                // and 1, because 300 = 44 + 1 × 256.
                var header = new[] { PrintCommands.GS, PrintImageCommands.ImageCmdLegacy, (byte)'0', (byte)0,
                    (byte)(widthBytes % 256), (byte)(widthBytes / 256), (byte)(height % 256), (byte)(height / 256) };
                AddText(System.Text.Encoding.Default.GetString(header.Concat(raster).ToArray()) + CR(1));
            }
        }

        #endregion Receipt printer

        #region Print'n Go

        public List<string> PrintReceiptPrintNGo()
        {
            try
            {
                // Returns null when an exception occurs, unlike the empty string of the ESC/POS
                // path, so callers must check for null.
                return PrintLinesPrintNGo(GetReceiptLines());
            }
            catch (Exception ex)
            {
                AppLog.Error("Receipt", "PrintReceiptPrintNGo", ex.ToString(), "");
                return null;
            }
        }

        protected List<string> PrintLinesPrintNGo(List<ReceiptLine> lines)
        {
            InitPrintNGo();
            Print_header_PrintNGo();
            foreach (var line in lines)
            {
                // Bold lines use the large terminal font, so they get the 20-character limit.
                // Large lines get 40, which FormatLine halves to 20.
                AddTextPrintNGo(FormatLine(line, line.IsBold && !line.IsLarge ? tempLargeFontLimit : tempSmallFontLimit), line.IsLarge || line.IsBold ? "bold" : "small");
                // Checked after each line, so a part is closed between lines and no line is split
                // across two parts.
                ManagePrintNGoLimit();
            }
            LFPrintNGo(2);
            CutPrintNGo();
            // The last, unclosed part is added after the cut, so the list always ends with the cut
            // command.
            m_List_PrintNGo.Add(m_Output_PrintNGo);
            return m_List_PrintNGo;
        }

        protected void InitPrintNGo()
        {
            m_Output_PrintNGo = string.Empty;
            // A new list, not a cleared one, so a list returned earlier is not changed by the next
            // receipt.
            m_List_PrintNGo = new List<string>();
        }

        protected void Print_header_PrintNGo()
        {
            // The company name is centred in 20 characters. It is cut to them, because isPrintNGo
            // is true.
            AddTextPrintNGo(FillString(DepartmentHandler.CompanyName, tempLargeFontLimit, 3, true), "bold");
            LFPrintNGo(1);
        }

        /// <summary>
        /// A line of text in a font of the terminal printer: "bold" is large and bold, "small" the normal text.
        /// </summary>
        protected void AddTextPrintNGo(string text, string font)
        {
            // Mode 56 is bold, double height and double width, and mode 1 is the small font. Any
            // other font name falls back to mode 0.
            int mode = font == "bold" ? 56 : font == "small" ? 1 : 0;
            m_Output_PrintNGo += "\u001B!" + (char)mode + text;
            // A newline is added only when the text does not already end with a line break, so
            // line ends are not doubled.
            if (!m_Output_PrintNGo.EndsWith("\n") && !m_Output_PrintNGo.EndsWith("\r"))
            {
                m_Output_PrintNGo += "\n";
            }
        }

        protected string CRPrintNGo(int count)
        {
            // Only returns the text and does not add it to the output. A count below 1 gives an
            // empty string.
            return string.Concat(Enumerable.Repeat("\r", Math.Max(0, count)));
        }

        protected string CRNewLinePrintNGo(int count)
        {
            return string.Concat(Enumerable.Repeat("\r\n", Math.Max(0, count)));
        }

        protected void LFPrintNGo(int count)
        {
            m_Output_PrintNGo += string.Concat(Enumerable.Repeat("\n", Math.Max(0, count)));
        }

        protected void CutPrintNGo()
        {
            // Unlike CutPrint, this sends argument 1 and no extra feed. LFPrintNGo(2) before it
            // gives the feed.
            m_Output_PrintNGo += "\u001D" + (char)PrintOperations.PaperCut + (char)1;
        }

        /// <summary>
        /// Whether the text does not fit into the part being filled.
        /// </summary>
        protected bool IsPrintNGoLimitExist(string text)
        {
            // For example, 990 characters in the part plus a 20-character text gives 1010, which
            // is over the limit of 1000.
            return m_Output_PrintNGo.Length + (text ?? string.Empty).Length > PrintNGoDataLimit;
        }

        /// <summary>
        /// Closes the part being filled when another line may not fit into it (or always, when isForce).
        /// </summary>
        protected void ManagePrintNGoLimit(bool isForce = false)
        {
            // An empty part is never added, even when forced. Otherwise a part closes once it
            // passes 1000 − 2 × 40 = 920 characters.
            if (m_Output_PrintNGo.Length > 0 && (isForce || m_Output_PrintNGo.Length > PrintNGoDataLimit - 2 * tempSmallFontLimit))
            {
                m_List_PrintNGo.Add(m_Output_PrintNGo);
                m_Output_PrintNGo = string.Empty;
            }
        }

        #endregion Print'n Go

        #region Verifone V400m

        public PrintParameters GetReceiptForV400mTerminal()
        {
            try
            {
                return PrintLinesV400m(GetReceiptLines()).Build();
            }
            catch (Exception ex)
            {
                AppLog.Error("Receipt", "GetReceiptForV400mTerminal", ex.ToString(), "");
                return null;
            }
        }

        protected PrintParameters.Builder PrintLinesV400m(List<ReceiptLine> lines)
        {
            var builder = new PrintParameters.Builder();
            // The ECR id is the POS id as text.
            builder.EcrId(PosHandler.PosId.ToString());
            AddEmptyLineV400m(builder);
            AddHeaderV400m(builder);
            AddEmptyLineV400m(builder);
            foreach (var line in lines)
            {
                // All lines use the terminal printer's width. Large lines get half of it, matching
                // their double-wide text.
                builder.AddPrintElement(TextV400m(FormatLine(line, ApplicationVariables.IntegratedVerifonePrinterLength),
                    line.IsCentered ? TextAlignment.Center : TextAlignment.Left, line.IsBold, line.IsLarge));
            }
            AddEmptyLineV400m(builder);
            AddEmptyLineV400m(builder);
            return builder;
        }

        protected static TextPrintElement TextV400m(string text, TextAlignment alignment, bool isBold = false, bool isLarge = false)
        {
            // Empty text is sent as one space, so the blank ReceiptLine rows still feed a line on
            // the terminal. Height is always normal; only the width doubles.
            return new TextPrintElement.Builder().TextAlignment(alignment).TextStyle(isBold ? TextStyle.Bold : TextStyle.Normal)
                .TextWidth(isLarge ? TextWidth.DoubleWide : TextWidth.Normal).TextHeight(TextHeight.Normal)
                .Text(string.IsNullOrEmpty(text) ? " " : text).EndOfLineFlag(true).Build();
        }

        protected void AddEmptyLineV400m(PrintParameters.Builder builder)
        {
            builder.AddPrintElement(TextV400m(" ", TextAlignment.Left));
        }

        protected void AddHeaderV400m(PrintParameters.Builder builder)
        {
            builder.AddPrintElement(TextV400m(DepartmentHandler.CompanyName, TextAlignment.Center, true));
        }

        protected void AddTitleOfReceiptV400m(PrintParameters.Builder builder, string title)
        {
            builder.AddPrintElement(TextV400m(title, TextAlignment.Center, true, true));
        }

        private void AddLabelValueV400m(PrintParameters.Builder builder, string label, string value)
        {
            int width = ApplicationVariables.IntegratedVerifonePrinterLength;
            value = value ?? string.Empty;
            // The label is padded so the value ends at the right edge, e.g. "DATO", then spaces,
            // then the date.
            builder.AddPrintElement(TextV400m(label.PadRight(width - value.Length) + value, TextAlignment.Left));
        }

        protected void AddAvdV400m(PrintParameters.Builder builder)
        {
            // A numeric department number is zero-padded to four digits, e.g. "12" becomes "0012".
            // Other values print as they are.
            string departmentNumber = CoreHelper.IsNumericInteger(DepartmentHandler.DepartmentNumber) ? DepartmentHandler.DepartmentNumber.PadLeft(4, '0') : DepartmentHandler.DepartmentNumber;
            AddLabelValueV400m(builder, "AVD", departmentNumber);
        }

        protected void AddKaV400m(PrintParameters.Builder builder)
        {
            AddLabelValueV400m(builder, "KA.", (PosHandler.PosNumber ?? string.Empty).PadLeft(4, '0'));
        }

        protected void AddNrV400m(PrintParameters.Builder builder, string number)
        {
            // Zero-padded to six digits, e.g. "123" becomes "000123". The number must not be null.
            AddLabelValueV400m(builder, "NR.", number.PadLeft(6, '0'));
        }

        protected void AddDatoV400m(PrintParameters.Builder builder, DateTime date)
        {
            AddLabelValueV400m(builder, "DATO", date.ToString("dd'/'MM'/'yyyy HH:mm"));
        }

        protected void AddSeparationLineV400m(PrintParameters.Builder builder, int length)
        {
            builder.AddPrintElement(TextV400m(new string('-', length), TextAlignment.Left));
        }

        /// <summary>
        /// The text cut to at most length characters.
        /// </summary>
        public string CutStringToVerifonePrinterLine(string text, int length)
        {
            text = text ?? string.Empty;
            // Null becomes empty text. A negative length gives an empty string, because Math.Max
            // keeps the cut at 0.
            return text.Length > length ? text.Substring(0, Math.Max(0, length)) : text;
        }

        /// <summary>
        /// The text wrapped to lines of the terminal printer (lineLength 0: the width of the terminal's printer).
        /// </summary>
        public List<string> TextLineBreakToVerifonePrinterLine(string text, int lineLength)
        {
            // A lineLength of 0 or below uses the terminal printer's width. No line is indented.
            return IndentWordWrap(text, lineLength > 0 ? lineLength : ApplicationVariables.IntegratedVerifonePrinterLength, false, false);
        }

        #endregion Verifone V400m
    }
}
