/*
 * Choices for printing receipts automatically; Always is the zero default value.
 */
namespace RentaRa.Common.Enums
{
    public enum EnumAutoPrintReceiptRule
    {
        Always,
        Ask,
        NotPrint
    }
}
