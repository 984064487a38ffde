/*
 * Finds, for a fixed set of payment methods, the PaymentTypeId of the first row whose
 * PaymentMethodCode equals the method's enum name, ignoring case. Load sets every id property in
 * one pass. A method with no matching row gets 0, so callers see 0 both before Load and for a type
 * the table lacks. The setters are private, so Load is the only way the ids change.
 */
using BriraDor;
using RentaRa.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.Common
{
    /// <summary>
    /// The ids of the payment types, found by their EnumPaymentMethods code in the PaymentMethods table.
    /// </summary>
    public static class PaymentTypesHandler
    {
        #region Public Properties

        public static int CashPaymentTypeId { get; private set; }
        public static int CardPaymentTypeId { get; private set; }
        public static int GiftVoucherPaymentTypeId { get; private set; }
        public static int CreditNotePaymentTypeId { get; private set; }
        public static int InvoicePaymentTypeId { get; private set; }
        public static int CustomerVoucherPaymentTypeId { get; private set; }
        public static int TipsPaymentTypeId { get; private set; }
        public static int TipsCashPaymentTypeId { get; private set; }
        public static int TipsManualTerminalPaymentTypeId { get; private set; }
        public static int TipsIntegratedTerminalPaymentTypeId { get; private set; }
        public static int VippsIntegratedPaymentTypeId { get; private set; }
        public static int TipsVippsIntegratedPaymentTypeId { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Takes the ids of the payment types; a type the table does not hold keeps id 0.
        /// </summary>
        public static void Load(IEnumerable<PaymentMethods> paymentMethods)
        {
            // Materialised once so the twelve lookups below scan one list instead of enumerating
            // the source again each time. A null source throws here before any id is changed.
            var list = paymentMethods.ToList();
            // When several rows share a code, the first in the list wins: rows ("CASH", 4) and
            // ("cash", 9) give cash the id 4. With no match, ?. yields null and ?? turns it into
            // 0.
            int IdOf(EnumPaymentMethods method) =>
                list.FirstOrDefault(p => string.Equals(p.PaymentMethodCode, method.ToString(), StringComparison.OrdinalIgnoreCase))?.PaymentTypeId ?? 0;

            CashPaymentTypeId = IdOf(EnumPaymentMethods.cash);
            CardPaymentTypeId = IdOf(EnumPaymentMethods.card);
            GiftVoucherPaymentTypeId = IdOf(EnumPaymentMethods.giftcard);
            CreditNotePaymentTypeId = IdOf(EnumPaymentMethods.creditnote);
            InvoicePaymentTypeId = IdOf(EnumPaymentMethods.invoice);
            CustomerVoucherPaymentTypeId = IdOf(EnumPaymentMethods.customer_voucher);
            // The total tips id comes from tips_total_sum, while the cash, manual terminal,
            // integrated terminal and Vipps tips each get their own id from their own code below.
            TipsPaymentTypeId = IdOf(EnumPaymentMethods.tips_total_sum);
            TipsCashPaymentTypeId = IdOf(EnumPaymentMethods.tips_cash_manual);
            TipsManualTerminalPaymentTypeId = IdOf(EnumPaymentMethods.tips_terminal_manual);
            TipsIntegratedTerminalPaymentTypeId = IdOf(EnumPaymentMethods.tips_terminal_integrated);
            VippsIntegratedPaymentTypeId = IdOf(EnumPaymentMethods.vipps_integrated);
            TipsVippsIntegratedPaymentTypeId = IdOf(EnumPaymentMethods.tips_vipps_integrated);
        }

        #endregion Public Methods
    }
}
