namespace RentaRa.Print.ESCPOSPrintingVariables
{
    public static class PrintStatus
    {
        public static readonly byte AutomaticStatusBack = 97; // a  //97 = 0x61  (0dec = (ASB Off), 1dec = (ASB on))
        public static readonly byte AutomaticInkStatusBack = 106; // j   //106 = 0x6A (0Bin = (Off), 1Bin = (On))
        public static readonly byte RequestStatus = 114; // r    //114 = 0x72
    }
}
