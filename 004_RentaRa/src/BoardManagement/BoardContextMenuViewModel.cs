/*
 * Holds the board a context menu was opened for and records which menu action the user picked. A
 * board arrives through the messenger under the "BoardContextMenuViewModel" token, and its arrival
 * resets the chosen option to Empty. Each command then stores its own option and closes the window
 * passed as its parameter. Both values are exposed through change-notifying properties with
 * private setters, so only these handlers change them.
 */
using RentaRa.BoardManagement.Enums;
using RentaRa.BoardManagement.Models.VisualElements;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Input;

namespace RentaRa.BoardManagement
{
    public class BoardContextMenuViewModel : ViewModelBase
    {
        public ICommand FetchCommand { get; }
        public ICommand PayCommand { get; }
        public ICommand PartlyPayCommand { get; }
        public ICommand MoveProductsCommand { get; }
        public ICommand MoveTablesCommand { get; }
        public ICommand PrintBongsCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Starts as a new instance so SelectedBoard is not null before the first board message
        /// arrives.
        /// </summary>
        private BoardVisualElement _selectedBoard = new BoardVisualElement();
        private BoardContextMenuOptions _selectedOptions;

        public BoardContextMenuViewModel()
        {
            // Registration happens in the constructor, so boards sent before this view model
            // exists are not received.
            Messenger.Default.Register<BoardVisualElement>(this, "BoardContextMenuViewModel", ShowBoardContextMenu);

            FetchCommand = new RelayCommand<Window>(Fetch);
            PayCommand = new RelayCommand<Window>(Pay);
            PartlyPayCommand = new RelayCommand<Window>(PartlyPay);
            MoveProductsCommand = new RelayCommand<Window>(MoveProducts);
            MoveTablesCommand = new RelayCommand<Window>(MoveTables);
            PrintBongsCommand = new RelayCommand<Window>(PrintBongs);
            DeleteCommand = new RelayCommand<Window>(Delete);
            CloseCommand = new RelayCommand<Window>(Close);
        }
        public BoardVisualElement SelectedBoard
        {
            get => _selectedBoard;
            private set
            {
                _selectedBoard = value;
                // Notifies bindings by name; because the setter is private, only the message
                // handler replaces the board.
                RaisePropertyChanged(nameof(SelectedBoard));
            }
        }
        public BoardContextMenuOptions SelectedOption
        {
            get => _selectedOptions;
            private set
            {
                _selectedOptions = value;
                RaisePropertyChanged(nameof(SelectedOption));
            }
        }


        private void ShowBoardContextMenu(BoardVisualElement board)
        {
            // Cleared first so an option picked during an earlier showing does not remain when a
            // new board is shown.
            SelectedOption = BoardContextMenuOptions.Empty;
            SelectedBoard = board;
        }
        private void Fetch(Window window)
        {
            SelectedOption = BoardContextMenuOptions.Fetch;
            CloseWindow(window);
        }
        private void Pay(Window window)
        {
            SelectedOption = BoardContextMenuOptions.Pay;
            CloseWindow(window);
        }
        private void PartlyPay(Window window)
        {
            SelectedOption = BoardContextMenuOptions.PartlyPay;
            CloseWindow(window);
        }
        private void MoveProducts(Window window)
        {
            SelectedOption = BoardContextMenuOptions.MoveProducts;
            CloseWindow(window);
        }
        private void MoveTables(Window window)
        {
            SelectedOption = BoardContextMenuOptions.MoveTables;
            CloseWindow(window);
        }
        private void PrintBongs(Window window)
        {
            SelectedOption = BoardContextMenuOptions.PrintBongs;
            CloseWindow(window);
        }
        private void Delete(Window window)
        {
            SelectedOption = BoardContextMenuOptions.Delete;
            CloseWindow(window);
        }
        private void Close(Window window)
        {
            // Close is recorded as its own option, distinct from Empty, so an explicit close can
            // be told apart from no choice at all.
            SelectedOption = BoardContextMenuOptions.Close;
            CloseWindow(window);
        }

        private static void CloseWindow(Window window)
        {
            // With a null parameter nothing is closed, but the option set just before stays
            // recorded.
            window?.Close();
        }

    }
}
