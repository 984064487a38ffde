using System.Windows.Controls;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for MasterPage.xaml: the frame behind a full-screen view.
    /// </summary>
    public partial class MasterPage : UserControl
    {
        public MasterPage()
        {
            InitializeComponent();
        }
    }
}
