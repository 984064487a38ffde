/*
 * Keyboard button that, once built from its XAML, publishes itself through the default MVVM Light
 * messenger under a shared token.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// Interaction logic for UcCustomKeyboardButton.xaml
    /// </summary>
    public partial class ucCustomKeyboardButton : Button
    {
        public ucCustomKeyboardButton()
        {
            InitializeComponent();
            // Sent after InitializeComponent, so receivers get a fully built button.
            Messenger.Default.Send(this, "CustomKeyBoardViewModel");
           
        }
    }
}
