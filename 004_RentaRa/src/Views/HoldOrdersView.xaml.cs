/*
 * Opens the held-orders window under a wait cursor and sends "Clean" so its view model starts
 * over.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for HoldOrdersView.xaml
    /// </summary>
    public partial class HoldOrdersView : Window
    {
        public HoldOrdersView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            // This reaches only a view model already registered under this token.
            Messenger.Default.Send("Clean", "HoldOrdersViewModel");
            PTWindowStack.HideWaitCursor();
        }
    }
}
