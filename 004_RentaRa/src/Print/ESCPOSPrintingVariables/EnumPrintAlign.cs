/*
 * Defines three print alignment options with fixed numeric values 0, 1 and 2.
 */
using System.Printing;

namespace RentaRa.Print.ESCPOSPrintingVariables
{
    public enum EnumPrintAlign
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
