namespace RentaRa.Common.Enums
{
    public static class EnumGeneric
    {
        /// <summary>
        /// What the customer display (DualScreen10ViewModel.DisplayMode) shows: 1 the logo, 2 the order.
        /// </summary>
        public static class CustomerDisplayMethod
        {
            public const int ShowDefaultScreen = 1;
            public const int ShowDefaultLogo = 1;
            public const int ShowOrderDetailsOnSecondaryScreen = 2;
        }
    }
}
