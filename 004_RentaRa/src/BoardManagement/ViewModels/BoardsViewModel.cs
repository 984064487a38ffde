using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Windows.Data;
using RentaRa.BoardManagement.Models.VisualElements;
using TelreVo.DTO.BoardManagement;
using RentaRa.Common;

namespace RentaRa.BoardManagement.ViewModels
{
    /// <summary>
    /// ViewModel to handle rendering visuals
    /// </summary>
    public class BoardsViewModel : ViewModelBase
    {
        #region Properties

        private bool _isCustomDesign;

        /// <summary>
        /// The width of the custom board management area
        /// </summary>
        public int CustomBoardManagementAreaWidth { get; }

        /// <summary>
        /// The height of the custom board management area
        /// </summary>
        public int CustomBoardManagementAreaHeight { get; }

        /// <summary>
        /// The width of the default board buttons
        /// </summary>
        public int DefaultBoardButtonWidth { get; }

        /// <summary>
        /// The height of the default board buttons
        /// </summary>
        public int DefaultBoardButtonHeight { get; }

        /// <summary>
        /// Collection of boards
        /// </summary>
        public ObservableCollection<BoardVisualElement> Boards { get; }

        /// <summary>
        /// Collection of interiors
        /// </summary>
        private ObservableCollection<InteriorItemVisualElement> InteriorItems { get; }

        /// <summary>
        /// Collection of background items that in this case will show them as rectangles
        /// </summary>
        private ObservableCollection<BackgroundVisualElement> BackgroundItems { get; }

        /// <summary>
        /// Collection of items that will be rendered with their own DataTemplate
        /// This allows us to separate render items depending on type.
        /// </summary>
        public CompositeCollection RenderItems { get; }

        #endregion

        public BoardsViewModel(bool isCustomDesigned, RoomVisualsDTO roomVisuals)
        {
            // Set through the property so PropertyChanged is raised. The Select lambdas below read
            // it only when RenderVisuals enumerates them, so a later change affects the next
            // render, not existing boards.
            IsCustomDesign = isCustomDesigned;
            DefaultBoardButtonWidth = 150;
            DefaultBoardButtonHeight = 150;
            CustomBoardManagementAreaWidth = roomVisuals.Width;
            CustomBoardManagementAreaHeight = roomVisuals.Height;
            Boards = new ObservableCollection<BoardVisualElement>();
            InteriorItems = new ObservableCollection<InteriorItemVisualElement>();
            BackgroundItems = new ObservableCollection<BackgroundVisualElement>();

            // Each CollectionContainer passes on the changes of its ObservableCollection, so
            // RenderItems follows later Clear and Add calls. Container order sets item order:
            // boards, then interiors, then backgrounds.
            RenderItems = new CompositeCollection()
            {
                new CollectionContainer { Collection = Boards },
                new CollectionContainer { Collection = InteriorItems },
                new CollectionContainer { Collection = BackgroundItems }
            };
        }

        /// <summary>
        /// Render the used visuals from the DTO
        /// </summary>
        /// <param name="visualData">DTO with visual data</param>
        public void RenderVisuals(VisualDataDTO visualData)
        {
            // Clearing first makes each call replace the previous render instead of appending to
            // it.
            Boards.Clear();
            InteriorItems.Clear();
            BackgroundItems.Clear();

            // These are deferred Select queries. The mapping runs inside the foreach loops below.
            // An exception there, such as an unparseable background colour, leaves the collections
            // filled earlier already updated.
            var tableVisualElements = CreateTablesForView(visualData.BoardVisuals);
            var interiorVisualElements = CreateInteriorsForView(visualData.InteriorVisuals);
            var backgroundVisualElements = CreateBackgroundsForView(visualData.RoomVisuals.BackgroundVisuals);

            // Items are added one at a time, so each Add raises its own collection change.
            foreach (var table in tableVisualElements)
            {
                Boards.Add(table);
            }

            foreach (var interiorItem in interiorVisualElements)
            {
                InteriorItems.Add(interiorItem);
            }

            foreach (var backgroundItem in backgroundVisualElements)
            {
                BackgroundItems.Add(backgroundItem);
            }
        }

        /// <summary>
        /// Create table visuals with BoardVisualElement that have added properties needed for view rendering logic
        /// </summary>
        /// <param name="boardsToRender">Boards that should be rendered</param>
        /// <returns></returns>
        private IEnumerable<BoardVisualElement> CreateTablesForView(IEnumerable<BoardVisualsDTO> boardsToRender)
        {
            // A null list gives no boards, so the cleared collection stays empty.
            if(boardsToRender == null)
            {
                return Enumerable.Empty<BoardVisualElement>();
            }

            // Default rooms always use the fixed 150x150 button size. Custom rooms use the
            // absolute DTO size, so a width of -80 renders as 80 and a missing one as 0.
            return boardsToRender.Select(board =>
                {
                    // The total is rounded to two places with midpoints away from zero, so 12.345
                    // becomes 12.35 and -12.345 becomes -12.35. With no products it is 0 whatever
                    // the stored total.
                    return new BoardVisualElement
                    {
                        PositionX = board.PositionX ?? 0,
                        PositionY = board.PositionY ?? 0,
                        Width = !IsCustomDesign ? DefaultBoardButtonWidth : Math.Abs(board.Width ?? 0),
                        Height = !IsCustomDesign ? DefaultBoardButtonHeight : Math.Abs(board.Height ?? 0),
                        TableId = board.TableId,
                        CustomerName = board.Customer?.Name,
                        TableNumber = board.TableNumber,
                        LastModified = board.LastModified,
                        NumberOfGuests = board.NumberOfGuests,
                        IsCircle = board.IsCircle,
                        TableQrCodeImageLinkForVipps = board.TableQrCodeImageLinkForVipps,
                        TableQrCodeImageNameForVipps = board.TableQrCodeImageNameForVipps,
                        IsAnyProducts = board.IsAnyProducts,
                        BoardTotalPrice = board.IsAnyProducts ? Math.Round(board.BoardTotalPrice.ConvertToDecimal(), 2, MidpointRounding.AwayFromZero) : 0
                    };
                } 
            );
        }

        /// <summary>
        /// Create interior visuals with InteriorItemVisualElement that have added properties needed for view rendering logic
        /// </summary>
        /// <param name="interiorItemsToRender">Interior items to render</param>
        /// <returns>List of InteriorItemVisualElement to render</returns>
        private IEnumerable<InteriorItemVisualElement> CreateInteriorsForView(IEnumerable<InteriorVisualsDTO> interiorItemsToRender)
        {
            // A null list gives no interior items.
            if(interiorItemsToRender == null)
            {
                return Enumerable.Empty<InteriorItemVisualElement>();
            }

            return interiorItemsToRender.Select(interiorItem =>
                {
                    // The picture name is appended to the folder path with no separator added, and
                    // a null name yields the folder path alone.
                    return new InteriorItemVisualElement
                    {
                        PositionX = interiorItem.PositionX ?? 0,
                        PositionY = interiorItem.PositionY ?? 0,
                        Width = interiorItem.Width ?? 0,
                        Height = interiorItem.Height ?? 0,
                        ImagePath = ApplicationVariables.AppPathImagesCustomObjects + interiorItem.PictureName
                    };
                }
            );
        }

        /// <summary>
        /// Create background visuals with BackgroundVisualElement that have added properties needed for view rendering logic
        /// </summary>
        /// <param name="backgroundItemsToRender">Background items to render</param>
        /// <returns>List of BackgroundVisualElement to render</returns>
        private IEnumerable<BackgroundVisualElement> CreateBackgroundsForView(IEnumerable<RoomBackgroundVisualDTO> backgroundItemsToRender)
        {
            // A null list gives no background items.
            if(backgroundItemsToRender == null)
            {
                return Enumerable.Empty<BackgroundVisualElement>();
            }

            return backgroundItemsToRender.Select(backgroundItem =>
                {
                    // The colour string goes through the WPF ColorConverter, which accepts forms
                    // like "#FF0000" or "Red". A string it cannot parse throws during enumeration.
                    return new BackgroundVisualElement
                    {
                        PositionX = backgroundItem.PositionX ?? 0,
                        PositionY = backgroundItem.PositionY ?? 0,
                        Width = backgroundItem.Width ?? 0,
                        Height = backgroundItem.Height ?? 0,
                        Color = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(backgroundItem.Color))
                    };
                }
            );
        }

        /// <summary>
        /// If selected room is CustomRoom this is set to true. 
        /// If selected room is DefaultRoom this is set to false.
        /// </summary>
        public bool IsCustomDesign
        {
            get { return _isCustomDesign; }
            // Always raises PropertyChanged, even when the value is unchanged.
            set
            {
                _isCustomDesign = value;
                RaisePropertyChanged("IsCustomDesign");
            }
        }
    }
}
