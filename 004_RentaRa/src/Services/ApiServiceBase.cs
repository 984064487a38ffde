/*
 * Builds and sends JSON HTTP requests for derived services. Each subclass supplies the endpoint
 * path, content type and verb, and the base joins them with the base URL and a header made from a
 * prefix and the trimmed token. The usual order is SerializeToBytes, then CreateRequest with those
 * bytes so ContentLength matches, then SendJsonToBoAsync to write the body, then
 * GetResponseFromRequest. One shared converter writes and reads dates as "yyyy-MM-dd HH:mm:ss" in
 * invariant culture. Errors are logged under the runtime type name, with a summary of the verb,
 * content type and endpoint.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RentaRa.Common;
using TelreVo.DTO;

namespace RentaRa.Services
{
    public abstract class ApiServiceBase
    {
        protected const string PostMethod = "POST";
        protected const string GetMethod = "GET";
        protected readonly string AccessToken;
        protected readonly string MainUrl;
        protected readonly string HeaderName;
        protected readonly string HeaderValuePrefix;
        protected readonly IsoDateTimeConverter IsoDateTimeConverter;

        public abstract string ApiMethod { get; }
        public abstract string ContentType { get; }
        public abstract string RequestMethod { get; }

        protected ApiServiceBase(string accessToken, string mainUrl, string headerName, string headerValuePrefix)
        {
            AccessToken = accessToken;
            MainUrl = mainUrl;
            HeaderName = headerName;
            HeaderValuePrefix = headerValuePrefix;
            // A single converter is used for both serializing and deserializing, so both
            // directions agree on the date format. Invariant culture keeps the separators fixed
            // whatever the machine locale.
            IsoDateTimeConverter = new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss", Culture = System.Globalization.CultureInfo.InvariantCulture };
        }

        protected void AllowSsl()
        {
            // These ServicePointManager settings are process-wide, so they apply to every
            // HttpWebRequest in the application, not just this service. The callback accepts a
            // certificate only when there are no policy errors.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }


        protected HttpWebRequest CreateRequest(byte[] bytesToSend)
        {
            var request = WebRequest.Create(MainUrl + ApiMethod) as HttpWebRequest;
            if (request == null)
            {
                return null;
            }

            request.Method = RequestMethod;
            request.ContentType = ContentType;
            // The body written later must be exactly this many bytes.
            request.ContentLength = bytesToSend.Length;
            // A prefix of "Bearer" and a token of " abc " give the header value "Bearer abc".
            request.Headers.Add(HeaderName, $"{HeaderValuePrefix} {AccessToken.Trim()}");

            return request;
        }

        protected async Task SendJsonToBoAsync(WebRequest request, byte[] bytesToSend)
        {
            using (var requestStream = await request.GetRequestStreamAsync().ConfigureAwait(false))
            {
                await requestStream.WriteAsync(bytesToSend, 0, bytesToSend.Length).ConfigureAwait(false);
            }
        }

        protected async Task<WebResponse> GetResponseFromRequest(WebRequest request)
        {
            WebResponse response = null;
            try
            {
                response = await request.GetResponseAsync();
            }
            catch (WebException e) when (e.Response != null)
            {
                SendLogError(e, "GetResponseFromRequest");
                response = e.Response;
            }
            catch (Exception e)
            {
                SendLogError(e, "GetResponseFromRequest");
            }

            return response;
        }


        protected byte[] SerializeToBytes(object dto)
        {
            var sendingJson = JsonConvert.SerializeObject(dto, Formatting.None, IsoDateTimeConverter);
            return Encoding.UTF8.GetBytes(sendingJson);
        }

        protected T DeserializeDto<T>(string inputJson) where T : ApiResponse
        {
            return JsonConvert.DeserializeObject<T>(inputJson, IsoDateTimeConverter);
        }

        protected void SendLogError(Exception ex, string methodError)
        {
            AppLog.Error(GetType().Name, $"{methodError}  + Details: {GetApiInfo}", ex.ToString(), "");
        }

        protected string GetApiInfo => $"RequestMethod: {RequestMethod}, ContentType: {ContentType}, ApiMethod: {ApiMethod}";
    }
}
