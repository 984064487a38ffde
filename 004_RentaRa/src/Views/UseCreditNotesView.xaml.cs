/*
 * Code-behind that builds the window under the wait cursor and sends "Clean" to the
 * "UseCreditNotesViewModel" messenger token before the cursor is hidden.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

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
            Messenger.Default.Send("Clean", "UseCreditNotesViewModel");
            PTWindowStack.HideWaitCursor();
        }
    }
}
