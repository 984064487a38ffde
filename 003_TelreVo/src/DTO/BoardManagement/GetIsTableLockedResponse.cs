/*
 * Reports a table's lock state under "data": whether it is locked, the POS number holding the lock
 * and when the lock was taken.
 */
using Newtonsoft.Json;
using System;
using TelreVo.DTO;

namespace TelreVo.DTO.BoardManagement
{
    public class IsBoardLockedDTO 
    {
        [JsonProperty("locked")]
        public bool IsLocked { get; set; }

        [JsonProperty("posNumber")]
        public string LockedByPosNumber { get; set; }

        /// <summary>
        /// Nullable, so a missing or null lockedAt in the JSON becomes null rather than
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("lockedAt")]
        public DateTime? LockedAt { get; set; }

        public IsBoardLockedDTO() { }
    }

    public class GetIsBoardLockedResponse : ApiResponse
    {
        [JsonProperty("data")]
        public IsBoardLockedDTO LockInfo { get; set; }

        public GetIsBoardLockedResponse() { }
    }
}
