namespace RentaRa.Model
{
    public class SearchCustomersModel
    {
        /// <summary>
        /// Whether the POS lets the seller add customers (POS setting).
        /// </summary>
        public bool isAddCustAllowed()
        {
            return Common.PosHandler.IsAllowAddCustomer;
        }
    }
}
