/*
 * ASCII control bytes ESC (27) and GS (29), which prefix ESC/POS printer commands.
 */
namespace RentaRa.Print.ESCPOSPrintingVariables
{
    public static class PrintCommands
    {
        public static readonly byte ESC = 27;
        public static readonly byte GS = 29;
    }
}
