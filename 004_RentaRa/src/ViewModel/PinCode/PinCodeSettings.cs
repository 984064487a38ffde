/*
 * Carries the user name that PinCodeViewModel shows when a pin prompt opens.
 */
namespace RentaRa.ViewModel.PinCode
{
    public class PinCodeSettings
    {
        public PinCodeSettings(string userName)
        {
            UserName = userName;
        }

        public string UserName { get; }
    }
}
