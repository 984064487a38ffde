namespace RentaRa.Model.VM
{
    /// <summary>
    /// A user found by the card number the user logs in with.
    /// </summary>
    public class UsersVM
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public int UserGroupId { get; set; }
    }
}
