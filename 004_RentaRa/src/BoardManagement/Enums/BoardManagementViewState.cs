namespace RentaRa.BoardManagement.Enums
{
    public enum BoardManagementViewState
    {
        Regular,
        MoveProducts,
        MoveTable,
        PartlyPay,
        AddProduct
    }
}
