/*
 * One payment of an order, linked only by the OrderId value; HasKey in the context sets PaymentId,
 * and the Sales partial adds columns.
 */
namespace BriraDor
{
    public partial class Payments
    {
        public int PaymentId { get; set; }
        public int OrderId { get; set; }
        public int PaymentTypeId { get; set; }
        public decimal Amount { get; set; }
        public string TerminalOperator { get; set; }
        public string ReferenceNumber { get; set; }
        public string CardPaymentBrand { get; set; }
        public string CardMaskedPan { get; set; }
    }
}
