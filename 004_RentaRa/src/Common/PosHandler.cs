/*
 * Keeps the settings of this POS in static properties that the rest of the program reads.
 * TerminalStarter, for one, uses IsIntegratedTerminal, TerminalOperator and
 * MultipaymentTerminalList from here. Load copies values from a PosSettings row and an optional
 * PosDetails row, parses AutoPrintReceiptRule from text and builds the multipayment terminals from
 * the settings. TerminalStarter reads only what is stored here, so Load has to run before the
 * terminals are started. Load never sets AdyenInfo, PreviousAppVersion or VerifonePrintingService.
 */
using BriraDor;
using RentaRa.Common.Enums;
using RentaRa.Model.AdyenTerminal;
using System;
using System.Collections.Generic;

namespace RentaRa.Common
{
    /// <summary>
    /// The settings of this POS (the PosSettings and PosDetails rows of the SelviNix database), read at the start.
    /// </summary>
    public static class PosHandler
    {
        #region Public Properties

        /// <summary>
        /// PosId comes from the settings row, but PosNumber comes from the details row, which may
        /// be missing.
        /// </summary>
        public static int PosId { get; set; }
        public static string PosNumber { get; set; }

        /// <summary>
        /// Printer addresses and ports are kept as the database text. Nothing here parses or checks
        /// them.
        /// </summary>
        public static string ReceiptPrinter { get; set; }
        public static string ReceiptPrinterIp { get; set; }
        public static string ReceiptPrinterPort { get; set; }
        public static string LabelPrinter { get; set; }
        public static string KitchenPrinterIp1 { get; set; }
        public static string KitchenPrinterIp2 { get; set; }
        public static string KitchenPrinterIp3 { get; set; }
        public static string KitchenPrinterIp4 { get; set; }
        public static string KitchenPrinterIp5 { get; set; }
        public static string KitchenPrinterPort { get; set; }
        public static EnumAutoPrintReceiptRule AutoPrintReceiptRule { get; set; }
        public static bool IsPrintNGoReadyToPrint { get; set; }

        public static string TerminalOperator { get; set; }
        /// <summary>
        /// Together with a non-empty TerminalOperator, this decides whether TerminalStarter starts
        /// an integrated terminal at all.
        /// </summary>
        public static bool IsIntegratedTerminal { get; set; }
        public static bool IsManualTerminal { get; set; }
        public static string PointConnectionType { get; set; }
        public static string PointConnectionValue { get; set; }
        public static int BaxiBaudRate { get; set; }
        public static bool UsePayPointConnect { get; set; }
        /// <summary>
        /// Load never assigns this, so it stays null unless other code sets it.
        /// </summary>
        public static AdyenInfo AdyenInfo { get; set; }

        public static bool UseCustomerDisplay { get; set; }
        public static string CustomerDisplayName { get; set; }

        public static string DrawerConnectionType { get; set; }
        public static string CashDrawerName { get; set; }
        public static bool IsIntegratedDrawer { get; set; }

        public static bool IsAllowAddCustomer { get; set; }
        public static bool IsAllowChangePrice { get; set; }
        public static bool IsDisplayCostPrice { get; set; }
        public static bool IsAccumulateNumber { get; set; }
        public static bool IsProductCondiment { get; set; }
        public static bool IsWeightMachineAvailable { get; set; }
        public static string WeightMachineComPort { get; set; }
        public static bool GiftCardIsGlobal { get; set; }
        public static bool IsLogOutUserAfterSaleSettingActive { get; set; }
        public static string QuickPayMethod { get; set; }
        public static string TakeAwayButtonText { get; set; }
        public static string IdleTimeForAutoClearCart { get; set; }

        public static string KeyboardSettings { get; set; }
        public static string PosTheme { get; set; }
        public static string SystemLanguage { get; set; }

        public static bool IsTipsCashEnabled { get; set; }
        public static bool IsTipsManualTerminalEnabled { get; set; }
        public static bool IsTipsIntegratedTerminalEnabled { get; set; }
        public static bool IsTipsVippsIntegratedEnabled { get; set; }
        public static bool IsVippsIntegratedEnabled { get; set; }

        /// <summary>
        /// The version of the program running now (the one before an update), which the Verifone terminal is told at login.
        /// </summary>
        public static Version PreviousAppVersion { get; set; } = typeof(PosHandler).Assembly.GetName().Version;

        /// <summary>
        /// The one queue of prints for the integrated Verifone terminal's printer.
        /// </summary>
        public static VerifonePrintingService VerifonePrintingService { get; } = new VerifonePrintingService();

        /// <summary>
        /// The terminals of the multipayment module, from the POS settings.
        /// </summary>
        public static List<MultipaymentTerminalInfo> MultipaymentTerminalList { get; set; } = new List<MultipaymentTerminalInfo>();

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Takes the settings of this POS from its database rows.
        /// </summary>
        public static void Load(PosSettings settings, PosDetails details)
        {
            // A null settings throws NullReferenceException here before any property is set. A
            // null details only makes PosNumber null.
            PosId = settings.PosId;
            PosNumber = details?.PosNumber;

            ReceiptPrinter = settings.ReceiptPrinter;
            ReceiptPrinterIp = settings.ReceiptPrinterIp;
            ReceiptPrinterPort = settings.ReceiptPrinterPort;
            LabelPrinter = settings.LabelPrinter;
            KitchenPrinterIp1 = settings.KitchenPrinterIp1;
            KitchenPrinterIp2 = settings.KitchenPrinterIp2;
            KitchenPrinterIp3 = settings.KitchenPrinterIp3;
            KitchenPrinterIp4 = settings.KitchenPrinterIp4;
            KitchenPrinterIp5 = settings.KitchenPrinterIp5;
            KitchenPrinterPort = settings.KitchenPrinterPort;
            // The stored text is parsed case-insensitively. Null, empty or an unknown name fall
            // back to Always, so "always" and "xyz" both give Always. Enum.TryParse also accepts a
            // numeric string as that number.
            AutoPrintReceiptRule = Enum.TryParse(settings.AutoPrintReceiptRule, true, out EnumAutoPrintReceiptRule rule) ? rule : EnumAutoPrintReceiptRule.Always;
            IsPrintNGoReadyToPrint = settings.IsPrintNGoReadyToPrint;

            TerminalOperator = settings.TerminalOperator;
            IsIntegratedTerminal = settings.IsIntegratedTerminal;
            IsManualTerminal = settings.IsManualTerminal;
            PointConnectionType = settings.PointConnectionType;
            PointConnectionValue = settings.PointConnectionValue;
            BaxiBaudRate = settings.BaxiBaudRate;
            UsePayPointConnect = settings.UsePayPointConnect;

            UseCustomerDisplay = settings.UseCustomerDisplay;
            CustomerDisplayName = settings.CustomerDisplayNameForPP1453;

            DrawerConnectionType = settings.DrawerConnectionType;
            CashDrawerName = settings.CashDrawerName;
            IsIntegratedDrawer = settings.IsIntegratedDrawer;

            IsAllowAddCustomer = settings.IsAllowAddCustomer;
            IsAllowChangePrice = settings.IsAllowChangePrice;
            IsDisplayCostPrice = settings.IsDisplayCostPrice;
            IsAccumulateNumber = settings.IsAccumulateNumber;
            IsProductCondiment = settings.IsProductCondiment;
            // Here the property and the column have different names (WeightMachineAvailable goes
            // into IsWeightMachineAvailable), so searching by one name will not find the other.
            IsWeightMachineAvailable = settings.WeightMachineAvailable;
            WeightMachineComPort = settings.WeightMachineComPort;
            GiftCardIsGlobal = settings.GiftCardIsGlobal;
            IsLogOutUserAfterSaleSettingActive = settings.IsLogOutUserAfterSaleSettingActive;
            QuickPayMethod = settings.QuickPayMethod;
            TakeAwayButtonText = settings.TakeAwayButtonText;
            IdleTimeForAutoClearCart = settings.IdleTimeForAutoClearCart;

            KeyboardSettings = settings.KeyboardSettings;
            PosTheme = settings.PosTheme;
            SystemLanguage = settings.SystemLanguage;

            IsTipsCashEnabled = settings.IsTipsCashEnabled;
            IsTipsManualTerminalEnabled = settings.IsTipsManualTerminalEnabled;
            IsTipsIntegratedTerminalEnabled = settings.IsTipsIntegratedTerminalEnabled;
            IsTipsVippsIntegratedEnabled = settings.IsTipsVippsIntegratedEnabled;
            IsVippsIntegratedEnabled = settings.IsVippsIntegratedEnabled;
            // Replaces the list created at start-up. TerminalStarter.StartMultipaymentTerminals
            // runs Any and foreach on this result to decide which terminals get a connection
            // server.
            MultipaymentTerminalList = MultipaymentTerminalInfo.FillMultipaymentTerminalList(settings);
        }

        #endregion Public Methods
    }
}
