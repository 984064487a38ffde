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
    }
}
