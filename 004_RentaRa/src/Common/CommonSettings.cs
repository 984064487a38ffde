/*
 * Fetches settings at run time into static state: GetAccessToken logs in and stores the token in
 * ApplicationVariables.AccessToken, GetServerDateTimeOnStartup sets
 * ApplicationVariables.ServerDateTime from the database clock, LoadPriceRules fills
 * _listPriceRules, and GetMerchantSerialNumberForVipps reads the Vipps settings through
 * TelreVoClass. Each method catches and logs its own exceptions, and a failure leaves the earlier
 * value in place. GetMerchantSerialNumberForVipps uses the API settings and token already held, so
 * it has to run after ApplicationVariables.LoadFromConfig and GetAccessToken, as App.LoadSettings
 * calls them.
 */
using BriraDor;
using Newtonsoft.Json;
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using TelreVo;
using TelreVo.DTO.BoardManagement;

namespace RentaRa.Common
{
    /// <summary>
    /// Settings the program fetches while it runs: the back-office access token, the server time, the price rules, the Vipps merchant serial number.
    /// </summary>
    public static class CommonSettings
    {
        #region Public Fields

        /// <summary>
        /// Replaced as a whole by LoadPriceRules rather than edited in place; empty until the first
        /// successful load.
        /// </summary>
        public static List<PriceRulesVM> _listPriceRules = new List<PriceRulesVM>();

        public static List<TilesVM> _listProductTileProducts = new List<TilesVM>();

        public static List<DualScreenVM> _listDualScreen = new List<DualScreenVM>();

        #endregion Public Fields

        #region Public Methods

        /// <summary>
        /// Logs in to the back office (api/v1/login) with the given user, or the API user of App.config when none is given,
        /// and keeps the token in ApplicationVariables.AccessToken.
        /// </summary>
        public static string GetAccessToken(string username = "", string password = "")
        {
            try
            {
                // An empty username selects the App.config user and its password; a username given
                // with an empty password is sent as it is.
                if (string.IsNullOrEmpty(username))
                {
                    username = ApplicationVariables.ApiUsername;
                    password = ApplicationVariables.ApiPassword;
                }

                var request = (HttpWebRequest)WebRequest.Create(ApplicationVariables.ApiUrl + "api/v1/login");
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { username, password }));
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }

                // HttpWebRequest throws on error statuses such as 401, so a rejected login ends in
                // the catch below with the previous token kept.
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var accessToken = JsonConvert.DeserializeObject<GetAccessToken>(reader.ReadToEnd());
                    // A reply without a token keeps the previous token instead of clearing it, and
                    // logs the server's message.
                    if (!string.IsNullOrEmpty(accessToken?.Token))
                    {
                        ApplicationVariables.AccessToken = accessToken.Token;
                    }
                    else
                    {
                        AppLog.Error("CommonSettings", "GetAccessToken", "No token: " + accessToken?.message, "");
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CommonSettings", "GetAccessToken", ex.ToString(), "");
            }

            // The token now held: the new one, an earlier one, or null when no login has succeeded
            // yet.
            return ApplicationVariables.AccessToken;
        }

        /// <summary>
        /// Reads the time of the database server into ApplicationVariables.ServerDateTime.
        /// </summary>
        public static void GetServerDateTimeOnStartup()
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // Setting ServerDateTime also records the local time of the read, so later
                    // reads add the time passed since; e.g. a server time of 10:00:00 read when
                    // the local clock says 09:59:50 reads as 10:00:30 thirty seconds later.
                    ApplicationVariables.ServerDateTime = baseDA.PTDB.Database.SqlQuery<DateTime>("SELECT GETDATE()").Single();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CommonSettings", "GetServerDateTimeOnStartup", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Reads the active price rules, with the products and the time table of each, into _listPriceRules.
        /// </summary>
        public static void LoadPriceRules(SelviNixEntities db)
        {
            try
            {
                // Details and time tables are loaded whole once and matched to rules in memory, so
                // there is no query per rule.
                var details = db.PriceRuleDetails.ToList();
                var timeTables = db.PriceRuleTimeTableDetails.ToList();
                // ToList ends the database query before Select, so the projection and its inner
                // lookups run in memory; e.g. rule 5 gets every detail and time-table row whose
                // PriceRuleId is 5, or empty lists when there are none. Inactive or deleted rules
                // are left out.
                _listPriceRules = db.PriceRules.Where(r => r.IsActive && !r.IsDeleted).ToList().Select(r => new PriceRulesVM
                {
                    PriceRuleId = r.PriceRuleId,
                    Name = r.Name,
                    StartAt = r.StartAt,
                    EndAt = r.EndAt,
                    Priority = r.Priority,
                    IsActive = r.IsActive,
                    PurchaseQuantity = r.PurchaseQuantity,
                    DiscountQuantity = r.DiscountQuantity,
                    DiscountPercent = r.DiscountPercent,
                    IsTimeTable = r.IsTimeTable,
                    ListPriceRuleDetails = details.Where(d => d.PriceRuleId == r.PriceRuleId)
                        .Select(d => new PriceRuleDetailsVM { Id = d.Id, PriceRuleId = d.PriceRuleId, ProductId = d.ProductId }).ToList(),
                    ListPriceRuleTimeTableDetails = timeTables.Where(t => t.PriceRuleId == r.PriceRuleId)
                        .Select(t => new PriceRuleTimeTableDetailsVM { Id = t.Id, PriceRuleId = t.PriceRuleId, Day = t.Day, FromTime = t.FromTime, ToTime = t.ToTime }).ToList()
                }).ToList();
            }
            catch (Exception ex)
            {
                AppLog.Error("CommonSettings", "LoadPriceRules", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Reads the merchant serial number of the Vipps payments from the back office into ApplicationVariables.MerchantSerialNumberForVipps.
        /// </summary>
        public static void GetMerchantSerialNumberForVipps()
        {
            try
            {
                var response = new TelreVoClass().ReceiveVippsSettings(ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);
                // Success needs status true and a non-empty serial number; otherwise the earlier
                // serial number stays and the code and message are logged.
                if (response.status && !string.IsNullOrEmpty(response.Data?.MerchantSerialNumber))
                {
                    ApplicationVariables.MerchantSerialNumberForVipps = response.Data.MerchantSerialNumber;
                }
                else
                {
                    AppLog.Error("CommonSettings", "GetMerchantSerialNumberForVipps", "error code - " + response.code + " || error - " + response.message, "");
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CommonSettings", "GetMerchantSerialNumberForVipps", ex.ToString(), "");
            }
        }

        #endregion Public Methods
    }
}
