/*
 * Builds the Adyen SDK configuration for a payment terminal. The endpoint is the POS connection
 * value over HTTPS on port 8443 with the nexo path, the merchant account is the company name and
 * POS ID joined by " - ", and the environment follows the server flags.
 */
using Adyen;
using Adyen.Model.Enum;
using RentaRa.Common;
using System;

namespace RentaRa.Model.AdyenTerminal
{
    class AdyenConfig
    {
        public Adyen.Config Config { get; }

        /// <summary>
        /// The test flag is checked before the live flag, so test wins if both are set; if neither
        /// is set, Config stays null.
        /// </summary>
        public AdyenConfig()
        {
            if (ApplicationVariables.IsTestServer)
            {
                Config = new Adyen.Config()
                {
                    Endpoint = "https://" + PosHandler.PointConnectionValue + ":8443/nexo",
                    Environment = Adyen.Model.Enum.Environment.Test,
                    MerchantAccount = DepartmentHandler.CompanyName + " - " + PosHandler.PosId,
                    HttpRequestTimeout = 30000
                };
            }
            else if (ApplicationVariables.IsLiveServer)
            {
                Config = new Adyen.Config()
                {
                    Endpoint = "https://" + PosHandler.PointConnectionValue + ":8443/nexo",
                    Environment = Adyen.Model.Enum.Environment.Live,
                    MerchantAccount = DepartmentHandler.CompanyName + " - " + PosHandler.PosId,
                    HttpRequestTimeout = 30000
                };
            }
        }
    }
}
