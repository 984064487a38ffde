/*
 * Code-behind of the sales window: it passes itself and a "Clean" string to the
 * "RestaurantSalesViewModel" messenger token, hands a named element to PTWindowStack, and forwards
 * three selection changes to commands of its DataContext.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using SalesViewModel = RentaRa.ViewModel.RestaurantSalesViewModel.RestaurantSalesViewModel;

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
            // Named elements exist only after this call, so the two sends and the PTWindowStack
            // assignment must follow it.
            InitializeComponent();
            Messenger.Default.Send(this, "RestaurantSalesViewModel");
            Messenger.Default.Send("Clean", "RestaurantSalesViewModel");
            PTWindowStack.setWindow = RestaurantSalesWindow;
            PTWindowStack.HideWaitCursor();
        }

        /// <summary>
        /// These casts assume DataContext is a RestaurantSalesViewModel; any other DataContext
        /// makes this handler and the two below throw.
        /// </summary>
        private void OnCategoriesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SalesViewModel)DataContext).CategorySelectionChangedCommand.Execute(cmbCategories.SelectedItem);
        }

        private void OnSearchResultsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SalesViewModel)DataContext).SearchSelectionChangedCommand.Execute(dgSearchResults.SelectedItem);
        }

        private void OnBasketSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object line = ((ListView)sender).SelectedItem;
            // A cleared basket selection gives null, and null is not forwarded to
            // SelectionChangedCommand.
            if (line != null)
            {
                ((SalesViewModel)DataContext).SelectionChangedCommand.Execute(line);
            }
        }
    }
}
