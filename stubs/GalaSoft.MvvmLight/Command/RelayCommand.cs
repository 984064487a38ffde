// Stands in for GalaSoft.MvvmLight.Command.RelayCommand of MVVM Light (MvvmLightLibs), which no registry here serves.
// RentaRa builds its commands from an action only, with no can-execute predicate, so they can always run.
using System;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
            _execute();
        }
    }
}
