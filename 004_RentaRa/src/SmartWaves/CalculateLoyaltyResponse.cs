/*
 * Envelope the calculation reply is deserialized into. The constructor presets Data to an empty
 * payload, so a new instance starts with non-null Data.
 */
namespace RentaRa.SmartWaves
{
    public class CalculateLoyaltyResponse
    {
        public string Id { get; set; }
        public string StatusCode { get; set; }
        public string Message { get; set; }
        public CalculateLoyaltyResponseData Data { get; set; }
        public CalculateLoyaltyResponse()
        {
            Data = new CalculateLoyaltyResponseData();
        }
    }
}
