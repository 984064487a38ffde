// Stands in for GalaSoft.MvvmLight.CommandWpf.RelayCommand and RelayCommand<T> of MVVM Light (MvvmLightLibs, the WPF
// flavour), which no registry here serves. Without a can-execute predicate, as RentaRa builds them, they work as the
// GalaSoft.MvvmLight.Command ones.
using System;

namespace GalaSoft.MvvmLight.CommandWpf
{
    public class RelayCommand : Command.RelayCommand
    {
        public RelayCommand(Action execute) : base(execute)
        {
        }
    }

    public class RelayCommand<T> : Command.RelayCommand<T>
    {
        public RelayCommand(Action<T> execute) : base(execute)
        {
        }
    }
}
