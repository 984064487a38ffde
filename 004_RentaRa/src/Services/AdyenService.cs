/*
 * Fetches the Adyen terminal settings for the current POS with a blocking GET and maps them into
 * an AdyenInfo. GetAdyenInfo starts the request, and TryGetAdyenInfoFromResponse turns the raw
 * WebResponse into an AdyenInfoResponse. When a WebException surfaces while the body is read,
 * ErrorGetAdyenInfo tries to recover a body from it. Every failure path ends in an
 * AdyenInfoResponse rather than null, so the caller always gets an AdyenInfo object, left empty
 * when nothing usable was read.
 */
namespace RentaRa.Services
{
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using Common;
    using Model.AdyenTerminal;

    public class AdyenService : ApiServiceBase
    {
        public AdyenService(string accessToken, string mainUrl, string headerName, string headerValuePrefix) : base(accessToken, mainUrl, headerName, headerValuePrefix)
        {
        }

        /// <summary>
        /// Expression-bodied, so PosHandler.PosId is read again on every access rather than fixed
        /// when the service is built.
        /// </summary>
        public override string ApiMethod => $"api/v3/adyen/settings/pos/{PosHandler.PosId}";

        public override string ContentType => "application/json";

        public override string RequestMethod => GetMethod;

        /// <summary>
        /// The AdyenInfo fields stay unset when status is false or data is null, and only a false
        /// status is written to the log.
        /// </summary>
        public AdyenInfo GetAdyenInfo()
        {
            AdyenInfoResponse response = StartGetAdyenInfo();
            var info = new AdyenInfo();
            if (response.status)
            {
                if (response.data != null)
                {
                    info.KeyIdentifier = response.data.keyIdentifier;
                    info.TerminalId = response.data.terminalId;
                    info.Password = response.data.password;
                }
            }
            else
            {
                AppLog.Error(GetType().Name, "GetAdyenInfoAsync", "Error when get adyenInfo info: \t" + "error code - " + response.code + " || error - " + response.message);
            }

            return info;
        }

        private AdyenInfoResponse StartGetAdyenInfo()
        {
            // A GET carries no body, so an empty byte array is handed to CreateRequest.
            var bytes = new byte[0];
            HttpWebRequest request = CreateRequest(bytes);
            AllowSsl();
            // Runs the asynchronous call on the thread pool and blocks until it finishes, so this
            // method is synchronous for its callers.
            WebResponse response = Task.Run(() => GetResponseFromRequest(request)).GetAwaiter().GetResult();
            return TryGetAdyenInfoFromResponse(response);
        }

        private AdyenInfoResponse TryGetAdyenInfoFromResponse(WebResponse response)
        {
            AdyenInfoResponse getResponse = null;
            if (response != null)
            {
                try
                {
                    // A 401 becomes a marker response with isUnauthorized set, and its body is not
                    // read; a response with any other status is deserialized.
                    getResponse = ((HttpWebResponse)response).StatusCode == HttpStatusCode.Unauthorized
                        ? new AdyenInfoResponse { isUnauthorized = true }
                        : GetAdyenInfoFromResponse(response);
                }
                catch (WebException webException)
                {
                    // When the error body cannot be read or parsed, a failed response carrying the
                    // exception message takes its place.
                    getResponse = ErrorGetAdyenInfo(webException) ?? new AdyenInfoResponse
                    {
                        message = webException.Message,
                        status = false
                    };
                    // Unauthorized results are kept out of the error log.
                    if (!getResponse.status)
                        if (!getResponse.isUnauthorized)
                        {
                            AppLog.Error(GetType().Name, "TryGetAdyenInfoFromResponse", webException.ToString());
                        }
                }

            }

            // Covers a null WebResponse and a null parse result, such as one from a missing
            // stream, so callers never receive null.
            return getResponse ?? new AdyenInfoResponse
            {
                message = "Null response",
                status = false
            };
        }

        private AdyenInfoResponse GetAdyenInfoFromResponse(WebResponse response)
        {
            Stream responseStream = response.GetResponseStream();
            // A null returned here is absorbed by the fallback at the end of
            // TryGetAdyenInfoFromResponse.
            if (responseStream == null)
            {
                return null;
            }

            using (var reader = new StreamReader(responseStream))
            {
                string responseJson = reader.ReadToEnd();
                return DeserializeDto<AdyenInfoResponse>(responseJson);
            }
        }

        private AdyenInfoResponse ErrorGetAdyenInfo(WebException exception)
        {
            AdyenInfoResponse errorResponse = null;
            using (WebResponse response = exception.Response)
            {
                var httpResponse = (HttpWebResponse)response;
                // Casting a null Response gives null, so an exception without a response returns
                // null and the caller builds its own fallback.
                if (httpResponse != null)
                {
                    if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        errorResponse = new AdyenInfoResponse
                        {
                            isUnauthorized = true
                        };
                    }
                    else
                    {
                        errorResponse = GetAdyenInfoFromResponse(httpResponse);
                    }
                }
            }

            return errorResponse;
        }
    }
}
