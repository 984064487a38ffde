/*
 * Code-behind that builds the window under the wait cursor and sends "Clean" to the
 * "UseGiftCardsViewModel" messenger token before the cursor is hidden.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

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
            Messenger.Default.Send("Clean", "UseGiftCardsViewModel");
            PTWindowStack.HideWaitCursor();
        }
    }
}
