/*
 * Holds one credit note as an order carries it: its number, its amounts and expiry, the customer
 * and seller, and three flags for how it enters the order. The nullable LineNumber satisfies
 * ILineNumbered. The credit note slip prints RestAmount, not OriginalAmount, as the note's amount.
 */
using System;
using RentaRa.ViewModel.RestaurantSalesViewModel;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// A credit note issued or used in an order.
    /// </summary>
    public class CreditNotesVM : ILineNumbered
    {
        public int? LineNumber { get; set; }
        public string CreditNoteNumber { get; set; }
        public decimal OriginalAmount { get; set; }
        /// <summary>
        /// Printed by the credit note slip as the amount of the note.
        /// </summary>
        public decimal RestAmount { get; set; }
        public decimal CreditNotePaidAmount { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public Guid CustomerUuid { get; set; }
        public string CustomerName { get; set; }
        public string SellerName { get; set; }
        public bool IsNewCreditNote { get; set; }
        public bool IsCreditNotePayment { get; set; }
        public bool IsGiveCash { get; set; }
    }
}
