/*
 * Shows the baskets of an IBasketsContainer, keeps one selected basket marked active, and drives
 * up/down scroll buttons for its tile list. Assigning BasketContainer selects its first basket. A
 * new selection clears IsActive on every basket, marks the chosen one, moves scroll tracking to
 * the first ListView's ScrollViewer, and calls RiseBasketChanged on the container. Scroll events
 * recompute CanScrollToUp and CanScrollToDown, and they jump to the end when the tile count
 * differs from the last recorded one. The remaining dependency properties only carry templates,
 * flags, a name and commands for the control template to bind.
 */
using GalaSoft.MvvmLight.Command;
using RentaRa.Common.Helpers;
using RentaRa.ViewModel.Basket;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

namespace RentaRa.Common.Controls.BasketsControl
{
    public class BasketsControl : Control
    {
        /// <summary>
        /// The three commands are built once here and exposed as get-only properties;
        /// SelectionChangedCommand expects the IBasketData item as its parameter.
        /// </summary>
        public BasketsControl()
        {
            SelectionChangedCommand = new RelayCommand<IBasketData>(SwitchBasketCommandExecute);
            UpCommand = new RelayCommand(UpCommandExecute);
            DownCommand = new RelayCommand(DownCommandExecute);
        }

        #region BaasketContainerProperty

        public static readonly DependencyProperty BasketContainerProperty =
            DependencyProperty.Register(nameof(BasketContainer), typeof(IBasketsContainer), typeof(BasketsControl),
                new FrameworkPropertyMetadata(null, OnBasketsContainerChanged));

        public IBasketData SelectedBasketData
        {
            get => (IBasketData)GetValue(SelectedBasketDataProperty);
            set => SetValue(SelectedBasketDataProperty, value);
        }

        public IBasketsContainer BasketContainer
        {
            get => (IBasketsContainer)GetValue(BasketContainerProperty);
            set => SetValue(BasketContainerProperty, value);
        }

        /// <summary>
        /// A newly assigned container gets its first basket selected, or null when it is empty. A
        /// null container returns early and leaves SelectedBasketData as it was. If the first
        /// basket is already selected, the property does not change and OnSelectedBasketChanged
        /// does not run.
        /// </summary>
        private static void OnBasketsContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is BasketsControl control && e.NewValue is IBasketsContainer container))
                return;

            control.SelectedBasketData = container.Baskets.FirstOrDefault();
        }

        #endregion

        #region SelectedBasketDataProperty

        public static readonly DependencyProperty SelectedBasketDataProperty =
            DependencyProperty.Register(nameof(SelectedBasketData), typeof(IBasketData), typeof(BasketsControl),
                new FrameworkPropertyMetadata(null, OnSelectedBasketChanged));

        /// <summary>
        /// Null returns early, so setting SelectedBasketData to null leaves every IsActive flag
        /// untouched. The order matters. All baskets are reset before the new one is set active, so
        /// it ends up the only active one in the container. Scroll tracking is rebuilt next, and
        /// RiseBasketChanged runs last, after the active flags are final.
        /// </summary>
        private static void OnSelectedBasketChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is IBasketData selectedBasket) || !(d is BasketsControl control))
            {
                return;
            }

            control.ResetBaskets();
            selectedBasket.IsActive = true;
            control.ResetScrollsAdaptiveSettings();
            control.BasketContainer?.RiseBasketChanged();
        }

        #endregion

        #region BasketTileItemTemplateProperty

        public static readonly DependencyProperty BasketTileItemTemplateProperty =
            DependencyProperty.Register(nameof(BasketTileItemTemplate), typeof(DataTemplate), typeof(BasketsControl),
                new PropertyMetadata(null));

        public DataTemplate BasketTileItemTemplate
        {
            get => (DataTemplate)GetValue(BasketTileItemTemplateProperty);
            set => SetValue(BasketTileItemTemplateProperty, value);
        }

        #endregion

        #region IsEnableButtonsProperty

        /// <summary>
        /// Both action flags default to true.
        /// </summary>
        public static readonly DependencyProperty IsEnableBasketActionsProperty =
            DependencyProperty.Register(nameof(IsEnableBasketActions), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsEnableHeadersActionsProperty =
            DependencyProperty.Register(nameof(IsEnableHeadersActions), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public bool IsEnableBasketActions
        {
            get => (bool)GetValue(IsEnableBasketActionsProperty);
            set => SetValue(IsEnableBasketActionsProperty, value);
        }

        public bool IsEnableHeadersActions
        {
            get => (bool)GetValue(IsEnableHeadersActionsProperty);
            set => SetValue(IsEnableHeadersActionsProperty, value);
        }

        #endregion

        #region Buttons properties

        public static readonly DependencyProperty IsSplitButtonEnabledProperty =
            DependencyProperty.Register(nameof(IsSplitButtonEnabled), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsSplitButtonVisibleProperty =
            DependencyProperty.Register(nameof(IsSplitButtonVisible), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public bool IsSplitButtonEnabled
        {
            get => (bool)GetValue(IsSplitButtonEnabledProperty);
            set => SetValue(IsSplitButtonEnabledProperty, value);
        }

        public bool IsSplitButtonVisible
        {
            get => (bool)GetValue(IsSplitButtonVisibleProperty);
            set => SetValue(IsSplitButtonVisibleProperty, value);
        }

        public static readonly DependencyProperty IsPrintButtonEnabledProperty =
            DependencyProperty.Register(nameof(IsPrintButtonEnabled), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsPrintButtonVisibleProperty =
            DependencyProperty.Register(nameof(IsPrintButtonVisible), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public bool IsPrintButtonEnabled
        {
            get => (bool)GetValue(IsPrintButtonEnabledProperty);
            set => SetValue(IsPrintButtonEnabledProperty, value);
        }

        public bool IsPrintButtonVisible
        {
            get => (bool)GetValue(IsPrintButtonVisibleProperty);
            set => SetValue(IsPrintButtonVisibleProperty, value);
        }

        #endregion

        public static readonly DependencyProperty IsDiscountButtonEnabledProperty =
            DependencyProperty.Register(nameof(IsDiscountButtonEnabled), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsDiscountButtonVisibleProperty =
            DependencyProperty.Register(nameof(IsDiscountButtonVisible), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public bool IsDiscountButtonEnabled
        {
            get => (bool)GetValue(IsDiscountButtonEnabledProperty);
            set => SetValue(IsDiscountButtonEnabledProperty, value);
        }

        public bool IsDiscountButtonVisible
        {
            get => (bool)GetValue(IsDiscountButtonVisibleProperty);
            set => SetValue(IsDiscountButtonVisibleProperty, value);
        }

        public static readonly DependencyProperty IsHeaderVisibleProperty =
            DependencyProperty.Register(nameof(IsHeaderVisible), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public bool IsHeaderVisible
        {
            get => (bool)GetValue(IsHeaderVisibleProperty);
            set => SetValue(IsHeaderVisibleProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty MultiBasketNameProperty =
            DependencyProperty.Register(nameof(MultiBasketName), typeof(string), typeof(BasketsControl),
                new PropertyMetadata(string.Empty));

        public string MultiBasketName
        {
            get => (string)GetValue(MultiBasketNameProperty);
            set => SetValue(MultiBasketNameProperty, value);
        }

        #region Commands properties

        public static readonly DependencyProperty SplitCommandProperty =
            DependencyProperty.Register(nameof(SplitCommand), typeof(ICommand), typeof(BasketsControl),
                new PropertyMetadata(null));

        public ICommand SplitCommand
        {
            get => (ICommand)GetValue(SplitCommandProperty);
            set => SetValue(SplitCommandProperty, value);
        }

        public static readonly DependencyProperty PaymentCommandProperty =
            DependencyProperty.Register(nameof(PaymentCommand), typeof(ICommand), typeof(BasketsControl),
                new PropertyMetadata(null));

        public ICommand PaymentCommand
        {
            get => (ICommand)GetValue(PaymentCommandProperty);
            set => SetValue(PaymentCommandProperty, value);
        }

        public static readonly DependencyProperty PrintCommandProperty =
            DependencyProperty.Register(nameof(PrintCommand), typeof(ICommand), typeof(BasketsControl),
                new PropertyMetadata(null));

        public ICommand PrintCommand
        {
            get => (ICommand)GetValue(PrintCommandProperty);
            set => SetValue(PrintCommandProperty, value);
        }

        public static readonly DependencyProperty DiscountCommandProperty =
            DependencyProperty.Register(nameof(DiscountCommand), typeof(ICommand), typeof(BasketsControl),
                new PropertyMetadata(null));

        public ICommand DiscountCommand
        {
            get => (ICommand)GetValue(DiscountCommandProperty);
            set => SetValue(DiscountCommandProperty, value);
        }

        #endregion

        public static readonly DependencyProperty TotalTemplateProperty =
            DependencyProperty.Register(nameof(TotalTemplate), typeof(DataTemplate), typeof(BasketsControl),
                new PropertyMetadata(null));

        public DataTemplate TotalTemplate
        {
            get => (DataTemplate)GetValue(TotalTemplateProperty);
            set => SetValue(TotalTemplateProperty, value);
        }

        #region CanScrollProperties

        /// <summary>
        /// Both scroll flags start true and keep that value until SetScrollData first measures a
        /// ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty CanScrollToUpProperty =
            DependencyProperty.Register(nameof(CanScrollToUp), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty CanScrollToDownProperty =
            DependencyProperty.Register(nameof(CanScrollToDown), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Unlike most flags here, this one defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsEnableTilesListProperty =
            DependencyProperty.Register(nameof(IsEnableTilesList), typeof(bool), typeof(BasketsControl),
                new PropertyMetadata(false));

        public bool CanScrollToDown
        {
            get => (bool)GetValue(CanScrollToDownProperty);
            set => SetValue(CanScrollToDownProperty, value);
        }

        public bool IsEnableTilesList
        {
            get => (bool)GetValue(IsEnableTilesListProperty);
            set => SetValue(IsEnableTilesListProperty, value);
        }

        public bool CanScrollToUp
        {
            get => (bool)GetValue(CanScrollToUpProperty);
            set => SetValue(CanScrollToUpProperty, value);
        }

        #endregion

        #region Tile Change Command property

        public static readonly DependencyProperty TileChangeCommandProperty =
            DependencyProperty.Register(nameof(TileChangeCommand), typeof(ICommand), typeof(BasketsControl),
                new PropertyMetadata(null));

        public ICommand TileChangeCommand
        {
            get => (ICommand)GetValue(TileChangeCommandProperty);
            set => SetValue(TileChangeCommandProperty, value);
        }

        #endregion

        #region Rename Command

        public static readonly DependencyProperty GetBasketNameCommandProperty =
            DependencyProperty.Register(nameof(GetBasketNameCommand), typeof(ICommand), typeof(BasketsControl),
                new PropertyMetadata(null));

        public ICommand GetBasketNameCommand
        {
            get => (ICommand)GetValue(GetBasketNameCommandProperty);
            set => SetValue(GetBasketNameCommandProperty, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// SelectionChangedCommand runs SwitchBasketCommandExecute; UpCommand and DownCommand
        /// scroll by one line.
        /// </summary>
        public ICommand SelectionChangedCommand { get; }

        public ICommand UpCommand { get; }

        public ICommand DownCommand { get; }

        #endregion

        /// <summary>
        /// Takes the first ListView found under this control, then the first ScrollViewer under
        /// that ListView. The ScrollChanged handler moves from the previously tracked viewer to
        /// this one, so at most one viewer is tracked. The flags are then computed at once. When no
        /// viewer is found, _targetScrollViewer becomes null, SetScrollData returns early, and the
        /// flags keep their old values.
        /// </summary>
        private void ResetScrollsAdaptiveSettings()
        {
            var listView = this.FindVisualChildren<ListView>()?.FirstOrDefault();

            var scrollViewer = listView?.FindVisualChildren<ScrollViewer>()?.FirstOrDefault();

            if (_targetScrollViewer != null)
            {
                _targetScrollViewer.ScrollChanged -= OnVerticalScrollChanged;
            }

            _targetScrollViewer = scrollViewer;

            SetScrollData(_targetScrollViewer);

            if (_targetScrollViewer != null)
            {
                _targetScrollViewer.ScrollChanged += OnVerticalScrollChanged;
            }
        }

        /// <summary>
        /// The viewer that currently has OnVerticalScrollChanged attached; it is kept so the
        /// handler can be removed before tracking switches.
        /// </summary>
        private ScrollViewer _targetScrollViewer;

        /// <summary>
        /// The tile count recorded at the last SetScrollData call. It is static, so every
        /// BasketsControl instance reads and writes the same value.
        /// </summary>
        private static int previousTilesCount;

        private void OnVerticalScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!(sender is ScrollViewer viewer))
            {
                return;
            }

            // Example: the recorded count is 3, and the event arrives with 4 tiles, so the view
            // jumps to the end and SetScrollData then records 4; later events with 4 tiles do not
            // jump. A null basket or tile list gives a null count, which never equals the int, so
            // every event then scrolls to the end.
            if (previousTilesCount != SelectedBasketData?.Tiles?.Count)
            {
                viewer.ScrollToEnd();
            }

            SetScrollData(viewer);
        }

        /// <summary>
        /// With CanContentScroll off, both flags become false. Otherwise Up needs an offset of at
        /// least 1. Down needs extent and viewport to differ and the offset to be below their
        /// difference. Example: extent 500 and viewport 200 give a maximum offset of 300. At offset
        /// 0, Up is false and Down is true; at offset 300, Up is true and Down is false. When
        /// extent equals viewport, Down is false.
        /// </summary>
        private void SetScrollData(ScrollViewer scrollViewer)
        {
            if (scrollViewer == null)
            {
                return;
            }

            if (!scrollViewer.CanContentScroll)
            {
                CanScrollToUp = false;
                CanScrollToDown = false;
                return;
            }

            CanScrollToUp = !(scrollViewer.VerticalOffset < 1);

            CanScrollToDown = Math.Abs(scrollViewer.ExtentHeight - scrollViewer.ViewportHeight) > 0 &&
                              scrollViewer.VerticalOffset < scrollViewer.ExtentHeight - scrollViewer.ViewportHeight;

            // ?? keeps the previous count when there is no basket or tile list.
            previousTilesCount = SelectedBasketData?.Tiles?.Count ?? previousTilesCount;
        }

        #region Command Executing

        private void SwitchBasketCommandExecute(IBasketData basketViewModel)
        {
            // The switch stops if the container is missing or empty, or the item is null. It also
            // stops if the item is already active, is not in the container, or TrySetActive
            // refuses it. Only after TrySetActive succeeds does SetActive change the selection.
            if (BasketContainer?.Baskets?.Any() != true
                || basketViewModel == null
                || basketViewModel.IsActive
                || !BasketContainer.Baskets.Contains(basketViewModel)
                || !BasketContainer.TrySetActive(basketViewModel))
                return;

            SetActive(basketViewModel);
        }

        private void UpCommandExecute()
        {
            // This uses the first ScrollViewer found under the whole control, which is not
            // necessarily the tracked _targetScrollViewer; DownCommandExecute does the same.
            var scrollViewer = this.FindVisualChildren<ScrollViewer>()?.FirstOrDefault();

            scrollViewer?.LineUp();
        }

        private void DownCommandExecute()
        {
            var scrollViewer = this.FindVisualChildren<ScrollViewer>()?.FirstOrDefault();

            scrollViewer?.LineDown();
        }
        #endregion

        /// <summary>
        /// Clears SelectedTile on both the old and new basket before switching. Assigning
        /// SelectedBasketData then runs OnSelectedBasketChanged, which sets the active flags and
        /// rebuilds scroll tracking.
        /// </summary>
        private void SetActive(IBasketData basketViewModel)
        {
            if(SelectedBasketData != null)
            {
                SelectedBasketData.SelectedTile = null;
            }

            if(basketViewModel != null)
            {
                basketViewModel.SelectedTile = null;
            }

            SelectedBasketData = basketViewModel;
        }

        private void ResetBaskets()
        {
            // ToList copies the baskets before ForEach sets IsActive to false on each one; a
            // missing container or list is skipped.
            BasketContainer?.Baskets?.ToList().ForEach(x => { x.IsActive = false; });
        }
    }
}
