/*
 * Code-behind that builds the window under the wait cursor and sends the window itself to the
 * "WasteViewModel" messenger token.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for WasteView.xaml
    /// </summary>
    public partial class WasteView : Window
    {
        public WasteView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            Messenger.Default.Send(this, "WasteViewModel");
            PTWindowStack.HideWaitCursor();
        }
    }
}
