/*
 * Builds a bill for an unpaid order on top of Receipt, reusing its order, product and total lines
 * and ending with a centred note that it is not a receipt. The same lines either go to the receipt
 * printer together with the QR path last given to SetQrCode, or become a print request for the
 * V400m terminal. Both output methods catch and log errors, so callers get no exception.
 */
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using Verifone.Vim.Api.Parameters;

namespace RentaRa.Common
{
    /// <summary>
    /// The temporary bill of an order not paid yet: the products and the total, no payments;
    /// on the receipt printer with the table's Vipps QR code when one is set.
    /// </summary>
    public class ProformaReceipt : Receipt
    {
        /// <summary>
        /// Null until SetQrCode is called, and in that case null is what the printer path receives.
        /// </summary>
        private string qrCodePath;

        public ProformaReceipt(List<TilesVM> listTileProduct, int numberOfCopies, List<TilesVM> listComboProduct = null)
            : base(listTileProduct, numberOfCopies, listComboProduct)
        {
        }

        public void SetQrCode(string qrCodePath)
        {
            this.qrCodePath = qrCodePath;
        }

        protected override string GetTitle()
        {
            return "Foreløpig regning";
        }

        protected override List<ReceiptLine> GetReceiptLines()
        {
            // Empty lines separate the order info, products and totals; the title comes from
            // GetTitle, so a subclass that overrides it changes the heading here too.
            var lines = new List<ReceiptLine> { Title(GetTitle()) };
            lines.AddRange(GetOrderInfoLines());
            lines.Add(Line(string.Empty));
            lines.AddRange(GetProductLines(true));
            lines.Add(Line(string.Empty));
            lines.AddRange(GetTotalLines());
            lines.Add(Line(string.Empty));
            lines.Add(new ReceiptLine { Left = "Dette er ikke en kvittering", IsCentered = true });
            return lines;
        }

        public void PrintProformaReceiptLatest()
        {
            try
            {
                PrintLinesLatest(GetReceiptLines(), true, qrCodePath);
            }
            catch (Exception ex)
            {
                AppLog.Error("ProformaReceipt", "PrintProformaReceiptLatest", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Returns null when building fails, so a caller has to check the result before sending it
        /// to the terminal. No QR path is passed on this route.
        /// </summary>
        public PrintParameters GetProformaReceiptV400m()
        {
            try
            {
                return PrintLinesV400m(GetReceiptLines()).Build();
            }
            catch (Exception ex)
            {
                AppLog.Error("ProformaReceipt", "GetProformaReceiptV400m", ex.ToString(), "");
                return null;
            }
        }
    }
}
