using RentaRa.Common.Enums;
using RentaRa.Model.VM;
using RentaRa.ViewModel;
using RentaRa.Views;
using RentaRa.Print.ESCPOSPrintingVariables;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RentaRa.Common
{
    /// <summary>
    /// Helpers shared by the screens: number parsing and input filters, internet check, cash drawer, skin.
    /// </summary>
    public static class CoreHelper
    {
        #region Private Fields

        /// <summary>
        /// All three patterns match the empty string, so clearing the box is allowed. A lone "." or
        /// "-" also passes, and ConvertToDecimal reads it as 0.
        /// </summary>
        private static readonly Regex OnlyNumbersRegex = new Regex(@"^[0-9]*$");
        private static readonly Regex NumbersRegex = new Regex(@"^[0-9]*[.,]?[0-9]*$");
        private static readonly Regex NegativeNumbersRegex = new Regex(@"^[-]?[0-9]*[.,]?[0-9]*$");

        private static dynamic _cashDrawer;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// True while the sales screen is open (the drawer status is watched then).
        /// </summary>
        public static bool IsPosScreenOpen { get; set; }

        #endregion Public Properties

        #region Numbers

        /// <summary>
        /// Reads an amount or quantity typed or shown on screen (current culture, else invariant); 0 when it is no number.
        /// </summary>
        public static decimal ConvertToDecimal(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                // Null, blank and unparsable text all give 0, the same as a typed "0".
                return decimal.Zero;
            }

            value = value.Trim();
            // Without grouping, a dot typed on a comma-decimal culture is read by the invariant
            // pass as the decimal point: with de-DE, "1.5" gives 1.5, not 15. Grouped text such as
            // "1,234.50" (en-US) only parses in the last two passes.
            if (decimal.TryParse(value, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out decimal result)
                || decimal.TryParse(value, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result)
                || decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result)
                || decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            return decimal.Zero;
        }

        public static int ConvertToInt(string value)
        {
            // Uses the invariant culture and no decimals, so "12.5" and null give 0.
            return int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : 0;
        }

        public static string CurrencyFormat(decimal value)
        {
            // The current culture's grouping and two decimals, e.g. 1234.5 gives "1,234.50" in
            // en-US; ConvertToDecimal reads this back as 1234.5.
            return value.ToString("N", CultureInfo.CurrentCulture);
        }

        public static bool IsNumeric(string value)
        {
            // Unlike ConvertToInt, this uses the current culture and accepts group separators.
            return double.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out _);
        }

        public static bool IsNumericInteger(string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
        }

        public static bool IsDigitsOnly(string value)
        {
            // An empty string gives true.
            return value != null && value.All(c => c >= '0' && c <= '9');
        }

        #endregion Numbers

        #region Input filters

        /// <summary>
        /// PreviewTextInput filter: digits only.
        /// </summary>
        public static void AllowOnlyNumbers(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !OnlyNumbersRegex.IsMatch(TextAfterInput(sender, e));
        }

        /// <summary>
        /// PreviewTextInput filter: digits with one decimal separator.
        /// </summary>
        public static void AllowNumbers(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !NumbersRegex.IsMatch(TextAfterInput(sender, e));
        }

        /// <summary>
        /// PreviewTextInput filter: digits with one decimal separator and a leading minus.
        /// </summary>
        public static void AllowNegativeNumbers(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !NegativeNumbersRegex.IsMatch(TextAfterInput(sender, e));
        }

        private static string TextAfterInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Checks the whole text as it would be after the keystroke, replacing any
                // selection, so that a second separator or a minus after the start is refused even
                // though the key alone would match.
                return textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
            }

            // Senders other than TextBox get only the typed characters checked.
            return e.Text;
        }

        #endregion Input filters

        #region Internet

        /// <summary>
        /// Checks that the back office (ApiUrl) answers and keeps the result in ApplicationVariables.IsInternetAvailable.
        /// </summary>
        /// <param name="isShowWaitCursor">true when called on the screen's thread: shows the wait cursor meanwhile.</param>
        public static bool IsInternetAccessAvailable(bool isShowWaitCursor)
        {
            bool isAvailable = false;
            try
            {
                if (isShowWaitCursor)
                {
                    SetWaitCursor(true);
                }

                // Without a network interface or ApiUrl no request is made and the result is
                // false.
                if (NetworkInterface.GetIsNetworkAvailable() && !string.IsNullOrWhiteSpace(ApplicationVariables.ApiUrl))
                {
                    var request = (HttpWebRequest)WebRequest.Create(ApplicationVariables.ApiUrl);
                    // HEAD fetches no body.
                    request.Method = "HEAD";
                    // The calling thread can be blocked for up to 5 s.
                    request.Timeout = 5000;
                    try
                    {
                        using (request.GetResponse())
                        {
                            isAvailable = true;
                        }
                    }
                    catch (WebException webException) when (webException.Response != null)
                    {
                        // the server answered (with an error status): it can be reached
                        webException.Response.Dispose();
                        isAvailable = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "IsInternetAccessAvailable", ex.Message, "");
                isAvailable = false;
            }
            finally
            {
                // In finally, so the wait cursor is hidden even when the check throws.
                if (isShowWaitCursor)
                {
                    SetWaitCursor(false);
                }
            }

            // Stored on every path, failures included.
            ApplicationVariables.IsInternetAvailable = isAvailable;
            return isAvailable;
        }

        private static void SetWaitCursor(bool isWaiting)
        {
            if (isWaiting)
            {
                Views.PTWindowStack.ShowWaitCursor();
            }
            else
            {
                Views.PTWindowStack.HideWaitCursor();
            }
        }

        #endregion Internet

        #region Cash drawer

        /// <summary>
        /// Opens the cash drawer: through the OPOS driver, or with the ESC/POS drawer pulse sent to the receipt printer (on the LAN or through Windows).
        /// </summary>
        public static bool OpenCashDrawer()
        {
            try
            {
                if (PosHandler.DrawerConnectionType == "OPOS")
                {
                    // The drawer is claimed on first use.
                    if (_cashDrawer == null)
                    {
                        ClaimDevice();
                    }

                    // ClaimDevice logs its failures and leaves the field null, so it is checked
                    // again here.
                    if (_cashDrawer == null)
                    {
                        return false;
                    }

                    _cashDrawer.OpenDrawer();
                    return true;
                }

                // One pulse serves both the LAN and the Windows printer paths.
                byte[] pulse = { PrintCommands.ESC, PrintOperations.CashDrawerPulse, 0, 25, 250 };

                if (PosHandler.DrawerConnectionType == "LAN")
                {
                    using (var client = new TcpClient())
                    {
                        // A port that is no integer makes int.Parse throw; the catch then returns
                        // false.
                        client.Connect(PosHandler.ReceiptPrinterIp, int.Parse(PosHandler.ReceiptPrinterPort));
                        client.GetStream().Write(pulse, 0, pulse.Length);
                    }

                    // True means the bytes were written, not that the drawer is known to have
                    // opened.
                    return true;
                }

                // Any connection type other than OPOS and LAN goes through the Windows printer.
                return RawPrinterHelper.SendBytesToPrinter(PosHandler.ReceiptPrinter, pulse);
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "OpenCashDrawer", ex.ToString(), "");
                return false;
            }
        }

        /// <summary>
        /// True while the OPOS cash drawer reports itself open.
        /// </summary>
        public static bool IsDrawerOpen()
        {
            try
            {
                // Gives false when no drawer is claimed, and also when the COM call fails.
                return _cashDrawer != null && (bool)_cashDrawer.DrawerOpened;
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "IsDrawerOpen", ex.ToString(), "");
                return false;
            }
        }

        /// <summary>
        /// True when the PayPoint terminal is connected and free, so that a receipt can be printed on it (Print'n Go).
        /// </summary>
        public static bool IsConnectionToTermialForPrintNGo()
        {
            try
            {
                // The terminal must report isOpen 1 and isInBankMode 0; any other values mean
                // false.
                return ApplicationVariables.PointObject != null && ApplicationVariables.PointObject.isOpen == 1 && ApplicationVariables.PointObject.isInBankMode == 0;
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "IsConnectionToTermialForPrintNGo", ex.ToString(), "");
                return false;
            }
        }

        /// <summary>
        /// Opens and claims the OPOS cash drawer named in the POS settings (the OPOS default name when none).
        /// </summary>
        public static void ClaimDevice()
        {
            try
            {
                Type drawerType = Type.GetTypeFromProgID("OPOS.CashDrawer");
                if (drawerType == null)
                {
                    AppLog.Error("CoreHelper", "ClaimDevice", "The OPOS cash drawer control is not installed.", "");
                    return;
                }

                dynamic drawer = Activator.CreateInstance(drawerType);
                string drawerName = string.IsNullOrWhiteSpace(PosHandler.CashDrawerName) ? ApplicationConstants.DefaultCashDrawerName : PosHandler.CashDrawerName;
                drawer.Open(drawerName);
                // OPOS order: Open, then ClaimDevice (1000 ms timeout), then DeviceEnabled.
                // Enabling before the claim fails.
                drawer.ClaimDevice(1000);
                drawer.DeviceEnabled = true;
                // Set only after every step succeeded, so a half-opened drawer is never kept.
                _cashDrawer = drawer;
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "ClaimDevice", ex.ToString(), "");
            }
        }

        public static void ReleaseDevice()
        {
            try
            {
                if (_cashDrawer != null)
                {
                    // Undoes ClaimDevice in the reverse order.
                    _cashDrawer.DeviceEnabled = false;
                    _cashDrawer.ReleaseDevice();
                    _cashDrawer.Close();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "ReleaseDevice", ex.ToString(), "");
            }
            finally
            {
                // Cleared even when releasing fails, so the next OpenCashDrawer claims the device
                // again.
                _cashDrawer = null;
            }
        }

        #endregion Cash drawer

        #region Secondary screen

        /// <summary>
        /// Shows the customer's screen on the second monitor: 1 the logo, 2 and 4 the order, 3 the payments and what is left to pay,
        /// 5 the change (then it locks for a while). Nothing happens on a POS with one monitor.
        /// </summary>
        public static void OpenSecondaryScreen(int displayMode, List<PaymentVM> listPayment = null, string toPay = "", string total = "")
        {
            try
            {
                // The first non-primary monitor is used.
                System.Windows.Forms.Screen secondScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => !s.Primary);
                if (secondScreen == null || Application.Current == null)
                {
                    return;
                }

                // The view model is filled before the window is created or refreshed, so it shows
                // the new values.
                DualScreen10ViewModel dualScreenViewModel = new ViewModelLocator().DualScreen10ViewModel;
                dualScreenViewModel.DisplayMode = displayMode;
                dualScreenViewModel.ListPaymentObject = listPayment;
                dualScreenViewModel.LeftAmount = toPay;
                dualScreenViewModel.SumAmount = total;

                // Only one customer window: an open one is refreshed instead of a second one being
                // opened.
                DualScreen10Window secondaryScreen = Application.Current.Windows.OfType<DualScreen10Window>().FirstOrDefault();
                if (secondaryScreen == null)
                {
                    secondaryScreen = new DualScreen10Window
                    {
                        WindowStartupLocation = WindowStartupLocation.Manual,
                        Left = secondScreen.Bounds.Left,
                        Top = secondScreen.Bounds.Top,
                        Width = secondScreen.Bounds.Width,
                        Height = secondScreen.Bounds.Height
                    };
                    secondaryScreen.Show();
                }
                else
                {
                    secondaryScreen.SendMsgForInitializeComponent();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "OpenSecondaryScreen", ex.ToString(), "");
            }
        }

        #endregion Secondary screen

        #region Style

        /// <summary>
        /// Lays the payment method buttons of the sales screen out for the screen as it is now: one row on a landscape screen,
        /// two on a portrait one.
        /// </summary>
        public static void SetPaymentButtonsStyle()
        {
            try
            {
                if (!(Application.Current?.MainWindow is RestaurantSalesView salesView))
                {
                    return;
                }

                // At least 1, so that a view with no buttons does not get zero columns.
                int buttons = Math.Max(1, salesView.ufgPaymentMethods.Children.Count);
                // A square screen counts as landscape.
                bool isLandscape = SystemParameters.PrimaryScreenWidth >= SystemParameters.PrimaryScreenHeight;
                // Portrait: 7 buttons give (7 + 1) / 2 = 4 columns, i.e. two rows.
                salesView.ufgPaymentMethods.Columns = isLandscape ? buttons : (buttons + 1) / 2;
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "SetPaymentButtonsStyle", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Puts the skin of the POS theme (PosHandler.PosTheme) into the application's resources.
        /// </summary>
        public static void SetStyle()
        {
            try
            {
                if (Application.Current == null)
                {
                    return;
                }

                // Any theme other than DarkTheme gets the plain skin.
                string skinName = PosHandler.PosTheme == EnumPosTheme.DarkTheme.ToString() ? "CommonSkin_DarkTheme" : "CommonSkin";
                var skin = new ResourceDictionary { Source = new Uri("/RentaRa;component/src/Common/" + skinName + ".xaml", UriKind.Relative) };
                var dictionaries = Application.Current.Resources.MergedDictionaries;
                // The match covers both skins, so switching theme does not stack them. ToList lets
                // the loop remove from the collection it walks.
                foreach (var old in dictionaries.Where(d => d.Source != null && d.Source.OriginalString.IndexOf("/src/Common/CommonSkin", StringComparison.OrdinalIgnoreCase) >= 0).ToList())
                {
                    dictionaries.Remove(old);
                }

                // Added last so its resources take precedence over the earlier merged
                // dictionaries.
                dictionaries.Add(skin);
            }
            catch (Exception ex)
            {
                AppLog.Error("CoreHelper", "SetStyle", ex.ToString(), "");
            }
        }

        #endregion Style

        #region Printing

        /// <summary>
        /// The header of the printed reports (FlowDocument): the company name.
        /// </summary>
        public static void Print_header(System.Windows.Documents.Section section)
        {
            var header = new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(DepartmentHandler.CompanyName));
            header.TextAlignment = TextAlignment.Center;
            header.FontSize = 14;
            header.FontWeight = FontWeights.Bold;
            section.Blocks.Add(header);
        }

        #endregion Printing
    }
}
