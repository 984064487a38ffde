/*
 * Declares two empty types; the response carries only what ApiResponse defines.
 */
using TelreVo.DTO;

namespace TelreVo.DTO.BoardManagement
{
    public class MoveTableDTO
    {
        public MoveTableDTO() { }
    }

    public class PostMoveBoardResponse : ApiResponse
    {
        public PostMoveBoardResponse() { }
    }
}
