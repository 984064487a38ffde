namespace RentaRa.Model.VM
{
    /// <summary>
    /// What the waste dialog records for a basket line: the quantity typed and the kind of waste.
    /// </summary>
    public class WasteVM
    {
        public string WasteTempQuantity { get; set; }
        public string WasteTypeDBValue { get; set; }
        public string Comment { get; set; }
    }
}
