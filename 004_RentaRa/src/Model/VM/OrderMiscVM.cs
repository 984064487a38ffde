namespace RentaRa.Model.VM
{
    /// <summary>
    /// An amount of an order that is not a product line, by its type code (gift card, credit note, customer voucher, ...).
    /// </summary>
    public class OrderMiscVM
    {
        public string Type { get; set; }
        public decimal Amount { get; set; }
    }
}
