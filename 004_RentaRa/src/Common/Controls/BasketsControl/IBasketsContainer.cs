/*
 * Contract for an object that holds several baskets; TrySetActive returns a bool, so callers must
 * check it instead of assuming the switch happened.
 */
using RentaRa.ViewModel.Basket;
using System.Collections.ObjectModel;

namespace RentaRa.Common.Controls.BasketsControl
{
    public interface IBasketsContainer
    {
        ObservableCollection<BasketViewModel> Baskets { get; set; }
        bool TrySetActive(IBasketData basketData);
        void SetUser(int userId);
        bool IsCaptionBasketsAvailable { get; }
        bool IsMultipleBasketsAvailable { get; }
        void RiseBasketChanged();
    }
}
