/*
 * Builds its XAML, stores itself in a static field and publishes itself on the default messenger;
 * edits to the amount box are pushed into UseCustomerVoucherViewModel.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using RentaRa.ViewModel;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for UseCustomerVoucherIfCustomerView.xaml
    /// </summary>
    public partial class UseCustomerVoucherIfCustomerView : Window
    {
        public static UseCustomerVoucherIfCustomerView use_customer_voucher_if_customer_view;
        public UseCustomerVoucherIfCustomerView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            use_customer_voucher_if_customer_view = this;
            // Uses the same token string as UseCustomerVoucherView.
            Messenger.Default.Send(this, "UseCustomerVoucherViewModel");
            PTWindowStack.setWindow = UseCustomerVoucherIfCustomerWindow;
            PTWindowStack.HideWaitCursor();
        }

        private void txtHowMuchToUse_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (UseCustomerVoucherViewModel)DataContext;
            // Set before Execute so the command sees the new text; typing "12" runs it twice, with
            // "1" then "12".
            viewModel.HowMuchToUseText = txtHowMuchToUse.Text;
            viewModel.HowMuchToUseChangedCommand.Execute(null);
        }
    }
}
