using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RentaRa.Services;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views.UserControls;

namespace RentaRa.ViewModel.Users
{
    /// <summary>
    /// The user of the selected basket; ChangeUserCommand takes another user by the pin code entered,
    /// asking again on a wrong pin, and until a pin is right while there is no user yet.
    /// </summary>
    public class UserContainerViewModel : ObservableObject
    {
        private readonly LanguageDataViewModel _langDataVM = new LanguageDataViewModel();
        private UserViewModel _currentUserViewModel;

        public UserContainerViewModel()
        {
            ChangeUserCommand = new RelayCommand(ChangeUserCommandExecute);
        }

        public ICommand ChangeUserCommand { get; }

        public UserViewModel CurrentUserViewModel
        {
            get => _currentUserViewModel;
            set => Set(ref _currentUserViewModel, value);
        }

        private void ChangeUserCommandExecute()
        {
            while (true)
            {
                var pinCodeBox = new UcInputPasswordBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), _langDataVM.GetLangDictValue("PleaseEnterPinCode", "Please enter your pin code"));
                if (pinCodeBox.ShowDialog() != true)
                {
                    if (CurrentUserViewModel != null)
                    {
                        return;
                    }

                    continue;
                }

                var user = new UsersService().GetUserFromPinCode(pinCodeBox.Password.Trim());
                if (user != null)
                {
                    CurrentUserViewModel = user;
                    return;
                }
            }
        }
    }
}
