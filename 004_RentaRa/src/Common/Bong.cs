/*
 * Builds a kitchen ticket from the cart lines that are marked for the bong and not yet bonged,
 * with their combo parts and the changed lines, using the Receipt base's line helpers. It then
 * sends the same text over TCP to every kitchen printer that is set. Without kitchen printers it
 * falls back to the receipt printer. The tiles are flagged IsBonged only after a successful print,
 * so a failed call leaves them for the next one. Each Bong is built for one print: construct it,
 * then call Print.
 */
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace RentaRa.Common
{
    /// <summary>
    /// The kitchen ticket (bong): the products to make that are not on a bong yet, and the changed or removed ones,
    /// sent to the kitchen printers on the network (raw ESC/POS on their port).
    /// </summary>
    public class Bong : Receipt
    {
        #region private fields

        private readonly TablesVM table;
        private readonly string customerName;
        private readonly bool isTakeAway;
        private readonly List<TilesVM> listBongChangeProduct;

        #endregion private fields

        public Bong(List<TilesVM> listTileProduct, TablesVM table, string customerName, bool isTakeAway, List<TilesVM> listComboProduct, List<TilesVM> listBongChangeProduct)
            : base(listTileProduct, 1, listComboProduct)
        {
            this.table = table;
            this.customerName = customerName;
            this.isTakeAway = isTakeAway;
            // A null change list becomes an empty one, so Print can filter it without a null
            // check.
            this.listBongChangeProduct = listBongChangeProduct ?? new List<TilesVM>();
        }

        #region Public Methods

        /// <summary>
        /// Prints the bong on the kitchen printers; when none is set, on the receipt printer, unless the receipts
        /// go to the payment terminal's Print'n Go (isConnectionToTermialForPrintNGo). The printed products are marked bonged;
        /// false when the bong was not printed, its products stay to bong.
        /// </summary>
        public bool Print(bool isConnectionToTermialForPrintNGo = false)
        {
            try
            {
                var newProducts = new List<TilesVM>();
                foreach (var tile in listTileProduct)
                {
                    if (tile.IsPrintOnBong && !tile.IsBonged)
                    {
                        newProducts.Add(tile);
                    }
                    // Combo parts are matched to their main tile by CartIndexGuid and added right
                    // after it, even when the main tile itself is already bonged. A new part of an
                    // old item is still printed.
                    newProducts.AddRange(listComboProduct.Where(c => c.CartIndexGuid == tile.CartIndexGuid && c.IsPrintOnBong && !c.IsBonged));
                }
                var changedProducts = listBongChangeProduct.Where(t => !t.IsBonged).ToList();
                // Nothing to print counts as success: no printer is touched and true is returned.
                if (newProducts.Count == 0 && changedProducts.Count == 0)
                {
                    return true;
                }

                var lines = GetBongLines(newProducts, changedProducts);
                // Up to five kitchen printer addresses, with blank ones skipped. All of them share
                // the one KitchenPrinterPort.
                var kitchenPrinters = new[] { PosHandler.KitchenPrinterIp1, PosHandler.KitchenPrinterIp2, PosHandler.KitchenPrinterIp3, PosHandler.KitchenPrinterIp4, PosHandler.KitchenPrinterIp5 }
                    .Where(ip => !string.IsNullOrWhiteSpace(ip)).ToList();
                int port;
                // A port that does not parse sends the bong down the receipt-printer branch, even
                // when kitchen printers are set.
                if (kitchenPrinters.Count > 0 && int.TryParse(PosHandler.KitchenPrinterPort, out port))
                {
                    string text = PrintLinesLatest(lines, false);
                    bool isSent = true;
                    foreach (var ip in kitchenPrinters)
                    {
                        // The send comes before the && so that every printer is tried after a
                        // failure. One failure fails the whole bong and marks nothing bonged. For
                        // example, if printer 1 succeeds and printer 2 times out, the next Print
                        // sends to both again.
                        isSent = SendToKitchenPrinter(ip.Trim(), port, text) && isSent;
                    }
                    if (!isSent)
                    {
                        return false;
                    }
                }
                else if (!isConnectionToTermialForPrintNGo)
                {
                    PrintLinesLatest(lines, true);
                }
                else
                {
                    AppLog.Info("Bong: no kitchen printer is set and the receipts go to the terminal; the bong is not printed");
                    return false;
                }

                // The marking comes after printing, so only a printed bong removes these tiles
                // from the next one.
                newProducts.ForEach(t => t.IsBonged = true);
                changedProducts.ForEach(t => t.IsBonged = true);
                return true;
            }
            catch (Exception ex)
            {
                AppLog.Error("Bong", "Print", ex.ToString(), "");
                return false;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private List<ReceiptLine> GetBongLines(List<TilesVM> newProducts, List<TilesVM> changedProducts)
        {
            // The header is the title, then the table and room, the take-away mark, the time and
            // the customer, followed by a blank line before the products.
            var lines = new List<ReceiptLine> { Title("BONG") };
            if (table != null)
            {
                lines.Add(Title("Bord " + table.TableNumber));
                if (!string.IsNullOrEmpty(table.RoomName))
                {
                    lines.Add(Line(table.RoomName));
                }
            }
            if (isTakeAway)
            {
                lines.Add(Title("TA MED"));
            }
            lines.Add(Line("Tid", DateTime.Now.ToString("dd'/'MM'/'yyyy HH:mm")));
            if (!string.IsNullOrEmpty(customerName))
            {
                lines.Add(Line("Kunde", customerName));
            }
            lines.Add(Line(string.Empty));
            foreach (var tile in newProducts)
            {
                // Combo parts are indented two spaces. The "0.###" format prints 2 as "2" and 1.5
                // as "1.5".
                lines.Add(new ReceiptLine { Left = (listComboProduct.Contains(tile) ? "  " : string.Empty) + tile.Quantity.ToString("0.###") + " x " + tile.ProductName, IsBold = true, IsLarge = true });
                AddComment(lines, tile);
            }
            if (changedProducts.Count > 0)
            {
                lines.Add(Line(string.Empty));
                lines.Add(new ReceiptLine { Left = "ENDRET", IsBold = true });
                foreach (var tile in changedProducts)
                {
                    // A positive change gets a "+" and a negative one keeps its own minus. For
                    // example, 2 prints "+2 x" and -1 prints "-1 x", while 0 gets no sign.
                    lines.Add(new ReceiptLine { Left = (tile.Quantity > 0 ? "+" : string.Empty) + tile.Quantity.ToString("0.###") + " x " + tile.ProductName, IsBold = true, IsLarge = true });
                    AddComment(lines, tile);
                }
            }
            return lines;
        }

        private static void AddComment(List<ReceiptLine> lines, TilesVM tile)
        {
            if (!string.IsNullOrEmpty(tile.ProductComment))
            {
                lines.Add(Line("  " + tile.ProductComment));
            }
        }

        /// <summary>
        /// Any failure is logged and returned as false rather than thrown, so Print can go on to
        /// the other printers.
        /// </summary>
        private static bool SendToKitchenPrinter(string ip, int port, string text)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.SendTimeout = 5000;
                    // Wait returns false when the printer does not connect within 5 seconds. A
                    // refused connection instead throws through Wait and is caught below.
                    if (!client.ConnectAsync(ip, port).Wait(5000))
                    {
                        AppLog.Error("Bong", "SendToKitchenPrinter", "No answer from the kitchen printer " + ip + ":" + port, "");
                        return false;
                    }
                    // Encoding.Default is the system's code page on .NET Framework, so non-ASCII
                    // letters are sent in that encoding.
                    byte[] data = Encoding.Default.GetBytes(text);
                    client.GetStream().Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                AppLog.Error("Bong", "SendToKitchenPrinter", ex.ToString(), "");
                return false;
            }
        }

        #endregion Private Methods
    }
}
