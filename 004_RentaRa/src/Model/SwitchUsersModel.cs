/*
 * Finds the user whose card number matches, who must be active and not deleted, and returns only
 * their id, name and group as a UsersVM. No match gives null, and so does any error, which is
 * logged first.
 */
using System;
using System.Linq;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.Model
{
    public class SwitchUsersModel
    {
        /// <summary>
        /// The active user whose login card has this number, or null.
        /// </summary>
        public UsersVM SearchUserByCardNumber(string cardNumber)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // Without ordering, a card number on several active users returns whichever
                    // row the database yields first.
                    return baseDA.PTDB.Users
                        .Where(u => u.CardNumber == cardNumber && u.IsActive && !u.IsDeleted)
                        .Select(u => new UsersVM { UserId = u.UserId, UserName = u.UserName, UserGroupId = u.UserGroupId })
                        .FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SwitchUsersModel", "SearchUserByCardNumber", ex.ToString(), "");
                return null;
            }
        }
    }
}
