/*
 * Returns the lock state under "data" after a lock request; LockBoardDTO is also reused by the
 * board info and unlock responses.
 */
using Newtonsoft.Json;
using TelreVo.DTO;
using System;

namespace TelreVo.DTO.BoardManagement
{
    public class LockBoardDTO
    {
        [JsonProperty("locked")]        public bool IsLocked { get; set; }
        [JsonProperty("posNumber")]     public string LockedByPosNumber { get; set; }
        [JsonProperty("lockedAt")]      public DateTime? LockedAt { get; set; }
        /// <summary>
        /// Extra flag beyond IsBoardLockedDTO's three fields; it defaults to false when absent from
        /// the JSON.
        /// </summary>
        [JsonProperty("isImmutableLock")] public bool IsImmutableLock { get; set; }

        public LockBoardDTO() { }
    }

    public class PostLockBoardResponse : ApiResponse
    {
        [JsonProperty("data")]
        public LockBoardDTO LockData { get; set; }

        public PostLockBoardResponse() { }
    }
}
