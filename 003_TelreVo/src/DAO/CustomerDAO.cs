/*
 * Reads one customer row from the local database by its uuid and copies its columns into a
 * CustomerDTO inside the query, so only those fields are selected. The database context lives only
 * for the call. Any exception is logged and turned into a null result, so null means either no
 * match or a failure.
 */
using System;
using System.Linq;
using TelreVo.Common;
using TelreVo.DTO;

namespace TelreVo.DAO
{
    public class CustomerDAO : BaseDA
    {
        /// <summary>
        /// The customer with the given uuid as the back office knows it; null when there is none.
        /// </summary>
        public CustomerDTO GetCustomer(Guid customerUuid)
        {
            using (Controller controller = new Controller())
            {
                try
                {
                    // FirstOrDefault yields null when no row has that uuid; customer_vouchers is
                    // left unset.
                    return controller.PTDB.Customers.Where(cu => cu.CustomerUuid == customerUuid).Select(cu => new CustomerDTO
                    {
                        customerId = cu.CustomerId,
                        customerUuid = cu.CustomerUuid,
                        name = cu.CustomerName,
                        address = cu.Address,
                        zip = cu.ZipCode,
                        location = cu.Location,
                        phoneNumber = cu.PhoneNumber,
                        email = cu.Email,
                        comment = cu.Comment,
                        customerGroupId = cu.CustomerGroupId,
                        expiryDate = cu.ExpiryDate,
                        isActive = cu.IsActive,
                        isDeleted = cu.IsDeleted,
                        createdAt = cu.CreatedDateTime,
                        createdBy = cu.CreatedBy,
                        updatedAt = cu.UpdatedDateTime,
                        updatedBy = cu.UpdatedBy
                    }).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    AppLog.Error("CustomerDAO", "GetCustomer", ex.ToString(), "");
                    return null;
                }
            }
        }
    }
}
