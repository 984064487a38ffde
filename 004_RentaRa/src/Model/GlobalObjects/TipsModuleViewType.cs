namespace RentaRa.Model.GlobalObjects
{
    /// <summary>
    /// The screen a TipsModuleView gives its tips to (TipsModuleView.TipsForViewModelType, read by TipsModuleViewModel).
    /// </summary>
    public static class TipsModuleViewType
    {
        public const int RestaurantSalesViewModel = 0;
        public const int SplitBillViewModel = 1;
        public const int SplitTotalViewModel = 2;
    }
}
