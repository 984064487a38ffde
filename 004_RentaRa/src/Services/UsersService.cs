/*
 * Looks up active, non-deleted users by pin code or by id through a BaseDA context, and maps any
 * match to a view model with one shared mapper. It also checks a pin against an expected display
 * name. The pin lookup logs any failure and returns null, while the id lookup lets exceptions
 * reach the caller.
 */
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using RentaRa.Common;
using RentaRa.Mapper;
using RentaRa.ViewModel.Users;
using BriraDor;

namespace RentaRa.Services
{
    public class UsersService
    {
        /// <summary>
        /// One mapper instance serves every lookup made through this service object.
        /// </summary>
        private readonly PTMapper _mapper = new PTMapper();
        public bool IsPinCodeValid(string pinCode, UserViewModel userViewModel)
        {
            var user = GetUserFromPinCode(pinCode);
            // A null display name on the found user yields false rather than throwing; the
            // comparison is ordinal and case-sensitive, and a null userViewModel throws here.
            return user != null && user.DisplayName?.Equals(userViewModel.DisplayName) == true;
        }

        public UserViewModel GetUserFromPinCode(string pinCode)
        {
            try
            {
                using (var dataAccessBase = new BaseDA())
                {
                    // If several active users share a pin, the database's row order decides which
                    // one is returned.
                    var users = dataAccessBase.PTDB.Users.FirstOrDefault(n => n.PinCode == pinCode && n.IsActive && !n.IsDeleted);
                    if (users == null)
                    {
                        return null;
                    }

                    if (users.IsActive && !users.IsDeleted)
                    {
                        return _mapper.MapUser(users);
                    }
                }

                return null;
            }
            catch (DbEntityValidationException exception)
            {
                // Each property-level validation error is logged as its own entry before null is
                // returned.
                foreach (var eve in exception.EntityValidationErrors)
                {
                    foreach (var ive in eve.ValidationErrors)
                    {
                        AppLog.Error("LoginModel", "CheckLoginDetail(1)", $" == >Property: {ive.PropertyName}, Error: {ive.ErrorMessage}" ?? "", "");
                    }
                }

                return null;
            }
            catch (UpdateException ex)
            {
                AppLog.Error("LoginModel", "CheckLoginDetail(2)", ex.ToString(), "");
                return null;
            }
            catch (DbUpdateException ex)
            {
                AppLog.Error("LoginModel", "CheckLoginDetail(3)", ex.ToString(), "");
                return null;
            }
            catch (Exception ex)
            {
                AppLog.Error("LoginModel", "CheckLoginDetail(4)", ex.ToString(), "");
                return null;
            }
        }

        public UserViewModel GetUser(int userId)
        {
            // Unlike the pin lookup, nothing is caught here, so database errors propagate to the
            // caller.
            using (var dataAccessBase = new BaseDA())
            {
                var user = dataAccessBase.PTDB.Users.FirstOrDefault(n => n.UserId == userId && n.IsActive && !n.IsDeleted);

                if (user == null)
                {
                    return null;
                }

                if (user.IsActive && !user.IsDeleted)
                {
                    return _mapper.MapUser(user);
                }
            }

            return null;
        }
    }
}
