/*
 * Backs a dialog where the user enters a voucher amount by number pad, predefined amount buttons
 * or typing, and on OK parses it to a decimal, assigns it to the sales view model's GiftCardAmount
 * and closes the window. The view hands itself over through the Messenger, and the view model then
 * caches its amount TextBox, which every command reads and writes. A command run before that
 * message throws on the null field, and the catch only logs it. The _firstEdit flag decides
 * whether a number-pad key replaces the text or appends to it.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using RentaRa.ViewModel.ViewModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Views;
using RentaRa.Common;
using System.Windows.Controls;
using System.Printing;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public class PrefillVoucherAmountViewModel : ViewModelBase
    {
        private PrefillVoucherAmountView _prefillVoucherAmountView;
        /// <summary>
        /// Null until InitializeComponentExecute runs, so commands depend on the view having sent
        /// itself first.
        /// </summary>
        private TextBox _txtAmount;

        public ICommand CloseCommand { get; private set; }
        public ICommand OkCommand { get; private set; }
        public ICommand NumberPadCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand PredefinedCommand { get; private set; }
        /// <summary>
        /// While true, the next number-pad key replaces the whole text. The first key clears it,
        /// and Clear or a predefined amount sets it again.
        /// </summary>
        bool _firstEdit = true;
        LanguageDataViewModel _langDataVM = new LanguageDataViewModel();

        public PrefillVoucherAmountViewModel()
        {
            try
            {
                // The same string is used as recipient and as token, so only messages sent with
                // this token reach the handler.
                Messenger.Default.Register<PrefillVoucherAmountView>("PrefillVoucherAmountViewModel", "PrefillVoucherAmountViewModel", InitializeComponentExecute);
                Messenger.Default.Register<string>("PrefillVoucherAmountViewModel", "PrefillVoucherAmountViewModel", CleanUpExecute);

                CloseCommand = new RelayCommand<object>((e) => { CloseCommandExecute(e); });
                OkCommand = new RelayCommand<object>((e) => { OkCommandExecute(e); });
                NumberPadCommand = new RelayCommand<string>((e) => { NumberPadCommandExecute(e); });
                ClearCommand = new RelayCommand<string>((e) => { ClearCommandExecute(e); });
                PredefinedCommand = new RelayCommand<string>((e) => { PredefinedCommandExecute(e); });

                // Writes a zero-pixel height into the application-wide MasterPageFooterHeight
                // resource; nothing in this class restores it.
                System.Windows.GridLength newSize = new System.Windows.GridLength(0, GridUnitType.Pixel);
                (System.Windows.Application.Current.Resources)["MasterPageFooterHeight"] = newSize;

            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCardAmountViewModel", "GiftCardAmountViewModel", ex.ToString(), "");
            }

        }

        private void InitializeComponentExecute(PrefillVoucherAmountView objPrefillVoucherAmountView)
        {
            try
            {
                _prefillVoucherAmountView = objPrefillVoucherAmountView;
                _txtAmount = objPrefillVoucherAmountView.txtAmount;
                // Filters only keyboard input. The number pad and predefined amounts set Text
                // directly and bypass this filter.
                _txtAmount.PreviewTextInput += CoreHelper.AllowOnlyNumbers;
            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCardAmountViewModel", "InitializeComponentExecute", ex.ToString(), "");
            }
        }

        private void CloseCommandExecute(object sender)
        {
            try
            {
                // The command parameter must be the Window. A non-Window throws
                // InvalidCastException, which is logged, and null reaches CloseWindow, which
                // ignores it.
                CloseWindow((Window)sender);
            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCardAmountViewModel", "CloseCommandExecute", ex.ToString(), "");
            }
        }


        private void OkCommandExecute(object sender)
        {
            try
            {
                // An empty amount does nothing and the dialog stays open. Whitespace-only text
                // passes this check and goes to ConvertToDecimal.
                if (!string.IsNullOrEmpty(_txtAmount.Text))
                {
                    
                    ViewModelLocator vml = new ViewModelLocator();

                    // The amount is assigned before the window closes, so a conversion exception
                    // skips the close and leaves the dialog open.
                    vml.RestaurantSalesViewModel.GiftCardAmount = CoreHelper.ConvertToDecimal(_txtAmount.Text);
                    CloseWindow((Window)sender);
                    
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCardAmountViewModel", "OkCommandExecute", ex.ToString(), "");
            }
        }


        private void CloseWindow(Window window)
        {
            try
            {
                if (window != null)
                    window.Close();
            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCardAmountViewModel", "CloseWindow", ex.ToString(), "");
            }


        }

        private void NumberPadCommandExecute(string keyValue)
        {
            try
            {
                // Example: the box shows "50" from a predefined amount, so pressing "7" gives "7"
                // and then pressing "5" gives "75".
                if (_firstEdit)
                {
                    _firstEdit = false;
                    _txtAmount.Text = string.Empty;
                    _txtAmount.Text = keyValue;
                }
                else
                {
                    // Past 7 characters, further keys are dropped silently, so single-character
                    // keys cap the text at 8 characters.
                    if (_txtAmount.Text.Length < 8)
                        _txtAmount.Text += keyValue;
                }
                _txtAmount.Focus();
                // Puts the caret after the last character so typing continues at the end.
                _txtAmount.SelectionStart = (_txtAmount.Text.Length);

            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCardAmountViewModel", "NumberPadCommandExecute", ex.ToString(), "");
            }
        }

        private void ClearCommandExecute(string keyValue)
        {
            try
            {
                _txtAmount.Text = "";
                // Re-arms replace mode, although the box is already empty.
                _firstEdit = true;
            }
            catch (Exception ex)
            {
                AppLog.Error("GiftCardAmountViewModel", "ClearCommandExecute", ex.ToString(), "");
            }
        }

        private void PredefinedCommandExecute(string keyValue)
        {
            try
            {
                // Lets the first number-pad key after choosing an amount replace it instead of
                // appending to it.
                _firstEdit = true;
                _txtAmount.Text = string.Empty;
                // The value comes straight from the command parameter without the number-only
                // filter.
                _txtAmount.Text = keyValue;
                _txtAmount.Focus();
                _txtAmount.SelectionStart = (_txtAmount.Text.Length);
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "PredefinedCommandExecute", ex.ToString(), "");
            }
        }

        private void CleanUpExecute(string e)
        {
           
        }

        public const string DecimalSeparatorPropertyName = "DecimalSeparator";
        private string _DecimalSeparatorProperty = ".";
        /// <summary>
        /// A bindable separator string that defaults to "." and raises PropertyChanged only when
        /// the value actually changes.
        /// </summary>
        public string DecimalSeparator
        {
            get
            {
                return _DecimalSeparatorProperty;
            }
            set
            {
                if (_DecimalSeparatorProperty == value)
                    return;
                _DecimalSeparatorProperty = value;
                RaisePropertyChanged(DecimalSeparatorPropertyName);
            }
        }

        public const string LblVoucherBalancePropertyName = "LblVoucherBalance";
        private string _LblVoucherBalanceProperty = string.Empty;
        /// <summary>
        /// A bindable balance label that starts empty and notifies only on a real change.
        /// </summary>
        public string LblVoucherBalance
        {
            get
            {
                return _LblVoucherBalanceProperty;
            }
            set
            {
                if (_LblVoucherBalanceProperty == value)
                    return;
                _LblVoucherBalanceProperty = value;
                RaisePropertyChanged(LblVoucherBalancePropertyName);
            }
        }



    }
}
