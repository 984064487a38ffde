using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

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
    }
}
