/*
 * Exercises board management code against statics and fakes, with each test setting the statics it
 * reads before it calls the code under test. The parking test turns basket tiles into parked order
 * DTOs inside a TestDatabase scope. The room tests build RoomsViewModel from JSON shaped like a
 * back office answer. The lock test runs BoardManagementViewModel against a TestServer that keeps
 * board holders in a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RentaRa.BoardManagement;
using RentaRa.BoardManagement.Models;
using RentaRa.BoardManagement.Models.VisualElements;
using RentaRa.BoardManagement.ViewModels;
using RentaRa.Common;
using RentaRa.Model.VM;
using TelreVo.DTO.BoardManagement;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// Board management: the products of a basket parked on a board, the rooms and boards of the plan, the board lock.
    /// Mono has no WPF: BoardsViewModel holds a CompositeCollection, so its boards are tested as BoardVisualElement, and
    /// TrySetImmutableLockForTable asks its questions in windows, so the lock rule is tested where no window is shown.
    /// </summary>
    public class BoardManagementTests
    {
        /// <summary>
        /// The burger's totals are worked from its unit values: 3 × 11.50 = 34.50 incl. VAT, 3 × 10
        /// = 30 excl., 4.50 VAT, 15 percent from the multiplier 1.15 and 3 × 0.5 = 1.5 discount.
        /// </summary>
        [Fact]
        public void TilesParkedOnABoardKeepLinesTotalsComboChildrenAndCondimentParents()
        {
            // Every order line is expected to carry the posId 3 and the createdBy 9 set here.
            ModulesHandler.Load(new[] { "condiment" });
            PosHandler.PosId = 3;
            UserInfoDTO.SellerId = 9;
            Guid burgerCart = Guid.NewGuid(), menuCart = Guid.NewGuid();
            var burger = new TilesVM { ProductId = 1, ProductName = "Burger", Quantity = 3, BillUnitProductPriceInclVat = 11.50m, BillUnitProductPriceExclVat = 10m,
                BillProductVatRateMultiplier = 1.15, UnitProductDiscount = 0.5m, CartIndexGuid = burgerCart };
            var cheese = new TilesVM { ProductId = 2, ProductName = "Cheese", Quantity = 1, BillUnitProductPriceInclVat = 5m, BillUnitProductPriceExclVat = 4m,
                BillProductVatRateMultiplier = 1.25, IsCondiment = true, CondimentParentCartIndexGuid = burgerCart, CartIndexGuid = Guid.NewGuid() };
            // The menu's own LineNumber 8 is expected to be kept. Burger, cheese and combo child
            // set none, and their expected 1, 2 and 4 match their 1-based place in the result.
            var menu = new TilesVM { ProductId = 7, ProductName = "Menu", Quantity = 1, IsCombo = true, CartIndexGuid = menuCart, LineNumber = 8 };
            // Only the child whose CartIndexGuid is the menu's cart is expected among the orders.
            // Product 21 has a fresh guid and is left out, so the ids come out 1, 2, 7, 20.
            var comboTiles = new List<TilesVM>
            {
                new TilesVM { ProductId = 20, ComboParentProductId = 7, ComboChildQuantity = 2, BillUnitProductPriceInclVat = 1.25m, BillUnitProductPriceExclVat = 1m, CartIndexGuid = menuCart },
                new TilesVM { ProductId = 21, ComboParentProductId = 7, ComboChildQuantity = 1, CartIndexGuid = Guid.NewGuid() }
            };

            IList<TelreVo.DTO.ParkedOrderDTO> orders;
            using (TestDatabase.Use()) // the sale has no customer
            {
                // The 12 is expected back as tableId, and the true and false as isTakeaway and not
                // isPaymentDone.
                orders = new ParkedOrdersModel().GetParkedOrderDTOsFromTiles(12, new List<TilesVM> { burger, cheese, menu }, comboTiles, true, false);
            }

            Assert.Equal(new[] { 1, 2, 7, 20 }, orders.Select(o => o.productId));
            Assert.Equal(new[] { 1, 2, 8, 4 }, orders.Select(o => o.lineNumber));
            Assert.Single(orders.Select(o => o.parkedOrderUuid).Distinct());
            Assert.All(orders, o => Assert.True(o.tableId == 12 && o.posId == 3 && o.createdBy == 9 && o.isTakeaway && !o.isPaymentDone));
            var parked = orders[0];
            Assert.Equal(new[] { 34.50m, 30m, 4.50m, 15m, 1.5m },
                new[] { parked.totalProductPriceIncludingVat, parked.totalProductPriceExcludingVat, parked.totalVatAmount, parked.vatratePercent, parked.totalProductDiscount });
            Assert.Equal(burger.RowNumberUuid, parked.rowNumberUuid);
            // The cheese names its parent by cart guid, but its parked line is expected to link to
            // the burger's row uuid.
            Assert.Equal(parked.rowNumberUuid, orders[1].parentRowNumberUuid);
            // The quantity 2 is the ComboChildQuantity, and the total is 2 × 1.25 = 2.50.
            Assert.True(orders[3].quantity == 2 && orders[3].totalProductPriceIncludingVat == 2.50m && orders[3].cartIndexUuid == menuCart);
        }

        /// <summary>
        /// Rooms arrive as Terrace, Hall, Bar and are expected in sortOrder. Last accessed id 0
        /// matches no room, so Hall is selected, while id 3 selects Bar. Picking Terrace afterwards
        /// leaves it the only room flagged.
        /// </summary>
        [Fact]
        public void RoomsComeInTheirSortOrderWithTheLastAccessedOneElseTheFirstSelected()
        {
            var response = JsonConvert.DeserializeObject<GetRoomsResponse>("{\"code\":200,\"status\":true,\"data\":[" +
                "{\"roomId\":5,\"roomName\":\"Terrace\",\"sortOrder\":2},{\"roomId\":8,\"roomName\":\"Hall\",\"sortOrder\":1},{\"roomId\":3,\"roomName\":\"Bar\",\"sortOrder\":3}]}");

            var rooms = new RoomsViewModel(response, 0);
            var lastAccessed = new RoomsViewModel(response, 3);

            Assert.Equal(new[] { "Hall", "Terrace", "Bar" }, rooms.Rooms.Select(r => r.Name));
            Assert.Equal(8, rooms.SelectedRoom.Id);
            Assert.Equal(new[] { false, false, true }, lastAccessed.Rooms.Select(r => r.IsSelected));
            lastAccessed.SelectedRoom = lastAccessed.Rooms[1];
            Assert.Equal(new[] { false, true, false }, lastAccessed.Rooms.Select(r => r.IsSelected));
        }

        /// <summary>
        /// Here Hall, with sortOrder 1, is picked rather than Terrace, which comes first in the
        /// JSON.
        /// </summary>
        [Fact]
        public void TheFirstRoomIsSelectedWhenTheLastAccessedOneIsGone()
        {
            var response = JsonConvert.DeserializeObject<GetRoomsResponse>("{\"code\":200,\"status\":true,\"data\":[" +
                "{\"roomId\":5,\"roomName\":\"Terrace\",\"sortOrder\":2},{\"roomId\":8,\"roomName\":\"Hall\",\"sortOrder\":1}]}");

            Assert.Equal(8, new RoomsViewModel(response, 3).SelectedRoom.Id);
        }

        /// <summary>
        /// A smaller side of 64 gives no step and the base size 20. For 150 × 129 the smaller side
        /// is 65 over 64, which is two whole steps of 32, and the table number reaches 32.
        /// </summary>
        [Fact]
        public void BoardTextGrowsAStepForEach32PixelsOfItsSmallerSideOver64()
        {
            var board = new BoardVisualElement { Width = 150, Height = 129 };

            Assert.Equal(20, new BoardVisualElement { Width = 64, Height = 300 }.TableNumberFontSize);
            Assert.Equal(new[] { 32, 14, 21, 19, 24 },
                new[] { board.TableNumberFontSize, board.CustomerNameFontSize, board.NumberOfGuestsFontSize, board.BoardTotalPriceFontSize, board.LastModifiedFontSize });
        }

        [Fact]
        public void BoardIsOursOnlyWhenTheBackOfficeLocksItForThisPos()
        {
            var holders = new Dictionary<string, string> { { "1", null }, { "2", "POS-2" } }; // board 2 is held by another POS
            using (var backOffice = TestServer.Json((request, body) =>
            {
                // Splitting on '/' gives an empty first part, so index 4 is the board id and the
                // last part is the action.
                string[] path = request.Url.AbsolutePath.Split('/'); // /api/v1/tables/{id}/{action}
                if (path.Last() == "login") return new { code = 200, status = true, token = "t" };
                if (!holders.ContainsKey(path[4])) return new { code = 500, status = false, message = "no such board" };
                // Only a free board takes the lock, and it stores the request's status value as
                // its holder. A board not in the dictionary, such as 3, gets code 500.
                if (path.Last() == "vippslock" && holders[path[4]] == null) holders[path[4]] = request.QueryString["status"];
                return new { code = 200, status = true, data = new { locked = holders[path[4]] != null, posNumber = holders[path[4]] } };
            }))
            {
                // Both values are set before the view model is made.
                PosHandler.PosNumber = "POS-1";
                ApplicationVariables.ApiUrl = backOffice.Url;
                var boards = new BoardManagementViewModel();

                // Board 1 is free and locks for POS-1. Board 2 stays with POS-2, so its lock
                // fails. Board 3 draws an error, so interaction is refused.
                Assert.True(boards.LockPOSByVippsOrderGenerator(1, PosHandler.PosNumber));
                Assert.True(boards.IsBoardInteractionCanBeDone(1));
                Assert.False(boards.LockPOSByVippsOrderGenerator(2, PosHandler.PosNumber));
                Assert.False(boards.IsBoardInteractionCanBeDone(3));
                Assert.Equal("POS-2", holders["2"]);
            }
        }
    }
}
