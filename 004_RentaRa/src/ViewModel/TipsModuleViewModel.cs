/*
 * Runs a tip-entry dialog. The view sends itself over the default messenger under the token
 * "TipsModuleViewModel", and the handler stores the view and its amount text box for every command
 * to use. Number pad keys are raised as text-input events on the focused element, as if typed. OK
 * converts the box text to a decimal, writes it to the TipsAmount of the restaurant sales, split
 * bill or split total view model named by the view's TipsForViewModelType, and closes the window.
 * The view message must arrive before any command runs, since every command reads the stored text
 * box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Common;
using RentaRa.Model.GlobalObjects;
using RentaRa.Views;

namespace RentaRa.ViewModel
{
    public class TipsModuleViewModel : ViewModelBase
    {
        #region private properties

        TipsModuleView _TipsModuleView;
        TextBox _txtAmount;
        /// <summary>
        /// Starts true and is set back to true by both number pad and clear handling.
        /// </summary>
        bool _firstEdit = true;

        #endregion private properties

        #region view model common methods for all models

        public ICommand CloseCommand { get; private set; }
        public ICommand OkCommand { get; private set; }
        public ICommand NumberPadCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        #endregion view model common methods for all models


        #region  viewmodel properties

        /// <summary>
        /// The <see cref="DecimalSeparator" /> property's name.
        /// </summary>
        public const string DecimalSeparatorPropertyName = "DecimalSeparator";

        LanguageDataViewModel _langDataVM = new LanguageDataViewModel();

        /// <summary>
        /// Defaults to "." and is compared with number pad key values to spot the separator key.
        /// </summary>
        string _DecimalSeparatorProperty = ".";

        #endregion viewmodel properties
        #region constructor/destructor/load method
        public TipsModuleViewModel()
        {
            try
            {

                // Both the recipient and the token are the string "TipsModuleViewModel", so only
                // messages sent with that token reach this handler.
                Messenger.Default.Register<TipsModuleView>("TipsModuleViewModel", "TipsModuleViewModel", InitializeComponentExecute);

                Messenger.Default.Register<string>("TipsModuleViewModel", "TipsModuleViewModel", CleanUpExecute);

                //common methods
                this.CloseCommand = new RelayCommand<Object>((e) => CloseCommandExecute(e));
                this.OkCommand = new RelayCommand<Object>((e) => OkCommandExecute(e));
                this.NumberPadCommand = new RelayCommand<string>((e) => NumberPadCommandExecute(e));
                this.ClearCommand = new RelayCommand<string>((e) => ClearCommandExecute(e));

                // Sets the application-wide MasterPageFooterHeight resource to zero pixels for
                // anything that reads it while this dialog is in use.
                GridLength pageFooterHeight = new GridLength(0, GridUnitType.Pixel);
                Application.Current.Resources["MasterPageFooterHeight"] = pageFooterHeight;

            }
            catch (Exception err)
            {
                AppLog.Error("TipsModuleViewModel", "TipsModuleViewModel", err.ToString());
            }
        }

        private void InitializeComponentExecute(TipsModuleView objTipsModuleView)
        {
            try
            {
                _TipsModuleView = objTipsModuleView;
                _txtAmount = objTipsModuleView.txtAmount;
                // Typed text is passed through the shared numbers-only filter before it reaches
                // the box.
                _txtAmount.PreviewTextInput += CoreHelper.AllowOnlyNumbers;
            }
            catch (Exception e)
            {
                AppLog.Error("TipsModuleViewModel", "InitializeComponentExecute", e.ToString());
            }
        }

        /// <summary>
        /// Will execute whenever user click the close icon
        /// </summary>
        /// <param name="sender">Page Object</param>
        private void CloseCommandExecute(Object sender)
        {
            try
            {
                // A sender that is not a Window throws on the cast, and the error is logged
                // instead of closing.
                CloseWindow((Window)sender);
            }
            catch (Exception e)
            {
                AppLog.Error("TipsModuleViewModel", "CloseCommandExecute", e.ToString());
            }
        }

        private void OkCommandExecute(Object sender)
        {
            try
            {
                // With an empty box, nothing is written and the window stays open.
                if (!string.IsNullOrEmpty(_txtAmount.Text))
                {
                    // A new locator is created here, and the target view model is read through it.
                    ViewModelLocator vm = new ViewModelLocator();
                    // If the view's type matches none of the three cases, the window still closes
                    // with no amount written.
                    if (_TipsModuleView.TipsForViewModelType == TipsModuleViewType.RestaurantSalesViewModel)
                    {
                        vm.RestaurantSalesViewModel.TipsAmount = CoreHelper.ConvertToDecimal(_txtAmount.Text);
                    }
                    else if (_TipsModuleView.TipsForViewModelType == TipsModuleViewType.SplitBillViewModel)
                    {
                        vm.SplitBillViewModel.TipsAmount = CoreHelper.ConvertToDecimal(_txtAmount.Text);
                    }
                    else if (_TipsModuleView.TipsForViewModelType == TipsModuleViewType.SplitTotalViewModel)
                    {
                        vm.SplitTotalViewModel.TipsAmount = CoreHelper.ConvertToDecimal(_txtAmount.Text);
                    }
                    CloseWindow((Window)sender);
                }
            }
            catch (Exception e)
            {
                AppLog.Error("TipsModuleViewModel", "OkCommandExecute", e.ToString());
            }
        }

        /// <summary>
        /// Close Window
        /// </summary>
        /// <param name="window">Window to close</param>
        private void CloseWindow(Window window)
        {
            try
            {
                // A null window is ignored.
                if (window != null) { window.Close(); }
            }
            catch (Exception e)
            {
                AppLog.Error("TipsModuleViewModel", "CloseWindow", e.ToString());
            }
        }

        #endregion constructor/destructor/load method

        #region command executes
        private void NumberPadCommandExecute(string keyValue)
        {
            TextBox txtBox = _txtAmount;
            // Focus is taken first because the synthetic composition targets
            // Keyboard.FocusedElement, which must be the amount box.
            if (!txtBox.IsFocused) { txtBox.Focus(); }
            try
            {
                if (!_firstEdit)
                {
                    txtBox.Clear();
                }
                _firstEdit = true;

                // A "c" key in any case, with or without spaces, empties the box.
                if (keyValue.Trim().ToLower() == "c")
                {
                    txtBox.Clear();
                }
                else if (keyValue == DecimalSeparator)
                {
                    // Only one separator is allowed, so a second press is dropped.
                    if (_txtAmount.Text.Contains(DecimalSeparator)) { return; }

                    // Setting the caret past the current text makes the injected text append at
                    // the end.
                    txtBox.SelectionStart = _txtAmount.Text.Length + 1;
                    // A separator pressed on an empty box becomes "0." so the amount never starts
                    // with the separator.
                    var text = _txtAmount.Text.Length == 0 ? "0" + DecimalSeparator : DecimalSeparator;
                    var e = new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, Keyboard.FocusedElement, text));
                    e.RoutedEvent = TextCompositionManager.TextInputEvent;
                    InputManager.Current.ProcessInput(e);
                }
                else if (_txtAmount.Text.Length < 9)
                {
                    txtBox.SelectionStart = _txtAmount.Text.Length + 1;
                    var e = new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, Keyboard.FocusedElement, keyValue));
                    e.RoutedEvent = TextCompositionManager.TextInputEvent;
                    InputManager.Current.ProcessInput(e);
                }

            }
            catch (Exception e)
            {
                AppLog.Error("TipsModuleViewModel", "NumberPadCommandExecute", e.ToString());
            }
        }

        private void ClearCommandExecute(string keyValue)
        {
            try
            {
                // Unlike the "c" key, this sets the text directly instead of going through the
                // number pad path.
                _txtAmount.Text = "";
                _firstEdit = true;
            }
            catch (Exception e)
            {
                AppLog.Error("TipsModuleViewModel", "ClearCommandExecute", e.ToString());
            }
        }
        private void CleanUpExecute(string e)
        {
        }
        #endregion command executes

        /// <summary>
        /// Gets the Decimal Separator property.
        /// 
        /// </summary>
        /// <returns>
        /// The DecimalSeparator property.
        /// </returns>
        public string DecimalSeparator
        {
            get
            {
                return this._DecimalSeparatorProperty;
            }

            set
            {
                // An unchanged value returns early, so no change notification is raised.
                if (this._DecimalSeparatorProperty == value)
                {
                    return;
                }


                this._DecimalSeparatorProperty = value;
                this.RaisePropertyChanged(DecimalSeparatorPropertyName);
            }
        }
    }
}
