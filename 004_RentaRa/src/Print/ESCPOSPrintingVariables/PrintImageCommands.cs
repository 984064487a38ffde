/*
 * Read-only ESC/POS image command bytes. Each is the ASCII code of the character noted beside it,
 * and none is a prefix byte.
 */
namespace RentaRa.Print.ESCPOSPrintingVariables
{
    public static class PrintImageCommands
    {
        public static readonly byte ImageCmdParen = 40; // (  //40 = 0x28
        public static readonly byte ImageCmdLegacy = 118;   // v      // 118 = 0x76
        public static readonly byte ImageCmd8 = 56; // 8  //56 = 0x38
        public static readonly byte ImageCmdL = 76; // L  //76 = 0x4C

    }
}
