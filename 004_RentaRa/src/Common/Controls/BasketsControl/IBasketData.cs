/*
 * Contract for the data of one basket: its number and active state, an assigned user, and an
 * observable set of tiles with one selected; Tiles cannot be replaced through this interface.
 */
using RentaRa.Model.VM;
using RentaRa.ViewModel.Users;
using System.Collections.ObjectModel;

namespace RentaRa.Common.Controls.BasketsControl
{
    public interface IBasketData
    {
        uint Number { get; set; }
        bool IsActive { get; set; }
        string Caption { get; }
        UserViewModel UserViewModel { get; set; }
        ObservableCollection<TilesVM> Tiles { get; }
        TilesVM SelectedTile { get; set; }
    }
}
