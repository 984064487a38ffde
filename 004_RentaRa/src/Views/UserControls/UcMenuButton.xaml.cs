using System.Windows.Controls;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// Interaction logic for UcMenuButton.xaml: the menu button at the top of a view.
    /// </summary>
    public partial class ucMenuButton : UserControl
    {
        public ucMenuButton()
        {
            InitializeComponent();
        }
    }
}
