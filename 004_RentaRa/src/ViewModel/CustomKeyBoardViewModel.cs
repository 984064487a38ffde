/*
 * Decides whether the custom keyboard button is shown. It listens on the default MVVM Light
 * messenger for either of two button controls. On each message it reads
 * PosHandler.KeyboardSettings and maps it to a "Visible" or "Collapsed" string in
 * CustomKeyboardButtonVisibility, which then notifies bound views.
 */
using System;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Views.UserControls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace RentaRa.ViewModel
{
    public class CustomKeyBoardViewModel : ViewModelBase
    {
        public CustomKeyBoardViewModel()
        {
            // Both handlers use the same string as recipient and token, so only messages sent with
            // that token and of exactly that control type reach them.
            Messenger.Default.Register<ucCustomKeyboardButton>("CustomKeyBoardViewModel", "CustomKeyBoardViewModel", InitializeComponentExecute);
            Messenger.Default.Register<ucCustomKeyboardButtonLogin>("CustomKeyBoardViewModel", "CustomKeyBoardViewModel", InitializeComponentExecuteLogin);
        }

        /// <summary>
        /// The message argument is not read. Only HideKeyboardHideButton gives "Collapsed", and the
        /// two DisplayButton settings give "Visible". Any other setting leaves the property
        /// unchanged.
        /// </summary>
        void InitializeComponentExecute(ucCustomKeyboardButton objUcCustomKeyboardButton)
        {
            try
            {
                var objKeyboard = new CustomKeyboard.TouchScreenKeyboard();
                // The setting is stored as text, so it is matched against the enum member's name
                // with case-sensitive string equality.
                if (PosHandler.KeyboardSettings == EnumKeyboardSettings.HideKeyboardHideButton.ToString())
                {
                    CustomKeyboardButtonVisibility = "Collapsed";
                }
                else if (PosHandler.KeyboardSettings == EnumKeyboardSettings.HideKeyboardDisplayButton.ToString())
                {
                    CustomKeyboardButtonVisibility = "Visible";
                }
                else if (PosHandler.KeyboardSettings == EnumKeyboardSettings.DisplayKeyboardDisplayButton.ToString())
                {
                    CustomKeyboardButtonVisibility = "Visible";
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the messenger's sender never sees an
                // exception.
                AppLog.Error("CustomKeyBoardViewModel", "InitializeComponentExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Uses the same setting-to-visibility mapping for the login variant of the button, logging
        /// under its own method name.
        /// </summary>
        void InitializeComponentExecuteLogin(ucCustomKeyboardButtonLogin objUcCustomKeyboardButtonLogin)
        {
            try
            {
                var objKeyboard = new CustomKeyboard.TouchScreenKeyboard();
                if (PosHandler.KeyboardSettings == EnumKeyboardSettings.HideKeyboardHideButton.ToString())
                {
                    CustomKeyboardButtonVisibility = "Collapsed";
                }
                else if (PosHandler.KeyboardSettings == EnumKeyboardSettings.HideKeyboardDisplayButton.ToString())
                {
                    CustomKeyboardButtonVisibility = "Visible";
                }
                else if (PosHandler.KeyboardSettings == EnumKeyboardSettings.DisplayKeyboardDisplayButton.ToString())
                {
                    CustomKeyboardButtonVisibility = "Visible";
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CustomKeyBoardViewModel", "InitializeComponentExecuteLogin", ex.ToString(), "");
            }
        }

        /// <summary>
        /// The <see cref="CustomKeyboardButtonVisibility" /> property's name.
        /// </summary>
        public const string CustomKeyboardButtonVisibilityPropertyName = "CustomKeyboardButtonVisibility";

        /// <summary>
        /// Starts as "Visible", so the button shows until a handler sets a different value.
        /// </summary>
        private string _CustomKeyboardButtonVisibilityProperty = "Visible";

        /// <summary>
        /// Gets or sets custom keyboard button Visibility
        /// </summary>
        public string CustomKeyboardButtonVisibility
        {
            get
            {
                return _CustomKeyboardButtonVisibilityProperty;
            }

            set
            {
                // Assigning the current value returns early, so no PropertyChanged event fires.
                if (_CustomKeyboardButtonVisibilityProperty == value)
                {
                    return;
                }

                _CustomKeyboardButtonVisibilityProperty = value;
                RaisePropertyChanged(CustomKeyboardButtonVisibilityPropertyName);
            }
        }
    }
}
