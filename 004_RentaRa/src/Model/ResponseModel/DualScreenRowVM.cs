using System.Windows;
using GalaSoft.MvvmLight;

namespace RentaRa.Model.ResponseModel
{
    /// <summary>
    /// One row of the customer display's cart or payment list: its text (Data1) and amount (Data2).
    /// </summary>
    public class ProductDualVM : ObservableObject
    {
        private string _data1 = string.Empty;
        private string _data2 = string.Empty;

        public string Data1
        {
            get => _data1;
            set => Set(ref _data1, value);
        }

        public string Data2
        {
            get => _data2;
            set => Set(ref _data2, value);
        }

        public void ClearData()
        {
            Data1 = string.Empty;
            Data2 = string.Empty;
        }
    }

    /// <summary>
    /// Whether a row of the customer display is shown.
    /// </summary>
    public class VisibilityVM : ObservableObject
    {
        private Visibility _getVisibility = Visibility.Collapsed;

        public Visibility GetVisibility
        {
            get => _getVisibility;
            set => Set(ref _getVisibility, value);
        }
    }
}
