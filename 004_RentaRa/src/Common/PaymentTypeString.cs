/*
 * Maps the numeric payment method ids 1 through 5 to fixed payment type name strings, which the
 * constructor builds once per instance and the lookup method reads.
 */
using System.Collections.Generic;

namespace RentaRa.Common
{
    class PaymentTypeString
    {
        public string CashPaymentType { get; }
        public string TerminalPaymentType { get; }
        public string GiftCardPaymentType { get; }
        public string CreditNotePaymentType { get; }
        public string InvoicePaymentType { get; }
        /// <summary>
        /// Holds only the keys 1 to 5, is filled once in the constructor and is not changed
        /// afterwards.
        /// </summary>
        private Dictionary<int, string> paymentTypeByMethodId;

        public PaymentTypeString()
        {
            TerminalPaymentType = "TerminalPaymentType";
            CashPaymentType = "CashPaymentType";
            GiftCardPaymentType = "GiftCardPaymentType";
            CreditNotePaymentType = "CreditNotePaymentType";
            InvoicePaymentType = "InvoicePaymentType";

            paymentTypeByMethodId = new Dictionary<int, string>();
            paymentTypeByMethodId.Add(1, TerminalPaymentType);
            paymentTypeByMethodId.Add(2, CashPaymentType);
            paymentTypeByMethodId.Add(3, GiftCardPaymentType);
            paymentTypeByMethodId.Add(4, CreditNotePaymentType);
            paymentTypeByMethodId.Add(5, InvoicePaymentType);
        }

        public string GetPaymentTypeStringById(int paymentMethodTypeId)
        {
            string retval;
            // An unknown id such as 0 or 6 makes TryGetValue set retval to null, so callers get
            // null rather than an exception.
            paymentTypeByMethodId.TryGetValue(paymentMethodTypeId, out retval);
            return retval;
        }
    }
}
