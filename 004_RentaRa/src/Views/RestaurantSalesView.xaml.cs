using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for RestaurantSalesView.xaml: the sales screen, the main window of the program.
    /// </summary>
    public partial class RestaurantSalesView : Window
    {
        public RestaurantSalesView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            Messenger.Default.Send(this, "RestaurantSalesViewModel");
            PTWindowStack.setWindow = RestaurantSalesWindow;
            PTWindowStack.HideWaitCursor();
        }
    }
}
