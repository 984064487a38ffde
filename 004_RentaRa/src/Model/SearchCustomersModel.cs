using System;
using System.Collections.Generic;
using System.Linq;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.Model
{
    public class SearchCustomersModel
    {
        /// <summary>
        /// Whether the POS lets the seller add customers (POS setting), as the visibility of the add-customer button.
        /// </summary>
        public string isAddCustAllowed()
        {
            return Common.PosHandler.IsAllowAddCustomer ? "Visible" : "Collapsed";
        }

        /// <summary>
        /// The active customers whose name or phone number holds the text, by name.
        /// </summary>
        public List<CustomersVM> SearchCustomers(string text)
        {
            try
            {
                text = (text ?? string.Empty).Trim();
                using (var baseDA = new BaseDA())
                {
                    return baseDA.PTDB.Customers.Where(c => c.IsActive && !c.IsDeleted && (c.CustomerName.Contains(text) || c.PhoneNumber.Contains(text)))
                        .OrderBy(c => c.CustomerName).ToList().Select(TilesModel.MapCustomer).ToList();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SearchCustomersModel", "SearchCustomers", ex.ToString(), "");
                return new List<CustomersVM>();
            }
        }
    }
}
