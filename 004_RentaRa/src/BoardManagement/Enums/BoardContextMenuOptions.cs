/*
 * The choices on a board's context menu; Empty is the zero default.
 */
namespace RentaRa.BoardManagement.Enums
{
    public enum BoardContextMenuOptions
    {
        Empty,
        Fetch,
        Pay,
        PartlyPay,
        MoveProducts,
        MoveTables,
        PrintBongs,
        Delete,
        Close
    }
}
