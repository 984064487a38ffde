/*
 * Opens the add-customer window under a wait cursor and sends "Clean" so its view model starts
 * over.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for AddCustomersView.xaml
    /// </summary>
    public partial class AddCustomersView : Window
    {
        public AddCustomersView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            // This reaches only a view model already registered under this token.
            Messenger.Default.Send("Clean", "AddCustomersViewModel");
            PTWindowStack.HideWaitCursor();
        }
    }
}
