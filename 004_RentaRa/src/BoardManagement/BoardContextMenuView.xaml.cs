/*
 * Opens the board context menu and hands the board it was opened for to the view model.
 */
using RentaRa.BoardManagement.Models.VisualElements;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace RentaRa.BoardManagement
{
    public partial class BoardContextMenuView : Window
    {
        public BoardContextMenuView(BoardVisualElement board)
        {
            InitializeComponent();
            // The messenger delivers this only to recipients already registered under the same
            // token, so the view model must exist before this window is built.
            Messenger.Default.Send(board, "BoardContextMenuViewModel");
        }
    }
}
