/*
 * Holds one gift card as an order carries it: number, amounts, expiry, customer, seller, comment
 * and the order's uuid, plus flags for how the card enters the order. The nullable LineNumber
 * satisfies ILineNumbered. The gift card slip prints RestAmount as the card's amount.
 */
using System;
using RentaRa.ViewModel.RestaurantSalesViewModel;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// A gift card sold or used in an order.
    /// </summary>
    public class GiftCardsVM : ILineNumbered
    {
        public int? LineNumber { get; set; }
        public string GiftCardNumber { get; set; }
        public decimal OriginalAmount { get; set; }
        /// <summary>
        /// Printed by the gift card slip as the amount of the card.
        /// </summary>
        public decimal RestAmount { get; set; }
        public decimal GiftCardPaidAmount { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string CustomerName { get; set; }
        public string SellerName { get; set; }
        public string Comment { get; set; }
        public Guid OrderUuid { get; set; }
        public bool IsNewGiftCard { get; set; }
        public bool IsGiveCash { get; set; }
        public bool IsGlobal { get; set; }
        public bool IsProductGiftCard { get; set; }
        public bool IsReturnToGiftCard { get; set; }
    }
}
