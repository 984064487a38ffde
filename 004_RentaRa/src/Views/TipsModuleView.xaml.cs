/*
 * Window that builds its XAML and publishes itself on the default messenger under a token.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for TipsModuleView.xaml
    /// </summary>
    public partial class TipsModuleView : Window
    {
        /// <summary>
        /// Not set by the constructor; a value given in an object initializer arrives only after
        /// Send has run.
        /// </summary>
        public int TipsForViewModelType { get; set; }
        public TipsModuleView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            Messenger.Default.Send(this, "TipsModuleViewModel");
            PTWindowStack.setWindow = TipsModuleWindow;
            PTWindowStack.HideWaitCursor();
        }
    }
}
