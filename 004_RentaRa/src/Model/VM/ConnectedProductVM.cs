using System;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// A product connected to another: added with it to the basket, per unit or once.
    /// </summary>
    public class ConnectedProductVM
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int ConnectedProductId { get; set; }
        public bool IsPerUnit { get; set; }
        public bool IsForce { get; set; }
        public bool IsEditable { get; set; }
        public bool IsDeleted { get; set; }
        public Guid ParentCartIndexGuid { get; set; }
    }
}
