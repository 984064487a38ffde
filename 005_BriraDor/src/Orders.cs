/*
 * Saved order header keyed by OrderId through HasKey, since the convention would look for
 * OrdersId; the Sales partial adds table, offline and creation-time columns. Totals, VAT and
 * discount are decimals, while the average discount percentage is a nullable float.
 */
namespace BriraDor
{
    public partial class Orders
    {
        public int OrderId { get; set; }
        public string ReceiptNumber { get; set; }
        public int PosId { get; set; }
        public int UserId { get; set; }
        public System.Nullable<int> CustomerId { get; set; }
        public System.DateTime OrderDateTime { get; set; }
        public decimal TotalPriceInclVat { get; set; }
        public decimal TotalPriceExclVat { get; set; }
        public decimal TotalDiscount { get; set; }
        public System.Nullable<float> AverageDiscountPercentage { get; set; }
        public System.Nullable<decimal> RoundOff { get; set; }
        public decimal TotalPay { get; set; }
        public decimal TotalVat { get; set; }
        public string Comments { get; set; }
        public string OrderReference { get; set; }
        public string ReturnPaymentDescription { get; set; }
        public bool IsReturn { get; set; }
        public string ReturnOrderNumber { get; set; }
        public bool IsOrderTakeAway { get; set; }
        public string ReceiptType { get; set; }
        public string ReceiptTypeValue { get; set; }
        public string OrderHandlingReceiptNumber { get; set; }
        public bool IsSyncSuccess { get; set; }
        /// <summary>
        /// A nullable byte, so the count holds 0 to 255 and an unchecked increment past 255 wraps
        /// to 0.
        /// </summary>
        public System.Nullable<byte> FailSyncAttemptCount { get; set; }
        public System.Nullable<System.DateTime> SyncAttemptDate { get; set; }
    }
}
