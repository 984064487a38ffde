/*
 * Shapes a cash settlement: a header with balances, sums, tips and counters, plus one list for
 * each breakdown, such as category, payment method, VAT rate, user, cash movement and card
 * provider. Each line type repeats the settlement id to tie it to its header.
 * CashSettlementListClass wraps several settlements in one object, and CashSettlementReponse adds
 * the id to the common answer fields.
 */
using System;
using System.Collections.Generic;

namespace TelreVo.DTO
{
    /// <summary>
    /// A cash settlement (X/Z report) as it is sent to the back office, with its turnover lines.
    /// </summary>
    public class CashSettlementDTO
    {
        /// <summary>
        /// The key that every breakdown line below carries in its own cashSettlementId.
        /// </summary>
        public int cashSettlementId { get; set; }
        public int cashSettlementNumber { get; set; }
        /// <summary>
        /// Most money and count fields are nullable, so an amount can be left out as null rather
        /// than reported as 0; readers have to handle both.
        /// </summary>
        public decimal? openingBalance { get; set; }
        public decimal? calculatedCashBalance { get; set; }
        public decimal? countedCash { get; set; }
        public decimal? differenceInCashBalance { get; set; }
        public decimal? nightSafeCash { get; set; }
        public decimal? remainingCash { get; set; }
        public decimal? cashWithdraw { get; set; }
        public decimal? issuedGiftCards { get; set; }
        public int? issuedGiftCardsTransactions { get; set; }
        public decimal? issuedCreditNotes { get; set; }
        public int? issuedCreditNotesTransactions { get; set; }
        /// <summary>
        /// The signing moment is split: signDate is text while signTime is a time of day, so
        /// combining them into one DateTime means parsing signDate first.
        /// </summary>
        public string signDate { get; set; }
        public TimeSpan signTime { get; set; }
        public DateTime cashSettlementDate { get; set; }
        public DateTime createdDateTime { get; set; }
        public string comments { get; set; }
        public int posId { get; set; }
        public int posUserId { get; set; }
        public string userName { get; set; }
        public decimal? totalRoundOff { get; set; }
        public decimal? sumTerminal { get; set; }
        public decimal? sumTerminalManual { get; set; }
        public decimal? tipsCashManual { get; set; }
        public decimal? tipsManualTerminalManual { get; set; }
        public decimal? tipsIntegratedTerminalManual { get; set; }
        public decimal? tipsVippsIntegrated { get; set; }
        public decimal? sumTurnover { get; set; }
        public decimal? sumVat { get; set; }
        public decimal? sumReturnTurnover { get; set; }
        public decimal? sumReturnVat { get; set; }
        public string terminalResponse { get; set; }
        public bool IsZReport { get; set; }
        public decimal? grandTotalSales { get; set; }
        public decimal? grandTotalReturns { get; set; }
        public decimal? grandTotalNet { get; set; }
        public decimal? sumNetTurnover { get; set; }
        public decimal? sumNetVat { get; set; }
        public decimal? totalCashWithdrawTransactionsAmount { get; set; }
        public int? totalCashWithdrawTransactionsCount { get; set; }
        public decimal? totalCashDepositTransactionsAmount { get; set; }
        public int? totalCashDepositTransactionsCount { get; set; }
        public decimal? prefillVouchersValue { get; set; }
        public int? prefillVouchersTransactions { get; set; }
        /// <summary>
        /// Orders are linked by Guid here, unlike the integer ids used elsewhere in this file.
        /// </summary>
        public List<Guid> linkedOrders { get; set; }
        /// <summary>
        /// Each breakdown list stays null unless it is filled; the names are snake_case,
        /// card_provider_transations included, unlike the camelCase header fields.
        /// </summary>
        public IList<CategoryTurnoverDTO> category_turnover { get; set; }
        public IList<CategoryWiseProductSalesDTO> category_wise_product_sales { get; set; }
        public IList<PaymentMethodTurnoverDTO> payment_method_turnover { get; set; }
        public IList<VatTurnoverDTO> vat_turnover { get; set; }
        public IList<ReturnVatTurnoverDTO> return_vat_turnover { get; set; }
        public IList<ZReportCounterDTO> zreport_counters { get; set; }
        public IList<UserTurnoverDTO> user_turnover { get; set; }
        public IList<NetTurnoverDTO> net_turnover { get; set; }
        public IList<CashTransactionsDTO> cash_transactions { get; set; }
        public IList<CardProvidersDTO> card_provider_transations { get; set; }
    }

    public class CategoryTurnoverDTO
    {
        public int cashSettlementId { get; set; }
        public int? categoryId { get; set; }
        public string categoryName { get; set; }
        /// <summary>
        /// A double here, while the VAT, return VAT and net lines hold the same kind of rate as a
        /// float.
        /// </summary>
        public double vatRatePercent { get; set; }
        public decimal? turnoverExclVat { get; set; }
        public decimal? vat { get; set; }
        public int? totalProducts { get; set; }
    }

    public class PaymentMethodTurnoverDTO
    {
        public int cashSettlementId { get; set; }
        public int paymentTypeId { get; set; }
        public string paymentType { get; set; }
        public decimal? amount { get; set; }
        public int? numberOfTransactions { get; set; }
    }

    public class VatTurnoverDTO
    {
        public int cashSettlementId { get; set; }
        public string vatRateTitle { get; set; }
        public float vatRatePercent { get; set; }
        public decimal? turnoverExclVat { get; set; }
        public decimal? vat { get; set; }
    }

    public class ReturnVatTurnoverDTO
    {
        public int cashSettlementId { get; set; }
        public string vatRateTitle { get; set; }
        public float vatRatePercent { get; set; }
        public decimal? turnoverExclVat { get; set; }
        public decimal? vat { get; set; }
        /// <summary>
        /// The one field a return VAT line adds over VatTurnoverDTO; NetTurnoverDTO has exactly the
        /// fields of VatTurnoverDTO.
        /// </summary>
        public int? totalProducts { get; set; }
    }

    public class NetTurnoverDTO
    {
        public int cashSettlementId { get; set; }
        public string vatRateTitle { get; set; }
        public float vatRatePercent { get; set; }
        public decimal? turnoverExclVat { get; set; }
        public decimal? vat { get; set; }
    }

    public class ZReportCounterDTO
    {
        public int cashSettlementId { get; set; }
        public string counterCode { get; set; }
        public int? counter { get; set; }
        public decimal? value { get; set; }
    }

    public class UserTurnoverDTO
    {
        public int cashSettlementId { get; set; }
        public int userId { get; set; }
        public string name { get; set; }
        public decimal? turnoverExclVat { get; set; }
        public decimal? vat { get; set; }
    }

    public class CashTransactionsDTO
    {
        /// <summary>
        /// Nullable only in this line type, so a cash transaction can be carried without a
        /// settlement id.
        /// </summary>
        public int? cashSettlementId { get; set; }
        public decimal? amount { get; set; }
        public string description { get; set; }
        public DateTime createdDateTime { get; set; }
        public int userId { get; set; }
    }

    public class CardProvidersDTO
    {
        public int cashSettlementId { get; set; }
        public string cardProviderName { get; set; }
        /// <summary>
        /// Not nullable, unlike the sums of the other line types, so an absent amount or count
        /// reads as 0.
        /// </summary>
        public decimal amount { get; set; }
        public int numberOfTransactions { get; set; }
    }

    public class CashSettlementListClass
    {
        /// <summary>
        /// Wraps a list of settlements under the single field cashSettlementData.
        /// </summary>
        public IList<CashSettlementDTO> cashSettlementData { get; set; }
    }

    public class CashSettlementReponse : ApiResponse
    {
        /// <summary>
        /// Adds the settlement id to the common answer fields; it stays 0 when nothing sets it.
        /// </summary>
        public int cashSettlementId { get; set; }
    }
}
