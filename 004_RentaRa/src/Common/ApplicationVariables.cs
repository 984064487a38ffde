using BriraDor;
using PAYPOINTAPILib;
using RentaRa.Common.Baxi;
using RentaRa.Common.Vim;
using RentaRa.Model;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Verifone.Vim.Api;

namespace RentaRa.Common
{
    /// <summary>
    /// The program's run-time variables: its folders, the back-office API address and credentials (App.config), the server time, the last terminal receipt.
    /// </summary>
    public static class ApplicationVariables
    {
        #region Paths

        /// <summary>
        /// The folder of the program, ending with a separator.
        /// </summary>
        public static string ApplicationPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        public static string AppPathImagesIcons => ApplicationConstants.AppPathImagesIcons;
        public static string AppPathImagesProducts => ApplicationConstants.AppPathImagesProducts;
        public static string AppPathImagesTiles => ApplicationConstants.AppPathImagesTiles;
        public static string AppPathImagesPaymentMethods => Path.Combine(ApplicationPath, "Images\\PaymentMethods\\");
        public static string AppPathImagesCustomObjects => Path.Combine(ApplicationPath, "Images\\CustomObjectShapes\\");

        #endregion Paths

        #region Back office API

        public static string ApiUrl { get; set; }
        public static string ApiUsername { get; set; }
        public static string ApiPassword { get; set; }
        public static string ApiHeaderName { get; set; }
        public static string ApiHeaderValuePrefix { get; set; }
        public static string AccessToken { get; set; }
        public static bool IsLiveServer { get; set; }
        public static bool IsTestServer { get; set; }
        public static int MaxAttemptForOrderSync { get; set; }
        public static int SyncAttemptDurationInHours { get; set; }
        public static bool IsInternetAvailable { get; set; }
        public static string MerchantSerialNumberForVipps { get; set; }

        /// <summary>
        /// Reads the back-office settings of the appSettings section of App.config.
        /// </summary>
        public static void LoadFromConfig()
        {
            var settings = ConfigurationManager.AppSettings;
            ApiUrl = settings["ApiUrl"];
            ApiUsername = settings["ApiUsername"];
            ApiPassword = settings["ApiPassword"];
            ApiHeaderName = settings["ApiHeaderName"];
            ApiHeaderValuePrefix = settings["ApiHeaderValuePrefix"];
            IsLiveServer = bool.TryParse(settings["IsLiveServer"], out bool isLiveServer) && isLiveServer;
            IsTestServer = bool.TryParse(settings["IsTestServer"], out bool isTestServer) && isTestServer;
            MaxAttemptForOrderSync = int.TryParse(settings["MaxAttemptForOrderSync"], out int maxAttempt) ? maxAttempt : 0;
            SyncAttemptDurationInHours = int.TryParse(settings["SyncAttemptDurationInHours"], out int duration) ? duration : 0;
        }

        #endregion Back office API

        #region Server time

        private static DateTime _serverDateTimeAtCheck = DateTime.Now;

        /// <summary>
        /// The local time at which the server time was last read.
        /// </summary>
        public static DateTime TimeToCheckServerTime { get; private set; } = DateTime.Now;

        /// <summary>
        /// The server's time now: the server time last read plus the time passed since.
        /// </summary>
        public static DateTime ServerDateTime
        {
            get => _serverDateTimeAtCheck + (DateTime.Now - TimeToCheckServerTime);
            set
            {
                _serverDateTimeAtCheck = value;
                TimeToCheckServerTime = DateTime.Now;
            }
        }

        #endregion Server time

        #region Payment methods

        /// <summary>
        /// All rows of the PaymentMethods table, read at the start.
        /// </summary>
        public static List<PaymentMethods> staticListPaymentMethods { get; set; } = new List<PaymentMethods>();

        public static int TotalActivePaymentMethodsCount => staticListPaymentMethods.Count(x => x.IsActive && !x.IsDeleted);

        public static int TotalActiveDefaultPaymentMethodsCount => staticListPaymentMethods.Count(x => x.IsActive && !x.IsDeleted && x.IsDefaultPaymentMethod);

        #endregion Payment methods

        #region Order misc codes

        /// <summary>
        /// The OrderMisc type of a customer voucher prefill (the database's cash-settlement procedures sum OrderMisc rows of type 'CV').
        /// </summary>
        public static readonly string CustomerVoucherCode = "CV";

        /// <summary>
        /// The OrderMisc type of a gift card sold or paid with.
        /// </summary>
        public static readonly string GiftCardCode = "GC";

        /// <summary>
        /// The OrderMisc type of a credit note issued or paid with.
        /// </summary>
        public static readonly string CreditNotesCode = "CN";

        #endregion Order misc codes

        #region Journal and counters

        public static JournalModel ObjJournalModel { get; } = new JournalModel();

        public static CashSettlementModel ObjCashSettlementModel { get; } = new CashSettlementModel();

        #endregion Journal and counters

        #region Terminal

        public static string IntegratedEcrSerial { get; set; }
        public static string LastTerminalReceipt { get; set; }
        public static int IntegratedVerifonePrinterLength { get; set; }

        /// <summary>
        /// The integrated terminals of this POS, by operator (PosHandler.TerminalOperator): PayPoint, Nets BAXI, Verifone and its API.
        /// </summary>
        public static paypoint PointObject { get; set; }
        public static BaxiConnectionServer BaxiConnectionServer { get; set; }
        public static VimConnectionServer VimConnectionServer { get; set; }
        public static IVimApi IntegratedVimApi { get; set; }

        /// <summary>
        /// The balance of the customer voucher on the back office, printed on the receipt of a voucher prefill.
        /// </summary>
        public static decimal ServerVoucherBalance { get; set; }

        /// <summary>
        /// The last receipt sent to the Verifone terminal's printer, kept for a copy.
        /// </summary>
        public static Verifone.Vim.Api.Parameters.PrintParameters LastVerifoneReceipt { get; set; }

        #endregion Terminal
    }
}
