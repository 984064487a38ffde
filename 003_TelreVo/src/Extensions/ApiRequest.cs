/*
 * Builds and sends one JSON HTTP call and hands back a TResponse instead of throwing. Create sets
 * the method, the JSON content type and Accept headers and an optional token header. Send then
 * serialises the body, logs and writes it, reads the response, and turns a null response, a 401, a
 * body of another type or an exception into a TResponse with status false or isUnauthorized set.
 * Logging goes through Log so that a logging failure cannot stop the call.
 */
using Newtonsoft.Json;
using TelreVo.Common;
using TelreVo.DTO;
using System;
using System.Net;
using System.Text;

namespace TelreVo.Extensions
{
    /// <summary>
    /// One back-office call: JSON over HttpWebRequest, the answer read as the ApiResponse the caller expects.
    /// </summary>
    internal static class ApiRequest
    {
        internal const string GetMethod = "GET";
        internal const string PostMethod = "POST";

        internal static HttpWebRequest Create(string url, string method, string headerName, string headerValuePrefix, string accessToken)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.ContentType = "application/json";
            request.Accept = "application/json";
            // With no header name no token header is sent; otherwise the value is prefix, a space
            // and the trimmed token, e.g. prefix "Bearer" and token " abc " give "Bearer abc".
            if (!string.IsNullOrEmpty(headerName))
            {
                request.Headers.Add(headerName, $"{headerValuePrefix} {accessToken?.Trim()}");
            }
            return request;
        }

        internal static TResponse Send<TResponse>(HttpWebRequest request, object body = null) where TResponse : ApiResponse, new()
        {
            try
            {
                string bodyJson = body == null ? string.Empty : JsonConvert.SerializeObject(body);
                byte[] bytesToWrite = body == null ? null : Encoding.UTF8.GetBytes(bodyJson);
                // Only POST gets a ContentLength, and a POST without a body sends length 0.
                if (request.Method == PostMethod)
                {
                    request.ContentLength = bytesToWrite?.Length ?? 0;
                }
                Log(() => request.LogRequest(bodyJson));
                request.WriteBodyToRequest(bytesToWrite);

                HttpWebResponse response = request.TryGetResponseFromRequest();
                if (response == null)
                {
                    return new TResponse { status = false, message = "Null response" };
                }
                using (response)
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // A 401 returns before the body is read, with the HTTP code and no
                        // message, so callers tell it apart from other failures by isUnauthorized.
                        return new TResponse { code = (int)response.StatusCode, isUnauthorized = true };
                    }
                    ApiResponse apiResponse = response.GetObjectFromResponse<TResponse>(out string json);
                    Log(() => response.LogResponse(json));
                    // If the parsed object is not a TResponse, a new one is built with status
                    // false, its message and its code, or the HTTP status code when there is no
                    // parsed object.
                    return apiResponse as TResponse ?? new TResponse { code = apiResponse?.code ?? (int)response.StatusCode, status = false, message = apiResponse?.message };
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("ApiRequest", "Send", request.RequestUri + " " + ex, "");
                // Any exception from serialising to reading becomes a failed TResponse carrying
                // only the message; the full exception and the URL go to the log.
                return new TResponse { status = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Writes the request or response to the log; a request that cannot be logged is still sent.
        /// </summary>
        private static void Log(Action log)
        {
            try
            {
                log();
            }
            catch (Exception ex)
            {
                AppLog.Error("ApiRequest", "Log", ex.Message, "");
            }
        }
    }
}
