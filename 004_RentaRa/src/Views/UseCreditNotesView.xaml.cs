using System.Windows;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for UseCreditNotesView.xaml
    /// </summary>
    public partial class UseCreditNotesView : Window
    {
        public UseCreditNotesView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            PTWindowStack.HideWaitCursor();
        }
    }
}
