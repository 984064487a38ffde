/*
 * Builds the exchange slip of a sale from the base Receipt's order and product lines and sends it
 * to one of three outputs: the local printer, or print parameters for the Verifone terminal.
 * GetReceiptLines assembles the title, order information, a blank line and the product lines.
 * Errors in each output method are logged and not rethrown.
 */
using RentaRa.Common;
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using Verifone.Vim.Api.Parameters;

namespace RalraLio.SharedClasses
{
    /// <summary>
    /// The exchange slip (byttelapp) of a sale: the products without their prices, to exchange them later.
    /// </summary>
    public class Byttelapp : Receipt
    {
        /// <summary>
        /// Hands the product list, copy count and optional combo products straight to the Receipt
        /// base.
        /// </summary>
        public Byttelapp(List<TilesVM> listTileProduct, int numberOfCopies, List<TilesVM> listComboProduct = null)
            : base(listTileProduct, numberOfCopies, listComboProduct)
        {
        }

        protected override string GetTitle()
        {
            return "Byttelapp";
        }

        protected override List<ReceiptLine> GetReceiptLines()
        {
            // The title comes first so it heads the slip, followed by the order info.
            var lines = new List<ReceiptLine> { Title(GetTitle()) };
            lines.AddRange(GetOrderInfoLines());
            lines.Add(Line(string.Empty));
            // Passes false to the base product-line builder; the base decides what that flag
            // leaves out.
            lines.AddRange(GetProductLines(false));
            return lines;
        }

        /// <summary>
        /// The flag is passed on to PrintLinesLatest unchanged; a failure is only logged.
        /// </summary>
        public void PrintByttelapp(bool isPrint)
        {
            try
            {
                PrintLinesLatest(GetReceiptLines(), isPrint);
            }
            catch (Exception ex)
            {
                AppLog.Error("Byttelapp", "PrintByttelapp", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Returns null when building the lines or the parameters fails, so callers must check for
        /// null.
        /// </summary>
        public PrintParameters GetExchangeReceiptV400m()
        {
            try
            {
                return PrintLinesV400m(GetReceiptLines()).Build();
            }
            catch (Exception ex)
            {
                AppLog.Error("Byttelapp", "GetExchangeReceiptV400m", ex.ToString(), "");
                return null;
            }
        }
    }
}
