namespace RentaRa.ViewModel.Users
{
    /// <summary>
    /// A user (seller) of the POS, as a basket and the user switch show it.
    /// </summary>
    public class UserViewModel
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int UserGroupId { get; set; }
        public string DisplayName { get; set; }
    }
}
