using RentaRa.Models;
using RentaRa.ViewModel.ViewModel;

namespace RentaRa.Common
{
    partial class CashSettlementReport : Receipt
    {
        LanguageDataViewModel _langDataVM = new LanguageDataViewModel();
    

        public CashSettlementReport() : base()
        {

        }
    }
}
