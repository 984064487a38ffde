namespace TelreVo.DTO
{
    /// <summary>
    /// The common part of every back-office answer.
    /// </summary>
    public class ApiResponse
    {
        public int code { get; set; }
        public bool status { get; set; }
        public string message { get; set; }
        public bool isUnauthorized { get; set; }
    }
}
