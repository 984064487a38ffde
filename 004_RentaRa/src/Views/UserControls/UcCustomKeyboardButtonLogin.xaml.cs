/*
 * Login keyboard button that, once built, publishes itself through the default MVVM Light
 * messenger under the same token as the other keyboard button.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// Interaction logic for UcCustomKeyboardButtonLogin.xaml
    /// </summary>
    public partial class ucCustomKeyboardButtonLogin : Button
    {
        public ucCustomKeyboardButtonLogin()
        {
            InitializeComponent();
            // Sent after InitializeComponent, so receivers get a fully built button.
            Messenger.Default.Send(this, "CustomKeyBoardViewModel");
           
        }
    }
}
