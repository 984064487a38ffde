/*
 * Holds three baskets, with the first active at start, and forwards tile, customer and reset
 * operations to the active one. TrySetActive on a basket with a user runs a modal PIN dialog. PIN
 * handlers are attached only while the dialog is open, a valid PIN closes it, and a user switched
 * inside it is carried back. UserContainerViewModel tracks the current user. OnBasketChanged plus
 * a change notification tell listeners to refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using RentaRa.Common;
using RentaRa.Common.Controls.BasketsControl;
using RentaRa.Model.VM;
using RentaRa.Services;
using RentaRa.ViewModel.PinCode;
using RentaRa.ViewModel.Users;
using RentaRa.Views.PinCode;

namespace RentaRa.ViewModel.Basket
{
    public class SelectedBasketsViewModel : ObservableObject, IBasketsContainer
    {
        private readonly ViewModelLocator _viewModelLocator;
        /// <summary>
        /// Close command of the PIN view model. It is held only while the dialog is open, so a
        /// valid PIN can close it.
        /// </summary>
        private ICommand _close;
        /// <summary>
        /// Basket being activated. CheckPinCode and OnChangeUser read and replace its user while
        /// the dialog runs.
        /// </summary>
        private IBasketData _currentData;
        private bool _isBasketIsNotEmpty;

        public event Action OnBasketChanged;

        public SelectedBasketsViewModel()
        {
            Baskets = new ObservableCollection<BasketViewModel>
            {
                new BasketViewModel { IsActive = true, Number = 1 },
                new BasketViewModel { Number = 2 },
                new BasketViewModel { Number = 3 },
            };
            // Handlers go on this locator's PIN view model, but TrySetActive reads the entered PIN
            // through a new ViewModelLocator. The check sees that PIN only if both resolve to the
            // same PIN view model.
            _viewModelLocator = new ViewModelLocator();
            UserContainerViewModel = new UserContainerViewModel();
        }

        public ObservableCollection<BasketViewModel> Baskets
        {
            get;
            set;
        }

        public bool IsCaptionBasketsAvailable
        {
            // Needs at least two baskets and the multiple-baskets module. With the three baskets
            // made above, it follows the module flag alone.
            get => (Baskets?.Count ?? 0) > 1 && IsMultipleBasketsAvailable;
        }

        public bool IsMultipleBasketsAvailable
        {
            get => ModulesHandler.IsActiveMultipleBaskets;
        }

        public UserContainerViewModel UserContainerViewModel
        {
            get;
        }

        public BasketViewModel SelectedBasket
        {
            get => Baskets?.FirstOrDefault(x => x.IsActive);
        }

        public bool IsBasketIsNotEmpty
        {
            get
            {
                // Reading the property updates the cache and raises the notification when the
                // active basket's state differs. With no active basket or list, Any() gives null,
                // which never equals the bool, so every such read sets false and notifies again.
                if (_isBasketIsNotEmpty != SelectedBasket?.ListTileProduct?.Any())
                {
                    _isBasketIsNotEmpty = SelectedBasket?.ListTileProduct?.Any() == true;
                    RaisePropertyChanged("IsBasketIsNotEmpty");
                }

                return _isBasketIsNotEmpty;                
            }
        }

        public bool IsBasketComboIsNotEmpty
        {
            get => SelectedBasket?.ListComboProduct?.Any() == true;
        }

        /// <summary>
        /// Without a user, the basket's null user becomes current and true is returned. With a
        /// user, a modal PIN dialog runs. If the user was switched inside it, that user goes onto
        /// basketData and true is returned with no PIN check. Otherwise the entered PIN must match
        /// the basket's user before that user becomes current.
        /// </summary>
        public bool TrySetActive(IBasketData basketData)
        {
            if (basketData.UserViewModel != null)
            {
                _currentData = basketData;
                var userId = basketData.UserViewModel.UserId;

                var pinCodeView = new PinCodeView(new PinCodeSettings(basketData.UserViewModel.DisplayName));
                // Handlers are attached only around ShowDialog, which blocks until the dialog
                // closes.
                SubscribePinCodeChanged();
                pinCodeView.ShowDialog();
                UnSubscribePinCodeChanged();

                if (userId != _currentData.UserViewModel.UserId)
                {
                    basketData.UserViewModel = _currentData.UserViewModel;
                    return true;
                }

                var pinCode = CheckPinCode(new ViewModelLocator().PinCodeViewModel.PinCode);
                if (pinCode)
                {
                    UserContainerViewModel.CurrentUserViewModel = basketData.UserViewModel;
                }

                return pinCode;
            }

            UserContainerViewModel.CurrentUserViewModel = basketData.UserViewModel;
            return true;
        }


        /// <summary>
        /// Does nothing without an active basket or when that user is already assigned. Otherwise
        /// it loads the user and makes it both the basket's and the current user.
        /// </summary>
        public void SetUser(int userId)
        {
            var basket = Baskets.FirstOrDefault(x => x.IsActive);
            if (basket == null)
                return;

            if (userId == basket.UserViewModel?.UserId)
                return;

            var user = new UsersService().GetUser(userId);
            basket.UserViewModel = user;
            UserContainerViewModel.CurrentUserViewModel = user;
        }

        /// <summary>
        /// Tile operations go to the active basket and do nothing when none is active.
        /// </summary>
        public void AddTile(TilesVM tileViewModel)
        {
            Baskets?.FirstOrDefault(x => x.IsActive)?.AddTile(tileViewModel);
        }

        public void AddComboTile(TilesVM tileViewModel)
        {
            Baskets?.FirstOrDefault(x => x.IsActive)?.AddComboTile(tileViewModel);
        }

        public void RemoveTile(TilesVM tileViewModel)
        {
            Baskets?.FirstOrDefault(x => x.IsActive)?.RemoveTile(tileViewModel);
        }

        /// <summary>
        /// With a known user, the PIN is validated for that user. Without one, the PIN itself finds
        /// the user, who is then stored on _currentData. The PIN is trimmed first, so it must not
        /// be null.
        /// </summary>
        private bool CheckPinCode(string pinCode)
        {
            if (_currentData.UserViewModel != null)
            {
                return new UsersService().IsPinCodeValid(pinCode.Trim(), _currentData.UserViewModel);
            }

            var userViewModel = new UsersService().GetUserFromPinCode(pinCode.Trim());

            if (userViewModel == null)
            {
                return false;
            }

            _currentData.UserViewModel = userViewModel;
            return true;
        }

        /// <summary>
        /// Runs on each PIN change while the dialog is open. An invalid PIN is ignored and a valid
        /// one closes the dialog.
        /// </summary>
        private void OnPinCodeChanged(string pinCode)
        {
            if (!CheckPinCode(pinCode))
            {
                return;
            }

            _close?.Execute(null);
        }

        /// <summary>
        /// SelectedBasket must be non-null here. The picked user goes only onto _currentData, so
        /// TrySetActive's id comparison sees the switch and the basket is left for TrySetActive to
        /// update.
        /// </summary>
        private void OnChangeUser()
        {
            //запоминаем старого юзера
            var oldUserViewModel = SelectedBasket.UserViewModel;
            //устанавливаем новы, если поменяли
            UserContainerViewModel.ChangeUserCommand.Execute(null);
            _currentData.UserViewModel = UserContainerViewModel.CurrentUserViewModel;
            //Устанавливаем старого 
            SelectedBasket.UserViewModel = oldUserViewModel;
        }

        /// <summary>
        /// Must be paired with UnSubscribePinCodeChanged after the dialog; otherwise the handlers
        /// pile up and each PIN change runs them more than once.
        /// </summary>
        private void SubscribePinCodeChanged()
        {
            _viewModelLocator.PinCodeViewModel.PinCodeChanged += OnPinCodeChanged;
            _viewModelLocator.PinCodeViewModel.ChangeUser += OnChangeUser;
            _close = _viewModelLocator.PinCodeViewModel.CloseCommand;
        }

        private void UnSubscribePinCodeChanged()
        {
            _viewModelLocator.PinCodeViewModel.PinCodeChanged -= OnPinCodeChanged;
            _viewModelLocator.PinCodeViewModel.ChangeUser -= OnChangeUser;
            _close = null;
        }

        public void RefreshCurrentBasketTiles(List<TilesVM> listTileProduct, List<TilesVM> listComboProduct)
        {
            SelectedBasket?.RefreshCurrentBasketTiles(listTileProduct, listComboProduct);
        }
        public void RefreshCurrentBasketTiles(List<TilesVM> listTileProduct)
        {
            SelectedBasket?.RefreshCurrentBasketTiles(listTileProduct, SelectedBasket?.ListComboProduct);
        }

        /// <summary>
        /// Resets every basket, whichever is active. Unlike most members, it assumes Baskets is
        /// non-null.
        /// </summary>
        public void ResetAllBaskets()
        {
            foreach (var basket in Baskets)
                basket.Reset();
        }

        public void ResetCurrentBasket()
        {
            SelectedBasket?.Reset();
        }

        public void RiseBasketChanged()
        {
            OnOnBasketChanged();
        }

        /// <summary>
        /// After the event, it notifies on UserContainerViewModel so that bindings to the current
        /// user refresh even though the instance is unchanged.
        /// </summary>
        protected virtual void OnOnBasketChanged()
        {
            OnBasketChanged?.Invoke();
            RaisePropertyChanged("UserContainerViewModel");
        }

        public void SetCustomerToCurrent(Guid guid, string name, string code = null)
        {
            SelectedBasket?.SetCustomer(guid, name, code);
        }

        /// <summary>
        /// new Guid() is Guid.Empty, so the basket gets an empty id with null name and code.
        /// </summary>
        public void DropCurrentCustomer()
        {
            SelectedBasket?.SetCustomer(new Guid(), null, null);
        }

    }
}
