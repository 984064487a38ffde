/*
 * Copies a database user row into a UserViewModel. The mapping is one-way, and the mapper keeps no
 * state, so one instance can be reused.
 */
using RentaRa.ViewModel.Users;

namespace RentaRa.Mapper
{
    public class PTMapper
    {
        public UserViewModel MapUser(BriraDor.Users users)
        {
            // DisplayName comes from the login user name, not from the first and last names.
            UserViewModel userViewModel = new UserViewModel()
            {
                UserId = users.UserId,
                FirstName = users.FirstName,
                LastName = users.LastName,
                UserGroupId = users.UserGroupId,
                DisplayName = users.UserName
            };
            return userViewModel;
        }
    }
}
