/*
 * Client for a remote loyalty API. It looks up members by phone number, prices a basket with one
 * chosen campaign, and then registers that purchase. Each request is an HTTP POST to a base
 * address taken from configuration or from the live-server flag, and TLS 1.2 is set first. An
 * access token is fetched lazily and then reused. The public CalculateLoyalty must run before
 * RegisterPurchase: it stores the client id and the request, and RegisterPurchase sends that
 * request and then clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.SmartWaves
{
    public class SmartWaves
    {
        private string smartWavesKey;
        private string smartWavesSecret;
        /// <summary>
        /// Cached token. It stays empty until the token property fills it, and nothing clears it,
        /// so one token serves every later call on this instance.
        /// </summary>
        private string _token;
        private const string testAdminUrl = "https://sandbox.smartwaves.cloud/AdminAPI/";
        private const string testUrl = "https://sandbox.smartwaves.cloud/MerchantAPI/";
        private const string prodAdminUrl = "https://api.smartwaves.cloud/AdminAPI/";
        private const string prodUrl = "https://api.smartwaves.cloud/MerchantAPI/";
        // The MerchantAPI address set in App.config (SmartWavesUrl); when empty, the sandbox or the live one
        public static string ConfiguredUrl = System.Configuration.ConfigurationManager.AppSettings["SmartWavesUrl"];
        private RequestPurchase PurchaseRequest { get; set; }
        private string SelectedClientId { get; set; }

        /// <summary>
        /// Chosen only by the live-server flag; unlike url, ConfiguredUrl does not override it.
        /// </summary>
        private string adminUrl
        {
            get
            {
                if (!ApplicationVariables.IsLiveServer)
                    return testAdminUrl;
                return prodAdminUrl;
            }
        }

        /// <summary>
        /// Endpoint paths are appended by plain concatenation, so a configured address needs a
        /// trailing slash, as the constants have.
        /// </summary>
        private string url
        {
            get
            {
                if (!string.IsNullOrEmpty(ConfiguredUrl))
                    return ConfiguredUrl;
                if (!ApplicationVariables.IsLiveServer)
                    return testUrl;
                return prodUrl;
            }
        }

        public SmartWaves(string smartWavesKey, string smartWavesSecret)
        {
            this.smartWavesKey = smartWavesKey;
            this.smartWavesSecret = smartWavesSecret;
        }

        /// <summary>
        /// The first read fetches the token with the stored key and secret. An empty result is not
        /// kept, so the next read asks again.
        /// </summary>
        private string token
        {
            get
            {
                if (String.IsNullOrEmpty(_token))
                {
                    _token = ReceiveAccessToken(smartWavesKey, smartWavesSecret);
                }
                return _token;
            }
        }

        /// <summary>
        /// Sets the process-wide ServicePointManager.SecurityProtocol to TLS 1.2 alone. This also
        /// applies to every other HttpWebRequest the application makes afterwards.
        /// </summary>
        private void AllowSsl()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Posts the key and secret as headers and again in a key=value body, then reads the reply
        /// as a JSON string literal holding the token. Any failure returns the empty string instead
        /// of throwing, for example a null key, an error status or a reply that is not a JSON
        /// string. The token property treats empty as no token.
        /// </summary>
        public string ReceiveAccessToken(string apikey, string apisecret)
        {
            AllowSsl();

            string result = string.Empty;
            try
            {
                var body = "APIKey=" + apikey.Trim() + "&APISecret=" + apisecret.Trim();
                var encodedData = UTF8Encoding.UTF8.GetBytes(body);
                var baseUri = "api/v1/Authorize/GetToken";

                // Built on url, so a configured merchant address also redirects the token request.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url + baseUri);

                httpWebRequest.Method = "POST";
                httpWebRequest.Headers.Add("APIKey", apikey);
                httpWebRequest.Headers.Add("APISecret", apisecret);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = encodedData.Length;
                using (var requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(encodedData, 0, encodedData.Length);
                }
                try
                {
                    using (var responseStream = httpWebRequest.GetResponse().GetResponseStream())
                    {
                        if (responseStream != null)
                        using (var sr = new StreamReader(responseStream))
                        {
                            // Unwraps a quoted JSON string; for example the body "abc" yields abc.
                            // A null response stream leaves result empty.
                            result = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(sr.ReadToEnd());
                        }
                    }
                    return result;
                }
                catch (WebException)
                {
                    return result;
                }
            }
            catch (Exception)
            {
                return result;
            }

        }

        /// <summary>
        /// Trims the phone number into the URL path and posts an empty body with the token header.
        /// Only a WebException from GetResponse, such as an error status, becomes a null result. A
        /// null phone number, a failure while writing the request, or malformed JSON reaches the
        /// caller.
        /// </summary>
        private ClientInfoResponse GetClientInfoByPhoneNumber(string phoneNumber, string token)
        {
            AllowSsl();

            ClientInfoResponse result = null;
            var baseUri = "api/v1/Member/GetInfoByPhoneNumber/" + phoneNumber.Trim();

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url + baseUri);

            httpWebRequest.Method = "POST";
            httpWebRequest.Headers.Add("APIToken", token);
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";

            var encodedData = System.Text.Encoding.UTF8.GetBytes(string.Empty);
            httpWebRequest.ContentLength = encodedData.Length;
            using (var requestStream = httpWebRequest.GetRequestStream())
            {
                requestStream.Write(encodedData, 0, encodedData.Length);
            }

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var responseStream = new StreamReader(httpResponse.GetResponseStream()))
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ClientInfoResponse>(responseStream.ReadToEnd());
                }

                return result;
            }
            catch (WebException)
            {
            }
            return result;
        }

        /// <summary>
        /// Posts the purchase as compact JSON for the client and logs the raw reply before
        /// deserializing it. On a WebException from GetResponse it returns the instance made at the
        /// start, with null Id, StatusCode and Message and an empty Data. A failure therefore shows
        /// as a null StatusCode, not a null result.
        /// </summary>
        private CalculateLoyaltyResponse CalculateLoyalty(string clientId, RequestPurchase purchase)
        {
            AllowSsl();

            CalculateLoyaltyResponse result = new CalculateLoyaltyResponse();
            var baseUri = "api/v1/Purchase/CalculateLoyalty/" + clientId;

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url + baseUri);

            httpWebRequest.Method = "POST";
            // Reading token here can trigger the token request, so the first call on an instance
            // makes two round trips.
            httpWebRequest.Headers.Add("APIToken", token);
            httpWebRequest.ContentType = "application/json";

            var inputJson = Newtonsoft.Json.JsonConvert.SerializeObject(purchase, Newtonsoft.Json.Formatting.None);
            var encodedData = System.Text.Encoding.UTF8.GetBytes(inputJson);
            httpWebRequest.ContentLength = encodedData.Length;
            using (var requestStream = httpWebRequest.GetRequestStream())
            {
                requestStream.Write(encodedData, 0, encodedData.Length);
            }


            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var responseStream = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var responseString = responseStream.ReadToEnd();
                    AppLog.Info($"CalculateLoyalty response = {responseString}");
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<CalculateLoyaltyResponse>(responseString);
                }

                return result;
            }
            catch (WebException)
            {
            }
            return result;
        }

        /// <summary>
        /// Mirrors the calculation call against the registration endpoint, including logging the
        /// raw reply. On a WebException from GetResponse it returns an empty
        /// RegisterPurchaseResponse whose StatusCode is null.
        /// </summary>
        private RegisterPurchaseResponse RegisterPurchase(string clientId, RequestPurchase purchase)
        {
            AllowSsl();

            RegisterPurchaseResponse result = new RegisterPurchaseResponse();
            var baseUri = "api/v1/Purchase/RegisterPurchase/" + clientId;

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url + baseUri);

            httpWebRequest.Method = "POST";
            httpWebRequest.Headers.Add("APIToken", token);
            httpWebRequest.ContentType = "application/json";

            var inputJson = Newtonsoft.Json.JsonConvert.SerializeObject(purchase, Newtonsoft.Json.Formatting.None);
            var encodedData = System.Text.Encoding.UTF8.GetBytes(inputJson);
            httpWebRequest.ContentLength = encodedData.Length;
            using (var requestStream = httpWebRequest.GetRequestStream())
            {
                requestStream.Write(encodedData, 0, encodedData.Length);
            }

            try
            {
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var responseStream = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var responseString = responseStream.ReadToEnd();
                    AppLog.Info($"RegisterPurchase response = {responseString}");
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<RegisterPurchaseResponse>(responseString);
                }

                return result;
            }
            catch (WebException)
            {
            }
            return result;
        }

        /// <summary>
        /// Puts the single campaign id into ApplyLoyaltyCampaignIds as given, null or empty
        /// included, and maps each tile to a product. ExternalTransactionId is left unset.
        /// </summary>
        private RequestPurchase GetPurchaseRequest(List<TilesVM> products, string campaignId)
        {
            RequestPurchase purchase = new RequestPurchase();
            purchase.ApplyLoyaltyCampaignIds = new List<string>();
            purchase.ApplyLoyaltyCampaignIds.Add(campaignId);

            purchase.Products = new List<SWProduct>();
            foreach (var item in products)
            {
                SWProduct product = new SWProduct();
                product.ProductId = item.ProductId.ToString();
                product.ProductName = item.ProductName;
                product.ProductGroupId = item.GroupId.ToString();
                product.ProductGroupName = item.GroupName;
                product.Quantity = item.Quantity;
                product.UnitPriceInclVat = item.BillUnitProductPriceInclVat;
                product.Discount = item.TotalDiscount;
                product.Vat = (double)item.VatRatePercent;
                // Every product is sent with the currency code NOK, whatever the tile.
                product.CurrencyCode = "NOK";
                purchase.Products.Add(product);
            }
            return purchase;

        }

        /// <summary>
        /// The first call on an instance fetches the token before the lookup.
        /// </summary>
        public ClientInfoResponse GetInfoByPhoneNumber(string phoneNumber)
        {
            return GetClientInfoByPhoneNumber(phoneNumber, token);
        }

        /// <summary>
        /// Stores the client id and the built request before sending, so the next RegisterPurchase
        /// sends exactly this body. Calling again replaces both with the newest basket and
        /// campaign.
        /// </summary>
        public CalculateLoyaltyResponse CalculateLoyalty(string clientId, string campaignId,
            List<TilesVM> _listTileProduct)
        {
            SelectedClientId = clientId;
            PurchaseRequest = GetPurchaseRequest(_listTileProduct, campaignId);
            return CalculateLoyalty(clientId, PurchaseRequest);
        }

        /// <summary>
        /// Returns null when no calculation is stored. After sending, PurchaseRequest is cleared
        /// even if the server call failed with a WebException, so a repeat call without a new
        /// calculation returns null. SelectedClientId is kept.
        /// </summary>
        public RegisterPurchaseResponse RegisterPurchase()
        {
            if (string.IsNullOrEmpty(SelectedClientId) || PurchaseRequest == null)
            {
                return null;
            }
            var result = RegisterPurchase(SelectedClientId, PurchaseRequest);
            PurchaseRequest = default;
            return result;
        }
    }
}
