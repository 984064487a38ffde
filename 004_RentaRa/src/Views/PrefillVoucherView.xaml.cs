/*
 * Builds its XAML, stores itself in a static field and publishes itself on the default messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for PrefillVoucherView.xaml
    /// </summary>
    public partial class PrefillVoucherView : Window
    {
        public static PrefillVoucherView prefill_voucher;
        public PrefillVoucherView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            // Assigned before Send; each new instance overwrites the previous one.
            prefill_voucher = this;
            Messenger.Default.Send(this, "PrefillVoucherViewModel");
            PTWindowStack.setWindow = PrefillVoucherWindow;
            PTWindowStack.HideWaitCursor();
        }
    }
}
