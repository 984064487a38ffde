/*
 * Builds the restaurant sales screen's tile area in code, adding product tiles and group buttons
 * as child Grids of the shared _gridTiles panel. DrawProductTilesNew filters cached tile
 * definitions by group and folder, then builds each tile with a background image, a picture or
 * coloured block, the tile name, a summed price and hidden product data, and wires click and hover
 * handlers. DrawGroups takes out earlier group buttons and draws one per group, highlighting the
 * selected or default group and recording the default in _selectedGroupId. The hover handlers
 * share _objTileBackground, so one tile's enter must be followed by its own leave.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Linq;
using System.Windows.Media.Imaging;
using RentaRa.Views;
using RentaRa.ViewModel.Basket;
using System.IO;
using Application = System.Windows.Application;
using Path = System.IO.Path;
using GalaSoft.MvvmLight;
using System.Windows.Shapes;
using System.Resources;
using System.Windows.Media.Effects;
using RentaRa.Common;
using System.Windows.Threading;
using System.Timers;
using System.Globalization;
using RentaRa.Model;
using RentaRa.Common.Enums;
using System.Windows.Automation;
using RentaRa.Model.VM;
using Microsoft.Win32;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Draws the product tiles of one group, either at the group's top level (folderId 0 or
        /// less) or inside one folder, and adds each tile to _gridTiles. Any exception ends the
        /// whole drawing pass: tiles already added stay, later ones are skipped, and only the
        /// exception message is logged.
        /// </summary>
        private void DrawProductTilesNew(int groupId, int folderId = 0)
        {
            try
            {
                // Tile definitions are fetched only when the cache is null or empty, so later
                // calls filter the same list in memory.
                if (_listProductTilesMain == null || !_listProductTilesMain.Any())
                {
                    _listProductTilesMain = _tilesModel.GetTiles();
                }

                // The shared product list replaces the local one only when it has items; otherwise
                // the products from an earlier call stay in use.
                if (CommonSettings._listProductTileProducts.Any())
                {
                    _listProductTileProductsMain = CommonSettings._listProductTileProducts;
                }
                // A new model is created only after the cached tile list has been read, so the
                // fetch above uses the instance that was already in the field.
                _tilesModel = new TilesModel();
                List<TilesVM> listProductTiles;

                // With a positive folderId only that folder's tiles are drawn; otherwise only
                // tiles whose FolderId is null, meaning tiles outside every folder in the group.
                if (folderId > 0)
                {
                    listProductTiles = _listProductTilesMain.Where(x => x.GroupId == groupId && x.FolderId == folderId).ToList();
                }
                else
                {
                    listProductTiles = _listProductTilesMain.Where(x => x.GroupId == groupId && x.FolderId == null).ToList();
                }

                // Each tile becomes a 4-row by 3-column Grid. Row 0 and row 1 hold the name, row 2
                // holds the picture or colour block, and row 3 holds the price. Column 1 holds the
                // content between two thin margin columns.
                for (var i = 0; i < listProductTiles.Count; i++)
                {
                    System.Windows.Controls.Grid tileBtn_Grid = new System.Windows.Controls.Grid();

                    // A tile with a picture gets a taller row 0 (0.07 against 0.04) and a shorter
                    // row 1 (0.16 against 0.19). The four star heights sum to 1.0 in both cases.
                    if (!string.IsNullOrEmpty(listProductTiles[i].Image))
                    {
                        tileBtn_Grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(0.07, GridUnitType.Star) });
                        tileBtn_Grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(0.16, GridUnitType.Star) });

                    }
                    else
                    {
                        tileBtn_Grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(0.04, GridUnitType.Star) });
                        tileBtn_Grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(0.19, GridUnitType.Star) });

                    }
                    tileBtn_Grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(0.54, GridUnitType.Star) });
                    tileBtn_Grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(0.23, GridUnitType.Star) });

                    // Screens 1366 pixels wide or more get slightly narrower side margins:
                    // 0.03/0.94/0.03 against 0.04/0.92/0.04.
                    if (SystemParameters.PrimaryScreenWidth >= 1366)
                    {
                        tileBtn_Grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(0.03, GridUnitType.Star) });
                        tileBtn_Grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(0.94, GridUnitType.Star) });
                        tileBtn_Grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(0.03, GridUnitType.Star) });
                    }
                    else
                    {
                        tileBtn_Grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(0.04, GridUnitType.Star) });
                        tileBtn_Grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(0.92, GridUnitType.Star) });
                        tileBtn_Grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(0.04, GridUnitType.Star) });
                    }

                    // A new Style is made for every tile because it carries that tile's background
                    // brush and its MouseDown handler.
                    Style tileButtonGridStyle = new Style(typeof(System.Windows.Controls.Grid));

                    // Products that belong to the tile are matched by TileId. A tile with no
                    // matching products gets a price of 0 and no name text.
                    List<TilesVM> listProductTileProducts = _listProductTileProductsMain.Where(x => x.TileId == listProductTiles[i].TileId).ToList();

                    // A single open-priced product is enough to make the tile show the localized
                    // open-price label instead of a total.
                    var isOpenPrice = _listProductTileProductsMain.Where(x => x.TileId == listProductTiles[i].TileId)
                        .Any(x => x.IsOpenPrice == true);

                    decimal price_product_priceinclvat = 0;

                    string productCommentStr = string.Empty;
                    string TileProductName = string.Empty;
                    string productNameStr = string.Empty;

                    for (var j = 0; j < listProductTileProducts.Count; j++)
                    {
                        decimal productPrice;

                        // Unit price choice: in take-away mode, a take-away product uses its
                        // take-away price, or its campaign take-away price when a campaign is
                        // active, which falls back to 0 when null. Otherwise an active campaign's
                        // special price wins over the normal price including VAT.
                        if (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode == true && listProductTileProducts[j].IsTakeAway == true)
                        {
                            productPrice = !listProductTileProducts[j].IsCampaignActive ? listProductTileProducts[j].ProductTakeAwayPriceInclVat : listProductTileProducts[j].Campaign.SpecialTaProductPriceInclVat ?? 0;
                        }
                        else if (listProductTileProducts[j].IsCampaignActive)
                        {
                            productPrice = listProductTileProducts[j].Campaign.SpecialProductPriceInclVat;

                        }
                        else
                        {
                            productPrice = listProductTileProducts[j].ProductPriceInclVat;
                        }
                        // The name is overwritten on every pass, so the last product's TileName is
                        // the one shown.
                        TileProductName = listProductTileProducts[j].TileName;
                        // Builds one "quantity name" line per product, for example "2 Cola"
                        // followed by a newline.
                        productNameStr = productNameStr + listProductTileProducts[j].Quantity.ToString(CultureInfo.InvariantCulture).Trim() + " " + listProductTileProducts[j].ProductName.Trim() + Environment.NewLine;

                        // Serializes each product as 22 fields joined by "~", with the record
                        // ended by "^". Numbers use the invariant culture so they do not depend on
                        // the till's locale. The price fields written here are the stored base and
                        // take-away prices, not the campaign price used for the tile total.
                        // ProductComment is the only text field written untrimmed.
                        productCommentStr = productCommentStr + "" + listProductTileProducts[j].Quantity.ToString(CultureInfo.InvariantCulture).Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductName.Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductPriceInclVat.ToString(CultureInfo.InvariantCulture).Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductPriceExclVat.ToString(CultureInfo.InvariantCulture).Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductVatRateMultiplier.ToString(CultureInfo.InvariantCulture).Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductVatRateId.ToString().Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductId.ToString().Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductNumber.Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductPurchasePrice.ToString().Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductTakeAwayPriceInclVat.ToString(CultureInfo.InvariantCulture).Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductTakeAwayPriceExclVat.ToString(CultureInfo.InvariantCulture).Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductTakeAwayVatRateMultiplier.ToString(CultureInfo.InvariantCulture).Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductTakeAwayVatRateId.ToString().Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].IsTakeAway.ToString().Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].IsPrintOnBong.ToString().Trim() + "" + "~"
                                                                + "" + listProductTileProducts[j].ProductComment + "" + "~"
                                                                + "" + listProductTileProducts[j].IsCombo.ToString() + "" + "~"
                                                                + "" + listProductTileProducts[j].IsActive.ToString() + "" + "~"
                                                                + "" + listProductTileProducts[j].IsDeleted.ToString() + "" + "~"
                                                                + "" + listProductTileProducts[j].RequireWeight.ToString() + "" + "~"
                                                                + "" + listProductTileProducts[j].ChildProductsOnReceipt.ToString() + "" + "~"
                                                                + "" + listProductTileProducts[j].IsOpenPrice.ToString() + "" + "^";

                        // Running total of unit price times quantity. For example, 2 × 30.00 plus
                        // 1 × 15.00 gives 75.00.
                        price_product_priceinclvat = (productPrice * listProductTileProducts[j].Quantity) + price_product_priceinclvat;
                    }

                    //SET IMAGE AS TILE BACKGROUND
                    ImageBrush fileImage = new ImageBrush();
                    // The full tile background image depends on screen width and on whether the
                    // tile has its own picture: the plain frame with a picture, the colour frame
                    // without one.
                    string fileName = string.Empty;
                    string groupIconPath;

                    if (SystemParameters.PrimaryScreenWidth >= 1366)
                    {
                        fileName = Path.Combine(ApplicationVariables.AppPathImagesIcons, "product_tile_1920.png");
                        groupIconPath = Path.Combine(ApplicationVariables.AppPathImagesIcons, "product_tile_color_1920.png");
                    }
                    else
                    {
                        fileName = Path.Combine(ApplicationVariables.AppPathImagesIcons, "product_tile.png");
                        groupIconPath = Path.Combine(ApplicationVariables.AppPathImagesIcons, "product_tile_color.png");
                    }

                    // Every property has to be set between BeginInit and EndInit. The OnLoad cache
                    // option reads the whole file during EndInit, so the file is not held open
                    // afterwards.
                    BitmapImage tileBitmapImage = new BitmapImage();
                    tileBitmapImage.BeginInit();
                    tileBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    RenderOptions.SetCachingHint(tileBitmapImage, CachingHint.Cache);
                    RenderOptions.SetBitmapScalingMode(tileBitmapImage, BitmapScalingMode.LowQuality);
                    if (!string.IsNullOrEmpty(listProductTiles[i].Image))
                    {
                        tileBitmapImage.UriSource = new Uri(fileName, UriKind.Absolute);
                    }
                    else
                    {
                        tileBitmapImage.UriSource = new Uri(groupIconPath, UriKind.Absolute);
                    }
                    tileBitmapImage.EndInit();

                    fileImage.ImageSource = tileBitmapImage;
                    // The background is applied through the Style rather than set directly, which
                    // matters for the hover handlers below.
                    Setter backgroundTileBtn = new Setter(System.Windows.Controls.Panel.BackgroundProperty, fileImage);
                    tileButtonGridStyle.Setters.Add(backgroundTileBtn);


                    if (!string.IsNullOrEmpty(listProductTiles[i].Image))
                    {
                        // The single-element Combine just returns the concatenation, so the tiles
                        // folder path has to end with a directory separator for the file name to
                        // be joined correctly.
                        var tile_ImagePath = System.IO.Path.Combine(new string[] {ApplicationVariables.AppPathImagesTiles + listProductTiles[i].Image});
                        var tileImage = new ImageBrush();

                        BitmapImage tileImg = new BitmapImage();
                        tileImg.BeginInit();
                        tileImg.CacheOption = BitmapCacheOption.OnLoad;
                        RenderOptions.SetCachingHint(tileImg, CachingHint.Cache);
                        RenderOptions.SetBitmapScalingMode(tileImg, BitmapScalingMode.LowQuality);
                        tileImg.UriSource = new Uri(tile_ImagePath, UriKind.Absolute);
                        tileImg.EndInit();

                        tileImage.ImageSource = tileImg;

                        // The picture fills row 2 of the middle column and is cropped by
                        // UniformToFill rather than distorted.
                        var tileImageRectangle = new Rectangle();
                        tileImageRectangle.SetValue(System.Windows.Controls.Grid.RowProperty, 2);
                        tileImageRectangle.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
                        tileImageRectangle.Fill = tileImage;
                        tileImageRectangle.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        tileImageRectangle.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        tileImageRectangle.Stretch = System.Windows.Media.Stretch.UniformToFill;
                        tileBtn_Grid.Children.Add(tileImageRectangle);
                        // With a picture, the name spans rows 0 and 1 above it and is vertically
                        // centred there.
                        if (!string.IsNullOrEmpty(TileProductName))
                        {
                            System.Windows.Controls.TextBlock txtBlockTileProductName = new System.Windows.Controls.TextBlock();
                            txtBlockTileProductName.SetValue(TextBlock.TextProperty, TileProductName.Trim());
                            txtBlockTileProductName.SetValue(System.Windows.Controls.Grid.RowProperty, 0);
                            txtBlockTileProductName.SetValue(System.Windows.Controls.Grid.RowSpanProperty, 2);
                            txtBlockTileProductName.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
                            txtBlockTileProductName.SetValue(TextBlock.PaddingProperty, new Thickness(5, 3, 5, 2));
                            txtBlockTileProductName.SetValue(TextBlock.FontSizeProperty, 14.0);
                            txtBlockTileProductName.SetValue(TextBlock.FontWeightProperty, System.Windows.FontWeights.Bold);
                            txtBlockTileProductName.SetValue(System.Windows.FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
                            txtBlockTileProductName.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch);
                            txtBlockTileProductName.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
                            txtBlockTileProductName.TextWrapping = TextWrapping.Wrap;
                            txtBlockTileProductName.TextTrimming = TextTrimming.CharacterEllipsis;
                            tileBtn_Grid.Children.Add(txtBlockTileProductName);
                        }
                    }
                    else
                    {
                        //SET COLOR AS TILE BACKGROUND
                        var tile_colorString = listProductTiles[i].Color.Trim();
                        // The colour string may be a named colour or a hex value that WPF's
                        // ColorConverter accepts. An unparsable value throws and stops the whole
                        // pass through the outer catch.
                        var color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(tile_colorString);
                        var tileBrush = new SolidColorBrush(color);

                        // The coloured block spans rows 1 and 2 of the middle column, with only
                        // its top corners rounded.
                        var border = new System.Windows.Controls.Border();
                        border.SetValue(System.Windows.Controls.Grid.RowProperty, 1);
                        border.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
                        border.SetValue(System.Windows.Controls.Grid.RowSpanProperty, 2);
                        border.BorderBrush = tileBrush;
                        border.Background = tileBrush;
                        // On wide screens the corner radius is taken from FolderTitleFontSize; on
                        // narrower screens it is a fixed 10.
                        border.CornerRadius = SystemParameters.PrimaryScreenWidth >= 1366 ? new CornerRadius(FolderTitleFontSize, FolderTitleFontSize, 0, 0) : new CornerRadius(10, 10, 0, 0);
                        tileBtn_Grid.Children.Add(border);

                        // Without a picture, the name sits at the top of the coloured block, in
                        // rows 1 and 2, instead of above it.
                        if (!string.IsNullOrEmpty(TileProductName))
                        {
                            System.Windows.Controls.TextBlock txtBlockTileProductName = new System.Windows.Controls.TextBlock();
                            txtBlockTileProductName.SetValue(TextBlock.TextProperty, TileProductName.Trim());
                            txtBlockTileProductName.SetValue(System.Windows.Controls.Grid.RowProperty, 1);
                            txtBlockTileProductName.SetValue(System.Windows.Controls.Grid.RowSpanProperty, 2);
                            txtBlockTileProductName.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
                            txtBlockTileProductName.SetValue(TextBlock.PaddingProperty, new Thickness(5, 3, 5, 2));
                            txtBlockTileProductName.SetValue(TextBlock.FontSizeProperty, 14.0);
                            txtBlockTileProductName.SetValue(TextBlock.FontWeightProperty, System.Windows.FontWeights.Bold);
                            txtBlockTileProductName.SetValue(System.Windows.FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Top);
                            txtBlockTileProductName.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch);
                            txtBlockTileProductName.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
                            txtBlockTileProductName.TextWrapping = TextWrapping.Wrap;
                            txtBlockTileProductName.TextTrimming = TextTrimming.CharacterEllipsis;
                            tileBtn_Grid.Children.Add(txtBlockTileProductName);
                        }
                    }

                    //PRODUCT-LIST IN TILE
                    TextBlock txtBlockHidden_ProductComment = new TextBlock();
                    // A hidden TextBlock carries the tile's data inside the tile element: Tag
                    // holds the product objects and Text holds the "~"/"^" serialized string.
                    // Hidden keeps it out of sight but still in the layout.
                    txtBlockHidden_ProductComment.Tag = listProductTileProducts;
                    txtBlockHidden_ProductComment.SetValue(TextBlock.TextProperty, productCommentStr.Trim());
                    txtBlockHidden_ProductComment.SetValue(System.Windows.UIElement.VisibilityProperty, Visibility.Hidden);
                    tileBtn_Grid.Children.Add(txtBlockHidden_ProductComment);

                    // The current culture's decimal separator, for example "." or ",", is used
                    // below to find and replace the ".00" or ",00" ending of the formatted price.
                    var char_price = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                    //PRICE IN TILE
                    TextBlock txtBlockPrice = new TextBlock();
                    // The total is rounded half away from zero to a whole number and formatted
                    // with "N", after which the zero decimals become ",-". For example, 49.50
                    // rounds to 50, formats as "50.00" in a culture using ".", and is shown as
                    // "50,-".
                    txtBlockPrice.SetValue(TextBlock.TextProperty, isOpenPrice == false ? Convert.ToInt32(Math.Round(price_product_priceinclvat, 0, MidpointRounding.AwayFromZero)).ToString("N", CultureInfo.CurrentCulture).Replace(char_price + "00", ",-") : _langDataVM.GetLangDictValue("lblOpenPrice", "Open Price"));

                    txtBlockPrice.SetValue(System.Windows.Controls.Grid.RowProperty, 3);
                    txtBlockPrice.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
                    txtBlockPrice.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
                    txtBlockPrice.SetValue(System.Windows.FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
                    txtBlockPrice.SetValue(TextBlock.FontSizeProperty, 14.0);
                    txtBlockPrice.SetValue(TextBlock.FontWeightProperty, System.Windows.FontWeights.Bold);
                    tileBtn_Grid.Children.Add(txtBlockPrice);
                    // Tile coordinates are doubled so one row and one column stay free between
                    // neighbouring tiles, and product tiles start at row 2. For example, X=1 and
                    // Y=2 place the tile at row 4, column 5.
                    tileBtn_Grid.SetValue(System.Windows.Controls.Grid.RowProperty, (2 * Convert.ToInt32(listProductTiles[i].X)) + 2);
                    tileBtn_Grid.SetValue(System.Windows.Controls.Grid.ColumnProperty, (2 * Convert.ToInt32(listProductTiles[i].Y)) + 1);
                    // Foreground is an inherited property, so setting it on the Grid colours every
                    // TextBlock inside it. It uses SearchBoxTextColor in the dark theme and white
                    // otherwise.
                    tileBtn_Grid.SetValue(System.Windows.Controls.TextBlock.ForegroundProperty, PosHandler.PosTheme == EnumPosTheme.DarkTheme.ToString() ? new SolidColorBrush(SearchBoxTextColor) : Brushes.White);
                    tileButtonGridStyle.Setters.Add(new System.Windows.EventSetter(UIElement.MouseDownEvent, new System.Windows.Input.MouseButtonEventHandler(OnProductTileClicked)));
                    tileBtn_Grid.Style = tileButtonGridStyle;
                    tileBtn_Grid.MouseEnter += OnTileButtonGrid_MouseEnter;
                    tileBtn_Grid.MouseLeave += OnTileButtonGrid_MouseLeave;
                    // The element name marks product tiles, much as DrawGroups looks for
                    // "groupButtonGrid" to pick out group buttons among the panel's children.
                    tileBtn_Grid.SetValue(System.Windows.FrameworkElement.NameProperty, "tileButtonGrid");
                    _gridTiles.Children.Add(tileBtn_Grid);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "DrawProductTilesNew", ex.Message, "");
            }
        }

        /// <summary>
        /// Draws one button per product group into _gridTiles after the old tiles are cleared. A
        /// positive selectedGroupId highlights that group; otherwise every group flagged IsDefault
        /// is highlighted and becomes _selectedGroupId. Groups load from the model only while the
        /// cached list is empty. Failures are logged with the full exception text, including the
        /// stack trace.
        /// </summary>
        private void DrawGroups(int selectedGroupId = 0)
        {
            try
            {
                RemoveOldTiles();
                _tilesModel = new TilesModel();

                if (!_listGroups.Any())
                {
                    _listGroups = _tilesModel.GetGroups();
                }

                ///REMOVE EXISTING GROUP TILES FIRST
                for (var i = _gridTiles.Children.Count - 1; i > 0; i--)
                {
                    if (_gridTiles.Children[i].GetType() == typeof(System.Windows.Controls.Grid))
                    {
                        System.Windows.Controls.Grid grdxy = (System.Windows.Controls.Grid)_gridTiles.Children[i];

                        if (grdxy.Name == "groupButtonGrid")
                        {
                            _gridTiles.Children.Remove(grdxy);
                            grdxy = null;
                        }
                    }
                }

                for (var i = 0; i < _listGroups.Count; i++)
                {
                    // The BrushConverter created here is not used in the rest of this loop.
                    BrushConverter converter = new BrushConverter();
                    Style groupButtonGridStyleBg = new Style(typeof(System.Windows.Controls.Grid));
                    System.Windows.Controls.Grid grpbtn_grid = new System.Windows.Controls.Grid();

                    ///HIDDEN GROUPID, GROUPNAME
                    TextBlock txtBlockHidden_GroupId = new TextBlock();
                    // The hidden text holds the group id and name joined by "~", for example
                    // "3~Drinks", so the button carries its group's identity without showing it.
                    txtBlockHidden_GroupId.SetValue(TextBlock.TextProperty, _listGroups[i].GroupId.ToString() + "~" + _listGroups[i].GroupName.Trim());
                    txtBlockHidden_GroupId.SetValue(System.Windows.UIElement.VisibilityProperty, Visibility.Hidden);
                    grpbtn_grid.Children.Add(txtBlockHidden_GroupId);

                    //SET IMAGE AS BUTTON BACKGROUND
                    ImageBrush groupBtnBg = new ImageBrush();
                    // These background paths are reassigned on every pass to the same values,
                    // based on whether the screen is 1366 pixels wide or more.
                    if (SystemParameters.PrimaryScreenWidth >= 1366)
                    {
                        GroupFileNameBackground = Path.Combine(ApplicationVariables.AppPathImagesIcons, "group_white_1920.png");
                        GroupFileNameBackgroundSelected = Path.Combine(ApplicationVariables.AppPathImagesIcons, "group_blue_1920.png");
                    }
                    else
                    {
                        GroupFileNameBackground = Path.Combine(ApplicationVariables.AppPathImagesIcons, "group_white.png");
                        GroupFileNameBackgroundSelected = Path.Combine(ApplicationVariables.AppPathImagesIcons, "group_blue.png");
                    }

                    BitmapImage bgBi3 = new BitmapImage();
                    bgBi3.BeginInit();
                    bgBi3.CacheOption = BitmapCacheOption.OnLoad;
                    RenderOptions.SetCachingHint(bgBi3, CachingHint.Cache);
                    RenderOptions.SetBitmapScalingMode(bgBi3, BitmapScalingMode.LowQuality);
                    // An explicit selection overrides the IsDefault flags. Only the group whose id
                    // matches gets the blue background and white text; every other group gets the
                    // white background and theme text.
                    if (selectedGroupId > 0)
                    {
                        if (_listGroups[i].GroupId == selectedGroupId)
                        {
                            bgBi3.UriSource = new Uri(GroupFileNameBackgroundSelected, UriKind.Absolute); //default color
                            grpbtn_grid.SetValue(TextBlock.ForegroundProperty, Brushes.White);//default color
                        }
                        else
                        {
                            bgBi3.UriSource = new Uri(GroupFileNameBackground, UriKind.Absolute);//white color
                            if (PosHandler.PosTheme == EnumPosTheme.DarkTheme.ToString())
                            {
                                grpbtn_grid.SetValue(TextBlock.ForegroundProperty, new SolidColorBrush(SearchBoxTextColor));
                            }
                            else
                            {
                                grpbtn_grid.SetValue(TextBlock.ForegroundProperty, Brushes.Black);

                            }
                        }
                        // EndInit is called in each branch only after UriSource is set, because a
                        // BitmapImage needs its source before initialization finishes.
                        bgBi3.EndInit();

                        groupBtnBg.ImageSource = bgBi3;
                        Setter backgroundGroupBtn = new Setter(System.Windows.Controls.Panel.BackgroundProperty, groupBtnBg);
                        groupButtonGridStyleBg.Setters.Add(backgroundGroupBtn);
                    }
                    else
                    {
                        // With no explicit selection, each default group is highlighted and
                        // recorded. If several groups are default, the last one in the list ends
                        // up in _selectedGroupId. If none is, the field keeps its earlier value
                        // and no button is highlighted.
                        if (_listGroups[i].IsDefault)
                        {
                            _selectedGroupId = _listGroups[i].GroupId;
                            bgBi3.UriSource = new Uri(GroupFileNameBackgroundSelected, UriKind.Absolute); //default color
                            grpbtn_grid.SetValue(TextBlock.ForegroundProperty, Brushes.White);//default color
                        }
                        else
                        {
                            bgBi3.UriSource = new Uri(GroupFileNameBackground, UriKind.Absolute);//white color
                            if (PosHandler.PosTheme == EnumPosTheme.DarkTheme.ToString())
                            {
                                grpbtn_grid.SetValue(TextBlock.ForegroundProperty, new SolidColorBrush(SearchBoxTextColor));
                            }
                            else
                            {
                                grpbtn_grid.SetValue(TextBlock.ForegroundProperty, Brushes.Black);

                            }
                        }
                        bgBi3.EndInit();

                        groupBtnBg.ImageSource = bgBi3;
                        Setter backgroundGroupBtn = new Setter(System.Windows.Controls.Panel.BackgroundProperty, groupBtnBg);
                        groupButtonGridStyleBg.Setters.Add(backgroundGroupBtn);
                    }

                    //GROUP NAME
                    System.Windows.Controls.TextBlock txtGroupName = new System.Windows.Controls.TextBlock();
                    // The group name is centred, wrapped, and cut with an ellipsis when it
                    // overflows. Its size comes from GroupFont.
                    txtGroupName.SetValue(TextBlock.TextProperty, _listGroups[i].GroupName.Trim());
                    txtGroupName.SetValue(TextBlock.FontSizeProperty, GroupFont);
                    txtGroupName.SetValue(System.Windows.FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
                    txtGroupName.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch);
                    txtGroupName.SetValue(TextBlock.PaddingProperty, new Thickness(8));
                    txtGroupName.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
                    txtGroupName.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                    txtGroupName.TextWrapping = TextWrapping.Wrap;

                    grpbtn_grid.Children.Add(txtGroupName);
                    // The click handler is attached through the Style, so each group button reacts
                    // to MouseDown by calling OnGroupTileClicked.
                    groupButtonGridStyleBg.Setters.Add(new System.Windows.EventSetter(UIElement.MouseDownEvent, new System.Windows.Input.MouseButtonEventHandler(OnGroupTileClicked)));
                    grpbtn_grid.Style = groupButtonGridStyleBg;
                    // Group buttons use the same doubled spacing as product tiles but start at row
                    // 10. For example, X=0 and Y=1 place the button at row 10, column 3.
                    grpbtn_grid.SetValue(System.Windows.Controls.Grid.RowProperty, 2 * _listGroups[i].X + 10);
                    grpbtn_grid.SetValue(System.Windows.Controls.Grid.ColumnProperty, 2 * _listGroups[i].Y + 1);
                    grpbtn_grid.SetValue(System.Windows.FrameworkElement.NameProperty, "groupButtonGrid");

                    _gridTiles.Children.Add(grpbtn_grid);
                }

            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "DrawGroups", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Restores the background saved by the last MouseEnter. Because that field is shared, it
        /// can only restore correctly when enter and leave come as a pair for the same tile. If the
        /// sender is not a Grid, the resulting error is caught and logged.
        /// </summary>
        private void OnTileButtonGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                var btn = sender as System.Windows.Controls.Grid;
                // This assigns a local value, which from then on takes precedence over the Style's
                // background setter for this tile.
                btn.Background = _objTileBackground;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OnTileButtonGrid_MouseLeave", ex.Message, "");
            }
        }

        /// <summary>
        /// Saves the hovered tile's current background in the shared field and, for a solid colour,
        /// shows a 60% opacity copy of it instead. An ImageBrush, which the tile Style sets, is
        /// left unchanged.
        /// </summary>
        private void OnTileButtonGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                var btn = sender as System.Windows.Controls.Grid;
                _objTileBackground = btn.Background;

                if (!(_objTileBackground is ImageBrush))
                {
                    // Any background that is not an ImageBrush is cast to SolidColorBrush. A null
                    // or other brush type fails here and is logged instead of changing the tile.
                    Color color = ((SolidColorBrush)_objTileBackground).Color;
                    btn.Background = new SolidColorBrush(color) { Opacity = 0.6 };
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OnTileButtonGrid_MouseEnter", ex.Message, "");
            }
        }
    }
}
