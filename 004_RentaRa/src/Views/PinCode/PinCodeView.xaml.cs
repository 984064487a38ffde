using GalaSoft.MvvmLight.Messaging;
using RentaRa.ViewModel.PinCode;
using System.Windows;

namespace RentaRa.Views.PinCode
{
    /// <summary>
    /// Interaction logic for PinCodeView.xaml: the pin code of the basket's user, entered on a number pad.
    /// </summary>
    public partial class PinCodeView : Window
    {
        public PinCodeView(PinCodeSettings settings)
        {
            InitializeComponent();
            Messenger.Default.Send(settings, nameof(PinCodeViewModel));
            Messenger.Default.Send<Window>(this, nameof(PinCodeViewModel));
        }
    }
}
