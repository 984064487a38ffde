/*
 * Code-behind that only builds the window from its XAML, with the PTWindowStack wait cursor shown
 * while it loads.
 */
using System.Windows;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for SwitchUsersFormView.xaml
    /// </summary>
    public partial class SwitchUsersFormView : Window
    {
        public SwitchUsersFormView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            PTWindowStack.HideWaitCursor();
        }
    }
}
