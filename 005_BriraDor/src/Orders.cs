namespace BriraDor
{
    public partial class Orders
    {
        public int OrderId { get; set; }
        public string ReceiptNumber { get; set; }
    }
}
