/*
 * Pairs a message text with its MessengerType value.
 */
namespace RentaRa.Common
{
    public class MessengerHelper
    {
        #region Public Fields

        public MessengerType type;
        public string Message;

        #endregion Public Fields
    }
}
