/*
 * Holds a user account: login name, first and last name, user group id, PIN code, and separate
 * active and deleted flags.
 */
namespace BriraDor
{
    public partial class Users
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int UserGroupId { get; set; }
        public string PinCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
