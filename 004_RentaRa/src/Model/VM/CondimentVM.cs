/*
 * Condiment-list entry carrying a condiment's id beside the inherited name.
 */
namespace RentaRa.Model.VM
{
    public class CondimentVM : CondimentBase
    {
        public int CondimentId { get; set; }
    }
}
