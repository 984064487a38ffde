/*
 * Returns lock state under "data" in the same LockBoardDTO shape used when locking.
 */
using Newtonsoft.Json;
using TelreVo.DTO;

namespace TelreVo.DTO.BoardManagement
{
    public class PostUnlockBoardResponse : ApiResponse
    {
        [JsonProperty("data")]
        public LockBoardDTO LockData { get; set; }

        public PostUnlockBoardResponse() { }
    }
}
