/*
 * Drives the restaurant board (table) screen: it loads rooms and board visuals from the
 * board-management service, keeps server-side locks on boards for this POS, and moves parked
 * products between the selected basket and boards. Commands from the view and string messages from
 * the Messenger set a ViewState, and that state decides what a board click does. A board is
 * normally locked first, remembered in _lastAccessedTableId, fetched into the selected basket, and
 * later written back as an edit. Payments re-lock with the after-payment flag and send paid and
 * unpaid parts as separate edits. A timer re-checks that this POS still holds the fetched board.
 * Every server call first checks internet availability, and failures show a localized alert on the
 * UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using RentaRa.Common;
using RentaRa.Common.Helpers;
using RentaRa.Common.Timers;
using RentaRa.BoardManagement.Enums;
using RentaRa.BoardManagement.Models;
using RentaRa.BoardManagement.Models.VisualElements;
using RentaRa.BoardManagement.ViewModels;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel;
using RentaRa.ViewModel.ViewModel;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.ViewModel.Users;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using TelreVo;
using TelreVo.DTO;
using TelreVo.DTO.BoardManagement;

namespace RentaRa.BoardManagement
{
    public class BoardManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// Picks what RegularBoardClick does with a clicked board. It is changed only inside this
        /// class: by a rendered view, the move messages and menu actions, and it goes back to
        /// Regular after a successful add or move.
        /// </summary>
        public BoardManagementViewState ViewState { get; private set; } = BoardManagementViewState.Regular;
        public ICommand ChangeRoomCommand { get; }
        public ICommand CloseViewCommand { get; }
        public ICommand RegularTableClickCommand { get; }
        public ICommand AlternativeTableClickCommand { get; }
        /// <summary>
        /// Backing field for Rooms; replaced each time a "CleanViewModel" message arrives.
        /// </summary>
        private RoomsViewModel _rooms;
        /// <summary>
        /// Backing field for RoomBoards; CreateTableObject and rendering need Rooms and RoomBoards
        /// to be loaded first.
        /// </summary>
        private BoardsViewModel _roomBoards;

        public RoomsViewModel Rooms
        {
            get { return _rooms; }
            set
            {
                _rooms = value;
                RaisePropertyChanged(nameof(Rooms));
            }
        }

        public BoardsViewModel RoomBoards
        {
            get { return _roomBoards; }
            set
            {
                _roomBoards = value;
                RaisePropertyChanged(nameof(RoomBoards));
            }
        }

        /// <summary>
        /// Client for every board-management request; it is built once in the constructor with the
        /// API settings from ApplicationVariables.
        /// </summary>
        private readonly BoardManagementSyncClass _boardManagementSync;
        /// <summary>
        /// Gives access to the selected basket, the sales view and the split-bill and split-total
        /// view models that this class reads from and refreshes.
        /// </summary>
        private readonly ViewModelLocator _locator;
        private readonly LanguageDataViewModel _dictionary;
        private readonly TilesModel _tilesModel;
        private readonly ParkedOrdersModel _parkedOrdersModel;
        /// <summary>
        /// Repeats the ownership check for the last fetched board. It is started after a successful
        /// fetch and stopped by any edit or discard, and by its own handler once the check fails.
        /// </summary>
        private TimerWithContainingData<object> _timerToCheckCurrentBoardState;

        /// <summary>
        /// Starts at 0 and is passed to RoomsViewModel so that a re-rendered view selects the room
        /// that was last shown. ChangeRoom and NewViewRendered update it.
        /// </summary>
        private int _lastAccessedRoomId;
        /// <summary>
        /// Holds the board last locked or fetched through this screen. The timer, the unlock
        /// fallback, product and board moves, and "LockLatestBoard" all act on it, so it has to be
        /// set before any of those run.
        /// </summary>
        private int _lastAccessedTableId;

        private string _helpMessage;

        public string HelpMessage
        {
            get { return _helpMessage; }
            set
            {
                _helpMessage = value;
                RaisePropertyChanged(nameof(HelpMessage));
            }
        }

        /// <summary>
        /// Registers all four message handlers under the same token, so each string sent with
        /// "BoardManagementViewModel" reaches every handler. Each handler then reacts only to its
        /// own text: "CleanViewModel", "DiscardChanges", "MoveProductsToTable" or
        /// "LockLatestBoard".
        /// </summary>
        public BoardManagementViewModel()
        {
            Messenger.Default.Register<string>(this, "BoardManagementViewModel", NewViewRendered);
            Messenger.Default.Register<string>(this, "BoardManagementViewModel", DiscardBoardChanges);
            Messenger.Default.Register<string>(this, "BoardManagementViewModel", MoveProductsToBoard);
            Messenger.Default.Register<string>(this, "BoardManagementViewModel", TryLockLatestBoard);
            // The room command receives the room id as its parameter. The two board commands
            // receive the clicked BoardVisualElement.
            ChangeRoomCommand = new RelayCommand<int>(ChangeRoom);
            RegularTableClickCommand = new RelayCommand<BoardVisualElement>(RegularBoardClick);
            AlternativeTableClickCommand = new RelayCommand<BoardVisualElement>(AlternativeBoardClick);
            CloseViewCommand = new RelayCommand(ReturnToPreviousView);
            _tilesModel = new TilesModel();
            _locator = new ViewModelLocator();
            _dictionary = new LanguageDataViewModel();
            _parkedOrdersModel = new ParkedOrdersModel();
            _boardManagementSync = new BoardManagementSyncClass(ApplicationVariables.ApiUsername, ApplicationVariables.ApiPassword,
                ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);
            _helpMessage = string.Empty;
            // The timer is built with 5_000 and empty data and is not started here. FetchSelected
            // starts it.
            _timerToCheckCurrentBoardState = new TimerWithContainingData<object>(5_000, string.Empty);
            _timerToCheckCurrentBoardState.Elapsed += TimerToCheckCurrentBoardStateOnElapsed;
        }

        /// <summary>
        /// Stops the timer before the network check so that a slow check cannot overlap the next
        /// tick. The timer is restarted only while this POS still controls the board, so after one
        /// failed check it stays stopped until the next fetch.
        /// </summary>
        private void TimerToCheckCurrentBoardStateOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var timer = (TimerWithContainingData<object>)sender;
            timer.Stop();

            var result = IsBoardInteractionCanBeDone(_lastAccessedTableId);
            if (result)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// Returns true only when the lock query succeeds and names this POS as the holder. A
        /// failed query returns false without an alert. A holder other than this POS logs the full
        /// lock state and shows an alert before returning false.
        /// </summary>
        public bool IsBoardInteractionCanBeDone(int boardId)
        {
            var response = _boardManagementSync.MakeGetIsBoardLockedRequest(boardId);

            var result = response.code == 200 && response.status;

            if (!result)
            {
                return false;
            }

            if (response.LockInfo.LockedByPosNumber == PosHandler.PosNumber)
            {
                return true;
            }

            AppLog.Info(JsonConvert.SerializeObject(response)); // print current board lock state

            GetAlertMessageBoxByLanguageKey("BoardIsNotUnderControlAnymore", "Board is not under control of this pos anymore. No board changes can be applied");

            return false;
        }

        /// <summary>
        /// Returns the server's list, or a new empty list when the code is not 200 or the status is
        /// false, so callers can always iterate the result.
        /// </summary>
        public List<PaidVippsParkedOrdersDTO> GetPaidBackOfficeOrdersByVipps()
        {
            var getPaidTablesViaBackOfficeResponse = _boardManagementSync.MakeGetParkedOrdersPaidViaBackOfficeRequest();
            var result = getPaidTablesViaBackOfficeResponse.code == 200 && getPaidTablesViaBackOfficeResponse.status;

            if (!result)
            {
                return new List<PaidVippsParkedOrdersDTO>();
            }

            return getPaidTablesViaBackOfficeResponse.Body;
        }

        /// <summary>
        /// Passes boardStatus as the lock holder to the generator endpoint. Success needs a 200
        /// code, a true status, IsLocked true, and a reported holder equal to boardStatus.
        /// ParkOrderAfterOrderGeneration passes the POS number, so the board must then be held by
        /// this POS.
        /// </summary>
        public bool LockPOSByVippsOrderGenerator(int boardId, string boardStatus)
        {
            var generatorResponse = _boardManagementSync.MakePostLockBoardByVippsOrderGeneratorRequest(boardId, PosHandler.PosNumber, boardStatus);
            return generatorResponse.code == 200 && generatorResponse.status && generatorResponse.LockData.IsLocked == true
                && generatorResponse.LockData.LockedByPosNumber == boardStatus;
        }

        /// <summary>
        /// Splits a generated order into two baskets. The paid basket is parked as paid, and the
        /// optional unpaid basket is parked again as open products. Any failed step returns false
        /// and leaves the remaining steps undone.
        /// </summary>
        public bool ParkOrderAfterOrderGeneration(int boardId, bool isFromPaypointConnect, SeparatedOrderTiles paidTiles, SeparatedOrderTiles unpaidTiles = null)
        {
            var paidBasket = new BasketViewModel();
            var unpaidBasket = new BasketViewModel();

            // Simple tiles and combo tiles go through separate basket methods, so both collections
            // are copied. A null unpaidTiles leaves unpaidBasket empty and it is never sent.
            foreach (var paidTile in paidTiles.Tiles)
            {
                paidBasket.AddTile(paidTile);
            }

            foreach (var paidComboTile in paidTiles.ComboTiles)
            {
                paidBasket.AddComboTile(paidComboTile);
            }

            if (unpaidTiles != null)
            {
                foreach (var unpaidTile in unpaidTiles.Tiles)
                {
                    unpaidBasket.AddTile(unpaidTile);
                }

                foreach (var unpaidComboTile in unpaidTiles.ComboTiles)
                {
                    unpaidBasket.AddComboTile(unpaidComboTile);
                }
            }

            // A PayPoint Connect order skips the generator lock. Instead it resets the board
            // status to this POS number, and that result is not checked. Any other order must get
            // the generator lock, or the method returns false at once.
            if (isFromPaypointConnect || LockPOSByVippsOrderGenerator(boardId, PosHandler.PosNumber))
            {
                if (isFromPaypointConnect)
                {
                    TryUpdateStatusForPayPointConnect(boardId, PosHandler.PosNumber);
                }

                // The paid edit must come first. Afterwards the board is locked again with
                // isLockAfterPayment set, which skips the multipayment check, so that the unpaid
                // remainder can be parked back on the same board.
                var result = TryEditParkedProducts(true, false, boardId, paidBasket);

                if (!result)
                {
                    return false;
                }

                if (unpaidTiles != null)
                {
                    result = TryLockBoard(boardId, false, true);

                    if (!result)
                    {
                        return false;
                    }

                    result = TryEditParkedProducts(false, false, boardId, unpaidBasket);

                    if (!result)
                    {
                        return false;
                    }
                }

                // The internet check is repeated before the redraw. A connection lost after the
                // edits makes the method report false even though the edits were accepted.
                if (!CheckOnIsInternetAvailable())
                {
                    return false;
                }

                RerenderRoomBoardsVisuals();

                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for a successful query whose lock is held under the name "phonePaid".
        /// </summary>
        public bool IsBoardLockedByBackOffice(int boardId)
        {
            var response = _boardManagementSync.MakeGetIsBoardLockedRequest(boardId);
            return response.code == 200 && response.status && response.LockInfo.IsLocked == true
                && response.LockInfo.LockedByPosNumber == "phonePaid";
        }

        /// <summary>
        /// Returns the ids only when exactly one board has that number. Zero ids, two or more ids,
        /// and a failed request all show the same alert and return an empty list.
        /// </summary>
        public List<int> GetListOfBoardIdsByBoardNumber(int boardNumber)
        {
            var response = _boardManagementSync.MakeGetListOfBoardIdsByBoardNumberRequest(boardNumber);
            var result = response.code == 200 && response.status && response.BoardsId.Count == 1;

            if (!result)
            {
                GetAlertMessageBoxByLanguageKey("MoreThanOneBoardIdWithTheSameBoardNumber", "More than one board with the same board number. Please set unique board number and try again");
            }

            return !result ? new List<int>() : response.BoardsId;
        }

        /// <summary>
        /// Early returns before the fetch hand back an empty SeparatedOrderTiles and a null
        /// boardInfo. A failed fetch hands back whatever TryFetchBoardProducts set.
        /// </summary>
        public bool TryGetBoardProductsForPayPointConnect(int boardId, out SeparatedOrderTiles boardTiles, out TablesVM boardInfo)
        {
            boardTiles = new SeparatedOrderTiles();
            boardInfo = null;
            var isBoardLockedResponse = _boardManagementSync.MakeGetIsBoardLockedRequest(boardId);
            // Captured before the branch. It counts any lock with a non-empty holder as
            // unexpected, and that includes locks held by this POS.
            var isAnyUnexpectedLock = isBoardLockedResponse.LockInfo.IsLocked && isBoardLockedResponse.LockInfo.LockedByPosNumber != string.Empty;

            // A board already held as "ppcPayment" skips straight to the fetch. Any other
            // non-empty lock refuses. A free board gets its status set to "ppcPayment" first.
            if (isBoardLockedResponse.LockInfo.LockedByPosNumber != "ppcPayment")
            {
                if (isAnyUnexpectedLock)
                {
                    return false;
                }

                var responseResult = TryUpdateStatusForPayPointConnect(boardId, "ppcPayment");

                if (!responseResult)
                {
                    return false;
                }
            }

            // The lock is queried again so that products are fetched only after the server
            // confirms the "ppcPayment" holder. The fetch is not attempted when the status update
            // was accepted but the confirmation does not match.
            isBoardLockedResponse = _boardManagementSync.MakeGetIsBoardLockedRequest(boardId);
            if (isBoardLockedResponse.LockInfo.LockedByPosNumber == "ppcPayment")
            {
                if (!TryFetchBoardProducts(boardId, out boardTiles, out boardInfo))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads only the IsEveryTableFree flag from the response. Its code and status are not
        /// checked.
        /// </summary>
        public bool CheckIfCashSettlementCanBeDone()
        {
            var response = _boardManagementSync.MakeGetIsEveryBoardFreeRequest();

            return response.BoolData.IsEveryTableFree ? true : false;
        }

        /// <summary>
        /// Runs for every message on the shared token. It rebuilds rooms and board visuals only for
        /// "CleanViewModel", after an internet check that also runs for the other messages.
        /// </summary>
        private void NewViewRendered(string message)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return;
            }

            if (!message.Equals("CleanViewModel"))
            {
                return;
            }

            var roomsResponse = _boardManagementSync.MakeGetRoomsListRequest();

            // The room list is built around the last accessed room id, and the id is then read
            // back from SelectedRoom. This keeps _lastAccessedRoomId in line with the room
            // actually shown.
            Rooms = new RoomsViewModel(roomsResponse, _lastAccessedRoomId);

            _lastAccessedRoomId = Rooms.SelectedRoom.Id;
            var roomVisualsResponse = _boardManagementSync.MakeGetRoomVisualsRequest(_lastAccessedRoomId);
            
            // The board layout is built from the room's visuals and then rendered from the full
            // visual data of the same response.
            RoomBoards = new BoardsViewModel(DepartmentHandler.IsCustomLayoutForBoardConfig, roomVisualsResponse.VisualData.RoomVisuals);
            RoomBoards.RenderVisuals(roomVisualsResponse.VisualData);

            // An empty basket means a plain board view. A basket that already holds products
            // switches to AddProduct, so the next board click parks those products on that board.
            if (_locator.SelectedBasketsViewModel.SelectedBasket.Tiles.Count == 0)
            {
                ViewState = BoardManagementViewState.Regular;

                return;
            }

            if (_locator.SelectedBasketsViewModel.SelectedBasket.Tiles.Count > 0)
            {
                ViewState = BoardManagementViewState.AddProduct;

                HelpMessage = _dictionary.GetLangDictValue("AddProductsToBoard", "Select board to add products");
            }
        }

        /// <summary>
        /// Stops the ownership timer before unlocking. The basket's board option is changed to
        /// CloseBoardWithoutChanges only when the unlock of the last accessed board succeeds.
        /// </summary>
        private void DiscardBoardChanges(string message)
        {
            if (!message.Equals("DiscardChanges"))
            {
                return;
            }

            _timerToCheckCurrentBoardState.Stop();

            var result = TryUnlockBoard();

            if (!result)
            {
                return;
            }

            _locator.SelectedBasketsViewModel.SelectedBasket.CartTableObject.BoardOption = BoardOptions.CloseBoardWithoutChanges;
        }

        /// <summary>
        /// Writes the basket back, unpaid, to the board stored in its own CartTableObject. The edit
        /// result is not used here because TryEditParkedProducts shows its own alerts.
        /// </summary>
        public void SaveBoardChanges(BasketViewModel basket)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return;
            }

            TryEditParkedProducts(false, false, basket.CartTableObject.TableId, basket);
        }

        /// <summary>
        /// Chooses which basket to mark as paid from the board option. A whole payment uses the
        /// given basket, SplitByPersons uses the split-total basket, and PartlyPay or
        /// SplitByProducts use part or else the split-bill right basket.
        /// </summary>
        public void MarkAsPaidAfterPayment(TablesVM board, BasketViewModel basket, BasketViewModel part = null)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return;
            }

            var boardOptionType = board.BoardOption;
            var boardId = board.TableId;

            if (boardOptionType != BoardOptions.PartlyPay &&
                boardOptionType != BoardOptions.SplitByProducts && boardOptionType != BoardOptions.SplitByPersons)
            {
                // Takes a regular, not immutable, lock with the multipayment check skipped so that
                // the board can be edited after payment. The lock result is ignored and the paid
                // edit is sent either way.
                TrySetImmutableLockForTable(boardId, false, true);
                TryEditParkedProducts(true, false, boardId, basket);

                return;
            }

            if (boardOptionType == BoardOptions.SplitByPersons)
            {
                var basketPe = _locator.SplitTotalViewModel.SplitBasket;
                TryEditParkedProducts(true, false, boardId, basketPe);

                return;
            }

            var rightBasket = part ?? _locator.SplitBillViewModel.RightBasket;
            TryEditParkedProducts(true, false, boardId, rightBasket);
        }

        /// <summary>
        /// A sale saved on the sales screen: the order of the table it came from is marked paid; when only a part of it was paid
        /// (the right basket of the split bill, the left basket being the rest), that part is marked paid and the rest is parked back on the table.
        /// </summary>
        public void SaleSaved(BasketViewModel sale, BasketViewModel part, BasketViewModel rest)
        {
            // Errors are logged and swallowed so that a failing board update does not break the
            // sale save that called this method.
            try
            {
                var board = sale.CartTableObject;
                if (board == null)
                {
                    return;
                }

                // Forcing SplitByProducts makes MarkAsPaidAfterPayment send part as paid and makes
                // ParkRestAfterPartlyPayToBoard park rest, whatever option the board had before.
                if (part != null)
                {
                    board.BoardOption = BoardOptions.SplitByProducts;
                }

                MarkAsPaidAfterPayment(board, sale, part);
                if (part != null)
                {
                    ParkRestAfterPartlyPayToBoard(board, rest);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("BoardManagementViewModel", "SaleSaved", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Locks the board again as an after-payment lock and parks the unpaid remainder chosen by
        /// the board option. Options other than the three split kinds only re-lock and redraw.
        /// </summary>
        public void ParkRestAfterPartlyPayToBoard(TablesVM board, BasketViewModel rest = null)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return;
            }

            var boardOptionType = board.BoardOption;
            var boardId = board.TableId;

            var result = TryLockBoard(boardId, false, true);

            if (!result)
            {
                return;
            }

            // SplitByPersons parks the split-total default basket. SplitByProducts parks rest, or
            // the split-bill left basket when rest is null.
            if (boardOptionType == BoardOptions.SplitByPersons)
            {
                var basketPe = _locator.SplitTotalViewModel.DefaultBasket;
                result = TryEditParkedProducts(false, false, boardId, basketPe);

                if (!result)
                {
                    return;
                }
            }
            else if (boardOptionType == BoardOptions.SplitByProducts)
            {
                var leftBasket = rest ?? _locator.SplitBillViewModel.LeftBasket;
                result = TryEditParkedProducts(false, false, boardId, leftBasket);

                if (!result)
                {
                    return;
                }
            }
            else if (boardOptionType == BoardOptions.PartlyPay)
            {
                // PartlyPay always parks the split-bill left basket, even when rest is given, and
                // then clears the sales view.
                var leftBasket = _locator.SplitBillViewModel.LeftBasket;
                result = TryEditParkedProducts(false, false, boardId, leftBasket);

                if (!result)
                {
                    return;
                }

                _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, false);
            }

            if (!CheckOnIsInternetAvailable())
            {
                return;
            }

            RerenderRoomBoardsVisuals();
        }

        /// <summary>
        /// Only switches the screen into MoveProducts with a hint. The source board and the baskets
        /// to move were set earlier by MoveProductsInMenuSelected.
        /// </summary>
        private void MoveProductsToBoard(string message)
        {
            if (!message.Equals("MoveProductsToTable"))
            {
                return;
            }

            HelpMessage = _dictionary.GetLangDictValue("SelectBoardToMoveProducts", "Select board to move products");
            ViewState = BoardManagementViewState.MoveProducts;
        }

        /// <summary>
        /// Stores the room first because RerenderRoomBoardsVisuals loads visuals for
        /// _lastAccessedRoomId.
        /// </summary>
        private void ChangeRoom(int roomId)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return;
            }

            _lastAccessedRoomId = roomId;

            RerenderRoomBoardsVisuals();
        }

        /// <summary>
        /// A plain click fetches a board only in Regular state with an empty basket. With products
        /// in the basket, or in WithContextOptions, the click does nothing. Add and move states
        /// pass the clicked board on as the target.
        /// </summary>
        private void RegularBoardClick(BoardVisualElement clickedBoard)
        {
            switch (ViewState)
            {
                case BoardManagementViewState.Regular:
                    if (!_locator.SelectedBasketsViewModel.IsBasketIsNotEmpty)
                    {
                        FetchSelected(clickedBoard);

                        return;
                    }

                    break;
                case BoardManagementViewState.WithContextOptions:
                    break;
                case BoardManagementViewState.AddProduct:
                    Add(clickedBoard);

                    break;
                case BoardManagementViewState.MoveProducts:
                    MoveProducts(clickedBoard.TableId);

                    break;
                case BoardManagementViewState.MoveTable:
                    MoveBoard(clickedBoard.TableId);

                    break;
            }
        }

        /// <summary>
        /// The secondary click opens the context menu only in Regular state and only for boards
        /// that have products. The dialog is modal, and its Closed handler carries out the chosen
        /// option.
        /// </summary>
        private void AlternativeBoardClick(BoardVisualElement clickedBoard)
        {
            if (ViewState != BoardManagementViewState.Regular)
            {
                return;
            }

            if (clickedBoard.IsAnyProducts == false)
            {
                return;
            }

            var contextMenu = new BoardContextMenuView(clickedBoard);
            contextMenu.Closed += ContextMenuViewClosed;
            contextMenu.ShowDialog();
        }

        /// <summary>
        /// Falls back to BoardContextMenuOptions.Empty when the sender, its view model, the board
        /// or the option is missing. No case matches Empty, so nothing happens in that case.
        /// </summary>
        private void ContextMenuViewClosed(object sender, EventArgs e)
        {
            BoardVisualElement selectedBoard = null;
            var selectedOption = BoardContextMenuOptions.Empty;

            if (sender is BoardContextMenuView view)
            {
                if (view.DataContext is BoardContextMenuViewModel viewModel)
                {
                    if (viewModel.SelectedBoard != null && viewModel.SelectedOption != BoardContextMenuOptions.Empty)
                    {
                        selectedOption = viewModel.SelectedOption;
                        selectedBoard = viewModel.SelectedBoard;
                    }
                }
            }

            switch (selectedOption)
            {
                case BoardContextMenuOptions.Pay:
                    PayInMenuSelected(selectedBoard);

                    break;
                case BoardContextMenuOptions.Fetch:
                    FetchSelected(selectedBoard);

                    break;
                case BoardContextMenuOptions.PartlyPay:
                    PartlyPayInMenuSelected(selectedBoard);

                    break;
                case BoardContextMenuOptions.MoveProducts:
                    MoveProductsInMenuSelected(selectedBoard);

                    break;
                case BoardContextMenuOptions.MoveTables:
                    MoveBoardInMenuSelected(selectedBoard);

                    break;
                case BoardContextMenuOptions.PrintBongs:
                    PrintBongsSelected(selectedBoard);

                    break;
                case BoardContextMenuOptions.Delete:
                    DeleteSelected(selectedBoard);

                    break;
                case BoardContextMenuOptions.Close:
                    CloseSelected(selectedBoard);

                    break;
            }
        }

        /// <summary>
        /// Locks the board, fetches it into the selected basket and starts the ownership timer. The
        /// view is cleared before the fetch and refreshed after the basket is filled. Exceptions
        /// are only logged.
        /// </summary>
        private void FetchSelected(BoardVisualElement board)
        {
            try
            {
                var boardId = board.TableId;
                var result = TryLockBoard(boardId);

                if (!result)
                {
                    return;
                }

                // Remembered right after the lock, so later unlock, discard and timer checks act
                // on this board even if the fetch fails.
                _lastAccessedTableId = boardId;
                _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, false);

                result = TryFetchBoardProducts(boardId, out var fetchedTiles, out _);

                if (!result)
                {
                    return;
                }

                FillBasketWithTilesFromParkedOrder(fetchedTiles);
                // Computed after the basket is filled. An empty board gets EmptyBoardFetched, and
                // a board with tiles gets BoardWithProductsFetched.
                SetBoardOnFetch(fetchedTiles, board, GetFetchedParkedOrderUuid(fetchedTiles));
                SetCustomerOnFetch(GetFetchedCustomerUuid(fetchedTiles));

                _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(false, false, true);
                // The timer starts only after a complete fetch, so ownership is checked only for
                // boards that are loaded in the basket.
                _timerToCheckCurrentBoardState.Start();

                ReturnToPreviousView();
            }
            catch (Exception ex)
            {
                AppLog.Error($"Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Parks the basket's products on the clicked board. On success it leaves AddProduct state,
        /// clears the hint, remembers the board, clears the sales view and returns.
        /// </summary>
        private void Add(BoardVisualElement board)
        {
            var result = TryAddBoardProducts(board);

            if (!result)
            {
                return;
            }

            ViewState = BoardManagementViewState.Regular;
            HelpMessage = string.Empty;

            _lastAccessedTableId = board.TableId;
            _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, false);
            ReturnToPreviousView();
        }
        /// <summary>
        /// Loads the board as for a fetch but tags it PayFromBoardContextMenu. The ownership timer
        /// is not started and no board-state option is chosen from the tile count.
        /// </summary>
        private void PayInMenuSelected(BoardVisualElement board)
        {
            var boardId = board.TableId;
            var result = TryLockBoard(boardId);

            if (!result)
            {
                return;
            }

            _lastAccessedTableId = boardId;
            _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, false);

            result = TryFetchBoardProducts(boardId, out var fetchedTiles, out var board1);

            if (!result)
            {
                return;
            }

            FillBasketWithTilesFromParkedOrder(fetchedTiles);
            SetCustomerOnFetch(GetFetchedCustomerUuid(fetchedTiles));
            var parkedOrderUuid = GetFetchedParkedOrderUuid(fetchedTiles);
            _locator.SelectedBasketsViewModel.SelectedBasket.CartTableObject = CreateTableObject(board, parkedOrderUuid, BoardOptions.PayFromBoardContextMenu);
            _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, true); //refresh after Fetch board basket

            ReturnToPreviousView();
        }

        /// <summary>
        /// Loads the board for a partial payment but refuses orders that cannot be split. Both
        /// refusals unlock the board again and leave the basket unfilled.
        /// </summary>
        private void PartlyPayInMenuSelected(BoardVisualElement board)
        {
            var boardId = board.TableId;
            var result = TryLockBoard(boardId);

            if (!result)
            {
                return;
            }

            _lastAccessedTableId = boardId;
            _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, false);

            result = TryFetchBoardProducts(boardId, out var fetchedTiles, out _);

            if (!result)
            {
                return;
            }

            // Any simple tile with a price rule id above 0 blocks the split.
            var discountExist = fetchedTiles.Tiles.Any(p => p.PriceRuleId > 0);
            if (discountExist)
            {
                GetAlertMessageBoxByLanguageKey("SplitBillNotAllowedForPriceRulesOrder", "Split bill is not allowed for price rules order.");
                TryUnlockBoard(board);

                return;
            }

            // Allows the split when there are two or more simple tiles or a total absolute
            // quantity of at least 2. For example, one tile of quantity 1 or no tiles is refused,
            // while one tile of quantity 3 is allowed. Combo tiles are not counted.
            if (fetchedTiles.Tiles.Count <= 1 && fetchedTiles.Tiles.Sum(t => Math.Abs(t.Quantity)) < 2)
            {
                GetAlertMessageBoxByLanguageKey("msgAtleastTwoProductReqToSplit", "You must have at least two products before splitting.!");
                TryUnlockBoard(board);

                return;
            }

            FillBasketWithTilesFromParkedOrder(fetchedTiles);
            SetCustomerOnFetch(GetFetchedCustomerUuid(fetchedTiles));
            var parkedOrderUuid = GetFetchedParkedOrderUuid(fetchedTiles);
            _locator.SelectedBasketsViewModel.SelectedBasket.CartTableObject = CreateTableObject(board, parkedOrderUuid, BoardOptions.PartlyPay);
            _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, true); //refresh after Fetch board basket
        }

        /// <summary>
        /// Loads the source board into the basket tagged MoveProducts and stays on this view. The
        /// target is chosen later in MoveProducts state, which the "MoveProductsToTable" message
        /// sets.
        /// </summary>
        private void MoveProductsInMenuSelected(BoardVisualElement board)
        {
            var boardId = board.TableId;
            var result = TryLockBoard(boardId);

            if (!result)
            {
                return;
            }

            _lastAccessedTableId = boardId;
            _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, false);

            result = TryFetchBoardProducts(boardId, out var fetchedTiles, out _);

            if (!result)
            {
                return;
            }

            FillBasketWithTilesFromParkedOrder(fetchedTiles);
            var parkedOrderUuid = GetFetchedParkedOrderUuid(fetchedTiles);
            _locator.SelectedBasketsViewModel.SelectedBasket.CartTableObject = CreateTableObject(board, parkedOrderUuid, BoardOptions.MoveProducts);
            _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, true); //refresh after Fetch board basket
        }

        /// <summary>
        /// The source is _lastAccessedTableId from MoveProductsInMenuSelected. On success the view
        /// goes back to Regular, the boards are redrawn and the sales basket is cleared.
        /// </summary>
        private void MoveProducts(int targetBoardId)
        {
            var result = TryMoveProducts(_lastAccessedTableId, targetBoardId);

            if (!result)
            {
                return;
            }

            ViewState = BoardManagementViewState.Regular;
            HelpMessage = string.Empty;

            RerenderRoomBoardsVisuals();
            _locator.RestaurantSalesViewModel.ClearAndRefreshRestaurantView(true, false, false);
        }

        /// <summary>
        /// Only locks and remembers the source board and enters MoveTable state. The next plain
        /// board click picks the target.
        /// </summary>
        private void MoveBoardInMenuSelected(BoardVisualElement board)
        {
            var boardId = board.TableId;
            var result = TryLockBoard(boardId);

            if (!result)
            {
                return;
            }

            _lastAccessedTableId = boardId;
            ViewState = BoardManagementViewState.MoveTable;

            HelpMessage = _dictionary.GetLangDictValue("SelectTableToMove", "Select new table to move all products");
        }

        /// <summary>
        /// Moves the whole order from _lastAccessedTableId to the target on the server. On failure
        /// the view stays in MoveTable state so that another target can be tried.
        /// </summary>
        private void MoveBoard(int targetBoardId)
        {
            var result = TryMoveBoard(_lastAccessedTableId, targetBoardId);

            if (!result)
            {
                return;
            }

            ViewState = BoardManagementViewState.Regular;
            HelpMessage = string.Empty;

            RerenderRoomBoardsVisuals();
        }

        /// <summary>
        /// Reprints the kitchen ticket for a board. It needs at least one of five kitchen printer
        /// addresses and a port; otherwise only the configuration alert is shown.
        /// </summary>
        private void PrintBongsSelected(BoardVisualElement board)
        {
            if (!string.IsNullOrWhiteSpace(PosHandler.KitchenPrinterIp1) || !string.IsNullOrWhiteSpace(PosHandler.KitchenPrinterIp2) || !string.IsNullOrWhiteSpace(PosHandler.KitchenPrinterIp3) ||
                !string.IsNullOrWhiteSpace(PosHandler.KitchenPrinterIp4) || !string.IsNullOrWhiteSpace(PosHandler.KitchenPrinterIp5))
            {
                if (!string.IsNullOrWhiteSpace(PosHandler.KitchenPrinterPort))
                {
                    var result = TryLockBoard(board.TableId);

                    if (!result)
                    {
                        return;
                    }

                    result = TryFetchBoardProducts(board.TableId, out var fetchedTiles, out var boardInfo);

                    if (!result)
                    {
                        return;
                    }

                    // Boards with no simple tiles stop here, including boards that hold only
                    // combos.
                    if (fetchedTiles.Tiles.Count == 0)
                    {
                        return;
                    }

                    var parkedOrderUuid = GetFetchedParkedOrderUuid(fetchedTiles);
                    var customerUuid = GetFetchedCustomerUuid(fetchedTiles);
                    var tableInfo = CreateTableObject(board, parkedOrderUuid, BoardOptions.BoardWithProductsFetched);
                    var anyProductToBong = false;
                    // Safe to dereference because the check above guarantees at least one simple
                    // tile. The first tile's take-away flag is used for the whole ticket.
                    var isOrderTakeAway = fetchedTiles.Tiles.FirstOrDefault().IsTakeAway;

                    // Create clone list to manipulate whit data without affecting basket (add isBonged and cancel order)
                    var simpleTilesForBong = fetchedTiles.Tiles.Select(x => (TilesVM)x.Clone()).ToList();
                    // Each printable clone is marked not bonged so that the ticket includes every
                    // printable item again, not only items that were never printed.
                    var comboTilesForBong = fetchedTiles.ComboTiles.Select(x => (TilesVM)x.Clone()).ToList();

                    foreach (TilesVM tilesVm in simpleTilesForBong)
                    {
                        if (tilesVm.IsPrintOnBong == true)
                        {
                            tilesVm.IsBonged = false; //fake for print is need all for edit
                            anyProductToBong = true;
                        }
                    }

                    foreach (TilesVM tilesVm in comboTilesForBong)
                    {
                        if (tilesVm.IsPrintOnBong == true)
                        {
                            tilesVm.IsBonged = false; //fake for print is need all for edit
                            anyProductToBong = true;
                        }
                    }

                    // customerVm is passed by ref, and its CustomerUuid is used for the edit sent
                    // below.
                    var customerVm = new CustomersVM();
                    var customerName = _tilesModel.GetCustomerName(customerUuid, ref customerVm);

                    if (anyProductToBong)
                    {
                        var bong = new Bong(simpleTilesForBong, tableInfo, customerName, isOrderTakeAway, comboTilesForBong, new List<TilesVM>());
                        if (bong.Print())
                        {
                            // After a successful print all fetched tiles are marked bonged,
                            // including tiles not flagged for printing. A failed print leaves the
                            // flags as fetched.
                            fetchedTiles.Tiles.ForEach(x => x.IsBonged = true);
                            fetchedTiles.ComboTiles.ForEach(x => x.IsBonged = true);
                        }
                    }

                    // The fetched products are written back as unpaid whatever the print result,
                    // so the board stores the current bonged flags.
                    var parkedOrderDtosList = _parkedOrdersModel.GetParkedOrderDTOsFromTiles(board.TableId, fetchedTiles.Tiles, fetchedTiles.ComboTiles,
                        isOrderTakeAway, false, customerVm.CustomerUuid);
                    var getResult = _boardManagementSync.MakePostEditProductsRequest(board.TableId, PosHandler.PosNumber, parkedOrderDtosList);

                    var uploadResult = getResult.code == 200 && getResult.status;

                    if (!uploadResult)
                    {
                        var key = "CantEditBoardProducts";
                        GetAlertMessageBoxByLanguageKey(key, "Edit table request finished with error");
                    }

                    return;
                }
            }

            GetAlertMessageBoxByLanguageKey("ConfigureKitchenPrinterSettings", "Configure kitchen printer settings first.");
        }

        /// <summary>
        /// Deletes the board's order after a confirmation. Printable items are first gathered into
        /// a cancel ticket, and then an empty edit clears the board. Declining unlocks the board
        /// again.
        /// </summary>
        private async Task DeleteSelected(BoardVisualElement board)
        {
            var boardId = board.TableId;
            var result = TryLockBoard(boardId);

            if (!result)
            {
                return;
            }

            var deleteResult = new ucQuestionMessageBox(_dictionary.GetLangDictValue("ApplicationTitle", "SelviNix"),
                _dictionary.GetLangDictValue("DeleteTableConfirmMessage", "Are you sure you want to delete the order on the table? This can not be undone."),
                _dictionary.GetLangDictValue("btnDelete", "DELETE").ToUpper(), _dictionary.GetLangDictValue("Cancel", "CANCEL").ToUpper()).ShowDialog();

            // true deletes and false unlocks. A null dialog result runs neither branch, and the
            // board stays locked.
            if (deleteResult == true)
            {
                result = TryFetchBoardProducts(boardId, out var fetchedTiles, out var boardInfo);

                if (!result)
                {
                    return;
                }

                var tilesForBong = new List<TilesVM>();
                var anyProductForBong = false;

                // Printable simple tiles are passed by ref to BasketHelper with tilesForBong, and
                // the list is then printed as the last Bong list. Only combo tiles with a parent
                // product id are handled.
                foreach (var tilesVm in fetchedTiles.Tiles)
                {
                    var tile = tilesVm;
                    if (tile.IsPrintOnBong)
                    {
                        anyProductForBong = true;
                        BasketHelper.RemoveFromBongList(ref tilesForBong, ref tile);

                        tile.IsBonged = false;
                    }
                }

                foreach (var tilesVm in fetchedTiles.ComboTiles)
                {
                    var tile = tilesVm;
                    if (tile.ComboParentProductId != null)
                    {
                        if (tile.IsPrintOnBong)
                        {
                            anyProductForBong = true;
                            BasketHelper.RemoveComboFromBongList(ref tilesForBong, ref tile);

                            tile.IsBonged = false;
                        }
                    }
                }

                if (anyProductForBong)
                {
                    var tilesModel = new TilesModel();
                    var customerVm = new CustomersVM();
                    // anyProductForBong is true only when at least one tile was seen, so indexing
                    // the first simple tile or else the first combo tile has an element to read.
                    var firstTile = fetchedTiles.Tiles.Count > 0 ? fetchedTiles.Tiles[0] : fetchedTiles.ComboTiles[0];
                    var customerName = tilesModel.GetCustomerName(firstTile.CustomerUuid, ref customerVm);
                    var bong = new Bong(new List<TilesVM>(), boardInfo, customerName, firstTile.IsOrderTakeAway, null, tilesForBong);
                    bong.Print();

                    tilesForBong.Clear();
                }

                // With isDelete set, no basket is read and an empty product list is sent, which
                // leaves the board with no parked products.
                result = TryEditParkedProducts(false, true, boardId, null);

                if (!result)
                {
                    return;
                }
            }

            if (deleteResult == false)
            {
                result = TryUnlockBoard(board);

                if (!result)
                {
                    return;
                }
            }

            // Reached after a deletion and after a successful unlock, and also when the dialog
            // returned null. The board list is redrawn in every one of these cases.
            _lastAccessedTableId = boardId;
            RerenderRoomBoardsVisuals();
        }

        private void CloseSelected(BoardVisualElement board)
        {

        }

        private void ReturnToPreviousView()
        {
            PTWindowStack.GoBackView();
        }

        /// <summary>
        /// Converts the board's parked products into tiles with condiments and separates them into
        /// simple and combo lists. The board's id, number and room are taken from the same
        /// response.
        /// </summary>
        private bool TryFetchBoardProducts(int boardId, out SeparatedOrderTiles fetchedTiles, out TablesVM board)
        {
            fetchedTiles = null;
            board = null;

            if (!CheckOnIsInternetAvailable())
            {
                return false;
            }

            var response = _boardManagementSync.MakeGetBoardInfoRequest(boardId);

            // The response is read before its code and status are checked. The alert and the false
            // result come afterwards.
            var tilesList = _tilesModel.GetTilesFromParkedOrders(response.Order.ProductsOnBoard);
            TileHelper.FillParkedOrderWithCondiments(tilesList);
            fetchedTiles = OrderCreationHelper.CreateListsWithParkedProducts(tilesList, false, false, new List<TilesVM>());

            board = new TablesVM
            {
                TableId = response.Order.TableId,
                TableNumber = response.Order.TableNumber,
                RoomId = response.Order.Room.RoomId,
                RoomName = response.Order.Room.RoomName
            };

            var result = response.code == 200 && response.status;

            if (!result)
            {
                GetAlertMessageBoxByLanguageKey("BoardProductsCantBeFetched", "FetchSelected table products request finished with error");
            }

            return result;
        }

        /// <summary>
        /// Sends the selected basket's products to a board, using a table object with a new
        /// parked-order uuid for any kitchen ticket. A 400 code with the board held by another POS
        /// gets a specific alert that names that POS.
        /// </summary>
        private bool TryAddBoardProducts(BoardVisualElement board)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return false;
            }

            var boardId = board.TableId;
            var table = CreateTableObject(board, Guid.NewGuid(), BoardOptions.AddProducts);
            var parkedOrdersToSendList = CreateListOfParkedOrdersFromBasket(boardId, false, _locator.SelectedBasketsViewModel.SelectedBasket, table);
            var response = _boardManagementSync.MakePostAddProductsRequest(boardId, PosHandler.PosNumber, parkedOrdersToSendList);

            var result = response.code == 200 && response.status;

            if (!result)
            {
                if (response.code == 400 && response.status == false && response.Body.LockData.LockedByPosNumber != PosHandler.PosNumber)
                {
                    GetAlertMessageBoxByLanguageKey("TableLockedAndReleasedByAnotherDefinedMachine", "This table is locked by another machine {parameter}. Please clear the cart and try again.",
                        response.Body.LockData.LockedByPosNumber);

                    return result;
                }
                GetAlertMessageBoxByLanguageKey("CantAddProductsToBoard", "Add products to table request finished with error");
            }

            return result;
        }

        /// <summary>
        /// Central write for a board's parked products, used for normal edits, paid edits and
        /// deletions. It always stops the ownership timer first, so a completed edit ends the
        /// periodic check until the next fetch.
        /// </summary>
        private bool TryEditParkedProducts(bool isPaymentDone, bool isDelete, int boardId, BasketViewModel basket)
        {
            _timerToCheckCurrentBoardState.Stop();

            if (!CheckOnIsInternetAvailable())
            {
                return false;
            }

            var boardIdToEdit = boardId;
            // A deletion sends an empty list. Otherwise the basket is converted, which may also
            // print a kitchen ticket; a null basket also gives an empty list.
            var parkedOrdersToSendList = isDelete ? new List<ParkedOrderDTO>() : CreateListOfParkedOrdersFromBasket(boardIdToEdit, isPaymentDone, basket);
            var response = _boardManagementSync.MakePostEditProductsRequest(boardIdToEdit, PosHandler.PosNumber, parkedOrdersToSendList);

            var result = response.code == 200 && response.status;

            if (!result)
            {
                // A 400 code from a board held by another POS means control was lost, and that
                // case gets its own alert. Other failures pick the paid or unpaid edit error key.
                if (response.code == 400 && response.status == false && response.Body.LockData.LockedByPosNumber != PosHandler.PosNumber)
                {
                    GetAlertMessageBoxByLanguageKey("BoardIsNotUnderControlAnymore", "Board is not under control of this pos anymore. No board changes can be applied");

                    return result;
                }
                
                var key = isPaymentDone ? "CantEditPaidBoardProducts" : "CantEditBoardProducts";
                GetAlertMessageBoxByLanguageKey(key, "Edit table request finished with error");
            }

            return result;
        }

        /// <summary>
        /// Picks the board id in order: the explicit boardId, then board.TableId, then
        /// _lastAccessedTableId. For example, TryUnlockBoard(b, 12) unlocks 12 and TryUnlockBoard()
        /// unlocks the last accessed board. Success needs the response to report the board as no
        /// longer locked.
        /// </summary>
        public bool TryUnlockBoard(BoardVisualElement board = null, int? boardId = null)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return false;
            }

            var boardIdToUnlock = boardId ?? board?.TableId ?? _lastAccessedTableId;
            var response = _boardManagementSync.MakePostUnlockBoardRequest(boardIdToUnlock, PosHandler.PosNumber);

            var result = response.code == 200 && response.status && response.LockData.IsLocked == false;

            if (!result)
            {
                GetAlertMessageBoxByLanguageKey("BoardCantBeUnlocked", "Table unlock request finished with error");
            }

            return result;
        }

        /// <summary>
        /// First sets the board status to this POS number, and then sends a normal unlock as this
        /// POS. A failed status update returns false without an alert.
        /// </summary>
        public bool TryForceUnlockBoard(int boardId)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return false;
            }

            var responseResult = TryUpdateStatusForPayPointConnect(boardId, PosHandler.PosNumber);

            if (!responseResult)
            {
                return false;
            }

            var response = _boardManagementSync.MakePostUnlockBoardRequest(boardId, PosHandler.PosNumber);

            var result = response.code == 200 && response.status && response.LockData.IsLocked == false;

            if (!result)
            {
                GetAlertMessageBoxByLanguageKey("BoardCantBeUnlocked", "Table unlock request finished with error");
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the server reports the board locked by this POS. It refuses a
        /// board that another basket on this POS holds, and, with multipayment active and no
        /// after-payment flag, a board in multipayment. A lock held elsewhere can be taken over
        /// only after the user confirms.
        /// </summary>
        private bool TryLockBoard(int boardId, bool isImmutableLock = false, bool isLockAfterPayment = false)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return false;
            }

            var result = IsTableLockedByAnotherSellerOnThisPos(boardId, out var sellerName);
            if (result)
            {
                GetAlertMessageBoxByLanguageKey("BoardIsLockedByAnotherSellerOnThisPOS", "This table is locked by another seller {parameter} at this POS.", sellerName);
                return false;
            }

            if (ModulesHandler.IsActiveMultipayment && !isLockAfterPayment)
            {
                var isBoardAlreadyInUse = _locator.RestaurantSalesViewModel.IsBoardInMultipaymentProcess(boardId);
                if (isBoardAlreadyInUse)
                {
                    GetAlertMessageBoxByLanguageKey("BoardIsAlreadyInMultipaymentProcess", "This board is already in multipayment process.");
                    return false;
                }
            }

            // questionResult stays false unless a dialog answers yes. That false value keeps the
            // takeover request from running.
            bool? questionResult = false;
            var vippsUserOnLandingScreen = false;
            var lockResponse = _boardManagementSync.MakePostLockBoardRequest(boardId, PosHandler.PosNumber, isImmutableLock);
            var lockResponseResult = lockResponse.code == 200 && lockResponse.status;
            var lockedBy = lockResponse.LockData.LockedByPosNumber;
            var isLocked = lockResponse.LockData.IsLocked;
            var isLockedByOtherPos = lockedBy != PosHandler.PosNumber;
            // A 200 response can still fail here when the board is unlocked or held by another
            // POS. Any of these failures leads into the takeover branch below when the holder
            // differs.
            var successfullyLocked = lockResponseResult && isLocked && !isLockedByOtherPos;
            var isImmutableLocked = lockResponse.LockData.IsImmutableLock;

            if (!successfullyLocked)
            {
                if (isLockedByOtherPos)
                {
                    // An immutable lock held by another POS is never taken over. The user only
                    // gets the payment-in-progress alert.
                    if (isImmutableLocked)
                    {
                        GetAlertMessageBoxByLanguageKey("PaymentWithActiveBoardInProgress", "You can't enter this table now. Payment in progress.");

                        return false;
                    }

                    // The named holders are checked only when the Vipps back-office module or
                    // PayPoint Connect is active. Otherwise every foreign holder goes to the
                    // generic takeover question.
                    if (ModulesHandler.IsActiveVippsPaymentsViaBOHandling || PosHandler.UsePayPointConnect)
                    {
                        if (lockedBy == "phoneInit" || lockedBy == "phonePaid" || lockedBy == "vippsOrder")
                        {
                            GetAlertMessageBoxByLanguageKey("VippsPaymentViaBOInProgress", "You can't enter this table now. Vipps payment in progress.");

                            return false;
                        }

                        if (lockedBy == "ppcPayment")
                        {
                            GetAlertMessageBoxByLanguageKey("PayPointConnectPaymentViaBOInProgress", "You can't enter this table now. Paypoint connect payment in progress.");

                            return false;
                        }

                        // For the "phone" holder the Vipps question replaces the generic one. A no
                        // answer still sets vippsUserOnLandingScreen, so the generic question is
                        // skipped and the method returns false.
                        if (lockedBy == "phone")
                        {
                            var vippsQuestionResult = new ucQuestionMessageBox(_dictionary.GetLangDictValue("ApplicationTitle", "SelviNix"),
                                _dictionary.GetLangDictValue("VippsUserOnLanding", "Are you sure you want to open this table? A customer is on the Vipps landing page."),
                                _dictionary.GetLangDictValue("lblYes", "Yes"), _dictionary.GetLangDictValue("lblNo", "No"), false, "", false).ShowDialog();

                            if (vippsQuestionResult == true)
                            {
                                vippsUserOnLandingScreen = true;
                                questionResult = true;
                            }
                            else
                            {
                                vippsUserOnLandingScreen = true;
                            }
                        }
                    }

                    if (vippsUserOnLandingScreen == false)
                    {
                        questionResult = new ucQuestionMessageBox(_dictionary.GetLangDictValue("ApplicationTitle", "SelviNix"),
                            _dictionary.GetLangDictValue("TableLockedByAnotherMachine", "This table is already locked by {parameter}. Still you want to access it?").Replace("{parameter}", lockedBy),
                            _dictionary.GetLangDictValue("lblYes", "Yes"), _dictionary.GetLangDictValue("lblNo", "No")).ShowDialog();
                    }

                    // Taking over control replaces the lock values, so the result of the takeover
                    // alone decides the return value. A failure names the other POS when the board
                    // is still held there.
                    if (questionResult == true) // further access to user entered
                    {
                        var captureResult = _boardManagementSync.MakePostCaptureBoardControlRequest(boardId, PosHandler.PosNumber);

                        var result1 = captureResult.code == 200 && captureResult.status;
                        lockedBy = captureResult.LockData.LockedByPosNumber;
                        isLocked = captureResult.LockData.IsLocked;
                        isLockedByOtherPos = lockedBy != PosHandler.PosNumber;
                        successfullyLocked = result1 && isLocked && !isLockedByOtherPos;

                        if (!successfullyLocked)
                        {
                            var key = isLocked & isLockedByOtherPos ? "BoardLockedByDifferentPos" : "BoardCantBeLocked";
                            GetAlertMessageBoxByLanguageKey(key, "Table lock request finished with error", isLockedByOtherPos ? lockedBy : String.Empty);
                        }
                    }
                }
            }

            return successfullyLocked;
        }

        /// <summary>
        /// Thin wrapper over TryLockBoard. Its default asks for an immutable lock, while
        /// MarkAsPaidAfterPayment passes false and sets the after-payment flag.
        /// </summary>
        public bool TrySetImmutableLockForTable(int boardId, bool lockImmutably = true, bool isLockAfterPayment = false)
        {
            return TryLockBoard(boardId, lockImmutably, isLockAfterPayment);
        }

        /// <summary>
        /// Re-locks the last accessed board when the "LockLatestBoard" message arrives. The result
        /// is ignored because TryLockBoard shows its own alerts.
        /// </summary>
        private void TryLockLatestBoard(string message)
        {
            if (!message.Equals("LockLatestBoard"))
            {
                return;
            }

            TryLockBoard(_lastAccessedTableId);
        }

        /// <summary>
        /// Sends both sides of a product move in one request. The split-bill left basket becomes
        /// the source board's products and the right basket becomes the target's. Converting each
        /// basket may print kitchen tickets for items not yet bonged.
        /// </summary>
        private bool TryMoveProducts(int sourceBoardId, int targetBoardId)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return false;
            }

            var ogBoardParkedOrders = CreateListOfParkedOrdersFromBasket(sourceBoardId, false, _locator.SplitBillViewModel.LeftBasket);
            var targetBoardParkedOrders = CreateListOfParkedOrdersFromBasket(targetBoardId, false, _locator.SplitBillViewModel.RightBasket);
            var response = _boardManagementSync.MakePostMoveProductsRequest(sourceBoardId, targetBoardId, PosHandler.PosNumber, ogBoardParkedOrders, targetBoardParkedOrders);

            var result = response.code == 200 && response.status;

            if (!result)
            {
                GetAlertMessageBoxByLanguageKey("BoardCantBeUnlocked", "Move products to table request finished with error");
            }

            return result;
        }

        private bool TryMoveBoard(int sourceBoardId, int targetBoardId)
        {
            if (!CheckOnIsInternetAvailable())
            {
                return false;
            }

            var response = _boardManagementSync.MakePostMoveBoardRequest(sourceBoardId, targetBoardId, PosHandler.PosNumber);
            var result = response.code == 200 && response.status;

            if (!result)
            {
                GetAlertMessageBoxByLanguageKey("BoardCantBeUnlocked", "Move table request finished with error");
            }

            return result;
        }

        /// <summary>
        /// Sets the board's server status to the given text and reports only whether the code is
        /// 200 and the status is true. No alert is shown, so callers decide how to react.
        /// </summary>
        private bool TryUpdateStatusForPayPointConnect(int boardId, string status)
        {
            var response = _boardManagementSync.MakePostSetBoardStatusRequest(boardId, status);

            var result = response.code == 200 && response.status;

            return result;
        }

        /// <summary>
        /// The room id and name come from Rooms.SelectedRoom, not from the board, so Rooms must be
        /// loaded and showing the board's room.
        /// </summary>
        public TablesVM CreateTableObject(BoardVisualElement board, Guid parkedOrderUuid, BoardOptions option)
        {
            var tableObject = new TablesVM
            {
                TableId = board.TableId,
                TableNumber = board.TableNumber,
                RoomId = Rooms.SelectedRoom.Id,
                RoomName = Rooms.SelectedRoom.Name,
                ParkedOrderUuid = parkedOrderUuid,
                BoardOption = option,
                VippsQrCodeImageLink = board.TableQrCodeImageLinkForVipps,
                VippsQrCodeImageName = board.TableQrCodeImageNameForVipps
            };

            return tableObject;
        }

        /// <summary>
        /// Replaces the selected basket's tiles with the fetched ones and adds condiments.
        /// Take-away mode is switched on when any simple or combo tile is take-away.
        /// </summary>
        private void FillBasketWithTilesFromParkedOrder(SeparatedOrderTiles separatedOrderTiles)
        {
            _locator.SelectedBasketsViewModel.SelectedBasket.RefreshCurrentBasketTiles(separatedOrderTiles.Tiles, separatedOrderTiles.ComboTiles);
            _locator.SelectedBasketsViewModel.SelectedBasket.FillParkedOrderWithCondiments();
            _locator.SelectedBasketsViewModel.SelectedBasket.ChangeTakeAwayMode(separatedOrderTiles.Tiles.Any(x => x.IsOrderTakeAway) ||
                                                                                separatedOrderTiles.ComboTiles.Any(x => x.IsOrderTakeAway));
        }

        /// <summary>
        /// Takes the uuid from the first simple tile. A board without simple tiles gets a new uuid,
        /// so combo-only or empty boards never reuse a stored order uuid.
        /// </summary>
        private Guid GetFetchedParkedOrderUuid(SeparatedOrderTiles separatedOrderTiles)
        {
            var parkedUuidTile = separatedOrderTiles.Tiles.FirstOrDefault();

            var parkedOrderUuid = parkedUuidTile == null ? Guid.NewGuid() : parkedUuidTile.ParkedOrderUuid;

            return parkedOrderUuid;
        }

        private void SetBoardOnFetch(SeparatedOrderTiles separatedOrderTiles, BoardVisualElement board, Guid fetchedParkedOrderUuid)
        {
            if (separatedOrderTiles.Tiles.Count == 0 && separatedOrderTiles.ComboTiles.Count == 0)
            {
                _locator.SelectedBasketsViewModel.SelectedBasket.CartTableObject = CreateTableObject(board, fetchedParkedOrderUuid, BoardOptions.EmptyBoardFetched);
            }
            else
            {
                _locator.SelectedBasketsViewModel.SelectedBasket.CartTableObject = CreateTableObject(board, fetchedParkedOrderUuid, BoardOptions.BoardWithProductsFetched);
            }
        }

        /// <summary>
        /// Takes the customer from the last simple tile that has a non-empty customer uuid. It
        /// returns default(Guid) when there is none, and SetCustomerOnFetch then leaves the
        /// basket's customer unchanged.
        /// </summary>
        private Guid GetFetchedCustomerUuid(SeparatedOrderTiles separatedOrderTiles)
        {
            var customerUuidTile = separatedOrderTiles.Tiles.LastOrDefault(x => x.CustomerUuid != default(Guid) && x.CustomerUuid != null);
            var customerUuid = customerUuidTile == null ? default(Guid) : customerUuidTile.CustomerUuid;

            return customerUuid;
        }

        private void SetCustomerOnFetch(Guid fetchedCustomerUuid)
        {
            if (fetchedCustomerUuid != default(Guid))
            {
                var customerVm = new CustomersVM();
                var customerName = _tilesModel.GetCustomerName(fetchedCustomerUuid, ref customerVm);
                _locator.SelectedBasketsViewModel.SetCustomerToCurrent(fetchedCustomerUuid, customerName);
            }
        }

        /// <summary>
        /// Converts a basket into parked-order DTOs for one board, and a null basket gives an empty
        /// list. With kitchen printers active, the conversion also prints a ticket for unbonged
        /// items and pending changes before the DTOs are built.
        /// </summary>
        private IList<ParkedOrderDTO> CreateListOfParkedOrdersFromBasket(int tableIdToPost, bool isPaymentDone, BasketViewModel basket, TablesVM tableToAdd = null)
        {
            if (basket != null)
            {
                var simpleTilesList = basket.ListTileProduct;
                var comboTileList = basket.ListComboProduct;
                var isTakeAway = basket.IsActiveTakeAwayMode;
                var tableId = tableIdToPost;
                var customerUuid = basket.CustomerUuid;

                if (ModulesHandler.IsActiveKitchenPrinters)
                {
                    var filteredSimpleListForBong = simpleTilesList.Where(x => x.IsBonged == false).ToList();
                    // Clones go to the ticket so that printing cannot alter the basket. The
                    // originals are marked bonged only after a successful print, so the DTOs built
                    // below carry those flags.
                    var bongTilesList = filteredSimpleListForBong.Select(x => (TilesVM)x.Clone()).ToList();

                    var filteredComboListForBong = comboTileList.Where(x => x.IsBonged == false).ToList();
                    var bongComboTilesList = filteredComboListForBong.Select(x => (TilesVM)x.Clone()).ToList();

                    // The pending change list is copied and then cleared whether or not the ticket
                    // prints, so those changes are not printed a second time.
                    var bongChangeTilesList = _locator.RestaurantSalesViewModel._listBongChangeProduct.Select(x => (TilesVM)x.Clone()).ToList();
                    _locator.RestaurantSalesViewModel._listBongChangeProduct.Clear();

                    var bong = new Bong(bongTilesList, tableToAdd ?? basket.CartTableObject, basket.CustomerName, isTakeAway, bongComboTilesList,
                        bongChangeTilesList);
                    if (bong.Print())
                    {
                        filteredSimpleListForBong.ForEach(x => x.IsBonged = true);
                        filteredComboListForBong.ForEach(x => x.IsBonged = true);
                    }
                }

                // Uses tableIdToPost, not the basket's own table, so the same basket can be posted
                // to any board, as TryMoveProducts does.
                return _parkedOrdersModel.GetParkedOrderDTOsFromTiles(tableId, simpleTilesList, comboTileList, isTakeAway, isPaymentDone, customerUuid);
            }

            return new List<ParkedOrderDTO>();
        }

        /// <summary>
        /// Shows a modal alert synchronously on the UI dispatcher, so callers on other threads,
        /// such as the timer handler, can use it. For example, parameter "3" turns "locked by
        /// another machine {parameter}" into "locked by another machine 3". A blank parameter
        /// leaves the text unchanged.
        /// </summary>
        private void GetAlertMessageBoxByLanguageKey(string key, string fallbackValue, string parameter = "")
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var alertMessageBox = !string.IsNullOrWhiteSpace(parameter)
                    ? new UcAlertMessageBox(_dictionary.GetLangDictValue(key, fallbackValue).Replace("{parameter}", parameter), true)
                    : new UcAlertMessageBox(_dictionary.GetLangDictValue(key, fallbackValue), true);
                alertMessageBox.ShowDialog();
            });
        }

        /// <summary>
        /// Shows the no-connection alert itself, so callers only need to return when this gives
        /// false.
        /// </summary>
        private bool CheckOnIsInternetAvailable()
        {
            if (!ApplicationVariables.IsInternetAvailable)
            {
                GetAlertMessageBoxByLanguageKey("msgInternetConnectionNotAvailable", "Internet connection is not available");

                return false;
            }

            return true;
        }

        /// <summary>
        /// True when some basket on this POS holds the table while the selected basket does not.
        /// For example, if basket A holds table 5 and the selected basket holds table 7, table 5
        /// gives true with A's seller name, and table 7 gives false.
        /// </summary>
        private bool IsTableLockedByAnotherSellerOnThisPos(int selectedTableId, out string SellerName)
        {
            var basketList = _locator.RestaurantSalesViewModel.SelectedBasketsViewModel.Baskets;
            var result = basketList.Any(x => x.CartTableObject?.TableId == selectedTableId && selectedTableId != _locator.RestaurantSalesViewModel.SelectedBasketsViewModel.SelectedBasket.CartTableObject?.TableId);

            if (result)
            {
                var currentBasket = basketList.Where(x => x.CartTableObject?.TableId == selectedTableId).FirstOrDefault();
                var userViewModel = currentBasket?.UserViewModel;
                // Uses the user's first and last name when a user is attached, and otherwise the
                // basket's caption.
                SellerName = userViewModel != null ? userViewModel.FirstName + " " + userViewModel.LastName : currentBasket?.Caption;

                return result;
            }

            SellerName = "";

            return result;
        }

        /// <summary>
        /// Reloads visuals for _lastAccessedRoomId. The request runs on the calling thread and only
        /// the rendering is sent to the dispatcher at Render priority. Errors are logged, not
        /// rethrown.
        /// </summary>
        public void RerenderRoomBoardsVisuals()
        {
            try
            {
                var response = _boardManagementSync.MakeGetRoomVisualsRequest(_lastAccessedRoomId);

                // Nothing is drawn when RoomBoards has not been created yet, that is, before the
                // first "CleanViewModel" message.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (RoomBoards != null)
                    {
                        RoomBoards.RenderVisuals(response.VisualData);
                    }
                }, System.Windows.Threading.DispatcherPriority.Render);
            }
            catch (Exception ex)
            {
                AppLog.Error($"Error: {ex.Message}");
            }
        }
    }
}
