/*
 * Window that builds its XAML, uses the thread culture and publishes itself on the default
 * messenger; grid selection changes go to the view model's SelectionChangedCommand.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using RentaRa.ViewModel;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for OrderHandlerListView.xaml
    /// </summary>
    public partial class OrderHandlerListView : Window
    {
        public OrderHandlerListView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            // Bound numbers and dates follow Language, which WPF defaults to en-US; here it
            // follows the thread culture.
            this.Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            Messenger.Default.Send(this, "OrderHandlerListViewModel");
            PTWindowStack.setWindow = OrderHandlerListViewWindow;
            PTWindowStack.HideWaitCursor();
        }

        private void dgOrderHandler_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((OrderHandlerListViewModel)DataContext).SelectionChangedCommand.Execute(sender);
        }
    }
}
