/*
 * Starts the program: OnStartup logs the version, loads the settings through LoadSettings and only
 * then applies the style and opens RestaurantSalesView, or shows an error dialog and exits with
 * code 1. LoadSettings reads App.config, copies shared values into the TelreVo library, reads this
 * POS's rows from the database into the static handlers and starts the terminal. It then reads the
 * server time and, when the internet is reachable, fetches the access token and, if integrated
 * Vipps is active, the Vipps merchant serial number. Any exception reaching its catch is logged
 * and counts as a failed start.
 */
using RentaRa.Common;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using System;
using System.Configuration;
using System.Linq;
using System.Windows;

namespace RentaRa
{
    /// <summary>
    /// Interaction logic for App.xaml: the start of the program. Reads the settings of this POS (App.config and the
    /// SelviNix database), then opens the sales screen.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppLog.Info("RentaRa starts, version " + typeof(App).Assembly.GetName().Version);

            // Settings must be loaded before the sales view is built; the return stops OnStartup
            // so no window opens once Shutdown has been requested.
            if (!LoadSettings())
            {
                new UcErrorMessageBox("The settings of this POS cannot be read from the SelviNix database (App.config, connection string SelviNixEntities). See the log in " + AppLog.LogFolder, true).ShowDialog();
                Shutdown(1);
                return;
            }

            CoreHelper.SetStyle();
            MainWindow = new RestaurantSalesView();
            MainWindow.Show();
        }

        /// <summary>
        /// Reads App.config (back office, this POS's id) and the settings tables of the SelviNix database into the handlers.
        /// </summary>
        private static bool LoadSettings()
        {
            try
            {
                ApplicationVariables.LoadFromConfig();
                // TelreVo keeps its own ApplicationVariables, so the path and multi-client flag
                // are copied into it; a missing or unreadable IsMultiClientMode gives false.
                TelreVo.Common.ApplicationVariables.ApplicationPath = ApplicationVariables.ApplicationPath;
                TelreVo.Common.ApplicationVariables.IsMultiClientMode = bool.TryParse(ConfigurationManager.AppSettings["IsMultiClientMode"], out bool isMultiClientMode) && isMultiClientMode;
                // int.Parse throws on a missing or non-numeric PosId, which the catch below turns
                // into a failed start.
                int posId = int.Parse(ConfigurationManager.AppSettings["PosId"]);

                using (var baseDA = new BaseDA())
                {
                    var posSettings = baseDA.PTDB.PosSettings.FirstOrDefault(p => p.PosId == posId);
                    // Only a missing PosSettings row stops the start; the other lookups use
                    // FirstOrDefault and can hand null to the handlers.
                    if (posSettings == null)
                    {
                        AppLog.Error("App", "LoadSettings", "No PosSettings row for PosId " + posId, "");
                        return false;
                    }

                    ModulesHandler.Load(baseDA.PTDB.Modules.Where(m => m.IsActive).Select(m => m.ModuleCode).ToList());
                    PosHandler.Load(posSettings, baseDA.PTDB.PosDetails.FirstOrDefault(p => p.PosId == posId));
                    DepartmentHandler.Load(baseDA.PTDB.DepartmentDetails.FirstOrDefault(), baseDA.PTDB.ClientDetails.FirstOrDefault());
                    // Kept in ApplicationVariables too, because the Vipps check below reads it
                    // from there.
                    ApplicationVariables.staticListPaymentMethods = baseDA.PTDB.PaymentMethods.ToList();
                    PaymentTypesHandler.Load(ApplicationVariables.staticListPaymentMethods);
                    CommonSettings.LoadPriceRules(baseDA.PTDB);
                }

                TerminalStarter.Start();

                // The server time comes from the database and is read before the online check, so
                // it is set offline as well; token and Vipps settings need the back office and are
                // skipped offline.
                CommonSettings.GetServerDateTimeOnStartup();
                if (CoreHelper.IsInternetAccessAvailable(false))
                {
                    CommonSettings.GetAccessToken();
                    if (ApplicationVariables.staticListPaymentMethods.Any(p => p.PaymentTypeId == PaymentTypesHandler.VippsIntegratedPaymentTypeId && p.IsActive))
                    {
                        CommonSettings.GetMerchantSerialNumberForVipps();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                AppLog.Error("App", "LoadSettings", ex.ToString(), "");
                return false;
            }
        }
    }
}
