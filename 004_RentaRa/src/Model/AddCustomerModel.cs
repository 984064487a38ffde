using System;
using System.Linq;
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
        /// Saves the customer: a new one (no uuid yet) is inserted, one the database holds gets the details given.
        /// Gives its uuid, or an empty uuid when it could not be saved.
        /// </summary>
        public Guid SaveCustomer(CustomersVM customer)
        {
            if (customer.CustomerUuid == Guid.Empty)
            {
                return InsertCustomer(customer);
            }

            try
            {
                using (var dataAccess = new BaseDA())
                {
                    var row = dataAccess.PTDB.Customers.FirstOrDefault(c => c.CustomerUuid == customer.CustomerUuid);
                    if (row == null)
                    {
                        return Guid.Empty;
                    }

                    row.CustomerName = customer.CustomerName;
                    row.Address = customer.Address;
                    row.ZipCode = customer.ZipCode;
                    row.Location = customer.Location;
                    row.PhoneNumber = customer.PhoneNumber;
                    row.Email = customer.Email;
                    row.Comment = customer.Comments;
                    row.UpdatedDateTime = DateTime.Now;
                    row.UpdatedBy = UserInfoDTO.SellerId;
                    dataAccess.PTDB.SaveChanges();
                    return row.CustomerUuid;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("AddCustomerModel", "SaveCustomer", ex.ToString(), "");
                return Guid.Empty;
            }
        }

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
