/*
 * Entity row linking a product to a connected product by plain ids, with per-unit, force, editable
 * and deleted flags.
 */
namespace BriraDor
{
    public partial class ConnectedProductsDetails
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int ConnectedProductId { get; set; }
        public bool IsPerUnit { get; set; }
        public bool IsForce { get; set; }
        public bool IsEditable { get; set; }
        public bool IsDeleted { get; set; }
    }
}
