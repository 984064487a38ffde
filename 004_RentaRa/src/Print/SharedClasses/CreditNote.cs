/*
 * Builds the credit note slip from a CreditNotesVM and, optionally, an order, and renders the same
 * lines three ways: printed directly, as a string list for the terminal's Print'n Go, or as
 * Verifone print parameters. AddCreditNote must run before any output method, because the lines
 * read the stored credit note. Each output method logs its errors; the two that return something
 * return null on failure.
 */
using RentaRa.Common;
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using Verifone.Vim.Api.Parameters;

namespace RalraLio.SharedClasses
{
    /// <summary>
    /// The credit note slip (tilgodelapp) of the amount a customer has to good: its number, amount, expiry date, customer and seller.
    /// </summary>
    public class CreditNote : Receipt
    {
        /// <summary>
        /// Null until AddCreditNote sets it; the output methods then fail with an error that is
        /// caught and logged.
        /// </summary>
        private CreditNotesVM creditNoteVM;

        public void AddCreditNote(CreditNotesVM creditNoteVM)
        {
            this.creditNoteVM = creditNoteVM;
        }

        /// <summary>
        /// Passes the order to the base receipt, which keeps it for the shared voucher lines.
        /// </summary>
        public void AddOrderInCreditNote(OrderVM order)
        {
            AddOrder(order);
        }

        protected override List<ReceiptLine> GetReceiptLines()
        {
            // The shared voucher layout receives the title Tilgodelapp and RestAmount as the
            // amount shown.
            return GetVoucherLines("Tilgodelapp", creditNoteVM.CreditNoteNumber, creditNoteVM.RestAmount, creditNoteVM.ExpiryDate, creditNoteVM.CustomerName, creditNoteVM.SellerName);
        }

        public void GenerateCreditNoteLatest()
        {
            try
            {
                // Always prints, with no option to skip the printer.
                PrintLinesLatest(GetReceiptLines(), true);
            }
            catch (Exception ex)
            {
                AppLog.Error("CreditNote", "GenerateCreditNoteLatest", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Returns the rendered lines for Print'n Go, or null after logging a failure.
        /// </summary>
        public List<string> GenerateCreditNotePrintNGo()
        {
            try
            {
                return PrintLinesPrintNGo(GetReceiptLines());
            }
            catch (Exception ex)
            {
                AppLog.Error("CreditNote", "GenerateCreditNotePrintNGo", ex.ToString(), "");
                return null;
            }
        }

        /// <summary>
        /// Returns built Verifone print parameters, or null after logging a failure.
        /// </summary>
        public PrintParameters GetCreditNoteV400m()
        {
            try
            {
                return PrintLinesV400m(GetReceiptLines()).Build();
            }
            catch (Exception ex)
            {
                AppLog.Error("CreditNote", "GetCreditNoteV400m", ex.ToString(), "");
                return null;
            }
        }
    }
}
