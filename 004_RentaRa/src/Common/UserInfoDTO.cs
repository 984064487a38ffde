namespace RentaRa.Common
{
    /// <summary>
    /// The user logged in at the POS (the seller of the sales), and the basket totals the customer's second screen shows.
    /// </summary>
    public static class UserInfoDTO
    {
        public static int UserId { get; set; }
        public static string UserName { get; set; }
        public static int UserGroupId { get; set; }
        public static int SellerId { get; set; }
        public static string SellerName { get; set; }
        public static string DualScreenCartDetails { get; set; }
    }
}
