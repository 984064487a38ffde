/*
 * Prints a product label through a COM document object. FillLabelProperties stores a tile's view
 * model and formats its quantity and price, then PrintLabel opens an .lbx template, fills its
 * named fields and prints one copy. The barcode field is built from a leading digit, a
 * decimal-position digit, a five-digit product number, a zero, the rounded weight digits and a
 * trailing digit. FillLabelProperties must run first, since PrintLabel reads only the stored
 * values.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using RentaRa.Model.VM;
using System.Globalization;

namespace RentaRa.Common
{
    public class GTIN13Label : ThermalPrint
    {
        #region private properties

        private string templatePath = Path.Combine(ApplicationVariables.ApplicationPath, @"LabelTemplates\LabelTemplate.lbx");
        private TilesVM TileVM { get; set; }
        private string Amount { get; set; }
        private string Price { get; set; }
        private string ProductDescription { get; set; }

        #endregion private properties

        #region public methods

        /// <summary>
        /// A null description is stored as empty. Quantity and price use the "N" format of the
        /// current culture, so group and decimal separators follow that culture; under en-US, 2.5
        /// becomes "2.50".
        /// </summary>
        public void FillLabelProperties(TilesVM tileVM, string productDescription)
        {
            this.TileVM = tileVM;
            this.ProductDescription = productDescription == null ? string.Empty : productDescription;
            this.Amount = tileVM.Quantity.ToString("N", CultureInfo.CurrentCulture);
            this.Price = tileVM.ProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
        }

        public void PrintLabel()
        {
            try
            {
                // The printing COM object is created from its class id. A failure here, like any
                // later exception, lands in the catch below.
                object objLabel = Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid("B940C105-7F01-46FE-BF41-E040B9BDA83D")));
                bpac.Document doc = (bpac.Document)objLabel;

                // If the template does not open, nothing is printed and nothing is logged.
                if (doc.Open(templatePath)) //File Path .lbx
                {

                    // Objects are looked up by name, so these names must match the field names in
                    // the template.
                    var objBarcode = doc.GetObject("Barcode");
                    var objText = doc.GetObject("ProductName");
                    var objDescription = doc.GetObject("Description");
                    var objAmount = doc.GetObject("Amount");
                    var objPrice = doc.GetObject("Price");

                    objText.Text = this.TileVM.ProductName;
                    objDescription.Text = string.IsNullOrEmpty(this.ProductDescription) ? string.Empty : this.ProductDescription;
                    objAmount.Text = this.Amount + " " + this.TileVM.WeightUnit;
                    objPrice.Text = this.Price;
                    objBarcode.Text = GetBarcode();

                    doc.StartPrint("", bpac.PrintOptionConstants.bpoDefault);

                    doc.PrintOut(1, bpac.PrintOptionConstants.bpoDefault);

                    doc.EndPrint();
                    doc.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with class and method names and not rethrown, so
                // PrintLabel returns normally either way.
                AppLog.Error("GTIN13Label", "PrintLabel", ex.ToString(), "");
            }
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Worked example: quantity 2.5 and product id 123 give "2" + "3" + "00123" + "0" + "2500"
        /// + "4" = "2300123025004", thirteen digits.
        /// </summary>
        private string GetBarcode()
        {
            StringBuilder barcode = new StringBuilder();
            
            string comms;
            string rawWeight;

            CalculateCommaSeparationAndRawWeight(out rawWeight, out comms);

            barcode.Append("2");
            barcode.Append(comms);
            barcode.Append(GetProductId());
            barcode.Append("0");
            barcode.Append(rawWeight);
            barcode.Append("4");
            
            return barcode.ToString();
        }

        /// <summary>
        /// Shorter ids are zero-padded to five digits, so 123 becomes "00123". Longer ids keep only
        /// their first five digits, so 1234567 becomes "12345".
        /// </summary>
        private string GetProductId()
        {
            //using 5 digits, since 6 digit is unit so we use 5 digits and add an extra char end of barcode

            if (this.TileVM.ProductId.ToString().Length < 5)
            {
                return this.TileVM.ProductId.ToString().PadLeft(5, '0');
            }

            return this.TileVM.ProductId.ToString().Substring(0, 5);
        }

        /// <summary>
        /// Decimal places shrink as quantity grows. Below 10 keeps three (2.5 → "2500", digit "3"),
        /// below 100 keeps two (45.678 → 45.68 → "4568", digit "4"), and below 1000 keeps one
        /// (123.45 → 123.5 → "1235", digit "5"). Rounding is away from zero, and the culture's
        /// decimal separator is stripped after formatting.
        /// </summary>
        private void CalculateCommaSeparationAndRawWeight(out string rawWeight, out string commaSeparation)
        {
            var decimalSymbol = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            if (this.TileVM.Quantity > 0)
            {
                if (this.TileVM.Quantity < 10)
                {
                    var tempWeight = Math.Round(this.TileVM.Quantity, 3, MidpointRounding.AwayFromZero).ToString("F3", CultureInfo.CurrentCulture);

                    rawWeight = tempWeight.Replace(decimalSymbol, "");

                    commaSeparation = "3";
                }
                else if (this.TileVM.Quantity < 100)
                {
                    var tempWeight = Math.Round(this.TileVM.Quantity, 2, MidpointRounding.AwayFromZero).ToString("F2", CultureInfo.CurrentCulture);

                    rawWeight = tempWeight.Replace(decimalSymbol, "");
                    commaSeparation = "4";
                }
                else if (this.TileVM.Quantity < 1000)
                {
                    var tempWeight = Math.Round(this.TileVM.Quantity, 1, MidpointRounding.AwayFromZero).ToString("F1", CultureInfo.CurrentCulture);

                    rawWeight = tempWeight.Replace(decimalSymbol, "");
                    commaSeparation = "5";
                }
                else
                {
                    // From 1000 up, the value is rounded to a whole number and the position digit
                    // is "0".
                    commaSeparation = "0";
                    rawWeight = Math.Round(this.TileVM.Quantity, 0, MidpointRounding.AwayFromZero).ToString(CultureInfo.CurrentCulture);
                }
            }
            else
            {
                // A zero or negative quantity yields four zeros and position digit "0".
                commaSeparation = "0";
                rawWeight = "0000";
            }
        }
        #endregion private methods
    }
}
