using GalaSoft.MvvmLight;
using RentaRa.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region Private Handles

        #region OnTxtChangedPrice_PreviewMouseDown

        private void OnTxtChangedPrice_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _isFirstEdit = true;
                Model.VM.TilesVM productInfo = new Model.VM.TilesVM();

                VisibleGridChangePrice();

                var txtbox = sender as TextBox;
                if (txtbox != null && (txtbox.Name.Equals("txtQuantity") || txtbox.Name.Equals("txtQuantityy")))
                {
                    _isQuantityChanging = true;
                    TxtChangedPriceValue = TxtChangedPrice.Trim() == "0" ? "0" : RentaRa.Common.CoreHelper.ConvertToDecimal(TxtQuantity).ToString("0");
                }
                else
                {
                    _isQuantityChanging = false;
                    TxtChangedPriceValue = TxtChangedPrice.Trim() == "0" ? "0" : RentaRa.Common.CoreHelper.ConvertToDecimal(TxtChangedPrice).ToString("0");
                }

                productInfo = _salesOrderModel.GetProductDetails(_staticTilesVM.ProductId);
                EditProductName = _staticTilesVM.ProductName.Trim();
                EditProductCode = !string.IsNullOrEmpty(_staticTilesVM.ProductNumber) ? _staticTilesVM.ProductNumber.Trim() : string.Empty;
                if (productInfo != null)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(productInfo.Image))
                        {
                            string bdImageFileName = System.IO.Path.Combine(ApplicationVariables.AppPathImagesProducts + productInfo.Image);
                            EditProductImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(bdImageFileName));
                        }
                        else
                        {
                            string bdImageFileName = System.IO.Path.Combine(ApplicationVariables.AppPathImagesIcons, "default_product.png");
                            EditProductImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(bdImageFileName));
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.AppLog.Error("RestaurantSalesViewModel", "OnTxtChangedPrice_PreviewMouseDown", "Image not found for ProductID: " + _staticTilesVM.ProductId + "," + ex.ToString(), string.Empty);
                    }

                    EditProductStock = productInfo.Stock;
                    EditProductPrice = _staticTilesVM.ProductPriceInclVat;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OnTxtChangedPrice_PreviewMouseDown", ex.ToString(), string.Empty);
            }
        }

        #endregion

        #region OnDgSearchResults_PreviewKeyDown

        private void OnDgSearchResults_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                e.Handled = false;
                if (e.Key == Key.Return)
                {
                    _tilesModel = new Model.TilesModel();
                    if (_dgSearchResults.SelectedItem is Model.VM.TilesVM productInfo)
                    {

                        Model.VM.TilesVM newTile = new Model.VM.TilesVM();
                        newTile.ProductName = productInfo.ProductName;
                        newTile.Quantity = 1;
                        newTile.CartProductQuantityPriceLabel = "1 * " + productInfo.ProductPriceInclVat.ToString("N", System.Globalization.CultureInfo.CurrentCulture);
                        newTile.CartTotalProductPriceInclVat = 1 * productInfo.BillUnitProductPriceInclVat;
                        newTile.CartTotalProductPriceExclVat = 1 * productInfo.BillUnitProductPriceExclVat;
                        newTile.ProductPriceInclVat = productInfo.ProductPriceInclVat;
                        newTile.ProductPriceExclVat = productInfo.ProductPriceExclVat;
                        newTile.ProductVatRateId = productInfo.ProductVatRateId;
                        newTile.ProductTakeAwayVatRateId = productInfo.ProductTakeAwayVatRateId;
                        newTile.ProductTakeAwayPriceInclVat = productInfo.ProductTakeAwayPriceInclVat;
                        newTile.ProductTakeAwayPriceExclVat = productInfo.ProductTakeAwayPriceExclVat;
                        newTile.ProductVat = productInfo.BillUnitProductPriceInclVat - productInfo.BillUnitProductPriceInclVat / Convert.ToDecimal(productInfo.BillProductVatRateMultiplier);
                        newTile.ProductVatRateMultiplier = productInfo.ProductVatRateMultiplier;
                        newTile.ProductTakeAwayVatRateMultiplier = productInfo.ProductTakeAwayVatRateMultiplier;
                        newTile.ProductId = productInfo.ProductId;
                        newTile.ProductNumber = productInfo.ProductNumber;
                        newTile.ProductPurchasePrice = productInfo.ProductPurchasePrice;
                        newTile.IsTakeAway = productInfo.IsTakeAway;
                        newTile.IsPrintOnBong = productInfo.IsPrintOnBong;
                        newTile.CategoryId = productInfo.CategoryId;
                        newTile.ProductComment = productInfo.ProductComment;
                        newTile.IsCombo = productInfo.IsCombo;
                        newTile.RequireWeight = productInfo.RequireWeight;
                        newTile.ChildProductsOnReceipt = productInfo.ChildProductsOnReceipt;
                        newTile.LineNumber = Helpers.TileHelper.GetNextLineNumber(newTile, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                        SelectedBasketsViewModel.AddTile(newTile);
                        UpdateRestaurantVisuals();
                        TxtSearch = string.Empty;
                        HideSearchResultsPanel();
                        SetFocusOnTxtSearch();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OnDgSearchResults_PreviewKeyDown", ex.ToString(), string.Empty);
            }
        }

        #endregion

        #region HideSearchResultsPanel

        private void HideSearchResultsPanel()
        {
            try
            {
                GridSearchResultsVisibility = "Collapsed";
                IsVisibleSearchNavigationButton = "Collapsed";

                for (int i = _gridTiles.Children.Count - 1; i >= 0; i--)
                {
                    if (_gridTiles.Children[i].GetType() == typeof(Grid))
                    {
                        Grid grid = (Grid)_gridTiles.Children[i];
                        if (grid.Name == "tileButtonGrid" || grid.Name == "folderButtonGrid" || grid.Name == "groupButtonGrid")
                        {
                            grid.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }

                if (LblPreviousFolderId.Trim() != "0" && !string.IsNullOrEmpty(LblPreviousFolderId.Trim()))
                {
                    IsVisibleFolderBackButton = "Visible";
                    IsVisibleLabelFolderTitle = "Visible";
                }
                IsVisibleTilesFooter = "Visible";
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "HideSearchResultsPanel", ex.ToString(), string.Empty);
            }
        }

        #endregion

        #region ShowSearchResultsPanel

        private void ShowSearchResultsPanel()
        {
            try
            {
                GridSearchResultsVisibility = "Visible";
                IsVisibleSearchNavigationButton = "Visible";

                for (int i = _gridTiles.Children.Count - 1; i >= 0; i--)
                {
                    if (_gridTiles.Children[i].GetType() == typeof(Grid))
                    {
                        Grid grid = (Grid)_gridTiles.Children[i];
                        if (grid.Name == "tileButtonGrid" || grid.Name == "folderButtonGrid" || grid.Name == "groupButtonGrid")
                        {
                            grid.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }

                if (LblPreviousFolderId.Trim() != "0" && !string.IsNullOrEmpty(LblPreviousFolderId.Trim()))
                {
                    IsVisibleFolderBackButton = "Collapsed";
                    IsVisibleLabelFolderTitle = "Collapsed";
                }
                IsVisibleTilesFooter = "Collapsed";
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ShowSearchResultsPanel", ex.ToString(), string.Empty);
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Method to draw the Folders in Tiles
        /// </summary>
        /// <param name="groupId">Id for the group</param>
        /// <param name="folderId">Id for folder</param>
        /// <autogeneratedoc />
        private void DrawFoldersNew(int groupId, int folderId = 0)
        {
            try
            {
                for (int i = _gridTiles.Children.Count - 1; i >= 0; i--)
                {
                    if (_gridTiles.Children[i].GetType() == typeof(Grid))
                    {
                        Grid grid = (Grid)_gridTiles.Children[i];
                        if (grid.Name == "tileButtonGrid" || grid.Name == "folderButtonGrid")
                        {
                            _gridTiles.Children.Remove(grid);
                            grid = null;
                        }
                    }
                }

                if (!_listFoldersMain.Any())
                    _listFoldersMain = _tilesModel.GetFolders();

                List<Model.VM.TilesVM> listFolders = new List<Model.VM.TilesVM>();
                _tilesModel = new Model.TilesModel();

                if (folderId > 0)
                    listFolders = _listFoldersMain.Where(x => x.GroupId == groupId && x.ParentFolderId == folderId).ToList();
                else
                    listFolders = _listFoldersMain.Where(x => x.GroupId == groupId && x.ParentFolderId == null).ToList();

                for (int i = 0; i < listFolders.Count; i++)
                {
                    var grideStyle = new Style(typeof(Grid));
                    Grid grid = new Grid();
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.12, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.16, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.66, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.06, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.12, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.83, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.05, GridUnitType.Star) });

                    System.Windows.Controls.TextBlock lblFolderIdForGrid = new System.Windows.Controls.TextBlock();
                    lblFolderIdForGrid.SetValue(System.Windows.Controls.TextBlock.TextProperty, Convert.ToString(listFolders[i].FolderId) + "~" + listFolders[i].FolderName.Trim());
                    lblFolderIdForGrid.SetValue(System.Windows.Controls.TextBlock.VisibilityProperty, System.Windows.Visibility.Hidden);
                    grid.Children.Add(lblFolderIdForGrid);

                    System.Windows.Media.ImageBrush folderBrush = new System.Windows.Media.ImageBrush();
                    if (System.Windows.SystemParameters.PrimaryScreenWidth >= 1366)
                    {

                        FolderFileNameBackground = System.IO.Path.Combine(ApplicationVariables.AppPathImagesIcons, "folder_1920.png");
                    }
                    else
                    {
                        FolderFileNameBackground = System.IO.Path.Combine(ApplicationVariables.AppPathImagesIcons, "folder.png");
                    }

                    System.Windows.Media.Imaging.BitmapImage folderBitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    folderBitmapImage.BeginInit();
                    folderBitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    System.Windows.Media.RenderOptions.SetCachingHint(folderBitmapImage, System.Windows.Media.CachingHint.Cache);
                    System.Windows.Media.RenderOptions.SetBitmapScalingMode(folderBitmapImage, System.Windows.Media.BitmapScalingMode.LowQuality);
                    folderBitmapImage.UriSource = new Uri(FolderFileNameBackground, UriKind.Absolute);
                    folderBitmapImage.EndInit();

                    folderBrush.ImageSource = folderBitmapImage;

                    System.Windows.Setter backgroundSetter = new System.Windows.Setter(System.Windows.Controls.Panel.BackgroundProperty, folderBrush);
                    grideStyle.Setters.Add(backgroundSetter);

                    if (listFolders[i].Image != string.Empty && listFolders[i].Image != null)
                    {
                        string imageFileName = System.IO.Path.Combine(ApplicationVariables.AppPathImagesTiles + listFolders[i].Image);

                        System.Windows.Media.ImageBrush imageBrush = new System.Windows.Media.ImageBrush();

                        System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        System.Windows.Media.RenderOptions.SetCachingHint(bitmapImage, System.Windows.Media.CachingHint.Cache);
                        System.Windows.Media.RenderOptions.SetBitmapScalingMode(bitmapImage, System.Windows.Media.BitmapScalingMode.LowQuality);
                        bitmapImage.UriSource = new Uri(imageFileName, UriKind.Absolute);
                        bitmapImage.EndInit();

                        imageBrush.ImageSource = bitmapImage;

                        System.Windows.Shapes.Rectangle folderImage = new System.Windows.Shapes.Rectangle();
                        folderImage.Fill = imageBrush;
                        folderImage.SetValue(System.Windows.Controls.Grid.RowProperty, 2);
                        folderImage.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
                        folderImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        folderImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        folderImage.Stretch = System.Windows.Media.Stretch.UniformToFill;
                        grid.Children.Add(folderImage);
                    }
                    else
                    {
                        System.Windows.Media.SolidColorBrush folderBrush1 = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(listFolders[i].Color.Trim()));
                        System.Windows.Shapes.Rectangle folderImage1 = new System.Windows.Shapes.Rectangle();
                        folderImage1.Fill = folderBrush1;
                        folderImage1.SetValue(System.Windows.Controls.Grid.RowProperty, 2);
                        folderImage1.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
                        grid.Children.Add(folderImage1);
                    }

                    System.Windows.Controls.TextBlock lblFolderName = new System.Windows.Controls.TextBlock();
                    lblFolderName.SetValue(System.Windows.Controls.TextBlock.TextProperty, listFolders[i].FolderName.Trim());
                    lblFolderName.SetValue(System.Windows.Controls.TextBlock.FontSizeProperty, FolderTitleFontSize);
                    lblFolderName.SetValue(System.Windows.Controls.TextBlock.FontWeightProperty, System.Windows.FontWeights.Bold);
                    lblFolderName.SetValue(System.Windows.FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Top);
                    lblFolderName.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch);
                    lblFolderName.SetValue(System.Windows.Controls.TextBlock.ForegroundProperty, System.Windows.Media.Brushes.White);
                    lblFolderName.SetValue(System.Windows.Controls.TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Center);
                    lblFolderName.SetValue(System.Windows.Controls.TextBlock.PaddingProperty, new System.Windows.Thickness(5, 0, 5, 0));
                    lblFolderName.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
                    lblFolderName.SetValue(System.Windows.Controls.Grid.RowProperty, 1);
                    lblFolderName.TextWrapping = System.Windows.TextWrapping.Wrap;
                    lblFolderName.TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;
                    grid.Children.Add(lblFolderName);

                    grideStyle.Setters.Add(new EventSetter(Grid.MouseDownEvent, new MouseButtonEventHandler(OnFolderTileClicked)));
                    grid.Style = grideStyle;
                    grid.SetValue(System.Windows.Controls.Grid.RowProperty, (2 * listFolders[i].X) + 2);
                    grid.SetValue(System.Windows.Controls.Grid.ColumnProperty, (2 * listFolders[i].Y) + 1);
                    grid.SetValue(System.Windows.FrameworkElement.NameProperty, "folderButtonGrid");

                    if (PosHandler.PosTheme == RentaRa.Common.Enums.EnumPosTheme.DarkTheme.ToString())
                    {
                        grid.SetValue(System.Windows.Controls.TextBlock.ForegroundProperty, new System.Windows.Media.SolidColorBrush(SearchBoxTextColor));
                    }
                    else
                    {
                        grid.SetValue(System.Windows.Controls.TextBlock.ForegroundProperty, System.Windows.Media.Brushes.White);
                    }

                    _gridTiles.Children.Add(grid);
                }
            }
            catch (Exception ex)
            {
                RentaRa.Common.AppLog.Error("RestaurantSalesViewModel", "DrawFoldersNew", ex.ToString(), string.Empty);
            }
        }
        #endregion
    }
}
