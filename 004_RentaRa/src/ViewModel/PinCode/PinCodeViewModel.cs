/*
 * Backs a pin-entry window. Number-pad presses build a pin of up to six characters, and every
 * assignment to PinCode is passed on to PinCodeChanged subscribers, which decide what the pin
 * means. Setup arrives through the MVVM Light messenger under the "PinCodeViewModel" token. A
 * PinCodeSettings message resets the pin and sets the user name, a Window message stores how to
 * close that window, and a string message clears all state. The close and change-user commands use
 * the stored close action, so closing does nothing until a Window message has arrived.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace RentaRa.ViewModel.PinCode
{
    public class PinCodeViewModel : ViewModelBase
    {
        public event System.Action<string> PinCodeChanged;
        public event System.Action ChangeUser;

        private System.Action _closeAction;
        private string _pinCode;
        private string _userName;
        private bool _isFoundUserWithRequiredPermissions;
        public ICommand NumberPadCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public ICommand ChangeUserCommand { get; set; }

        public string PinCode
        {
            get => _pinCode;
            set
            {
                Set(ref _pinCode, value);
                // Raised on every assignment, even when the value is unchanged, so subscribers
                // also see resets to empty.
                OnPinCodeChanged(value);
            }
        }

        public string UserName
        {
            get => _userName;
            set => Set(ref _userName, value);
        }

        public bool IsFoundUserWithRequiredPermissions
        {
            get => _isFoundUserWithRequiredPermissions;
            set => Set(ref _isFoundUserWithRequiredPermissions, value);
        }

        public PinCodeViewModel()
        {
            PinCode = string.Empty;

            // The recipient and the token are both the class-name string, so senders must use that
            // same token; the three registrations are told apart by message type.
            Messenger.Default.Register<PinCodeSettings>(nameof(PinCodeViewModel), nameof(PinCodeViewModel), InitializeComponent);
            Messenger.Default.Register<Window>(nameof(PinCodeViewModel), nameof(PinCodeViewModel), InitializeComponent);
            Messenger.Default.Register<string>(nameof(PinCodeViewModel), nameof(PinCodeViewModel), Clean);

            CloseCommand = new RelayCommand(CloseCommandExecute);
            NumberPadCommand = new RelayCommand<string>(NumberPadCommandExecute);
            ClearCommand = new RelayCommand(ClearCommandExecute);
            ChangeUserCommand = new RelayCommand(ChangeUserCommandExecute);
        }

        private void InitializeComponent(PinCodeSettings settings)
        {
            PinCode = string.Empty;
            UserName = settings.UserName;
        }

        private void InitializeComponent(Window associatedWindow)
        {
            _closeAction = delegate {
                associatedWindow?.Close();
            };
        }

        private void Clean(string obj)
        {
            PinCode = string.Empty;
            UserName = string.Empty;
            // The message content is ignored; any string sent with the token triggers a full
            // clear.
            IsFoundUserWithRequiredPermissions = false;
        }

        private void NumberPadCommandExecute(string keyValue)
        {
            try
            {
                // The first press assigns an empty string before the key, so subscribers get ""
                // and then the digit.
                if (string.IsNullOrEmpty(PinCode))
                {
                    PinCode = string.Empty;
                    PinCode = keyValue;
                }
                else
                {
                    //Max user pin code length is 6
                    if (PinCode.Length < 6)
                    {
                        // The length is checked before appending, so with one-character keys the
                        // pin stops at six characters.
                        PinCode = PinCode + keyValue;
                    }
                }
            }
            catch (Exception exception)
            {
                RentaRa.Common.AppLog.Error("PinCodeViewModel", "NumberPadCommandExecute",
                    string.Format("{0}", exception.ToString()), "");
            }
        }

        private void ClearCommandExecute()
        {
            try
            {
                PinCode = string.Empty;
                IsFoundUserWithRequiredPermissions = false;
            }
            catch (Exception exception)
            {
                RentaRa.Common.AppLog.Error("PinCodeViewModel", "ClearCommandExecute",
                    string.Format("{0}", exception.ToString()), "");
            }
        }

        private void CloseCommandExecute()
        {
            try
            {
                _closeAction?.Invoke();
            }
            catch (Exception ex)
            {
                RentaRa.Common.AppLog.Error("PinCodeViewModel", "CloseCommandExecute",
                    "Error close PinCode window: " + ex.Message, "");
            }
        }
        private void ChangeUserCommandExecute()
        {
            // The event is raised before the window closes, so subscribers run while it is still
            // open.
            ChangeUser?.Invoke();
            _closeAction?.Invoke();
        }

        protected virtual void OnPinCodeChanged(string pinCode)
        {
            PinCodeChanged?.Invoke(pinCode);
        }
    }
}
