using System.Windows;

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
            PTWindowStack.HideWaitCursor();
        }
    }
}
