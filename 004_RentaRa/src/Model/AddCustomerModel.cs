using System;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.Model
{
    /// <summary>
    /// Adds a customer to this POS's database (a quick add from the phone number, e.g. for SmartWaves).
    /// </summary>
    public class AddCustomerModel
    {
        /// <summary>
        /// Inserts the customer and gives its new uuid, or an empty uuid when it could not be saved.
        /// </summary>
        public Guid InsertCustomer(CustomersVM customer)
        {
            try
            {
                using (var dataAccess = new BaseDA())
                {
                    var row = new Customers
                    {
                        CustomerUuid = Guid.NewGuid(),
                        CustomerName = customer.CustomerName,
                        Address = customer.Address,
                        ZipCode = customer.ZipCode,
                        Location = customer.Location,
                        PhoneNumber = customer.PhoneNumber,
                        Email = customer.Email,
                        Comment = customer.Comments,
                        CustomerGroupId = customer.CustomerGroupId,
                        IsSmartWaves = customer.IsSmartWaves,
                        IsActive = true,
                        IsDeleted = false,
                        CreatedDateTime = DateTime.Now,
                        CreatedBy = UserInfoDTO.SellerId
                    };
                    dataAccess.PTDB.Customers.Add(row);
                    dataAccess.PTDB.SaveChanges();
                    return row.CustomerUuid;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("AddCustomerModel", "InsertCustomer", ex.ToString(), "");
                return Guid.Empty;
            }
        }
    }
}
