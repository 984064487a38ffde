using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RentaRa.Common;
using TelreVo.DTO;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for ReturnPaymentMethodsView.xaml: the payment methods a return can be paid back with, those of the
    /// returned order when it is known, else all active ones. The choice is strReturnPaymentMethodDetails, "id~name".
    /// </summary>
    public partial class ReturnPaymentMethodsView : Window
    {
        public string strReturnPaymentMethodDetails { get; private set; }

        public ReturnPaymentMethodsView(List<PaymentDTO> orderPayments)
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();

            var paymentMethods = ApplicationVariables.staticListPaymentMethods.Where(x => x.IsActive && !x.IsDeleted);
            if (orderPayments != null)
            {
                paymentMethods = paymentMethods.Where(x => orderPayments.Any(p => p.paymentMethodId == x.PaymentTypeId));
            }

            foreach (var paymentMethod in paymentMethods)
            {
                var button = new Button { Content = paymentMethod.PaymentMethodName, Tag = paymentMethod.PaymentTypeId + "~" + paymentMethod.PaymentMethodName };
                button.Click += PaymentMethod_Click;
                ufgPaymentMethods.Children.Add(button);
            }
            PTWindowStack.HideWaitCursor();
        }

        private void PaymentMethod_Click(object sender, RoutedEventArgs e)
        {
            strReturnPaymentMethodDetails = (string)((Button)sender).Tag;
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
