/*
 * Settings row for one terminal, keyed by PosId, which [Key] names because the convention would
 * look for PosSettingsId, and inserted with the given id since DatabaseGenerated is None. The
 * Multipayment partial adds columns to this same row. Apart from the key and the baud rate, every
 * value is a string or a bool.
 */
namespace BriraDor
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class PosSettings
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PosId { get; set; }
        public string ReceiptPrinter { get; set; }
        public string ReceiptPrinterIp { get; set; }
        /// <summary>
        /// The port is a string, unlike the baud rate, so any numeric use needs a conversion.
        /// </summary>
        public string ReceiptPrinterPort { get; set; }
        public string LabelPrinter { get; set; }
        /// <summary>
        /// There are five kitchen printer address slots but a single KitchenPrinterPort property
        /// below.
        /// </summary>
        public string KitchenPrinterIp1 { get; set; }
        public string KitchenPrinterIp2 { get; set; }
        public string KitchenPrinterIp3 { get; set; }
        public string KitchenPrinterIp4 { get; set; }
        public string KitchenPrinterIp5 { get; set; }
        public string KitchenPrinterPort { get; set; }
        public string TerminalOperator { get; set; }
        public bool IsIntegratedTerminal { get; set; }
        public bool IsManualTerminal { get; set; }
        public string PointConnectionType { get; set; }
        public string PointConnectionValue { get; set; }
        /// <summary>
        /// The only int option; a row inserted without setting it stores 0.
        /// </summary>
        public int BaxiBaudRate { get; set; }
        public bool UsePayPointConnect { get; set; }
        public bool IsPrintNGoReadyToPrint { get; set; }
        public bool UseCustomerDisplay { get; set; }
        public string CustomerDisplayNameForPP1453 { get; set; }
        public bool IsAllowAddCustomer { get; set; }
        public bool IsAllowChangePrice { get; set; }
        public bool IsDisplayCostPrice { get; set; }
        public bool IsAccumulateNumber { get; set; }
        public bool IsProductCondiment { get; set; }
        public string QuickPayMethod { get; set; }
        public string KeyboardSettings { get; set; }
        public string PosTheme { get; set; }
        public string SystemLanguage { get; set; }
        public bool WeightMachineAvailable { get; set; }
        public string WeightMachineComPort { get; set; }
        /// <summary>
        /// Stored as text, so using it as a number or time span takes a parse, which fails on a
        /// non-numeric value.
        /// </summary>
        public string IdleTimeForAutoClearCart { get; set; }
        public string DrawerConnectionType { get; set; }
        public string CashDrawerName { get; set; }
        public bool IsIntegratedDrawer { get; set; }
        public string TakeAwayButtonText { get; set; }
        public bool GiftCardIsGlobal { get; set; }
        public string AutoPrintReceiptRule { get; set; }
        public bool IsLogOutUserAfterSaleSettingActive { get; set; }
        public bool IsTipsCashEnabled { get; set; }
        public bool IsTipsManualTerminalEnabled { get; set; }
        public bool IsTipsIntegratedTerminalEnabled { get; set; }
        public bool IsTipsVippsIntegratedEnabled { get; set; }
        public bool IsVippsIntegratedEnabled { get; set; }
    }
}
