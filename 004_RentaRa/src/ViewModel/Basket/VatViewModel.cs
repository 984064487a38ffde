/*
 * Bindable pair of display strings for a VAT rate and its amount. Set raises a change notification
 * only when the value actually changes.
 */
using GalaSoft.MvvmLight;

namespace RentaRa.ViewModel.Basket
{
    public class VatViewModel : ObservableObject
    {
        private string _productVatPercentage;
        private string _productMvaAmount;

        public string ProductVatPercentage
        {
            get => _productVatPercentage;
            set => Set(ref _productVatPercentage, value);
        }

        public string ProductMVAAmount
        {
            get => _productMvaAmount;
            set => Set(ref _productMvaAmount, value);
        }
    }
}
