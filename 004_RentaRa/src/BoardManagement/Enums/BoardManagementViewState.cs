/*
 * The modes the board management view can be in; Regular is the zero default.
 */
namespace RentaRa.BoardManagement.Enums
{
    public enum BoardManagementViewState
    {
        Regular,
        WithContextOptions,
        MoveProducts,
        MoveTable,
        PartlyPay,
        AddProduct
    }
}
