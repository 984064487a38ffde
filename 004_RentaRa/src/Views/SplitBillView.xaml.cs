/*
 * Code-behind that only builds the window from its XAML, with the PTWindowStack wait cursor shown
 * meanwhile.
 */
using System.Windows;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for SplitBillView.xaml
    /// </summary>
    public partial class SplitBillView : Window
    {
        public SplitBillView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            PTWindowStack.HideWaitCursor();
        }
    }
}
