/*
 * Sets up the settings window under a wait cursor, matching its language to the thread culture and
 * sending itself, then "Clean", to listeners on the "SettingsViewModel" token.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : Window
    {
        public SettingsView()
        {
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();

            // WPF otherwise formats bound values as en-US, whatever the thread culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);

            Messenger.Default.Send(this, "SettingsViewModel");
            Messenger.Default.Send("Clean", "SettingsViewModel");
            PTWindowStack.setWindow = this.SettingsWindow;

            PTWindowStack.HideWaitCursor();
        }
    }
}
