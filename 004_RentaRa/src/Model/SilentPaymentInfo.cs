using System;
using System.Collections.Generic;
using RentaRa.Common.Vim;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;

namespace RentaRa.Model
{
    /// <summary>
    /// A sale paid on a multipayment terminal in the background: the basket as it was when the payment started,
    /// and the order, payments and receipts that are filled in while the terminal works.
    /// </summary>
    public class SilentPaymentInfo
    {
        public SilentPaymentInfo(int terminalIndex, List<TilesVM> tileProductList, List<TilesVM> comboProductList, decimal totalToPay, decimal totalToPayExclVat,
            decimal roundOff, decimal giftCardRestAmount, TablesVM cartTableObject, Guid customerUuid, bool isTakeAwayMode)
        {
            TerminalIndex = terminalIndex;
            TileProductList = new List<TilesVM>(tileProductList);
            ComboProductList = new List<TilesVM>(comboProductList ?? new List<TilesVM>());
            // a card payment is not rounded: the terminal takes the total, the order gets no round-off
            TotalToPay = totalToPay;
            TotalToPayExclVat = totalToPayExclVat;
            GiftCardRestAmount = giftCardRestAmount;
            CartTableObject = cartTableObject;
            CustomerUuid = customerUuid;
            IsTakeAwayMode = isTakeAwayMode;
            BankAxeptStrings = new List<string>();
            PaymentsList = new List<PaymentVM>();
            OrderMiscList = new List<OrderMiscVM>();
            BongChangeProductList = new List<TilesVM>();
        }

        public int TerminalIndex { get; }
        public List<TilesVM> TileProductList { get; }
        public List<TilesVM> ComboProductList { get; set; }
        public decimal TotalToPay { get; }
        public decimal TotalToPayExclVat { get; }
        public decimal GiftCardRestAmount { get; }
        public TablesVM CartTableObject { get; set; }
        public Guid CustomerUuid { get; }
        public bool IsTakeAwayMode { get; }
        public bool IsSwitchByttelapp { get; set; }
        public string StringHoldOrderUuid { get; set; }
        public OrderVM Order { get; set; }
        public List<OrderVM> OrderVMList { get; set; }
        public List<PaymentVM> PaymentsList { get; }
        public List<GiftCardsVM> GiftCardsVMList { get; set; }
        public List<CreditNotesVM> CreditNotesVMList { get; set; }
        public List<OrderMiscVM> OrderMiscList { get; set; }
        public List<PrefillVoucherVM> PrefillVoucherVMList { get; set; }
        public List<TilesVM> BongChangeProductList { get; set; }
        public List<string> BankAxeptStrings { get; }
        public PaymentCardInfo CardInfo { get; set; }

        /// <summary>
        /// When the sale is the part of a split bill: the split's right basket (the part paid) and left basket (the rest); else null.
        /// </summary>
        public BasketViewModel SplitPart { get; set; }
        public BasketViewModel SplitRest { get; set; }
    }
}
