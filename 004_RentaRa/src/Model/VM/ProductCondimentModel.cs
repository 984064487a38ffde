using System;
using BriraDor;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// A condiment product (child product) chosen for a product (parent product) in the basket.
    /// </summary>
    public class ProductCondimentModel : CondimentBase
    {
        public int parentProduct { get; set; }
        public int childProduct { get; set; }
        public decimal priceInclVat { get; set; }
        public decimal Amount { get; set; }
        public decimal DiscountPercent { get; set; }
        public Guid tileAssosiationGuid { get; set; }

        /// <summary>
        /// The name of the condiment product.
        /// </summary>
        public string productName => CondimentName;

        public ProductCondimentModel(ProductsCondiment productsCondiment)
        {
            parentProduct = productsCondiment.ParentProduct;
            childProduct = productsCondiment.ChildProduct;
        }

        /// <summary>
        /// The condiment of the condiment line of a basket (hold or parked order).
        /// </summary>
        public ProductCondimentModel(TilesVM condimentTile)
        {
            parentProduct = condimentTile.ProductCondimentParentProduct;
            childProduct = condimentTile.ProductId;
            CondimentName = condimentTile.ProductName;
            priceInclVat = condimentTile.ProductPriceInclVat;
            Amount = condimentTile.Quantity;
            DiscountPercent = condimentTile.ProductDiscountPercentage;
            tileAssosiationGuid = condimentTile.CartIndexGuid;
        }

        public ProductCondimentModel(ProductCondimentModel productCondiment)
        {
            parentProduct = productCondiment.parentProduct;
            childProduct = productCondiment.childProduct;
            CondimentName = productCondiment.CondimentName;
            priceInclVat = productCondiment.priceInclVat;
            Amount = productCondiment.Amount;
            DiscountPercent = productCondiment.DiscountPercent;
            tileAssosiationGuid = productCondiment.tileAssosiationGuid;
        }
    }
}
