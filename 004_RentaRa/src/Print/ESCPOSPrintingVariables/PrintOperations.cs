/*
 * ESC/POS operation bytes for initialise, enable/disable, paper cut and cash drawer pulse. Each is
 * the ASCII code of the character noted beside it.
 */
namespace RentaRa.Print.ESCPOSPrintingVariables
{
    public static class PrintOperations
    {
        public static readonly byte Initialize = 64; // @  //64 = 0x40
        public static readonly byte EnableDisable = 61; // =  //61 = 0x3D
        public static readonly byte PaperCut = 86; // V //86 = 0x56
        public static readonly byte CashDrawerPulse = 112; // p //112 = 0X70
    }
}
