using System.Windows;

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
            PTWindowStack.HideWaitCursor();
        }
    }
}
