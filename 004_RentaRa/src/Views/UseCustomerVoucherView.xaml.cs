/*
 * Builds its XAML, stores itself in a static field and publishes itself on the default messenger;
 * both text boxes forward each edit to commands on UseCustomerVoucherViewModel.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using RentaRa.ViewModel;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for UseCustomerVoucherView.xaml
    /// </summary>
    public partial class UseCustomerVoucherView : Window
    {
        public static UseCustomerVoucherView use_customer_voucher_view;
        public UseCustomerVoucherView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            use_customer_voucher_view = this;
            Messenger.Default.Send(this, "UseCustomerVoucherViewModel");
            PTWindowStack.setWindow = UseCustomerVoucherWindow;
            PTWindowStack.HideWaitCursor();
        }

        /// <summary>
        /// The code text travels as the command parameter, unlike the amount handler, which sets a
        /// property and passes null.
        /// </summary>
        private void txtVoucherCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((UseCustomerVoucherViewModel)DataContext).CustomerVoucherTextChangedCommand.Execute(txtVoucherCode.Text);
        }

        private void txtHowMuchToUse_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (UseCustomerVoucherViewModel)DataContext;
            // Assigned before Execute so the command reads the current text, once per keystroke.
            viewModel.HowMuchToUseText = txtHowMuchToUse.Text;
            viewModel.HowMuchToUseChangedCommand.Execute(null);
        }
    }
}
