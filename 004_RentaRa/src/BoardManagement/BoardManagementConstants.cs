/*
 * String constants, each naming a message by a fixed text value; code that sends a message and
 * code that handles it match only when both use the same value.
 */
namespace RentaRa.BoardManagement
{
    public static class BoardManagementConstants
    {
        public const string DiscardChangesMessage = "DiscardChanges";
        public const string SaveChangesMessage = "SaveChanges";
        public const string CleanViewModelMessage = "CleanViewModel";
        public const string ParkedOrdersPaidMessage = "PakedOrdersPaid";
        public const string MoveProductsToTableMessage = "MoveProductsToTable";
        public const string ParkRestParkedOrdersMessage = "ParkRestParkedOrders";
        public const string LockLatestBoardMessage = "LockLatestBoard";
    }
}
