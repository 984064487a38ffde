using RentaRa.Common;
using RentaRa.ViewModel.ViewModel;
using System;
using System.Globalization;
using System.IO.Ports;
using System.Text;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The customer display (pole display, two lines of 20 characters) on the serial port named in the POS settings (CustomerDisplayNameForPP1453).
    /// </summary>
    public static class CustomerDisplayHandler
    {
        #region Private Fields

        private const int LineWidth = 20;
        private const char ClearDisplay = '\x0C';

        private static readonly object _lock = new object();
        private static readonly LanguageDataViewModel _langDataVM = new LanguageDataViewModel();

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Shows the product added (quantity, name, price) and the total of the basket.
        /// </summary>
        public static bool SendToDisplay(decimal quantity, string productName, decimal price, decimal total)
        {
            string priceText = Amount(price);
            string product = quantity.ToString("0.###", CultureInfo.CurrentCulture) + " " + productName;
            return Send(JoinLine(product, priceText), JoinLine(_langDataVM.GetLangDictValue("lblTotal", "Total"), Amount(total)));
        }

        /// <summary>
        /// Shows the total of the basket and, while paying, what is left to pay.
        /// </summary>
        public static bool SendToDisplay(decimal total, decimal toPay, bool isPayment = false)
        {
            return SendToDisplay(Amount(total), Amount(toPay), isPayment);
        }

        public static bool SendToDisplay(string total, string toPay, bool isPayment = false)
        {
            string line1 = JoinLine(_langDataVM.GetLangDictValue("lblTotal", "Total"), Amount(CoreHelper.ConvertToDecimal(total)));
            string line2 = isPayment ? JoinLine(_langDataVM.GetLangDictValue("lblToPay", "To pay"), Amount(CoreHelper.ConvertToDecimal(toPay))) : string.Empty;
            return Send(line1, line2);
        }

        /// <summary>
        /// Shows the display's idle text (the company name), or clears it.
        /// </summary>
        public static bool SetDefaultLogo(bool isClearOnly)
        {
            return Send(isClearOnly ? string.Empty : DepartmentHandler.CompanyName ?? string.Empty, string.Empty);
        }

        #endregion Public Methods

        #region Private Methods

        private static string Amount(decimal value)
        {
            return value.ToString("N2", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A display line: the text on the left, cut to leave room for the value on the right.
        /// </summary>
        private static string JoinLine(string text, string value)
        {
            text = text ?? string.Empty;
            value = value ?? string.Empty;
            int room = Math.Max(0, LineWidth - value.Length - 1);
            if (text.Length > room)
            {
                text = text.Substring(0, room);
            }

            return text.PadRight(LineWidth - value.Length) + value;
        }

        private static bool Send(string line1, string line2)
        {
            if (!PosHandler.UseCustomerDisplay || string.IsNullOrWhiteSpace(PosHandler.CustomerDisplayName))
            {
                return false;
            }

            try
            {
                lock (_lock)
                {
                    using (var port = new SerialPort(PosHandler.CustomerDisplayName.Trim(), 9600, Parity.None, 8, StopBits.One))
                    {
                        port.Encoding = Encoding.GetEncoding(865);
                        port.WriteTimeout = 1000;
                        port.Open();
                        port.Write(ClearDisplay + Fit(line1) + Fit(line2));
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                AppLog.Error("CustomerDisplayHandler", "Send", ex.ToString(), "");
                return false;
            }
        }

        private static string Fit(string line)
        {
            line = line ?? string.Empty;
            return line.Length > LineWidth ? line.Substring(0, LineWidth) : line.PadRight(LineWidth);
        }

        #endregion Private Methods
    }
}
