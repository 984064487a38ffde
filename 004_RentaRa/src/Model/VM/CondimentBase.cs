namespace RentaRa.Model.VM
{
    /// <summary>
    /// What the condiment list shows on a button: a condiment of the shop or a condiment product of the product.
    /// </summary>
    public abstract class CondimentBase
    {
        public string CondimentName { get; set; }
    }
}
