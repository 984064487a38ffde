/*
 * Window that, under a wait cursor, loads its XAML, takes the thread culture as its language and
 * sends itself to the "DualScreen10ViewModel" messenger token.
 */
using RentaRa.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace RentaRa
{
    /// <summary>
    /// Interaction logic for DualScreen10Window.xaml
    /// </summary>
    public partial class DualScreen10Window : Window
    {
        public DualScreen10Window()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            // Without this, bindings format dates and numbers as en-US, the WPF default, rather
            // than by the current culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(
                System.Threading.Thread.CurrentThread.CurrentCulture.Name
            );

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DualScreen10Window>(
                this, "DualScreen10ViewModel"
            );

            PTWindowStack.HideWaitCursor();
        }

        /// <summary>
        /// Repeats the constructor's message, so a listener registered later still receives this
        /// window.
        /// </summary>
        public void SendMsgForInitializeComponent()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DualScreen10Window>(
                this, "DualScreen10ViewModel"
            );
        }
    }
}
