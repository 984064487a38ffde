/*
 * Base header shared by the Verifone reconciliation and Z-report models, holding terminal location
 * and session details.
 */
namespace RentaRa.Model
{
    public class VerifoneTerminalInfo
    {
        #region Properties 

        public string Department { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string OrganisationNumber { get; set; }
        /// <summary>
        /// Date and time are kept as separate strings, not as parsed values.
        /// </summary>
        public string Date { get; set; }
        public string Time { get; set; }
        public string Currency { get; set; }
        public string BaxNumber { get; set; }

        #endregion
    }
}
