/*
 * Envelope the phone-number lookup reply is deserialized into. Data is preset to an empty
 * ClientInfo.
 */
namespace RentaRa.SmartWaves
{
    public class ClientInfoResponse
    {
        public string Id { get; set; }
        public string StatusCode { get; set; }
        public string Message { get; set; }
        public ClientInfo Data { get; set; }

        public ClientInfoResponse()
        {
            Data = new ClientInfo();
        }
    }
}
