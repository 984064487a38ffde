/*
 * Opens the department stock window and shows the wait cursor while its XAML loads.
 */
using System.Windows;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for DepartmentStockView.xaml
    /// </summary>
    public partial class DepartmentStockView : Window
    {
        public DepartmentStockView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            PTWindowStack.HideWaitCursor();
        }
    }
}
