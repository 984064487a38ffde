using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.CustomKeyboard;
using RentaRa.Helpers;
using RentaRa.Model.VM;
using RentaRa.NumPadA.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel
    {
        #region Group Click #1
        private void OnGroupTileClicked(object sender, MouseButtonEventArgs args)
        {
            try
            {
                _stackFolderId.Clear();
                _stackFolderId.Push(0);

                FolderTitleContent = string.Empty;
                IsVisibleLabelFolderTitle = "Hidden";
                IsVisibleFolderBackButton = "Hidden";
                LblPreviousFolderId = string.Empty;

                var grid = sender as Grid;
                TouchScreenKeyboard.CloseKeyboardExternal();

                if (!(grid?.Children[0] is TextBlock { } textId))
                    return;

                var oDisplay = textId.Text.Split('~');

                for (var i = _gridTiles.Children.Count - 1; i >= 0; i--)
                {
                    if (_gridTiles.Children[i].GetType() != typeof(Grid))
                        continue;
                    if (_gridTiles.Children[i] is not Grid { } gridChildren)
                        continue;
                    if (gridChildren.Name is "tileButtonGrid" or "folderButtonGrid")
                        _gridTiles.Children.Remove(gridChildren);
                }

                if (oDisplay[0].Trim() != "0" && !string.IsNullOrEmpty(oDisplay[0].Trim()))
                {
                    _selectedGroupId = Convert.ToInt32(oDisplay[0].Trim());
                    DrawGroups(_selectedGroupId);
                    DrawFoldersNew(_selectedGroupId, 0);
                    DrawProductTilesNew(_selectedGroupId, 0);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(OnGroupTileClicked), ex.ToString(), "");
            }
        }
        #endregion

        #region Folder Click #2
        private void OnFolderTileClicked(object sender, MouseButtonEventArgs args)
        {
            try
            {
                var grid = sender as Grid;
                TouchScreenKeyboard.CloseKeyboardExternal();

                if (!(grid?.Children[0] is TextBlock { } textId))
                    return;

                var oDisplay = textId.Text.Split('~');
                for (var i = _gridTiles.Children.Count - 1; i >= 0; i--)
                {
                    if (_gridTiles.Children[i].GetType() != typeof(Grid))
                        continue;
                    if (_gridTiles.Children[i] is not Grid { } gridChildren)
                        continue;
                    if (gridChildren.Name is "tileButtonGrid" or "folderButtonGrid")
                        _gridTiles.Children.Remove(gridChildren);
                }

                if (oDisplay[0].Trim() != "0" && !string.IsNullOrEmpty(oDisplay[0].Trim()))
                    _stackFolderId.Push(Convert.ToInt32(oDisplay[0].Trim()));

                LblPreviousFolderId = oDisplay[0].Trim();
                FolderTitleContent = oDisplay[1].Trim();
                IsVisibleLabelFolderTitle = "Visible";
                IsVisibleFolderBackButton = "Visible";
                DrawFoldersNew(_selectedGroupId, Convert.ToInt32(oDisplay[0].Trim()));
                DrawProductTilesNew(_selectedGroupId, Convert.ToInt32(oDisplay[0].Trim()));
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(OnFolderTileClicked), ex.Message, "");
            }
        }
        #endregion

        #region Folder Back and Home
        private void BtnBackCommandExecute()
        {
            try
            {
                if (_stackFolderId.Count > 1)
                    _stackFolderId.Pop();

                var parentFolderId = _stackFolderId.Count > 0 ? _stackFolderId.Peek() : 0;
                DrawFoldersNew(_selectedGroupId, parentFolderId);
                DrawProductTilesNew(_selectedGroupId, parentFolderId);

                if (parentFolderId == 0)
                {
                    FolderTitleContent = string.Empty;
                    IsVisibleLabelFolderTitle = "Hidden";
                    IsVisibleFolderBackButton = "Hidden";
                    LblPreviousFolderId = string.Empty;
                }
                else
                {
                    FolderTitleContent = _listFoldersMain.FirstOrDefault(f => f.FolderId == parentFolderId)?.FolderName?.Trim();
                    LblPreviousFolderId = parentFolderId.ToString();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(BtnBackCommandExecute), ex.ToString(), "");
            }
        }

        private void BtnHomeCommandExecute()
        {
            try
            {
                _stackFolderId.Clear();
                _stackFolderId.Push(0);
                DrawFoldersNew(_selectedGroupId, 0);
                DrawProductTilesNew(_selectedGroupId, 0);

                FolderTitleContent = string.Empty;
                IsVisibleLabelFolderTitle = "Hidden";
                IsVisibleFolderBackButton = "Hidden";
                LblPreviousFolderId = string.Empty;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(BtnHomeCommandExecute), ex.ToString(), "");
            }
        }

        private void RemoveOldTiles()
        {
            for (var i = _gridTiles.Children.Count - 1; i >= 0; i--)
            {
                if (_gridTiles.Children[i] is Grid { Name: "tileButtonGrid" or "folderButtonGrid" } grid)
                    _gridTiles.Children.Remove(grid);
            }
        }
        #endregion

        #region Product Click #3
        private void OnProductTileClicked(object sender, MouseButtonEventArgs args)
        {
            try
            {
                var grid = sender as Grid;
                TouchScreenKeyboard.CloseKeyboardExternal();

                TextBlock tbxTile;
                if (grid?.Children.Count == 3)
                {
                    tbxTile = grid?.Children[1] as TextBlock;
                }
                else
                {
                    tbxTile = grid?.Children[2] as TextBlock;
                }

                var tiles = ((System.Collections.Generic.List<TilesVM>)tbxTile.Tag)
                    .Select(tile => (TilesVM)tile.Clone())
                    .ToList();

                BaseAddProduct(tiles);
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(OnProductTileClicked), ex.Message, "");
            }
        }

        private void OkEditProductForAddingTile()
        {
            try
            {
                EditProduct();
                AddTileAfterTileClick(_staticTilesVM);
                _productsToAddFromTile.Remove(_staticTilesVM);

                if (_productsToAddFromTile.Count > 0) 
                {
                    OpenEditProductPanel(_productsToAddFromTile.FirstOrDefault());
                }
                else
                {
                    VisibleGridTiles();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(OkEditProductForAddingTile), ex.ToString(), "");
            }
        }

        private void VisibleGridTiles()
        {
            try
            {
                GridTilesVisibility = Visibility.Visible;
                GridPaymentVisibility = "Collapsed";
                GridEditProductVisibility = "Collapsed";
                GridDiscountVisibility = "Collapsed";
                GridPercentDiscountVisibility = "Collapsed";
                GridChangePriceVisibility = "Collapsed";
                
                DebugText = string.Empty;
                DebugVisibility = "Collapsed";
                CancelPaymentVisibility = "Collapsed";

                IsEnableTilesList = true;
                IsEnableBasketsHeader = true;

                if (SelectedBasketsViewModel?.IsBasketIsNotEmpty ?? false)
                {
                    IsEnableCartButtons = true;
                    VisibilityToPayButton = "Visible";
                    if (PosHandler.QuickPayMethod.ToLower() == "none")
                    {
                        VisibilityQuickPayButton = "Collapsed";
                    }
                    else if (PosHandler.QuickPayMethod == "CustomerVoucher" && ModulesHandler.IsActiveCustomerVoucher)
                    {
                        VisibilityQuickPayButton = SelectedBasketsViewModel.SelectedBasket.IsHavePrefillVouchers ? "Collapsed" : "Visible";
                    }
                    else if (PosHandler.QuickPayMethod == "CustomerVoucher" && !ModulesHandler.IsActiveCustomerVoucher)
                    {
                        VisibilityQuickPayButton = "Collapsed";
                    }
                    else if (PosHandler.QuickPayMethod == "IntegratedTerminal")
                        VisibilityQuickPayButton = PosHandler.IsIntegratedTerminal ? (PosHandler.TerminalOperator == RentaRa.Common.Enums.EnumTerminalOperators.paypoint.ToString() || PosHandler.TerminalOperator == RentaRa.Common.Enums.EnumTerminalOperators.baxi.ToString() || PosHandler.TerminalOperator == RentaRa.Common.Enums.EnumTerminalOperators.verifone.ToString()) ? "Visible" : "Collapsed" : "Collapsed";
                    else
                    {
                        VisibilityQuickPayButton = "Visible";
                    }
                    MenuButtonVisibility = "Collapsed";
                    if (TelreVo.Common.ApplicationVariables.IsMultiClientMode)
                    {
                        SwitchClientsButtonVisibility = "Collapsed";
                    }
                    if (ModulesHandler.IsActiveBoardManagement)
                    {
                        IsVisibleViewTables = "Collapsed";
                        IsVisibleSOH = "Visible";
                    }
                }
                else
                {
                    VisibilityToPayButton = "Collapsed";
                    VisibilityQuickPayButton = "Collapsed";
                    MenuButtonVisibility = "Visible";
                    if (TelreVo.Common.ApplicationVariables.IsMultiClientMode)
                    {
                        SwitchClientsButtonVisibility = "Visible";
                    }
                    if (ModulesHandler.IsActiveBoardManagement)
                    {
                        IsVisibleViewTables = "Visible";
                        IsVisibleSOH = "Collapsed";
                    }
                }

                BtnBackToTilesVisibility = "Collapsed";

                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(VisibleGridTiles), ex.ToString(), "");
            }
        }

        private void VisibleGridEditProduct()
        {
            try
            {
                GridTilesVisibility = Visibility.Collapsed;
                GridPaymentVisibility = "Collapsed";
                GridEditProductVisibility = "Visible";
                GridDiscountVisibility = "Collapsed";
                GridPercentDiscountVisibility = "Collapsed";
                GridChangePriceVisibility = "Collapsed";

                IsEnableTilesList = false;
                IsEnableBasketsHeader = false;
                IsEnableCartButtons = false;

                VisibilityToPayButton = "Collapsed";
                VisibilityQuickPayButton = "Collapsed";

                if (ModulesHandler.IsActiveBoardManagement)
                {
                    IsVisibleSOH = "Collapsed";
                }

                BtnBackToTilesVisibility = "Collapsed";
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(VisibleGridEditProduct), ex.Message, "");
            }
        }

        private void VisibleGridDiscount()
        {
            try
            {
                GridTilesVisibility = Visibility.Collapsed;
                GridPaymentVisibility = "Collapsed";
                GridEditProductVisibility = "Collapsed";
                GridDiscountVisibility = "Visible";
                GridPercentDiscountVisibility = "Collapsed";
                GridChangePriceVisibility = "Collapsed";

                IsEnableTilesList = false;
                IsEnableBasketsHeader = false;
                IsEnableCartButtons = false;

                BtnBackToTilesVisibility = "Collapsed";
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(VisibleGridDiscount), ex.Message, "");
            }
        }

        private void VisibleGridChangePrice()
        {
            try
            {
                GridTilesVisibility = Visibility.Collapsed;
                GridPaymentVisibility = "Collapsed";
                GridEditProductVisibility = "Collapsed";
                GridDiscountVisibility = "Collapsed";
                GridPercentDiscountVisibility = "Collapsed";
                GridChangePriceVisibility = "Visible";
                if (IsEnterPriceOrWeightOpen)
                {
                    LikePopupsVisibility = Visibility.Visible;
                    ChangePriceHeaderVisibility = Visibility.Collapsed;
                }
                else
                {
                    LikePopupsVisibility = Visibility.Collapsed;
                    ChangePriceHeaderVisibility = Visibility.Visible;
                }

                IsEnableTilesList = false;
                IsEnableCartButtons = false;
                IsEnableBasketsHeader = false;

                BtnBackToTilesVisibility = "Collapsed";
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(VisibleGridChangePrice), ex.Message, "");
            }
        }

        private void VisibleGridPercentDiscount()
        {
            try
            {
                GridTilesVisibility = Visibility.Collapsed;
                GridPaymentVisibility = "Collapsed";
                GridEditProductVisibility = "Collapsed";
                GridDiscountVisibility = "Collapsed";
                GridPercentDiscountVisibility = "Visible";
                GridChangePriceVisibility = "Collapsed";

                IsEnableTilesList = false;
                IsEnableBasketsHeader = false;
                IsEnableCartButtons = false;
                BtnBackToTilesVisibility = "Collapsed";

                VisibilityToPayButton = "Collapsed";
                VisibilityQuickPayButton = "Collapsed";
                if (ModulesHandler.IsActiveBoardManagement)
                {
                    IsVisibleSOH = "Collapsed";
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(VisibleGridPercentDiscount), ex.Message, "");
            }
        }

        private void VisibleGridPayment()
        {
            try
            {
                GridTilesVisibility = Visibility.Collapsed;
                GridPaymentVisibility = "Visible";
                GridEditProductVisibility = "Collapsed";
                GridDiscountVisibility = "Collapsed";
                GridPercentDiscountVisibility = "Collapsed";
                GridChangePriceVisibility = "Collapsed";

                IsEnableTilesList = false;
                IsEnableBasketsHeader = false;
                IsEnableCartButtons = false;
                BtnBackToTilesVisibility = "Visible";

                VisibilityToPayButton = "Collapsed";
                VisibilityQuickPayButton = "Collapsed";

                MenuButtonVisibility = "Collapsed";
                if (TelreVo.Common.ApplicationVariables.IsMultiClientMode)
                {
                    SwitchClientsButtonVisibility = "Collapsed";
                }

                if (ModulesHandler.IsActiveBoardManagement)
                {
                    IsVisibleSOH = "Collapsed";
                    IsVisibleViewTables = "Collapsed";
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(VisibleGridPayment), ex.Message, "");
            }
        }
        #endregion Product Click #3

        #region Search Products
        private void SearchFunction()
        {
            try
            {
                if (SearchOverheadEnd > _listSearchProducts.Count)
                {
                    SearchOverheadEnd = _listSearchProducts.Count;
                }
                else if (SearchOverheadStart + NumberOfSearchProducts <= _listSearchProducts.Count)
                {
                    SearchOverheadEnd = SearchOverheadStart + NumberOfSearchProducts;
                }

                if (SearchOverheadStart < 0)
                {
                    SearchOverheadStart = 0;
                }

                if (SearchOverheadStart >= 0)
                {
                    var listSearchProductsInRange = new System.Collections.Generic.List<TilesVM>();

                    for (int i = SearchOverheadStart; i < SearchOverheadEnd; i++)
                    {
                        listSearchProductsInRange.Add(_listSearchProducts[i]);
                    }

                    GetSearchProducts = new ObservableCollection<TilesVM>(listSearchProductsInRange);
                    ManageSearchNavigationButtons();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(SearchFunction), ex.Message, "");
            }
        }

        private void CategorySelectionChangedCommandExecute(object sender)
        {
            try
            {
                if (_cmbCategories.SelectedItem is not BriraDor.Categories category)
                    return;

                var isTakeAway = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode;
                _tilesModel = new Model.TilesModel();
                _listSearchProducts = _tilesModel.GetProductsByNumberOrName(TxtSearch?.Trim() ?? string.Empty, isTakeAway)
                    .Where(p => p.CategoryId == category.CategoryId).ToList();
                _listSearchProducts = _campaignsModel.CheckForCampaignsProducts(_listSearchProducts, isTakeAway);

                SearchOverheadStart = 0;
                SearchOverheadEnd = Math.Min(_listSearchProducts.Count, NumberOfSearchProducts);
                GetSearchProducts = new ObservableCollection<TilesVM>(_listSearchProducts.Take(SearchOverheadEnd));
                ShowSearchResultsPanel();
                ManageSearchNavigationButtons();
                EmptyMessageVisibility = _listSearchProducts.Count > 0 ? "hidden" : "visible";
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", nameof(CategorySelectionChangedCommandExecute), ex.ToString(), "");
            }
        }
        #endregion SearchFunction
    }
}
