/*
 * Envelope the purchase registration reply is deserialized into. Data starts as an empty
 * RegisterPurchaseResponseData.
 */
namespace RentaRa.SmartWaves
{
    public class RegisterPurchaseResponse
    {
        public string Id { get; set; }
        public string StatusCode { get; set; }
        public string Message { get; set; }
        public RegisterPurchaseResponseData Data { get; set; }
        public RegisterPurchaseResponse()
        {
            Data = new RegisterPurchaseResponseData();
        }
    }
}
