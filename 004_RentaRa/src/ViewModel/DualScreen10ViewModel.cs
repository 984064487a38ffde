/*
 * Drives a customer-facing second screen whose content depends on DisplayMode: a logo, a list of
 * cart lines, or a list of payments. MVVM Light Messenger delivers the window to
 * InitializeComponentExecute, which caches its named grids, image and scroll viewer and then
 * redraws for the current mode. Cart and payment entries are copied into four fixed lists of ten
 * slots each: ProductList1/ProductList2 hold the text and
 * ProductVisibilityList1/ProductVisibilityList2 hold the matching visibility, and the view shows
 * them as a left and a right column. The summary figures are split out of the '~'-separated string
 * in UserInfoDTO.DualScreenCartDetails. Mode 5 draws the payment view and then blocks redraws for
 * one second on a background thread; afterwards it replays the last mode that was requested during
 * the block. A second drawing path builds FlowDocument tables from the GetHeaderCell, GetDataCell
 * and GetFooterCell styles.
 */
using RentaRa.Common;
using RentaRa.Common.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RentaRa.Model.VM;
using System.Linq;
using System.Windows.Input;
using RentaRa.Model;
using System.Threading;
using System.Windows.Media;
using RentaRa.ViewModel.ViewModel;
using System.IO;
using System.Globalization;
using RentaRa.Model.ResponseModel;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using DualScreenWindow = RentaRa.DualScreen10Window;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// Keeps both the bound display state and direct references to the window's controls. Each
    /// non-null window passed to InitializeComponentExecute replaces the cached controls, so one
    /// instance serves whichever window it was handed last.
    /// </summary>
    public class DualScreen10ViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region private variables

        private RentaRa.Model.SalesOrderModel _salesOrderModel;

        /// <summary>
        /// Set in InitializeComponentExecute from the window's named elements. Until a non-null
        /// window has arrived, these fields are null.
        /// </summary>
        private Grid _gridLogo;
        private Image _imgLogo;
        private StackPanel _spPaymentSummary;

        /// <summary>
        /// Target document: DisplayCartView1 and DisplayPaymentView1 append their finished table
        /// sections to its Blocks.
        /// </summary>
        private FlowDocument _PaymentFlowDocument;
        /// <summary>
        /// The window's scroll viewer. Its ScrollChanged handler (OnRoutedEvent) keeps it scrolled
        /// to the bottom.
        /// </summary>
        private ScrollViewer viewer;

        /// <summary>
        /// _gridDatas has two columns, the left and right halves. _gridData1 and _gridData2 are the
        /// row grids inside them. The display methods resize the columns and add or remove rows.
        /// </summary>
        private Grid _gridDatas;
        private Grid _gridData1;
        private Grid _gridData2;

        #endregion

        #region Command
        public ICommand CloseCommand { get; private set; }

        public ICommand OkCommand { get; private set; }

        public ICommand NumberPadCommand { get; private set; }

        public ICommand ClearCommand { get; private set; }
        #endregion
        /// <summary>
        /// Window stored at the end of InitializeComponentExecute. ThisScreenFous reads it to give
        /// the window focus.
        /// </summary>
        private DualScreenWindow objDualScreenWindow;

        /// <summary>
        /// Thread that runs SetTheLock after a mode 5 redraw.
        /// </summary>
        private Thread bgThread;
        private RentaRa.ViewModel.ViewModel.LanguageDataViewModel _langDataVM = new RentaRa.ViewModel.ViewModel.LanguageDataViewModel();
        private List<TilesVM> _listTileProduct = new List<TilesVM>();
        internal int _numberOfCartProducts = 10;

        private RentaRa.ViewModel.ViewModel.LanguageDataViewModel _langData = new RentaRa.ViewModel.ViewModel.LanguageDataViewModel();

        /// <summary>
        /// Row limit of the FlowDocument cart table in DisplayCartView1. Once the list holds more
        /// items than this, only the newest 12 are listed, below a marker row.
        /// </summary>
        private int totalNoOfROw = 12;
        /// <summary>
        /// Number of slots per column. The constructor creates this many entries in each of the
        /// four slot lists, and DisplayCartView shows at most twice this many items.
        /// </summary>
        private int totalNoOfGridRow = 10;

        /// <summary>
        /// Mode that was requested while lockApp was set. SetTheLock restores it. If no request
        /// arrived during the lock, the field keeps its earlier value, which is 1 at first.
        /// </summary>
        private int lastDisplaymode = 1;

        /// <summary>
        /// True during the one-second hold that follows a mode 5 redraw. While it is set,
        /// InitializeComponentExecute only records the mode and draws nothing.
        /// </summary>
        private bool lockApp;

        /// <summary>
        /// Styling used by the FlowDocument table builders and their cell helpers. The bound
        /// DataFontSize property is a separate value.
        /// </summary>
        private string fontFamily = "Lato";
        private double titleFontSize = 38d;
        private double headerFontSize = 32d;
        private double dataFontSize = 28d;
        private double footerFontSize = 27d;
        private int imgSize = 50;
        private string borderColor = "#717173";

        /// <summary>
        /// Initializes a new instance of the DualScreen10ViewModel class.
        /// </summary>
        public DualScreen10ViewModel()
        {
            // Three handlers are registered under the same recipient and token but with different
            // payload types. A DualScreenWindow payload triggers a redraw, a string payload
            // refreshes the decimal separator, and a bool payload focuses the window. A sender
            // must use the token "DualScreen10ViewModel" to reach them.
            try
            {
                _salesOrderModel = new RentaRa.Model.SalesOrderModel();
                Messenger.Default.Register<DualScreenWindow>("DualScreen10ViewModel", "DualScreen10ViewModel", InitializeComponentExecute);
                Messenger.Default.Register<string>("DualScreen10ViewModel", "DualScreen10ViewModel", CleanUpExecute);
                Messenger.Default.Register<bool>("DualScreen10ViewModel", "DualScreen10ViewModel", ThisScreenFous);
                // Fills each slot list with ten empty entries up front. The display methods then
                // index slots 0 to 9 directly and update those same objects in place, without
                // rebuilding the lists.
                for (int i = 0; i < this.totalNoOfGridRow; i++)
                {
                    this.ProductList2.Add(new ProductDualVM());
                    this.ProductList1.Add(new ProductDualVM());
                    this.ProductVisibilityList1.Add(new VisibilityVM());
                    this.ProductVisibilityList2.Add(new VisibilityVM());
                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged. The instance still exists, possibly with fewer
                // slots or unregistered handlers.
                AppLog.Error("DualScreen10ViewModel", "DualScreen10ViewModel", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Ignores the bool payload. It focuses the stored window only after
        /// InitializeComponentExecute has saved one.
        /// </summary>
        private void ThisScreenFous(bool obj)
        {
            try
            {
                if (objDualScreenWindow != null)
                {
                    objDualScreenWindow.Focus();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "ThisScreenFous", ex.ToString(), "");
            }
        }
        #region DisplayscreenLogic
        /// <summary>
        /// Central redraw routine. It runs on each window message, and SetTheLock replays it with
        /// null. When the argument is null, the controls cached earlier are reused, so a first call
        /// with null cannot draw the cart or payment views.
        /// </summary>
        private void InitializeComponentExecute(DualScreenWindow objDualScreenWindow)
        {
            try
            {
                // While locked, only the requested mode is remembered. For example, if mode 5 has
                // set the lock and a mode 2 request arrives within the second, lastDisplaymode
                // becomes 2 and SetTheLock later redraws the cart.
                if(lockApp)
                {
                    lastDisplaymode = DisplayMode;
                    return;
                }
                
                // Caches the controls and subscribes the viewer to ScrollChanged. This runs only
                // for a non-null window, so later null replays keep the earlier references.
                if (objDualScreenWindow != null)
                {
                    _gridLogo = objDualScreenWindow.GridLogo;
                    _imgLogo = objDualScreenWindow.imgLogo;
                    _spPaymentSummary = objDualScreenWindow.spPaymentSummary;

                    viewer = objDualScreenWindow.viewer;
                    _gridDatas = objDualScreenWindow.GridDatas;
                    _gridData1 = objDualScreenWindow.GridData1;
                    _gridData2 = objDualScreenWindow.GridData2;
                    // Re-reads the separator from the current culture on each redraw with a
                    // window, so bindings see the culture that is active now.
                    DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                    viewer.AddHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(this.OnRoutedEvent));
                }
                // Logo mode shows only the logo grid. The logo image is loaded from a fixed file
                // name in the application's icons folder.
                if (DisplayMode == EnumGeneric.CustomerDisplayMethod.ShowDefaultLogo)
                {
                    GridLogoVisibility = "Visible";
                    GridProductCartVisibility = "Collapsed";
                    GridPaymentVisibility = "Collapsed";
                    Grid gridLogo1 = new Grid();
                    string path = string.Empty;

                    System.Windows.Style style = new Style(typeof(Grid));
                    ImageBrush imgBrush = new ImageBrush();
                    // Combining the path can throw if the configured folder is invalid. The
                    // failure is logged, and the redraw continues rather than stopping.
                    try
                    {
                        path = Path.Combine(ApplicationVariables.AppPathImagesIcons, "JaltanexSplash1366x768.jpg");
                    }
                    catch (Exception ex)
                    {
                        AppLog.Error("DualScreen10ViewModel", "InitializeComponentExecute(1)", "ApplicationVariables.AppPathImagesIcons: " + ApplicationVariables.AppPathImagesIcons + " " + ex.ToString(), "");
                    }

                    // The image source and ImageLogoVisibility change only when the file exists.
                    // Otherwise both keep their previous values.
                    if (File.Exists(path))
                    {
                        ImageSourceConverter isc = new ImageSourceConverter();
                        _imgLogo.Source = (ImageSource)isc.ConvertFromString(path);
                        ImageLogoVisibility = "Visible";
                    }
                }
                else if (DisplayMode == EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen)
                {
                    GridLogoVisibility = "Collapsed";
                    GridProductCartVisibility = "Collapsed";
                    GridPaymentVisibility = "Visible";
                    DisplayCartView(GetProductsList.ToList());
                }
                else if (DisplayMode == 3)
                {
                    GridLogoVisibility = "Collapsed";
                    GridProductCartVisibility = "Collapsed";
                    GridPaymentVisibility = "Visible";
                    DisplayPaymentView();
                }
                else if (DisplayMode == 4)
                {
                    GridLogoVisibility = "Collapsed";
                    GridProductCartVisibility = "Collapsed";
                    GridPaymentVisibility = "Visible";
                    DisplayCartView(GetProductsList.ToList());

                }
                else if (DisplayMode == 5)
                {
                    GridLogoVisibility = "Collapsed";
                    GridProductCartVisibility = "Collapsed";
                    GridPaymentVisibility = "Visible";
                    DisplayPaymentView();
                    lockApp = true;
                    bgThread = new Thread(new ThreadStart(SetTheLock));
                    bgThread.Name = "SaveReportActionExecute";
                    bgThread.SetApartmentState(ApartmentState.STA);
                    bgThread.IsBackground = true;
                    bgThread.Start();
                }
                // The parameter shares its name with the field, so this assignment copies the
                // argument, including a null argument, into the field.
                this.objDualScreenWindow = objDualScreenWindow;
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "InitializeComponentExecute(2)", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Runs on the background thread. It waits one second, clears the lock and restores the
        /// remembered mode. The redraw is then marshalled to the UI thread, because the controls
        /// and bound lists belong to that thread. Dispatcher.Invoke blocks this thread until the
        /// redraw has finished.
        /// </summary>
        private void SetTheLock()
        {
            try
            {
                Thread.Sleep(1000);
                lockApp = false;
                DisplayMode = lastDisplaymode;
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                      new ThreadStart(delegate
                                                      {
                                                          InitializeComponentExecute(null);
                                                      }));
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "SetTheLock", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Builds one body cell. rowNumb picks the stripe: true gives white and false gives light
        /// grey. Callers pass i % 2 == 0, so item 0 is white and item 1 is grey. isLeft picks
        /// left-aligned text with left padding, or right-aligned text with right padding.
        /// </summary>
        private TableCell GetDataCell(string name, bool rowNumb, bool isLeft)
        {
            // BrushConverter turns the hex colour strings into brushes.
            BrushConverter bc = new BrushConverter();
            System.Windows.Documents.TableCell cell = new System.Windows.Documents.TableCell(new System.Windows.Documents.Paragraph(new Run(name)));

            // If styling throws, the cell is still returned with its text and whatever styling
            // succeeded before the error.
            try
            {
                if(isLeft)
                {
                    cell.Padding = new Thickness(10, 5, 0, 5);
                    cell.TextAlignment = TextAlignment.Left;
                }
                else
                {
                    cell.Padding = new Thickness(0, 5, 10, 5);
                    cell.TextAlignment = TextAlignment.Right;
                }
                cell.FontWeight = FontWeights.Normal;
                cell.FontSize = dataFontSize;

                if (rowNumb)
                {
                    cell.Background = (Brush)bc.ConvertFrom("#ffffff");
                }
                else
                {
                    cell.Background = (Brush)bc.ConvertFrom("#eaeaea");
                }
                cell.Foreground = (Brush)bc.ConvertFrom("#717173");
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "GetDataCell", ex.ToString(), "");
            }
            return cell;
        }
        /// <summary>
        /// Builds a header cell: bold white text on a blue background at headerFontSize. Its side
        /// padding is 15, wider than the 10 used for body cells.
        /// </summary>
        private TableCell GetHeaderCell(string name, bool isLeft)
        {
            BrushConverter bc = new BrushConverter();
            System.Windows.Documents.TableCell cell = new System.Windows.Documents.TableCell(new System.Windows.Documents.Paragraph(new Run(name)));
            try
            {
                if (isLeft)
                {
                    cell.Padding = new Thickness(15, 5, 0, 5);
                    cell.TextAlignment = TextAlignment.Left;
                }
                else
                {
                    cell.Padding = new Thickness(0, 5, 15, 5);
                    cell.TextAlignment = TextAlignment.Right;
                }
                cell.Background = (Brush)bc.ConvertFrom("#1a9dd2");
                cell.Foreground = (Brush)bc.ConvertFrom("#ffffff");
                cell.FontWeight = FontWeights.Bold;
                cell.FontSize = headerFontSize;
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "GetHeaderCell", ex.ToString(), "");
            }
            return cell;
        }
        /// <summary>
        /// Builds a footer cell on a grey background. When DrawLine is true, it adds a one-pixel
        /// top border in borderColor to separate the footer from the body rows above it.
        /// </summary>
        private TableCell GetFooterCell(string name, bool isLeft, bool DrawLine = false)
        {
            BrushConverter bc = new BrushConverter();
            System.Windows.Documents.TableCell cell = new System.Windows.Documents.TableCell(new System.Windows.Documents.Paragraph(new Run(name)));
            try
            {
                if (DrawLine)
                {
                    cell.BorderThickness = new System.Windows.Thickness(0, 1, 0, 0);
                    cell.BorderBrush = (Brush)bc.ConvertFrom(borderColor);
                }
                if (isLeft)
                {
                    cell.Padding = new Thickness(15, 5, 0, 5);
                    cell.TextAlignment = TextAlignment.Left;
                }
                else
                {
                    cell.Padding = new Thickness(0, 5, 15, 5);
                    cell.TextAlignment = TextAlignment.Right;
                }
                
                cell.Background = (Brush)bc.ConvertFrom("#e5e5e5");
                cell.Foreground = (Brush)bc.ConvertFrom("#717173");
                cell.FontSize = footerFontSize;
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "GetFooterCell", ex.ToString(), "");
            }
            return cell;
        }

        private void GetHeader(string title)
        {
        }

       
        /// <summary>
        /// Old code not in use
        /// </summary>
        /// <param name="_listTileProduct"></param>
        private void DisplayCartView1(List<TilesVM> _listTileProduct)
        {
            // Builds the whole cart as a single FlowDocument table in a new Section and appends it
            // to _PaymentFlowDocument.
            BrushConverter bc = new BrushConverter();
            Section sec = new Section();
            System.Windows.Documents.Table table = new System.Windows.Documents.Table();
            table.CellSpacing = 0;
            System.Windows.Documents.TableRow tblrow = new System.Windows.Documents.TableRow();
            bool hasDiscount = false;

            table.BorderThickness = new Thickness(1);
            table.BorderBrush = (Brush)bc.ConvertFrom(borderColor);

            if (_listTileProduct != null && _listTileProduct.Count > 0)
            {
                GetHeader("Cart");
            }
            // Adds a discount column as soon as any item has a unit or percentage discount above
            // zero.
            if (_listTileProduct.Where(m => m.UnitProductDiscount > 0 || m.ProductDiscountPercentage > 0).Count() > 0)
            {
                hasDiscount = true;
            }
            var scrollVisibility = (ScrollBarVisibility)
         viewer.GetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty);

            // Column widths are star weights that add up to 100 in both layouts: 38+13+13+17+19
            // with a discount column, and 45+18+14+23 without one.
            if (hasDiscount)
            {
                table.Columns.Add(new TableColumn());
                table.Columns[0].Width = new GridLength(38, GridUnitType.Star);
                table.Columns.Add(new TableColumn());
                table.Columns[1].Width = new GridLength(13, GridUnitType.Star);
                table.Columns.Add(new TableColumn());
                table.Columns[2].Width = new GridLength(13, GridUnitType.Star);
                table.Columns.Add(new TableColumn());
                table.Columns[3].Width = new GridLength(17, GridUnitType.Star);
                table.Columns.Add(new TableColumn());
                table.Columns[4].Width = new GridLength(19, GridUnitType.Star);
            }
            else
            {
                table.Columns.Add(new TableColumn());
                table.Columns[0].Width = new GridLength(45, GridUnitType.Star);

                table.Columns.Add(new TableColumn());
                table.Columns[1].Width = new GridLength(18, GridUnitType.Star);
                table.Columns.Add(new TableColumn());
                table.Columns[2].Width = new GridLength(14, GridUnitType.Star);
                table.Columns.Add(new TableColumn());
                table.Columns[3].Width = new GridLength(23, GridUnitType.Star);

            }
            // rowCount always holds the index of the row just added. Each row is created with Add
            // and then fetched again through that index.
            int rowCount = 0;
            table.RowGroups.Add(new TableRowGroup());
            table.RowGroups[0].FontFamily = new FontFamily(fontFamily);
            table.RowGroups[0].FontSize = dataFontSize;
            //Header
            if (_listTileProduct != null && _listTileProduct.Count > 0)
            {
                table.RowGroups[0].Rows.Add(new TableRow());
                TableRow row = table.RowGroups[0].Rows[0];
                row.Cells.Add(GetHeaderCell(_langData.GetLangDictValue("lblProductName" , "Name"), true));
                row.Cells.Add(GetHeaderCell(_langData.GetLangDictValue("lblPrice", "Price"), false));
                row.Cells.Add(GetHeaderCell(_langData.GetLangDictValue("Quantity", "Quantity"), false));
                if (hasDiscount)
                    row.Cells.Add(GetHeaderCell(_langData.GetLangDictValue("lblDiscount", "Discount"), false));
                row.Cells.Add(GetHeaderCell(_langData.GetLangDictValue("lblTotal", "Total"), false));
                rowCount++;
                // When the list is longer than totalNoOfROw, only the newest 12 items are listed,
                // and a marker row first shows the count of skipped items in every column. For
                // example, 15 items give startIndex 3, a "-- (3) --" row, and then items 3 to 14.
                int startIndex = 0;
                if (_listTileProduct.Count > totalNoOfROw)
                {
                    startIndex = _listTileProduct.Count - totalNoOfROw;
                    table.RowGroups[0].Rows.Add(new TableRow());
                    TableRow row1 = table.RowGroups[0].Rows[1];
                    row1.Cells.Add(GetDataCell("-- (" + startIndex + ") --", false, true));
                    row1.Cells.Add(GetDataCell("-- (" + startIndex + ") --", false, false));
                    row1.Cells.Add(GetDataCell("-- (" + startIndex + ") --", false, false));
                    if (hasDiscount)
                        row1.Cells.Add(GetDataCell("-- (" + startIndex + ") --", false, false));
                    row1.Cells.Add(GetDataCell("-- (" + startIndex + ") --", false, false));
                    rowCount++;
                }

                // Stripes follow the item index i rather than the row position. When startIndex is
                // odd, the first listed item is therefore grey.
                for (int i = startIndex; i < _listTileProduct.Count; i++)
                {
                    table.RowGroups[0].Rows.Add(new TableRow());
                    row = table.RowGroups[0].Rows[rowCount];
                    row.Cells.Add(
                        GetDataCell(_listTileProduct[i].ProductName, (i % 2 == 0 ? true : false), true)
                    );
                    row.Cells.Add(
                        GetDataCell(_listTileProduct[i].ProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture)
                        , (i % 2 == 0 ? true : false), false)
                    );
                    row.Cells.Add(
                        GetDataCell(_listTileProduct[i].Quantity + RentaRa.ViewModel.RestaurantSalesViewModel.Helpers.TileHelper.GetWeightScale(_listTileProduct[i],false)
                        , (i % 2 == 0 ? true : false), false)
                    );

                    // A percentage discount takes precedence over a unit discount, and "%" is
                    // appended to it. Items with no discount get an empty cell, so every row keeps
                    // the same number of columns.
                    if (hasDiscount)
                    {
                        if (_listTileProduct[i].ProductDiscountPercentage > 0)
                        {
                            row.Cells.Add(GetDataCell(_listTileProduct[i].ProductDiscountPercentage.ToString("N", CultureInfo.CurrentCulture) + "%"
                        , (i % 2 == 0 ? true : false), false)
                        );
                        }
                        else if (_listTileProduct[i].UnitProductDiscount > 0)
                        {
                            row.Cells.Add(GetDataCell(_listTileProduct[i].UnitProductDiscount.ToString("N", CultureInfo.CurrentCulture)
                        , (i % 2 == 0 ? true : false), false)
                        );
                        }
                        else
                        {
                            row.Cells.Add(GetDataCell(""
                        , (i % 2 == 0 ? true : false), false)
                        );
                        }
                        
                    }
                    // The line total is BillUnitProductPriceInclVat multiplied by Quantity,
                    // formatted with "N" in the current culture. For example, 2.50 × 3 prints as
                    // 7.50 under an en-US culture.
                    row.Cells.Add(GetDataCell((_listTileProduct[i].BillUnitProductPriceInclVat * _listTileProduct[i].Quantity).ToString("N", CultureInfo.CurrentCulture)
                        , (i % 2 == 0 ? true : false), false)
                    );
                    rowCount++;
                }


                // The details string has five '~'-separated fields, in this order: total, round
                // off, total to pay, discount and discount percent. For example,
                // "100.00~0.00~100.00~5.00~5" sets CartTotal to "100.00". A blank string leaves
                // the previous values in place.
                string DualScreenCartDetails = UserInfoDTO.DualScreenCartDetails;

                //Footer
                if (!string.IsNullOrWhiteSpace(DualScreenCartDetails))
                {
                   string[] cartDetailsSplit = DualScreenCartDetails.Split('~');
                    CartTotal = cartDetailsSplit[0];
                    CartRoundOff = cartDetailsSplit[1];
                    CartTotalPay = cartDetailsSplit[2];
                    CartDiscount = cartDetailsSplit[3];
                    CartDiscountPercent = cartDetailsSplit[4];
                }

                // Each footer title spans every column except the last: 4 columns with a discount
                // column and 3 without. The amount therefore lines up under the Total column. Only
                // the first footer row draws the separating line.
                table.RowGroups[0].Rows.Add(new TableRow());
                TableRow rs = table.RowGroups[0].Rows[rowCount];
                TableCell ctitle = GetFooterCell(_langData.GetLangDictValue("lblTotal" ,"Total"), true,true);
                
                if (hasDiscount)
                    ctitle.ColumnSpan = 4;
                else
                    ctitle.ColumnSpan = 3;

                ctitle.TextAlignment = TextAlignment.Center;
                TableCell cdata = GetFooterCell(CartTotal, false, true);
                rs.Cells.Add(ctitle);
                rs.Cells.Add(cdata);
                rowCount++;

                table.RowGroups[0].Rows.Add(new TableRow());
                TableRow rs1 = table.RowGroups[0].Rows[rowCount];
                ctitle = GetFooterCell(_langData.GetLangDictValue("lblRoundOff", "Round Off"), true, false);

                if (hasDiscount)
                    ctitle.ColumnSpan = 4;
                else
                    ctitle.ColumnSpan = 3;

                ctitle.TextAlignment = TextAlignment.Center;
                cdata = GetFooterCell(CartRoundOff, false, false);
                rs1.Cells.Add(ctitle);
                rs1.Cells.Add(cdata);
                rowCount++;

                table.RowGroups[0].Rows.Add(new TableRow());
                TableRow rs11 = table.RowGroups[0].Rows[rowCount];
                ctitle = GetFooterCell(_langData.GetLangDictValue("lblTotalPay" ,"Total Pay"), true, false);

                if (hasDiscount)
                    ctitle.ColumnSpan = 4;
                else
                    ctitle.ColumnSpan = 3;

                ctitle.TextAlignment = TextAlignment.Center;
                cdata = GetFooterCell(CartTotalPay, false, false);
                rs11.Cells.Add(ctitle);
                rs11.Cells.Add(cdata);
                rowCount++;
            }


            sec.Blocks.Add(table);
            _PaymentFlowDocument.Blocks.Add(sec);
        }


        /// <summary>
        /// Fills the two ten-slot columns with the newest cart items, at most twenty of them. Each
        /// slot shows an item text and a formatted line total. The header row used by the payment
        /// view stays hidden here.
        /// </summary>
        private void DisplayCartView(List<TilesVM> _listTileProduct)
        {
            int startIndex = 0;
            int rowCount = 0;
            HeaderVisibility = Visibility.Collapsed;
            try
            {
                // An empty cart switches back to the logo grid and returns. The slot lists keep
                // their previous contents, but they are not shown.
                if (_listTileProduct.Count == 0)
                {
                    GridLogoVisibility = "Visible";
                    GridProductCartVisibility = "Collapsed";
                    GridPaymentVisibility = "Collapsed";
                    return;
                }

                // The bound footer label shows the "Total Pay" text in cart mode.
                // DisplayPaymentView replaces it with the rest label.
                TotalLbl = _langData.GetLangDictValue("lblTotalPay", "Total Pay");

                string DualScreenCartDetails = UserInfoDTO.DualScreenCartDetails;

                // The same five-field split as in the table builder. It fills the footer figures
                // that the view binds to.
                if (!string.IsNullOrWhiteSpace(DualScreenCartDetails))
                {
                    string[] cartDetailsSplit = DualScreenCartDetails.Split('~');
                    CartTotal = cartDetailsSplit[0];
                    CartRoundOff = cartDetailsSplit[1];
                    CartTotalPay = cartDetailsSplit[2];
                    CartDiscount = cartDetailsSplit[3];
                    CartDiscountPercent = cartDetailsSplit[4];
                }

                // With ten items or fewer, the right column is collapsed to zero pixels and the
                // left column takes the full width. Otherwise the two columns share the width
                // equally. Both lines assume the grid defines at least two columns.
                if (_listTileProduct.Count <= 10)
                {
                    _gridDatas.ColumnDefinitions[1] = new ColumnDefinition { Width = new System.Windows.GridLength(0, GridUnitType.Pixel) };
                    _gridDatas.ColumnDefinitions[0] = new ColumnDefinition { Width = new System.Windows.GridLength(1, GridUnitType.Star) };

                }
                else
                {
                    _gridDatas.ColumnDefinitions[0] = new ColumnDefinition { Width = new System.Windows.GridLength(1, GridUnitType.Star) };
                    _gridDatas.ColumnDefinitions[1] = new ColumnDefinition { Width = new System.Windows.GridLength(1, GridUnitType.Star) };
                }

                // DisplayPaymentView removes two rows from each row grid. This step adds them back
                // when a grid has fewer than ten rows, so a grid at 8 rows returns to 10. It
                // assumes each grid holds either 8 or 10 rows.
                if (_gridData1.RowDefinitions.Count < totalNoOfGridRow)
                {
                    _gridData1.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(1, GridUnitType.Star) });
                    _gridData1.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(1, GridUnitType.Star) });

                    _gridData2.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(1, GridUnitType.Star) });
                    _gridData2.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(1, GridUnitType.Star) });
                }

                // With more than 20 items, slot 0 of the left column becomes a centred marker
                // showing Count − 20. Filling then resumes one index past that value, so the
                // newest items fill the 19 remaining slots.
                if (_listTileProduct.Count > totalNoOfGridRow * 2)
                {
                    startIndex = _listTileProduct.Count - (totalNoOfGridRow * 2);
                    ProductVisibilityList1[0].GetVisibility = Visibility.Visible;
                    ProductList1[0].Data1 = "----- (" + startIndex + ") -----";
                    ProductList1[0].Data2 = "";
                    startIndex++;
                    rowCount = 1;
                    FirstAlignment = HorizontalAlignment.Center;
                }
                else
                {
                    FirstAlignment = HorizontalAlignment.Left;
                }
                // Slots with no item left to show are collapsed and cleared, so leftovers from a
                // longer earlier cart disappear. A quantity of 1 shows the name alone. Any other
                // quantity shows it as the quantity, then the GetWeightScale suffix, then " x "
                // and the name.
                for (int i = rowCount; i < totalNoOfGridRow; i++)
                {

                    if (_listTileProduct.Count <= startIndex)
                    {

                        ProductVisibilityList1[i].GetVisibility = Visibility.Collapsed;
                        ProductList1[i].ClearData();
                    }
                    else
                    {
                        ProductVisibilityList1[i].GetVisibility = Visibility.Visible;
                        if (_listTileProduct[startIndex].Quantity == 1)
                        {
                            ProductList1[i].Data1 = _listTileProduct[startIndex].ProductName;
                        }
                        else
                        {
                            ProductList1[i].Data1 = _listTileProduct[startIndex].Quantity
                                + RentaRa.ViewModel.RestaurantSalesViewModel.Helpers.TileHelper.GetWeightScale(_listTileProduct[startIndex],false) +
                                " x " + _listTileProduct[startIndex].ProductName;
                        }
                        // The right-hand text is the item's CartTotalProductPriceInclVat,
                        // formatted with "N" (group separators, two decimals by default).
                        ProductList1[i].Data2 = _listTileProduct[startIndex].CartTotalProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                    }
                    startIndex++;
                }

                // The right column is filled only when there are more than ten items. It continues
                // from the startIndex where the left column stopped. Otherwise all ten of its
                // slots are collapsed and cleared.
                if (_listTileProduct.Count > totalNoOfGridRow)
                {
                    for (int i = 0; i < totalNoOfGridRow; i++)
                    {
                        if (_listTileProduct.Count <= startIndex)
                        {
                            ProductVisibilityList2[i].GetVisibility = Visibility.Collapsed;
                            ProductList2[i].ClearData();
                        }
                        else
                        {
                            ProductVisibilityList2[i].GetVisibility = Visibility.Visible;
                            if (_listTileProduct[startIndex].Quantity == 1)
                            {
                                ProductList2[i].Data1 = _listTileProduct[startIndex].ProductName;
                            }
                            else
                            {
                                ProductList2[i].Data1 = _listTileProduct[startIndex].Quantity
                                + RentaRa.ViewModel.RestaurantSalesViewModel.Helpers.TileHelper.GetWeightScale(_listTileProduct[startIndex],false) +
                                " x " + _listTileProduct[startIndex].ProductName;
                            }
                            ProductList2[i].Data2 = _listTileProduct[startIndex].CartTotalProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        }
                        startIndex++;
                    }
                }
                else
                {
                    for (int i = 0; i < totalNoOfGridRow; i++)
                    {
                        ProductVisibilityList2[i].GetVisibility = Visibility.Collapsed;
                        ProductList2[i].ClearData();
                    }
                }
                // The slot lists are plain List<T> objects whose entries are changed in place.
                // Raising these notifications makes the bindings read them again.
                this.RaisePropertyChanged(ProductList1PropertyName);
                this.RaisePropertyChanged(ProductList2PropertyName);
                this.RaisePropertyChanged(ProductVisibilityList1PropertyName);
                this.RaisePropertyChanged(ProductVisibilityList2PropertyName);
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "DisplayCartView", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Handles every scroll change of the viewer by jumping to the bottom, so the newest lines
        /// stay in view.
        /// </summary>
        private void OnRoutedEvent(object sender, RoutedEventArgs e)
        {
            this.viewer.ScrollToBottom();
        }

        private void DisplayPaymentView1()
        {
            // Builds a two-column payment table. The first row is the SUM header with SumAmount,
            // then one striped row per payment (type and amount), then a LEFT footer row with
            // LeftAmount.
            BrushConverter bc = new BrushConverter();
            Section sec = new Section();
            System.Windows.Documents.Table table = new System.Windows.Documents.Table();
            table.CellSpacing = 0;

            table.BorderThickness = new Thickness(1);
            table.BorderBrush = (Brush)bc.ConvertFrom(borderColor);
            System.Windows.Documents.TableRow tblrow = new System.Windows.Documents.TableRow();
            if (this.ListPaymentObject != null && this.ListPaymentObject.Count > 0)
            {
                GetHeader("Payment");
            }

            int rM;
            // Two columns of the default equal width: label and amount.
            for (rM = 0; rM < 2; rM++) table.Columns.Add(new TableColumn());
            // ix1 is the index of the next row to fill, following the same add-then-fetch pattern
            // as the cart table.
            int ix1 = 0;
            table.RowGroups.Add(new TableRowGroup());
            table.RowGroups[0].FontFamily = new FontFamily(fontFamily);
            table.RowGroups[0].FontSize = dataFontSize;

            if (this.ListPaymentObject != null && this.ListPaymentObject.Count > 0)
            {
                table.RowGroups[0].Rows.Add(new TableRow());
                TableRow row = table.RowGroups[0].Rows[0];
                row.Cells.Add(GetHeaderCell(_langData.GetLangDictValue("lblTotalAmount","SUM") , true));
                row.Cells.Add(GetHeaderCell(this.SumAmount, false));
                ix1++;


                for (int i = 0; i < this.ListPaymentObject.Count; i++)
                {
                    table.RowGroups[0].Rows.Add(new TableRow());
                    TableRow row1 = table.RowGroups[0].Rows[ix1];
                    row1.Cells.Add(
                        GetDataCell(this.ListPaymentObject[i].PaymentType, (i % 2 == 0 ? true : false), true)
                    );
                    row1.Cells.Add(
                        GetDataCell(this.ListPaymentObject[i].PaidAmount.ToString("N", CultureInfo.CurrentCulture)
                        , (i % 2 == 0 ? true : false), false)
                    );
                    ix1++;
                }

                table.RowGroups[0].Rows.Add(new TableRow());
                TableRow rw = table.RowGroups[0].Rows[ix1];
                rw.Cells.Add(GetFooterCell(_langData.GetLangDictValue("lblRest","LEFT") , true, false));
                rw.Cells.Add(GetFooterCell(this.LeftAmount, false, false));
            }

            sec.Blocks.Add(table);
            _PaymentFlowDocument.Blocks.Add(sec);
        }

        private void DisplayPaymentView()
        {
            // Shows payments in at most eight slots per column, because two of the ten rows are
            // kept for the sum header and the rest footer.
            int startIndex = 0;
            int rowCount = 0;

            // payUpload refers to the same list as ListPaymentObject. If that property is null,
            // reading Count throws, and the catch below logs the error.
            List<PaymentVM> payUpload = ListPaymentObject;
            try
            {

                // With no payments, the logo grid is shown instead and nothing else changes.
                if (payUpload.Count == 0)
                {
                    GridLogoVisibility = "Visible";
                    GridProductCartVisibility = "Collapsed";
                    GridPaymentVisibility = "Collapsed";
                    return;
                }
                string DualScreenCartDetails = UserInfoDTO.DualScreenCartDetails;

                // Only the first field of the details string is used here, as the sum shown in the
                // header.
                if (!string.IsNullOrWhiteSpace(DualScreenCartDetails))
                {
                    string[] cartDetailsSplit = DualScreenCartDetails.Split('~');
                    SumAmount = cartDetailsSplit[0];
                }
                // The footer reuses the cart's bindings: the label becomes the rest text, and
                // CartTotalPay carries LeftAmount, so the same footer shows the amount still to be
                // paid.
                TotalLbl = _langData.GetLangDictValue("lblRest", "LEFT");
                CartTotalPay = LeftAmount;
                HeaderVisibility = Visibility.Visible;
                if (this.ListPaymentObject != null && this.ListPaymentObject.Count > 0)
                {
                    // tvcountNoofRow is 8 when totalNoOfGridRow is 10.
                    int tvcountNoofRow = this.totalNoOfGridRow - 2; //2 records for Header Sum and Rest
                    // Up to 8 payments use only the left column. More than that splits the width
                    // evenly between both columns.
                    if (this.ListPaymentObject.Count <= tvcountNoofRow)
                    {
                        _gridDatas.ColumnDefinitions[1] = new ColumnDefinition { Width = new System.Windows.GridLength(0, GridUnitType.Pixel) };
                        _gridDatas.ColumnDefinitions[0] = new ColumnDefinition { Width = new System.Windows.GridLength(1, GridUnitType.Star) };
                    }
                    else
                    {
                        _gridDatas.ColumnDefinitions[0] = new ColumnDefinition { Width = new System.Windows.GridLength(1, GridUnitType.Star) };
                        _gridDatas.ColumnDefinitions[1] = new ColumnDefinition { Width = new System.Windows.GridLength(1, GridUnitType.Star) };
                    }
                    // Coming from a ten-row layout, two rows are removed from each grid, leaving
                    // 8. All ten slots in both lists are also hidden, because the loops below only
                    // touch slots 0 to 7 and slots 8 and 9 would otherwise keep showing cart data.
                    // On later payment redraws the grids already have 8 rows, so this step is
                    // skipped.
                    if (_gridData1.RowDefinitions.Count == totalNoOfGridRow)
                    {
                        _gridData1.RowDefinitions.RemoveAt(0);
                        _gridData1.RowDefinitions.RemoveAt(0);

                        _gridData2.RowDefinitions.RemoveAt(0);
                        _gridData2.RowDefinitions.RemoveAt(0);
                        for (int ind = rowCount; ind < this.totalNoOfGridRow; ind++)
                        {
                            ProductVisibilityList1[ind].GetVisibility = Visibility.Collapsed;
                            ProductVisibilityList2[ind].GetVisibility = Visibility.Collapsed;
                        }
                    }
                    // The overflow rule works as in the cart view, with a limit of 16. Slot 0
                    // becomes a centred marker showing Count − 16, and filling resumes one index
                    // past that value.
                    if (this.ListPaymentObject.Count > tvcountNoofRow * 2)
                    {
                        startIndex = this.ListPaymentObject.Count - (tvcountNoofRow * 2);
                        ProductVisibilityList1[0].GetVisibility = Visibility.Visible;
                        ProductList1[0].Data1 = "----- (" + startIndex + ") -----";
                        ProductList1[0].Data2 = "";
                        startIndex++;
                        rowCount = 1;
                        FirstAlignment = HorizontalAlignment.Center;
                    }
                    else
                    {
                        FirstAlignment = HorizontalAlignment.Left;
                    }
                    // Fills left slots 0 to 7 with each payment's type and its amount formatted
                    // with "N". Slots past the end of the list are collapsed and cleared.
                    for (int i = rowCount; i < tvcountNoofRow; i++)
                    {

                        if (this.ListPaymentObject.Count <= startIndex)
                        {
                            ProductVisibilityList1[i].GetVisibility = Visibility.Collapsed;
                            ProductList1[i].ClearData();
                        }
                        else
                        {
                            ProductVisibilityList1[i].GetVisibility = Visibility.Visible;
                            ProductList1[i].Data1 = ListPaymentObject[startIndex].PaymentType;
                            ProductList1[i].Data2 = ListPaymentObject[startIndex].PaidAmount.ToString("N", CultureInfo.CurrentCulture);
                        }
                        startIndex++;
                    }

                    // The right column continues from where the left stopped, but only when there
                    // are more than 8 payments. Otherwise its first 8 slots are collapsed and
                    // cleared.
                    if (this.ListPaymentObject.Count > tvcountNoofRow)
                    {
                        for (int i = 0; i < tvcountNoofRow; i++)
                        {
                            if (this.ListPaymentObject.Count <= startIndex)
                            {
                                ProductVisibilityList2[i].GetVisibility = Visibility.Collapsed;
                                ProductList2[i].ClearData();
                            }
                            else
                            {
                                ProductVisibilityList2[i].GetVisibility = Visibility.Visible;
                                ProductList2[i].Data1 = ListPaymentObject[startIndex].PaymentType;
                                ProductList2[i].Data2 = ListPaymentObject[startIndex].PaidAmount.ToString("N", CultureInfo.CurrentCulture);
                            }
                            startIndex++;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < tvcountNoofRow; i++)
                        {
                            ProductVisibilityList2[i].GetVisibility = Visibility.Collapsed;
                            ProductList2[i].ClearData();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "DisplayPaymentView", ex.ToString(), "");
            }
        }

        private void DisplayMVADetails(List<TilesVM> _listTileProduct)
        {
        }

        /// <summary>
        /// Closes the given window if one is passed. An exception is logged instead of being thrown
        /// to the caller.
        /// </summary>
        private void CloseWindow(Window window)
        {
            try
            {
                if (window != null)
                {
                    window.Close();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "CloseWindow", ex.ToString(), "");
            }
        }

        /// <summary>
        /// The string payload is not read. The handler only refreshes DecimalSeparator, so a
        /// culture change made before this message reaches the bindings.
        /// </summary>
        private void CleanUpExecute(string e)
        {
            try
            {
                DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }
            catch (Exception ex)
            {
                AppLog.Error("DualScreen10ViewModel", "CleanUpExecute", ex.ToString(), "");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The <see cref="DecimalSeparator" /> property's name.
        /// </summary>
        public const string DecimalSeparatorPropertyName = "DecimalSeparator";
        private string _DecimalSeparatorProperty = ".";

        /// <summary>
        /// Sets and gets the DecimalSeparator property.
        /// Changes to that property's value raise the PropertyChanged event. 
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
                {
                    return;
                }

                _DecimalSeparatorProperty = value;
                RaisePropertyChanged(DecimalSeparatorPropertyName);
            }
        }

        #region Grid Visibility
        /// <summary>
        /// The <see cref="GridLogoVisibility" /> property's name.
        /// </summary>
        public const string GridLogoVisibilityPropertyName = "GridLogoVisibility";
        /// <summary>
        /// The visibility properties hold Visibility member names as strings. They start as
        /// "Collapsed" and are set to "Visible" or "Collapsed" by the display methods.
        /// </summary>
        private string _GridLogoVisibilityProperty = Visibility.Collapsed.ToString();

        /// <summary>
        /// Sets and gets the GridLogoVisibility property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string GridLogoVisibility
        {
            get
            {
                return _GridLogoVisibilityProperty;
            }

            set
            {
                if (_GridLogoVisibilityProperty == value)
                {
                    return;
                }

                _GridLogoVisibilityProperty = value;
                RaisePropertyChanged(GridLogoVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="GridProductCartVisibility" /> property's name.
        /// </summary>
        public const string GridProductCartVisibilityPropertyName = "GridProductCartVisibility";
        private string _GridProductCartVisibilityProperty = Visibility.Collapsed.ToString();

        /// <summary>
        /// Sets and gets the GridProductCartVisibility property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string GridProductCartVisibility
        {
            get
            {
                return _GridProductCartVisibilityProperty;
            }

            set
            {
                if (_GridProductCartVisibilityProperty == value)
                {
                    return;
                }

                _GridProductCartVisibilityProperty = value;
                RaisePropertyChanged(GridProductCartVisibilityPropertyName);
            }
        }
        /// <summary>
        /// The <see cref="DisplayMode" /> property's name.
        /// </summary>
        public const string DisplayModePropertyName = "DisplayMode";
        /// <summary>
        /// Other code sets this property. Setting it only raises PropertyChanged; the screen is
        /// redrawn only when a window message calls InitializeComponentExecute. The literal modes
        /// 3, 4 and 5 are compared as plain ints.
        /// </summary>
        private int _DisplayModeProperty = 1;

        /// <summary>
        /// Sets and gets the DisplayMode property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int DisplayMode
        {
            get
            {
                return _DisplayModeProperty;
            }

            set
            {
                if (_DisplayModeProperty == value)
                {
                    return;
                }

                _DisplayModeProperty = value;
                RaisePropertyChanged(DisplayModePropertyName);
            }
        }
        #endregion
        #region cart properties

        /// <summary>
        /// The <see cref="GetProductsList" /> property's name.
        /// </summary>
        public const string GetProductsListPropertyName = "GetProductsList";
        /// <summary>
        /// Source of the cart view. DisplayCartView works on a ToList copy, so changes made while
        /// the slots are being filled do not affect that pass.
        /// </summary>
        private ObservableCollection<TilesVM> _GetProductsList = new ObservableCollection<TilesVM>();

        /// <summary>
        /// Sets and gets the GetProductsList property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<TilesVM> GetProductsList
        {
            get
            {
                return _GetProductsList;
            }

            set
            {
                if (_GetProductsList == value)
                {
                    return;
                }

                _GetProductsList = value;
                RaisePropertyChanged(GetProductsListPropertyName);
            }
        }

        public const string CartOverheadStartPropertyName = "CartOverheadStart";
        private int CartOverheadStartProperty = 0;

        /// <summary>
        /// Sets and gets the CartOverheadStart property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int CartOverheadStart
        {
            get
            {
                return CartOverheadStartProperty;
            }

            set
            {
                if (CartOverheadStartProperty == value)
                {
                    return;
                }

                CartOverheadStartProperty = value;
                RaisePropertyChanged(CartOverheadStartPropertyName);
            }
        }

        public const string CartOverheadEndPropertyName = "CartOverheadEnd";
        private int CartOverheadEndProperty = 0;

        /// <summary>
        /// Sets and gets the CartOverheadEnd property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int CartOverheadEnd
        {
            get
            {
                return CartOverheadEndProperty;
            }

            set
            {
                if (CartOverheadEndProperty == value)
                {
                    return;
                }

                CartOverheadEndProperty = value;
                RaisePropertyChanged(CartOverheadEndPropertyName);
            }
        }
        #endregion
        #region Logo Image props

        /// <summary>
        /// The <see cref="DisplayLogoImage" /> property's name.
        /// </summary>
        public const string DisplayLogoImagePropertyName = "DisplayLogoImage";
        private Image _DisplayLogoImageProperty = null;

        /// <summary>
        /// Sets and gets the DisplayLogoImage property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Image DisplayLogoImage
        {
            get
            {
                return _DisplayLogoImageProperty;
            }

            set
            {
                if (_DisplayLogoImageProperty == value)
                {
                    return;
                }

                _DisplayLogoImageProperty = value;
                RaisePropertyChanged(DisplayLogoImagePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ImageLogoVisibility" /> property's name.
        /// </summary>
        public const string ImageLogoVisibilityPropertyName = "ImageLogoVisibility";
        /// <summary>
        /// Set to "Visible" only when the logo file is found. Nothing in this class sets it back to
        /// collapsed.
        /// </summary>
        private string _ImageLogoVisibilityProperty = Visibility.Collapsed.ToString();

        /// <summary>
        /// Sets and gets the ImageLogoVisibility property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string ImageLogoVisibility
        {
            get
            {
                return _ImageLogoVisibilityProperty;
            }

            set
            {
                if (_ImageLogoVisibilityProperty == value)
                {
                    return;
                }

                _ImageLogoVisibilityProperty = value;
                RaisePropertyChanged(ImageLogoVisibilityPropertyName);
            }
        }
        #endregion
        #region Payment Props

        /// <summary>
        /// The <see cref="GridPaymentVisibility" /> property's name.
        /// </summary>
        public const string GridPaymentVisibilityPropertyName = "GridPaymentVisibility";
        private string _GridPaymentVisibilityProperty = Visibility.Collapsed.ToString();

        /// <summary>
        /// Sets and gets the GridPaymentVisibility property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string GridPaymentVisibility
        {
            get
            {
                return _GridPaymentVisibilityProperty;
            }

            set
            {
                if (_GridPaymentVisibilityProperty == value)
                {
                    return;
                }

                _GridPaymentVisibilityProperty = value;
                RaisePropertyChanged(GridPaymentVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ListPaymentObject" /> property's name.
        /// </summary>
        public const string ListPaymentObjectPropertyName = "ListPaymentObject";
        /// <summary>
        /// A plain List: adding payments raises no notification on its own. DisplayPaymentView
        /// reads the list each time it runs, and a null list makes that method log an error instead
        /// of drawing.
        /// </summary>
        private List<PaymentVM> _ListPaymentObjectProperty = new List<PaymentVM>();

        /// <summary>
        /// Sets and gets the ListPaymentObject property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public List<PaymentVM> ListPaymentObject
        {
            get
            {
                return _ListPaymentObjectProperty;
            }

            set
            {
                if (_ListPaymentObjectProperty == value)
                {
                    return;
                }

                _ListPaymentObjectProperty = value;
                RaisePropertyChanged(ListPaymentObjectPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="LeftAmount" /> property's name.
        /// </summary>
        public const string LeftAmountPropertyName = "LeftAmount";
        private string _LeftAmountProperty = Visibility.Collapsed.ToString();

        /// <summary>
        /// Sets and gets the LeftAmount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string LeftAmount
        {
            get
            {
                return _LeftAmountProperty;
            }

            set
            {
                if (_LeftAmountProperty == value)
                {
                    return;
                }

                _LeftAmountProperty = value;
                RaisePropertyChanged(LeftAmountPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="SumAmount" /> property's name.
        /// </summary>
        public const string SumAmountPropertyName = "SumAmount";
        private string _SumAmountProperty = Visibility.Collapsed.ToString();

        /// <summary>
        /// Sets and gets the SumAmount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string SumAmount
        {
            get
            {
                return _SumAmountProperty;
            }

            set
            {
                if (_SumAmountProperty == value)
                {
                    return;
                }

                _SumAmountProperty = value;
                RaisePropertyChanged(SumAmountPropertyName);
            }
        }
        #endregion

        /// <summary>
        /// The <see cref="CartTotal" /> property's name.
        /// </summary>
        public const string CartTotalPropertyName = "CartTotal";
        /// <summary>
        /// The cart figures hold display-ready strings taken straight from the split details
        /// string. "0.00" remains until a non-blank string has been parsed.
        /// </summary>
        private string _CartTotalProperty = "0.00";

        /// <summary>
        /// Sets and gets the CartTotal property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CartTotal
        {
            get
            {
                return _CartTotalProperty;
            }

            set
            {
                if (_CartTotalProperty == value)
                {
                    return;
                }

                _CartTotalProperty = value;
                RaisePropertyChanged(CartTotalPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="CartRoundOff" /> property's name.
        /// </summary>
        public const string CartRoundOffPropertyName = "CartRoundOff";
        private string _CartRoundOffProperty = "0.00";

        /// <summary>
        /// Sets and gets the CartRoundOff property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CartRoundOff
        {
            get
            {
                return _CartRoundOffProperty;
            }

            set
            {
                if (_CartRoundOffProperty == value)
                {
                    return;
                }

                _CartRoundOffProperty = value;
                RaisePropertyChanged(CartRoundOffPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="CartTotalPay" /> property's name.
        /// </summary>
        public const string CartTotalPayPropertyName = "CartTotalPay";
        /// <summary>
        /// Bound to the footer amount. In cart mode it holds the total to pay; in payment mode
        /// DisplayPaymentView sets it to LeftAmount.
        /// </summary>
        private string _CartTotalPayProperty = "0.00";

        /// <summary>
        /// Sets and gets the CartTotalPay property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CartTotalPay
        {
            get
            {
                return _CartTotalPayProperty;
            }

            set
            {
                if (_CartTotalPayProperty == value)
                {
                    return;
                }

                _CartTotalPayProperty = value;
                RaisePropertyChanged(CartTotalPayPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="CartDiscount" /> property's name.
        /// </summary>
        public const string CartDiscountPropertyName = "CartDiscount";
        private string _CartDiscountProperty = "0.00";

        /// <summary>
        /// Sets and gets the CartDiscount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CartDiscount
        {
            get
            {
                return _CartDiscountProperty;
            }

            set
            {
                if (_CartDiscountProperty == value)
                {
                    return;
                }

                _CartDiscountProperty = value;
                RaisePropertyChanged(CartDiscountPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="CartDiscountPercent" /> property's name.
        /// </summary>
        public const string CartDiscountPercentPropertyName = "CartDiscountPercent";
        private string _CartDiscountPercentProperty = "Discount";

        /// <summary>
        /// Sets and gets the CartDiscountPercent property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CartDiscountPercent
        {
            get
            {
                return _CartDiscountPercentProperty;
            }

            set
            {
                if (_CartDiscountPercentProperty == value)
                {
                    return;
                }

                _CartDiscountPercentProperty = value;
                RaisePropertyChanged(CartDiscountPercentPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ProductList1" /> property's name.
        /// </summary>
        public const string ProductList1PropertyName = "ProductList1";
        /// <summary>
        /// Left-column slots. Ten entries are created in the constructor, and the display methods
        /// index slots 0 to 9 directly. A replacement list must therefore have at least ten
        /// entries.
        /// </summary>
        private List<ProductDualVM> _ProductList1 = new List<ProductDualVM>();

        /// <summary>
        /// Sets and gets the ProductList1 property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public List<ProductDualVM> ProductList1
        {
            get
            {
                return _ProductList1;
            }

            set
            {
                if (_ProductList1 == value)
                {
                    return;
                }

                _ProductList1 = value;
                RaisePropertyChanged(ProductList1PropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ProductList2" /> property's name.
        /// </summary>
        public const string ProductList2PropertyName = "ProductList2";
        private List<ProductDualVM> _ProductList2 = new List<ProductDualVM>();

        /// <summary>
        /// Sets and gets the ProductList2 property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public List<ProductDualVM> ProductList2
        {
            get
            {
                return _ProductList2;
            }

            set
            {
                if (_ProductList2 == value)
                {
                    return;
                }

                _ProductList2 = value;
                RaisePropertyChanged(ProductList2PropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ProductVisibilityList1" /> property's name.
        /// </summary>
        public const string ProductVisibilityList1PropertyName = "ProductVisibilityList1";
        /// <summary>
        /// Parallel to ProductList1 by index: entry i controls whether slot i of the left column is
        /// shown.
        /// </summary>
        private List<VisibilityVM> _ProductVisibilityList1 = new List<VisibilityVM>();

        /// <summary>
        /// Sets and gets the ProductVisibilityList1 property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public List<VisibilityVM> ProductVisibilityList1
        {
            get
            {
                return _ProductVisibilityList1;
            }

            set
            {
                if (_ProductVisibilityList1 == value)
                {
                    return;
                }

                _ProductVisibilityList1 = value;
                RaisePropertyChanged(ProductVisibilityList1PropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ProductVisibilityList2" /> property's name.
        /// </summary>
        public const string ProductVisibilityList2PropertyName = "ProductVisibilityList2";
        /// <summary>
        /// Parallel to ProductList2 by index, for the right column.
        /// </summary>
        private List<VisibilityVM> _ProductVisibilityList2 = new List<VisibilityVM>();

        /// <summary>
        /// Sets and gets the ProductVisibilityList2 property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public List<VisibilityVM> ProductVisibilityList2
        {
            get
            {
                return _ProductVisibilityList2;
            }

            set
            {
                if (_ProductVisibilityList2 == value)
                {
                    return;
                }

                _ProductVisibilityList2 = value;
                RaisePropertyChanged(ProductVisibilityList2PropertyName);
            }
        }

        /// <summary>
        /// The <see cref="DataFontSize" /> property's name.
        /// </summary>
        public const string DataFontSizePropertyName = "DataFontSize";
        /// <summary>
        /// A bound font size that is separate from the private dataFontSize (28) used by the table
        /// cells.
        /// </summary>
        private int _DataFontSize = 42;

        /// <summary>
        /// Sets and gets the DataFontSize property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int DataFontSize
        {
            get
            {
                return _DataFontSize;
            }

            set
            {
                if (_DataFontSize == value)
                {
                    return;
                }

                _DataFontSize = value;
                RaisePropertyChanged(DataFontSizePropertyName);
            }
        }/// <summary>
         /// The <see cref="FirstAlignment" /> property's name.
         /// </summary>
        public const string FirstAlignmentPropertyName = "FirstAlignment";
        /// <summary>
        /// Centre when slot 0 holds the overflow marker, left otherwise. Both display methods set
        /// it on every full redraw.
        /// </summary>
        private System.Windows.HorizontalAlignment _FirstAlignment = System.Windows.HorizontalAlignment.Center;

        /// <summary>
        /// Sets and gets the FirstAlignment property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public System.Windows.HorizontalAlignment FirstAlignment
        {
            get
            {
                return _FirstAlignment;
            }

            set
            {
                if (_FirstAlignment == value)
                {
                    return;
                }

                _FirstAlignment = value;
                RaisePropertyChanged(FirstAlignmentPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="TotalLbl" /> property's name.
        /// </summary>
        public const string TotalLblPropertyName = "TotalLbl";
        /// <summary>
        /// Footer label text: the total-to-pay label in cart mode and the rest label in payment
        /// mode.
        /// </summary>
        private string _TotalLbl = string.Empty;

        /// <summary>
        /// Sets and gets the TotalLbl property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string TotalLbl
        {
            get
            {
                return _TotalLbl;
            }

            set
            {
                if (_TotalLbl == value)
                {
                    return;
                }

                _TotalLbl = value;
                RaisePropertyChanged(TotalLblPropertyName);
            }
        }
        /// <summary>
        /// The <see cref="HeaderVisibility" /> property's name.
        /// </summary>
        public const string HeaderVisibilityPropertyName = "HeaderVisibility";
        /// <summary>
        /// Shown only by DisplayPaymentView, for the sum header. DisplayCartView hides it first
        /// thing.
        /// </summary>
        private Visibility _HeaderVisibility = Visibility.Collapsed;

        /// <summary>
        /// Sets and gets the HeaderVisibility property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Visibility HeaderVisibility
        {
            get
            {
                return _HeaderVisibility;
            }

            set
            {
                if (_HeaderVisibility == value)
                {
                    return;
                }

                _HeaderVisibility = value;
                RaisePropertyChanged(HeaderVisibilityPropertyName);
            }
        }
        #endregion
    }
}
