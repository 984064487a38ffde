/*
 * Wraps the back office's room, table, lock and parked-product endpoints in typed calls that all
 * go through one request path. Each public method builds a relative path with its query values
 * escaped, and MakeRequest joins it to the base URL, sends it with the cached access token and
 * returns the typed answer. The token is shared state: a login call fetches it on the first
 * request and again whenever an answer is flagged unauthorized, after which the request is resent
 * once. Answers with a false status are logged and still returned to the caller.
 */
using TelreVo.Common;
using TelreVo.DTO;
using TelreVo.DTO.BoardManagement;
using TelreVo.Extensions;
using System;
using System.Collections.Generic;

namespace TelreVo
{
    /// <summary>
    /// Back-office calls of the board (table) management: rooms, visuals, board locks, parked products.
    /// Logs in with the API user to get its access token and logs in again when the back office answers unauthorized.
    /// </summary>
    public class BoardManagementSyncClass
    {
        private readonly string _apiUsername;
        private readonly string _apiPassword;
        private readonly string _apiUrl;
        private readonly string _apiHeaderName;
        private readonly string _apiHeaderValuePrefix;
        /// <summary>
        /// Empty until the first request logs in, then kept between calls and replaced whenever the
        /// back office answers unauthorized.
        /// </summary>
        private string _accessToken;

        /// <summary>
        /// Only stores the settings and does not log in, so a wrong user name or password first
        /// shows up on the first request.
        /// </summary>
        public BoardManagementSyncClass(string apiUsername, string apiPassword, string apiUrl, string apiHeaderName, string apiHeaderValuePrefix)
        {
            _apiUsername = apiUsername;
            _apiPassword = apiPassword;
            _apiUrl = apiUrl;
            _apiHeaderName = apiHeaderName;
            _apiHeaderValuePrefix = apiHeaderValuePrefix;
        }

        #region Rooms

        public GetRoomsResponse MakeGetRoomsListRequest()
        {
            return MakeRequest<GetRoomsResponse>(ApiRequest.GetMethod, "api/v1/rooms");
        }

        public GetRoomVisualsResponse MakeGetRoomVisualsRequest(int roomId)
        {
            return MakeRequest<GetRoomVisualsResponse>(ApiRequest.GetMethod, $"api/v1/rooms/{roomId}/visuals");
        }

        #endregion

        #region Boards

        public GetBoardInfoResponse MakeGetBoardInfoRequest(int boardId)
        {
            return MakeRequest<GetBoardInfoResponse>(ApiRequest.GetMethod, $"api/v1/tables/{boardId}");
        }

        public GetIsBoardLockedResponse MakeGetIsBoardLockedRequest(int boardId)
        {
            return MakeRequest<GetIsBoardLockedResponse>(ApiRequest.GetMethod, $"api/v1/tables/{boardId}/lock");
        }

        public GetIsEveryBoardFreeResponse MakeGetIsEveryBoardFreeRequest()
        {
            return MakeRequest<GetIsEveryBoardFreeResponse>(ApiRequest.GetMethod, "api/v1/tables/free");
        }

        public GetListOfBoardsIdByBoardNumberResponse MakeGetListOfBoardIdsByBoardNumberRequest(int boardNumber)
        {
            return MakeRequest<GetListOfBoardsIdByBoardNumberResponse>(ApiRequest.GetMethod, $"api/v1/tables?tableNumber={boardNumber}");
        }

        public GetParkedOrdersPaidViaBackOfficeResponse MakeGetParkedOrdersPaidViaBackOfficeRequest()
        {
            return MakeRequest<GetParkedOrdersPaidViaBackOfficeResponse>(ApiRequest.GetMethod, "api/v1/tables/paid");
        }

        public PostMoveBoardResponse MakePostMoveBoardRequest(int sourceBoardId, int targetBoardId, string posNumber)
        {
            // Both board ids go in the path and the POS number goes in the query; a null posNumber
            // is sent as an empty value through Escape.
            return MakeRequest<PostMoveBoardResponse>(ApiRequest.PostMethod, $"api/v1/tables/{sourceBoardId}/move/{targetBoardId}?posNumber={Escape(posNumber)}");
        }

        public ApiResponse MakePostSetBoardStatusRequest(int boardId, string status)
        {
            return MakeRequest<ApiResponse>(ApiRequest.PostMethod, $"api/v1/tables/{boardId}/status?status={Escape(status)}");
        }

        #endregion

        #region Board locks

        public PostLockBoardResponse MakePostLockBoardRequest(int boardId, string posNumber, bool isImmutableLock)
        {
            // bool.ToString gives "True" or "False", which is lowered here so the query carries
            // true or false.
            return MakeRequest<PostLockBoardResponse>(ApiRequest.PostMethod,
                $"api/v1/tables/{boardId}/lock?posNumber={Escape(posNumber)}&isImmutableLock={isImmutableLock.ToString().ToLowerInvariant()}");
        }

        public PostUnlockBoardResponse MakePostUnlockBoardRequest(int boardId, string posNumber)
        {
            return MakeRequest<PostUnlockBoardResponse>(ApiRequest.PostMethod, $"api/v1/tables/{boardId}/unlock?posNumber={Escape(posNumber)}");
        }

        public PostLockBoardResponse MakePostCaptureBoardControlRequest(int boardId, string posNumber)
        {
            // Shares the lock response type and differs from MakePostLockBoardRequest only in its
            // path and in sending no lock kind.
            return MakeRequest<PostLockBoardResponse>(ApiRequest.PostMethod, $"api/v1/tables/{boardId}/capture?posNumber={Escape(posNumber)}");
        }

        public PostLockBoardResponse MakePostLockBoardByVippsOrderGeneratorRequest(int boardId, string posNumber, string boardStatus)
        {
            return MakeRequest<PostLockBoardResponse>(ApiRequest.PostMethod,
                $"api/v1/tables/{boardId}/vippslock?posNumber={Escape(posNumber)}&status={Escape(boardStatus)}");
        }

        #endregion

        #region Parked products

        public PostSendProductsResponse MakePostAddProductsRequest(int boardId, string posNumber, IList<ParkedOrderDTO> parkedOrders)
        {
            // The parked orders travel in the request body, not in the query; add and edit send
            // the same body type and differ only in the path.
            return MakeRequest<PostSendProductsResponse>(ApiRequest.PostMethod, $"api/v1/tables/{boardId}/products?posNumber={Escape(posNumber)}",
                new PostSendProductsRequestBody { ParkedOrdersToSend = parkedOrders });
        }

        public PostSendProductsResponse MakePostEditProductsRequest(int boardId, string posNumber, IList<ParkedOrderDTO> parkedOrders)
        {
            return MakeRequest<PostSendProductsResponse>(ApiRequest.PostMethod, $"api/v1/tables/{boardId}/products/edit?posNumber={Escape(posNumber)}",
                new PostSendProductsRequestBody { ParkedOrdersToSend = parkedOrders });
        }

        public PostMoveProductsResponse MakePostMoveProductsRequest(int sourceBoardId, int targetBoardId, string posNumber, IList<ParkedOrderDTO> sourceParkedOrders, IList<ParkedOrderDTO> targetParkedOrders)
        {
            // The source and target lists go in one body, so both boards' product states are sent
            // in a single call.
            return MakeRequest<PostMoveProductsResponse>(ApiRequest.PostMethod, $"api/v1/tables/{sourceBoardId}/products/move/{targetBoardId}?posNumber={Escape(posNumber)}",
                new PostMoveProductsRequestBody { SourceParkedOrders = sourceParkedOrders, TargetParkedOrders = targetParkedOrders });
        }

        #endregion

        #region Request

        /// <summary>
        /// Every public call goes through here in this order: log in if there is no token, send,
        /// and on an unauthorized answer log in again and resend once. A second unauthorized answer
        /// is not retried but returned. The URL is _apiUrl followed directly by apiMethod, which
        /// has no leading slash, so _apiUrl has to end with one. body stays null for the GET calls
        /// and for the POST calls that have no body.
        /// </summary>
        private TResponse MakeRequest<TResponse>(string method, string apiMethod, object body = null) where TResponse : ApiResponse, new()
        {
            if (string.IsNullOrEmpty(_accessToken))
            {
                GetAccessToken();
            }

            var response = ApiRequest.Send<TResponse>(ApiRequest.Create(_apiUrl + apiMethod, method, _apiHeaderName, _apiHeaderValuePrefix, _accessToken), body);
            if (response.isUnauthorized)
            {
                GetAccessToken();
                response = ApiRequest.Send<TResponse>(ApiRequest.Create(_apiUrl + apiMethod, method, _apiHeaderName, _apiHeaderValuePrefix, _accessToken), body);
            }

            if (!response.status)
            {
                // Failures are logged, not thrown, so callers have to check status on the returned
                // object themselves.
                AppLog.Error("BoardManagementSyncClass", "MakeRequest", $"{method} {apiMethod}: error code - {response.code} || error - {response.message}", "");
            }
            return response;
        }

        /// <summary>
        /// Logs in without the auth header, sending user name and password as the body, and stores
        /// whatever token comes back; if it is null or empty, the next MakeRequest logs in again
        /// before sending.
        /// </summary>
        private void GetAccessToken()
        {
            var response = ApiRequest.Send<GetAccessToken>(ApiRequest.Create(_apiUrl + "api/v1/login", ApiRequest.PostMethod, null, null, null),
                new { username = _apiUsername, password = _apiPassword });
            _accessToken = response.Token;
        }

        /// <summary>
        /// Makes a value fit for a query string, for example "POS 1" becomes "POS%201"; null is
        /// treated as an empty string instead of throwing.
        /// </summary>
        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        #endregion
    }
}
