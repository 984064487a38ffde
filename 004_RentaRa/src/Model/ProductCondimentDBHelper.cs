/*
 * Reads a product's condiment links, then fills in each condiment's display name and VAT-inclusive
 * price from the Products table. GetProductCondiment returns ProductCondimentModel objects for one
 * parent product. GetCondimentNameList takes a list like that and changes its entries in place.
 * Each method opens its own BaseDA context and logs exceptions instead of throwing them. Callers
 * must allow for GetProductCondiment returning null when its query fails.
 */
using RentaRa.Common;
using RentaRa.Model.VM;
using BriraDor;
using System;
using System.Collections.Generic;
using System.Linq;
using static RentaRa.Common.CommonSettings;

namespace RentaRa.Model
{
    public class ProductCondimentDBHelper
    {
        /// <summary>
        /// Returns the non-deleted rows whose ParentProduct equals productId. No match gives an
        /// empty list, while any exception leaves the initial null as the result.
        /// </summary>
        public List<ProductCondimentModel> GetProductCondiment(int productId)
        {          
            List<ProductCondimentModel> _productCondimentList = null;
            try
            {
                using (BaseDA dbContext = new BaseDA())
                {
                    // ToList loads the entities first, so the ProductCondimentModel(c) constructor
                    // runs in memory, because LINQ to Entities cannot translate a constructor that
                    // takes arguments.
                    _productCondimentList= dbContext.PTDB.ProductsCondiment.Where(x => x.IsDeleted == false && x.ParentProduct == productId ).ToList().
                        Select(c =>
                        {
                            return new ProductCondimentModel(c);
                        }).ToList();
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                foreach (var validationResult in ex.EntityValidationErrors)
                {
                    foreach (var error in validationResult.ValidationErrors)
                    {
                        AppLog.Error("ProductCondimentDBHelper", "GetProductCondiment(1)", " == >Property: " + error.PropertyName + ", Error: " + error.ErrorMessage ?? "");
                    }
                }
            }
            catch (System.Data.Entity.Core.UpdateException ex)
            {
                AppLog.Error("ProductCondimentDBHelper", "GetProductCondiment(2)", ex.ToString());
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                AppLog.Error("ProductCondimentDBHelper", "GetProductCondiment(3)", ex.ToString());
            }
            catch (Exception ex)
            {
                AppLog.Error("ProductCondimentDBHelper", "GetProductCondiment(4)", ex.ToString());
            }

            return _productCondimentList;
        }

        /// <summary>
        /// Runs one Products lookup per entry, matched on childProduct, and returns the same list
        /// it was given. If no product matches, that entry's name and price stay as they were. A
        /// null list throws inside the try, is logged by the catch-all, and null is returned. If a
        /// lookup fails partway, the entries already updated keep their new values.
        /// </summary>
        public List<ProductCondimentModel> GetCondimentNameList(List<ProductCondimentModel> productCondimentList)
        {
           
            try
            {
                using (BaseDA dbContext = new BaseDA())
                {
                    foreach (var pc in productCondimentList)
                    {
                        // FirstOrDefault means a missing product gives null rather than an
                        // exception. If several products share the id, the first one the database
                        // returns is used.
                        Products product = dbContext.PTDB.Products.FirstOrDefault(m => m.ProductId == pc.childProduct);
                        if (product != null)
                        {
                            pc.CondimentName = product.ProductName;
                            pc.priceInclVat = product.PriceInclVat;
                        }
                    }
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                foreach (var validationResult in ex.EntityValidationErrors)
                {
                    foreach (var error in validationResult.ValidationErrors)
                    {
                        AppLog.Error("ProductCondimentDBHelper", "GetCondimentNameList(1)", " == >Property: " + error.PropertyName + ", Error: " + error.ErrorMessage ?? "");
                    }
                }
            }
            catch (System.Data.Entity.Core.UpdateException ex)
            {
                AppLog.Error("ProductCondimentDBHelper", "GetCondimentNameList(2)", ex.ToString());
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                AppLog.Error("ProductCondimentDBHelper", "GetCondimentNameList(3)", ex.ToString());
            }
            catch (Exception ex)
            {
                AppLog.Error("ProductCondimentDBHelper", "GetCondimentNameList(4)", ex.ToString());
            }

            return productCondimentList;
        }
        
    }
}
