/*
 * Modal dialog that asks for an ID type and number. The constructor sets the header and fills the
 * type combo box from IDTypeItems. OK closes the dialog only once a number is entered. Callers
 * then read IDType, IDNumber and OkText.
 */
using RentaRa.Model.VM;
using RentaRa.ViewModel.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.Views.UserControls
{
    /// <summary>
    /// Interaction logic for UcIdDetailsBox.xaml
    /// </summary>
    public partial class IdDetailsBox : Window
    {
        LanguageDataViewModel _langDataVM = new LanguageDataViewModel();
        /// <summary>
        /// Set to "ok" or "cancel" by the buttons. It stays empty if the window is closed any other
        /// way.
        /// </summary>
        public string OkText = string.Empty;
        public IdDetailsBox(string title)
        {
            InitializeComponent();
            Title = title;

            if (!string.IsNullOrWhiteSpace(title))
            {
                lblHeader.Text = title;
            }
            cmbIDType.ItemsSource = IDTypeItems;
        }
        /// <summary>
        /// Each get builds a new list. The passport entry passes a fixed first argument, while the
        /// licence entry passes the looked-up text for both arguments.
        /// </summary>
        public List<ComboBoxPairsVM> IDTypeItems
        {
            get 
            {
                return new List<ComboBoxPairsVM>()
                {
                    new ComboBoxPairsVM("Passport", _langDataVM.GetLangDictValue("Passport","Passport")),
                    new ComboBoxPairsVM(_langDataVM.GetLangDictValue("Drivers Licence","Drivers licence"), _langDataVM.GetLangDictValue("Drivers Licence","Drivers licence")),
                };
            }
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // IDNumber is trimmed, so a blank or whitespace-only entry leaves the dialog open.
            if (!string.IsNullOrEmpty(IDNumber))
            {
                OkText = "ok";
                DialogResult = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set here, so OkText is what tells a cancel apart from closing
            // through the title bar.
            OkText = "cancel";
            this.Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            cmbIDType.Focus();
        }
        public string IDType
        {
            get 
            { 
                return cmbIDType.SelectedValue.ToString(); 
            }
        }
        public string IDNumber
        {
            get { return txtIdNumber.Text.Trim(); }
        }

        /// <summary>
        /// Clears the number on every type change, so a number typed for one ID type is never kept
        /// for another.
        /// </summary>
        private void CmbIDType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            txtIdNumber.Clear();
        }
    }
}
