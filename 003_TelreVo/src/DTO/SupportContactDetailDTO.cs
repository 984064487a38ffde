/*
 * Holds one support contact: an id, a name, an email and a phone number.
 */
namespace TelreVo.DTO
{
    public class SupportContactDetailDTO
    {
        public int id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
    }
}
