using System;
using System.Linq;
using BriraDor;
using RentaRa.Common;

namespace RentaRa.Model
{
    /// <summary>
    /// The sellers' logins at this POS (LoginHistory).
    /// </summary>
    public class LoginModel
    {
        /// <summary>
        /// Records that the seller now logged in (UserInfoDTO) logged in at this POS.
        /// </summary>
        public void SaveLoginHistory()
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    baseDA.PTDB.LoginHistory.Add(new LoginHistory
                    {
                        UserId = UserInfoDTO.SellerId,
                        PosId = PosHandler.PosId,
                        LoginDateTime = ApplicationVariables.ServerDateTime
                    });
                    baseDA.PTDB.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("LoginModel", "SaveLoginHistory", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Records the logout of the seller now logged in (UserInfoDTO): closes the seller's last open login at this POS.
        /// </summary>
        public void SaveLogoutDateTime()
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    var login = baseDA.PTDB.LoginHistory
                        .Where(l => l.UserId == UserInfoDTO.SellerId && l.PosId == PosHandler.PosId && l.LogoutDateTime == null)
                        .OrderByDescending(l => l.LoginDateTime).FirstOrDefault();
                    if (login != null)
                    {
                        login.LogoutDateTime = ApplicationVariables.ServerDateTime;
                        baseDA.PTDB.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("LoginModel", "SaveLogoutDateTime", ex.ToString(), "");
            }
        }
    }
}
