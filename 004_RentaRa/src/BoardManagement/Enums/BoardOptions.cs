/*
 * Board handling options, each a distinct power of two so that several can be combined into one
 * value and tested bit by bit.
 */
namespace RentaRa.BoardManagement.Enums
{
    public enum BoardOptions
    {
        EmptyBoardFetched = 1,
        BoardWithProductsFetched = 2,
        CloseBoardWithoutChanges = 4,
        MoveProducts = 8,
        PartlyPay = 16,
        PayFromBoardContextMenu = 32,
        AddProducts = 64,
        VippsBackgroundOrderFetch = 128,
        PaypointConnectOrder = 256,
        SplitByProducts = 512,
        SplitByPersons = 1024,
        RegularSales = 2048,
        /// <summary>
        /// Because the bits are distinct, this sum equals their bitwise OR: 1 + 2 + 512 + 1024 +
        /// 2048 = 3587.
        /// </summary>
        AnyAbleToSplits = EmptyBoardFetched + BoardWithProductsFetched + SplitByPersons + SplitByProducts + RegularSales
    }
}
