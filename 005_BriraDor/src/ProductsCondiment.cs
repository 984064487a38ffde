/*
 * Links a parent product to a condiment child product by plain ids, with creation and update times
 * and a deleted flag.
 */
namespace BriraDor
{
    using System;
    
    public partial class ProductsCondiment
    {
        public int Id { get; set; }
        public int ParentProduct { get; set; }
        public int ChildProduct { get; set; }
        public System.DateTime CreatedAt { get; set; }
        public Nullable<System.DateTime> UpdatedAt { get; set; }
        public bool IsDeleted { get; set; }
    }
}
