/*
 * Code-behind that only builds the window from its XAML, with the PTWindowStack wait cursor shown
 * meanwhile.
 */
using System.Windows;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for SplitTotalView.xaml
    /// </summary>
    public partial class SplitTotalView : Window
    {
        public SplitTotalView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            PTWindowStack.HideWaitCursor();
        }
    }
}
