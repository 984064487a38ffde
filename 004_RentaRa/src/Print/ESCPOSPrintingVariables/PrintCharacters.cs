namespace RentaRa.Print.ESCPOSPrintingVariables
{
    public static class PrintCharacters
    {
        public static readonly byte StyleMode = 33; // !  //33 = 0X21 /// char 0-255 (1Byte)
        public static readonly byte Alignment = 97; // a  //97 = 0x61 /// char 0-2 (1Byte)
        public static readonly byte ReversePrintMode = 66; // B  //66 = 0x42 /// char 0-255 (1Byte)
        public static readonly byte RightCharacterSpacing = 32; // SP  //32 = 0x20 /// char 0-255 (1Byte)
        public static readonly byte UpsideDownMode = 123;// {  //123 = 0x7B /// char 0-1 (1Byte)
        public static readonly byte CodePage = 116; // t  //116 = 0x74 /// char 0-255 (1Byte)
        public static readonly byte Color = 114; // r  //114 = 0x72 /// char 0-2 (1Byte)
    }
}
