/*
 * Payment method row: [Key] names PaymentTypeId, which the convention would miss, and
 * DatabaseGenerated None means each row is inserted with the id it is given.
 */
namespace BriraDor
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class PaymentMethods
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PaymentTypeId { get; set; }
        public string PaymentMethodCode { get; set; }
        public string PaymentMethodName { get; set; }
        public string PaymentMethodImage { get; set; }
        public bool IsDefaultPaymentMethod { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
