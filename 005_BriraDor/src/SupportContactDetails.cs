/*
 * Holds one support contact record: an id, name, email address and phone number.
 */
namespace BriraDor
{
    public partial class SupportContactDetails
    {
        public int SupportContactDetailsId { get; set; }
        public string SupportName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}
