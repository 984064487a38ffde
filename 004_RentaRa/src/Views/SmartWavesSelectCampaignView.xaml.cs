/*
 * Window built around a ClientInfoResponse: the constructor stores it, builds the XAML and
 * publishes itself on the default messenger, exposing SelectedCampaignsInfo as a settable slot the
 * constructor leaves untouched.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using RentaRa.SmartWaves;
using System.Windows.Controls;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for SmartWavesSelectCampaign.xaml
    /// </summary>
    public partial class SmartWavesSelectCampaignView : Window
    {
        public ClientInfoResponse Info { get; set; }

        public CampaignsInfo SelectedCampaignsInfo { get; set; }

        public SmartWavesSelectCampaignView(ClientInfoResponse info)
        {
            // Stored before Send so a message recipient can already read Info.
            Info = info;
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            Messenger.Default.Send(this, "SmartWavesSelectCampaignViewModel");
            PTWindowStack.setWindow = SmartWavesSelectCampaignWindow;
            PTWindowStack.HideWaitCursor();
        }
    }
}
