/*
 * Builds the gift card slip from a GiftCardsVM and, optionally, an order, and renders it for the
 * local printer, for Print'n Go as a string list, or as Verifone print parameters. AddGiftCard has
 * to be called first, since the lines read the stored gift card. Errors are logged in each output
 * method, and the methods that return a value return null when they fail.
 */
using RentaRa.Common;
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using Verifone.Vim.Api.Parameters;

namespace RalraLio.SharedClasses
{
    /// <summary>
    /// The gift card slip of a gift card sold or topped up in a sale: its number, amount, expiry date, customer and seller.
    /// </summary>
    public class GiftCard : Receipt
    {
        /// <summary>
        /// Stays null until AddGiftCard runs; any output method called before that fails and logs
        /// the error.
        /// </summary>
        private GiftCardsVM giftCardVM;

        public void AddGiftCard(GiftCardsVM giftCardVM)
        {
            this.giftCardVM = giftCardVM;
        }

        /// <summary>
        /// Hands the order to the base receipt for the shared voucher lines.
        /// </summary>
        public void AddOrderInGiftCard(OrderVM order)
        {
            AddOrder(order);
        }

        protected override List<ReceiptLine> GetReceiptLines()
        {
            // Uses the shared voucher layout with the title Gavekort and the card's RestAmount as
            // its amount.
            return GetVoucherLines("Gavekort", giftCardVM.GiftCardNumber, giftCardVM.RestAmount, giftCardVM.ExpiryDate, giftCardVM.CustomerName, giftCardVM.SellerName);
        }

        public void GenerateGiftCardLatest()
        {
            try
            {
                // Sends the slip straight to the printer every time this is called.
                PrintLinesLatest(GetReceiptLines(), true);
            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCard", "GenerateGiftCardLatest", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Gives the lines rendered for Print'n Go, or null once a failure has been logged.
        /// </summary>
        public List<string> GenerateGiftCardPrintNGo()
        {
            try
            {
                return PrintLinesPrintNGo(GetReceiptLines());
            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCard", "GenerateGiftCardPrintNGo", ex.ToString(), "");
                return null;
            }
        }

        /// <summary>
        /// Gives built Verifone print parameters, or null once a failure has been logged.
        /// </summary>
        public PrintParameters GetGiftCardV400m()
        {
            try
            {
                return PrintLinesV400m(GetReceiptLines()).Build();
            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCard", "GetGiftCardV400m", ex.ToString(), "");
                return null;
            }
        }
    }
}
