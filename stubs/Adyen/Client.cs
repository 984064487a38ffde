// Stand-in for Adyen's .NET library: the client, its configuration and the encryption details of the local terminal API.
namespace Adyen.Model.Enum
{
    public enum Environment
    {
        Test,
        Live
    }
}

namespace Adyen
{
    public class Config
    {
        public string Endpoint { get; set; }
        public Model.Enum.Environment Environment { get; set; }
        public string MerchantAccount { get; set; }
        public int HttpRequestTimeout { get; set; }
    }

    public class Client
    {
        public Client(Config config)
        {
            Config = config;
        }

        internal Config Config { get; private set; }
    }
}

namespace Adyen.Security
{
    public class EncryptionCredentialDetails
    {
        public int AdyenCryptoVersion { get; set; }
        public string KeyIdentifier { get; set; }
        public int KeyVersion { get; set; }
        public string Password { get; set; }
    }
}
