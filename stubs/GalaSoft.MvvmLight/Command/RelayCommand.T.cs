// Stands in for GalaSoft.MvvmLight.Command.RelayCommand<T> of MVVM Light (MvvmLightLibs), which no registry here serves.
// As in MVVM Light, a command parameter of another type (a string from XAML) is converted to T, and null gives default(T).
using System;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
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
            if (parameter == null)
            {
                _execute(default(T));
                return;
            }

            if (!(parameter is T) && parameter is IConvertible)
            {
                parameter = Convert.ChangeType(parameter, typeof(T));
            }

            _execute((T)parameter);
        }
    }
}
