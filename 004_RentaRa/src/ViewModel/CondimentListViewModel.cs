/*
 * Builds a three-column grid of condiment buttons for a product tile and toggles each condiment on
 * or off when its button is pressed. The view sends itself through Messenger with the token
 * "CondimentListViewModel", which triggers InitializeComponentExecute to store the view, grid and
 * tile; the click handlers read that state, so nothing works until that message arrives. When
 * PosHandler.IsProductCondiment is set, the condiments come from the product's own condiment rows
 * and a toggle adds or removes ProductCondimentModel entries in the tile's ProductCondiments list.
 * Otherwise a toggle edits a comma-separated comment string, either on the tile or, with no tile,
 * on RestaurantSalesViewModel.CommentsText. Each toggle swaps the button between the selected and
 * unselected style resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.Common.Extensions;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Views;
using Button = System.Windows.Controls.Button;

namespace RentaRa.ViewModel
{
    public class CondimentListViewModel : ViewModelBase
    {
        /// <summary>
        /// Applied to the scroll viewer once the list exceeds 18 items, which is six full rows of
        /// three.
        /// </summary>
        private const double CondimentScrollHeight = 350;
        #region Properties

        /// <summary>
        /// Source of every condiment when product-specific condiments are switched off.
        /// </summary>
        protected CondimentModel CondimentModel;
        private readonly ProductCondimentDBHelper _productCondimentDBHelper;
        private CondimentListView _condimentListView;
        private Grid _gridCondiment;
        private TilesVM _tile;
        private readonly ViewModelLocator _objViewModelLocator;
        /// <summary>
        /// Set true once the grid is built; the first touch press clears it and unhooks the touch
        /// handler from every button, leaving PreviewMouseDown, which WPF also raises for promoted
        /// touch input, as the only route.
        /// </summary>
        private bool isFirstTouch;

        public ICommand CloseCommand { get; }

        public List<CondimentBase> ListSearchCondiment { get; set; }

        #endregion

        #region Ctor

        public CondimentListViewModel()
        {
            try
            {
                CondimentModel = new CondimentModel();
                _objViewModelLocator = new ViewModelLocator();
                _productCondimentDBHelper = new ProductCondimentDBHelper();
                CloseCommand = new RelayCommand<object>(CloseCommandExecute);

                // The recipient and the token are the same string; a view message builds the grid
                // and a string message runs CleanUpExecute.
                Messenger.Default.Register<CondimentListView>("CondimentListViewModel",
                                                        "CondimentListViewModel", InitializeComponentExecute);
                Messenger.Default.Register<string>("CondimentListViewModel",
                                                        "CondimentListViewModel", CleanUpExecute);

                // Collapses the shared master page footer to zero pixels while this list is open.
                var emptyGridLength = new GridLength(0, GridUnitType.Pixel);
                Application.Current.Resources["MasterPageFooterHeight"] = emptyGridLength;
            }
            catch (Exception ex)
            {
                AppLog.Error("CondimentListViewModel", "CondimentListViewModel", ex.ToString());
            }
        }

        #endregion

        private void InitializeComponentExecute(CondimentListView objCondimentListView)
        {
            try
            {
                _condimentListView = objCondimentListView;

                _gridCondiment = _condimentListView.gridCondiment;
                _tile = _condimentListView.Tile;

                var productCondimentDbHelper = new ProductCondimentDBHelper();

                // Condiment rows linked to the tile's product; GetCondimentNameList turns them
                // into the list used in product-specific mode.
                var prodCondiments = productCondimentDbHelper.GetProductCondiment(_tile.ProductId);

                ListSearchCondiment = PosHandler.IsProductCondiment ? new List<CondimentBase>(_productCondimentDBHelper.GetCondimentNameList(prodCondiments)) : new List<CondimentBase>(CondimentModel.GetAllCondiments());

                // Three columns, matching the wrap of columnIndex after index 2.
                _gridCondiment.ColumnDefinitions.Add(new ColumnDefinition());
                _gridCondiment.ColumnDefinitions.Add(new ColumnDefinition());
                _gridCondiment.ColumnDefinitions.Add(new ColumnDefinition());
                int rowIndex = 0, columnIndex = 0;

                // If no. of condiment list items is more than 18, changing Height of ScrollViewer.
                if (ListSearchCondiment.Count > 18)
                {
                    objCondimentListView.CondimentListScroll.Height = CondimentScrollHeight;
                }

                // Example: 7 condiments fill rows 0 and 1 completely and put the last one at row
                // 2, column 0, so three RowDefinitions are added.
                foreach (var condiment in ListSearchCondiment)
                {
                    //Check if a new row needs to be added and add the new rowDefinition
                    if (columnIndex == 0)
                    {
                        _gridCondiment.RowDefinitions.Add(new RowDefinition());
                    }

                    //Create a new grid for each button
                    Grid gridButton = new Grid();
                    Button btnProduct;
                    btnProduct = new Button
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                        Content = condiment.CondimentName,
                        Tag = condiment,
                        IsCancel = false,
                        Margin = new Thickness(5, 5, 5, 5)
                    };
                    
                    // Buttons for condiments already on the tile start in the selected style, so
                    // the grid reflects earlier choices when reopened.
                    btnProduct.SetResourceReference(FrameworkElement.StyleProperty, IsCondimentAlreadyAdded(condiment) ? "pt_condiment_button_selected" : "pt_condiment_button");
                    btnProduct.PreviewMouseDown += condimentButton_Click;

                    // The touch handler is attached only when GridEditProductVisibility holds the
                    // text "Collapsed"; otherwise presses arrive through PreviewMouseDown alone.
                    if (_objViewModelLocator.RestaurantSalesViewModel.GridEditProductVisibility == Visibility.Collapsed.ToString())
                    {
                        btnProduct.PreviewTouchDown += condimentButton_Click;
                    }

                    //Add the button to the gridbutton
                    gridButton.SetValue(Grid.RowProperty, rowIndex);
                    gridButton.SetValue(Grid.ColumnProperty, columnIndex);
                    gridButton.Children.Add(btnProduct);

                    //Add the gridbutton to the main grid
                    _gridCondiment.Children.Add(gridButton);

                    //Move to next column
                    columnIndex++;

                    //If we have filled 3 columns move to next row
                    if (columnIndex > 2)
                    {
                        columnIndex = 0; rowIndex++;
                    }

                    isFirstTouch = true;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CondimentListViewModel", "InitializeComponentExecute", ex.ToString());
            }


        }


        /// <summary>
        /// CondimentVM items match by name against the tile's comment, with whitespace stripped and
        /// case ignored; ProductCondimentModel items match by exact name in ProductCondiments; any
        /// other type counts as not added. Example: comment "Extra Cheese, No Onion" becomes
        /// "ExtraCheese,NoOnion", so "no onion" matches.
        /// </summary>
        private bool IsCondimentAlreadyAdded(CondimentBase condiment)
        {
            switch (condiment)
            {
                case CondimentVM _:
                    {
                        var commentString = _tile.ProductComment;
                        return commentString != null && commentString.WithoutWhiteSpace().Split(',').Any(x => string.Equals(x, condiment.CondimentName?.WithoutWhiteSpace(), StringComparison.CurrentCultureIgnoreCase));
                    }
                case ProductCondimentModel _ :
                    return _tile?.ProductCondiments?.Any(c => c.CondimentName == condiment.CondimentName) == true;
            }

            return false;
        }

        /// <summary>
        /// On the first touch press every button in the grid stops listening for touch. Both
        /// branches then toggle the pressed button, and any exception is logged.
        /// </summary>
        private void condimentButton_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                if (args is TouchEventArgs && isFirstTouch)
                {
                    isFirstTouch = false;
                    foreach (var childGrid in _gridCondiment.Children)
                    {
                        if (childGrid is Grid grid)
                        {
                            foreach (var child in grid.Children)
                            {
                                if (child is Button btn)
                                {
                                    btn.PreviewTouchDown -= condimentButton_Click;
                                }
                            }
                        }
                    }
                    TouchClickOnCondiment(sender);
                }
                else
                {
                    TouchClickOnCondiment(sender);
                }
            }
            catch (Exception e)
            {
                AppLog.Error("CondimentListViewModel", "condimentButton_Click", e.ToString());
            }
        }


        /// <summary>
        /// The name comes from the button's Content and the model from its Tag. A product-condiment
        /// toggle is used only in product-specific mode with a ProductCondimentModel tag; otherwise
        /// the name is toggled in the comment text. The returned state picks the style.
        /// </summary>
        private void TouchClickOnCondiment(object sender)
        {
            var btn = sender as Button;
            var button = sender as Button;
            var condiment = sender is Button ? button.Content.ToString() : null;
            var productCondiment = btn?.Tag as ProductCondimentModel;

            var flag = false;
            flag = PosHandler.IsProductCondiment && productCondiment != null ? CondimentLogic(productCondiment) : CondimentLogic(condiment);

            if (btn == null) return;

            btn.SetResourceReference(FrameworkElement.StyleProperty, flag ? "pt_condiment_button_selected" : "pt_condiment_button");
        }

        /// <summary>
        /// Toggles a name in a comma-separated list and returns true if it is now present. An empty
        /// list becomes just the name. Matching strips whitespace and ignores case. Example: "Salt,
        /// Pepper" with "pepper" splits into "Salt" and " Pepper", matches index 1, rejoins as
        /// "Salt" and returns false.
        /// </summary>
        private bool CondimentLogic(string condiment)
        {
            if (condiment == null) return false;

            if (_tile == null)
            {
                var commentsText = _objViewModelLocator.RestaurantSalesViewModel.CommentsText;
                if (string.IsNullOrEmpty(commentsText))
                {
                    _objViewModelLocator.RestaurantSalesViewModel.CommentsText = condiment;
                    return true;
                }

                var condimentWithoutWhiteSpaces = condiment.WithoutWhiteSpace();
                var comments = commentsText.Split(',').ToList();
                var index = comments.IndexOf(comments.FirstOrDefault(x => string.Equals(x.WithoutWhiteSpace(), condimentWithoutWhiteSpaces, StringComparison.CurrentCultureIgnoreCase)));
                var flag = index > -1;

                if (index > -1)
                {
                    comments.RemoveAt(index);
                    _objViewModelLocator.RestaurantSalesViewModel.CommentsText = string.Join(", ", comments);
                }
                else
                {
                    comments.Add(condiment);
                }

                _objViewModelLocator.RestaurantSalesViewModel.CommentsText = string.Join(", ", comments);
                return !flag;
            }
            // With a tile, the same toggle runs against the tile's ProductComment.
            var comment = _tile.ProductComment;
            if (string.IsNullOrEmpty(comment))
            {
                _tile.ProductComment = condiment;
                return true;
            }

            var _condimentWithoutWhiteSpaces = condiment.WithoutWhiteSpace();
            var newComments = comment.Split(',').ToList();
            var newIndex = newComments.IndexOf(newComments.FirstOrDefault(x => string.Equals(x.WithoutWhiteSpace(), _condimentWithoutWhiteSpaces, StringComparison.CurrentCultureIgnoreCase)));
            var newFlag = newIndex > -1;

            if (newIndex > -1)
            {
                newComments.RemoveAt(newIndex);
                _tile.ProductComment = string.Join(", ", newComments);
            }
            else
            {
                newComments.Add(condiment);
            }

            _tile.ProductComment = string.Join(", ", newComments);
            return !newFlag;
        }

        /// <summary>
        /// Matches by childProduct rather than name, creates the list on first use, and returns
        /// true when added, false when removed or when there is no tile.
        /// </summary>
        private bool CondimentLogic(ProductCondimentModel condiment)
        {
            if (_tile == null)
            {
                return false;
            }

            if (_tile.ProductCondiments == null)
            {
                _tile.ProductCondiments = new List<ProductCondimentModel>();
            }

            var selectedProductCondiment = _tile.ProductCondiments.Find(c => c.childProduct == condiment.childProduct);

            if (selectedProductCondiment != null)
            {
                _tile.ProductCondiments.Remove(selectedProductCondiment);

                return false;
            }
            _tile.ProductCondiments.Add(condiment);
            return true;
        }

        /// <summary>
        /// The command parameter is expected to be the window; a failed cast is caught and logged.
        /// </summary>
        private static void CloseCommandExecute(object sender)
        {
            try
            {
                CloseWindow((Window)sender);
            }
            catch (Exception ex)
            {
                AppLog.Error("CondimentListViewModel", "CloseCommandExecute", ex.ToString());
            }
        }

        private static void CloseWindow(Window window)
        {
            window?.Close();
        }

        /// <summary>
        /// Resets the footer height resource to zero pixels when the string message arrives.
        /// </summary>
        private static void CleanUpExecute(string e)
        {
            try
            {
                var emptyGridLength = new GridLength(0, GridUnitType.Pixel);
                Application.Current.Resources["MasterPageFooterHeight"] = emptyGridLength;
            }
            catch (Exception ex)
            {
                AppLog.Error("CondimentListViewModel", "CleanUpExecute", ex.ToString());
            }
        }
    }
}
