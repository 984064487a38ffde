/*
 * Plain data holder with no logic for one card provider line of a Z report. Every count and amount
 * is kept as a string, so any parsing or formatting is left to whoever fills or reads it.
 */
namespace RentaRa.Model
{
    public class CardProviderZReportVerifoneInfo
    {
        public string Name { get; set; }
        public string AmountOfPurchases { get; set; }
        public string PurchaseNOK { get; set; }
        public string AmountOfReturns { get; set; }
        public string ReturnNOK { get; set; }
        public string Total { get; set; }
        public string TotalNOK { get; set; }
        public string NoCVM { get; set; }
        public string NoCVMNOK { get; set; }
        public string PinCVM { get; set; }
        public string PinCVMNOK { get; set; }
        /// <summary>
        /// CountOfLines and IsDoubleCVM are the only members that are not strings.
        /// </summary>
        public int CountOfLines { get; set; }
        public bool IsDoubleCVM { get; set; }
    }
}
