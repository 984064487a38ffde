/*
 * Window built around one TilesVM: the constructor stores the tile, builds the XAML and publishes
 * itself on the default messenger under a token.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using RentaRa.Model.VM;

namespace RentaRa.Views
{
    /// <summary>
    /// Interaction logic for CondimentListView.xaml
    /// </summary>
    public partial class CondimentListView : Window
    {
        public TilesVM Tile { get; set; }

        public CondimentListView(TilesVM tile)
        {
            // Set before Send, so a recipient of the message can already read Tile.
            Tile = tile;
            PTWindowStack.ShowWaitCursor();
            InitializeComponent();
            Messenger.Default.Send(this, "CondimentListViewModel");
            PTWindowStack.setWindow = CondimentListWindow;
            PTWindowStack.HideWaitCursor();
        }
    }
}
