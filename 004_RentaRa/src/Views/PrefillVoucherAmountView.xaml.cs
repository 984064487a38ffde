/*
 * Constructor shows the wait cursor, builds the XAML, publishes the window on the default
 * messenger under a token, assigns the generated PrefillVoucherAmountWindow element to
 * PTWindowStack.setWindow, then hides the cursor.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for PrefillVoucherAmountView.xaml
    /// </summary>
    public partial class PrefillVoucherAmountView : Window
    {
        public PrefillVoucherAmountView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            Messenger.Default.Send(this, "PrefillVoucherAmountViewModel");
            PTWindowStack.setWindow = PrefillVoucherAmountWindow;
            PTWindowStack.HideWaitCursor();
        }
    }
}
