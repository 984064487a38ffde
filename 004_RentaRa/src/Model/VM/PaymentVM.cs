/*
 * Holds one payment of an order: its type, amounts, reference and the card terminal's details. The
 * nullable LineNumber satisfies ILineNumbered.
 */
using RentaRa.ViewModel.RestaurantSalesViewModel;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// A payment of an order.
    /// </summary>
    public class PaymentVM : ILineNumbered
    {
        public int? LineNumber { get; set; }
        public int PaymentTypeId { get; set; }
        public string PaymentType { get; set; }
        /// <summary>
        /// Amount and PaidAmount are two separate values; nothing here relates one to the other.
        /// </summary>
        public decimal Amount { get; set; }
        public decimal PaidAmount { get; set; }
        public string ReferenceNumber { get; set; }
        public bool IsTerminalManual { get; set; }
        public string TerminalOperator { get; set; }
        public string TerminalText { get; set; }
        public string CardMaskedPan { get; set; }
        public string CardPaymentBrand { get; set; }
    }
}
