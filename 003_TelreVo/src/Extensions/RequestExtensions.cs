using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelreVo.Common;
using TelreVo.DTO;
using System.IO;
using System.Net;

namespace TelreVo.Extensions
{
    internal static class RequestExtensions
    {
        /// <summary>
        /// Writes the given json string to the request.
        /// </summary>
        /// <param name="request">Request to write to.</param>
        /// <param name="bytesToWrite">Bytes to write to the request.</param>
        internal static void WriteBodyToRequest(this HttpWebRequest request, byte[] bytesToWrite)
        {
            // Write json to request
            if (bytesToWrite != null)
                using (var s = request.GetRequestStream())
                    s.Write(bytesToWrite, 0, bytesToWrite.Length);
        }


        internal static HttpWebResponse TryGetResponseFromRequest(this HttpWebRequest request)
        {
            HttpWebResponse response = null;

            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // GetResponse throws WebException for error statuses such as 4xx and 5xx. The
                // attached response still carries the body, so it is returned like a success.
                var errorResponse = (HttpWebResponse)ex.Response;
                // Response is null when no reply arrived at all, e.g. a failed connection or a
                // timeout. The method then returns null, so callers must check.
                if (errorResponse != null)
                {
                    response = errorResponse;
                }
            }

            return response;
        }

        /// <summary>
        /// Gets the message from a response
        /// </summary>
        /// <param name="response">Response to get message from.</param>
        /// <returns>JSON form of message</returns>
        internal static string GetMessageFromResponse(this HttpWebResponse response)
        {
            // Disposing the reader also closes the response stream, which can be read only once,
            // so call this at most once per response.
            using (var streamReader = new StreamReader(response.GetResponseStream()))
                return streamReader.ReadToEnd();
        }

        /// <summary>
        /// Gets an object from a response
        /// </summary>
        /// <param name="response">Response to get object from.</param>
        /// <returns>Desered object.</returns>
        internal static ApiResponse GetObjectFromResponse<TEntity>(this HttpWebResponse response, out string json) where TEntity : ApiResponse
        {
            // The body is read once up front because the stream cannot be reread, and the same
            // text feeds the fallback below.
            var message = response.GetMessageFromResponse();

            try
            {
                var entityResponse = JsonConvert.DeserializeObject<TEntity>(message);
                json = message;
                return entityResponse;
            }
            catch
            {
                // json stays empty whenever the typed parse fails, even if the fallback succeeds.
                json = string.Empty;
                // If here, the receiving entity is different from body
                return ApiErrorHandling(message);
            }
        }

        /// <summary>
        /// Returns null when the body is not JSON that fits ApiResponse, so GetObjectFromResponse
        /// can also return null.
        /// </summary>
        private static ApiResponse ApiErrorHandling(string objectJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<ApiResponse>(objectJson);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Logs the given request.
        /// </summary>
        /// <param name="request">The request to log.</param>
        /// <param name="requestBodyJson">The request body as JSON.</param>
        internal static void LogRequest(this HttpWebRequest request, string requestBodyJson = "")
        {
            string receivedJsonString = string.Empty;

            if (!string.IsNullOrWhiteSpace(requestBodyJson))
            {
                // JToken.Parse throws on a non-blank body that is not valid JSON, so only JSON
                // text should be passed.
                string receivedJsonToken = JToken.Parse(requestBodyJson).ToString(Formatting.Indented);
                receivedJsonString = $"\nRequest json:\n{receivedJsonToken}\n";
            }

            AppLog.Info($"\nRequest info:" +
                      $"\n{JsonConvert.SerializeObject(request, Formatting.Indented)}\n" +
                      $"{(!string.IsNullOrEmpty(receivedJsonString) ? receivedJsonString : "")}");
        }

        internal static void LogResponse(this HttpWebResponse response, string responseBodyJson = "")
        {
            string receivedJsonString = string.Empty;

            if (!string.IsNullOrWhiteSpace(responseBodyJson))
            {
                // Throws on a non-blank body that is not valid JSON, as in LogRequest.
                string receivedJsonToken = JToken.Parse(responseBodyJson).ToString(Formatting.Indented);
                receivedJsonString = $"\nResponse json:\n{receivedJsonToken}\n";
            }

            AppLog.Info($"\nResponse info:" +
                      $"\n{JsonConvert.SerializeObject(response, Formatting.Indented)}\n" +
                      $"{(!string.IsNullOrEmpty(receivedJsonString) ? receivedJsonString : "")}");
        }
    }
}
