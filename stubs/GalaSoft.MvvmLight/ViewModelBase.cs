// Stands in for GalaSoft.MvvmLight.ViewModelBase of MVVM Light (MvvmLightLibs), which no registry here serves.
// RentaRa's view models use only what it inherits from ObservableObject (RaisePropertyChanged, Set).
namespace GalaSoft.MvvmLight
{
    public abstract class ViewModelBase : ObservableObject
    {
    }
}
