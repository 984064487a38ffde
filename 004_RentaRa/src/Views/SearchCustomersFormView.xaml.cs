using System.Windows;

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
            PTWindowStack.HideWaitCursor();
        }
    }
}
