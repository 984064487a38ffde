/*
 * Shows the campaigns from a view's client info as a three-column grid of buttons and reports
 * which one the user picks. The view sends itself through Messenger with the token
 * "SmartWavesSelectCampaignViewModel", and InitializeComponentExecute stores it and fills the grid
 * from Info.Data.Campaigns. A campaign click stores that campaign in the view's
 * SelectedCampaignsInfo and closes the view, while the close command sets it to null first, so the
 * caller can tell a pick from a cancel. A string message with the same token resets the footer
 * height resource.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.SmartWaves;
using RentaRa.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RentaRa.ViewModel
{
    public class SmartWavesSelectCampaignViewModel : ViewModelBase
    {
        /// <summary>
        /// Written by both the click and the close handlers, so the view message must arrive before
        /// either runs.
        /// </summary>
        private SmartWavesSelectCampaignView View;
        public ClientInfoResponse Info;
        #region Properties

        private Grid _grid;
        private RentaRa.Model.VM.TilesVM _tile;

        public ICommand CloseCommand { get; private set; }

        #endregion
        #region Ctor
        private double condimentScrollHeight = 350;
        public SmartWavesSelectCampaignViewModel()
        {
            try
            {
                CloseCommand = new RelayCommand<object>((e) => { CloseCommandExecute(e); });
                
                // The recipient and the token are the same string; the view message fills the grid
                // and the string message runs CleanUpExecute.
                Messenger.Default.Register<SmartWavesSelectCampaignView>("SmartWavesSelectCampaignViewModel",
                                                        "SmartWavesSelectCampaignViewModel", InitializeComponentExecute);
                Messenger.Default.Register<string>("SmartWavesSelectCampaignViewModel",
                                                        "SmartWavesSelectCampaignViewModel", CleanUpExecute);

                // Collapses the shared master page footer to zero pixels while the picker is open.
                var emptyGridLength = new GridLength(0, GridUnitType.Pixel);
                Application.Current.Resources["MasterPageFooterHeight"] = emptyGridLength;
                
            }
            catch (Exception ex)
            {
                AppLog.Error("SmartWavesSelectCampaignViewModel", "SmartWavesSelectCampaignViewModel", ex.ToString());
            }
        }
        #endregion


        private void InitializeComponentExecute(SmartWavesSelectCampaignView view)
        {
            try
            {
                View = view;
                // Info must carry Data.Campaigns; if any link is null the exception is caught and
                // logged and the grid stays empty.
                Info = view.Info;
                _grid = view.gridCampaigns;
                FillCompaigns(Info.Data.Campaigns);
                
                _grid.ColumnDefinitions.Add(new ColumnDefinition());
                _grid.ColumnDefinitions.Add(new ColumnDefinition());
                _grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            catch (Exception ex)
            {
                AppLog.Error("SmartWavesSelectCampaignViewModel", "InitializeComponentExecute", ex.ToString());
            }

        }


        /// <summary>
        /// Adds one RowDefinition for every three campaigns. Example: 4 campaigns land at (0,0),
        /// (0,1), (0,2) and (1,0) with two rows; an empty list adds nothing.
        /// </summary>
        private void FillCompaigns(List<CampaignsInfo> dataCampaigns)
        {
            int rowIndex = 0;
            int columnIndex = 0;

            foreach (var campaign in dataCampaigns)
            {
                // Check if a new row needs to be added and add the new rowDefinition
                if (columnIndex == 0)
                {
                    _grid.RowDefinitions.Add(new RowDefinition());
                }

                // Create a new grid for each button
                Grid gridButton = new Grid();
                Button btnProduct = new Button
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Content = campaign.Heading,
                    Tag = campaign,
                    IsCancel = false,
                    Margin = new Thickness(5, 5, 5, 5)
                };
                // Every campaign button uses the selected style, since none is pre-chosen here.
                btnProduct.SetResourceReference(Control.StyleProperty, "pt_condiment_button_selected");
                // Uses Click, so one release picks the campaign regardless of input device.
                btnProduct.Click += OnButton_Click;

                // Add the button to the grid
                gridButton.SetValue(Grid.RowProperty, rowIndex);
                gridButton.SetValue(Grid.ColumnProperty, columnIndex);
                gridButton.Children.Add(btnProduct);

                // Add the grid to the main grid
                _grid.Children.Add(gridButton);

                // Move to the next column
                columnIndex++;

                // If we have filled 3 columns, move to the next row
                if (columnIndex > 2)
                {
                    columnIndex = 0;
                    rowIndex++;
                }
            }
        }

        private void OnButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's Tag holds the CampaignsInfo it was built from.
                var data = (sender as Button)?.Tag as CampaignsInfo;
                View.SelectedCampaignsInfo = data;
                CloseWindow(View);
            }
            catch (Exception ex)
            {
                AppLog.Error("SmartWavesSelectCampaignViewModel", "OnButton_Click", ex.ToString());
            }
        }

        private void CloseCommandExecute(object sender)
        {
            try
            {
                // A null selection marks the picker as dismissed without a choice.
                View.SelectedCampaignsInfo = null;
                CloseWindow((Window)sender);
            }
            catch (Exception ex)
            {
                AppLog.Error("SmartWavesSelectCampaignViewModel", "CloseCommandExecute", ex.ToString());
            }
        }

        private void CloseWindow(Window window)
        {
            window?.Close();
        }


        /// <summary>
        /// Resets the footer height resource to zero pixels when the string message arrives.
        /// </summary>
        private void CleanUpExecute(string e)
        {
            try
            {
                var emptyGridLength = new GridLength(0, GridUnitType.Pixel);
                Application.Current.Resources["MasterPageFooterHeight"] = emptyGridLength;
            }
            catch (Exception ex)
            {
                AppLog.Error("SmartWavesSelectCampaignViewModel", "CleanUpExecute", ex.ToString());
            }
        }
    }

}
