/*
 * Code-behind that shows the wait cursor while the window builds, then sends "Clean" to the
 * "SearchCustomersViewModel" messenger token before hiding it.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for SearchCustomersFormView.xaml
    /// </summary>
    public partial class SearchCustomersFormView : Window
    {
        public SearchCustomersFormView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            Messenger.Default.Send("Clean", "SearchCustomersViewModel");
            PTWindowStack.HideWaitCursor();
        }
    }
}
