/*
 * Serves as a base for dialog view models that signal closing by raising Closed. Subclasses call
 * Close, and the EscapeCommand routes to the same path, so a bound key or button and code both end
 * the dialog through one event.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Input;

namespace RentaRa.Common.Dialogs {
    public abstract class DialogViewModelBase : ViewModelBase, IClosable {
        #region Commands

        private ICommand _escapeCommand;

        #endregion Commands

        #region Properties

        public string Caption { get; set; }
        #endregion Properties

        #region Events

        public event EventHandler Closed;

        private void OnClosed() {
            // When no handler is attached, the null-conditional call does nothing and nothing
            // closes.
            this.Closed?.Invoke(this, EventArgs.Empty);
        }

        protected void Close() {
            this.OnClosed();
        }

        #endregion Events

        #region Commands
        public ICommand EscapeCommand {
            get
            {
                // The command is created on first read and then cached, so every binding gets the
                // same instance.
                return this._escapeCommand ?? (this._escapeCommand = new RelayCommand(this.OnEscapeCommandExecute));
            }
        }

        private void OnEscapeCommandExecute() {
            this.Close();
        }

        #endregion Commands
    }
}
