using System.Windows;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for UseGiftCardsView.xaml
    /// </summary>
    public partial class UseGiftCardsView : Window
    {
        public UseGiftCardsView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            PTWindowStack.HideWaitCursor();
        }
    }
}
