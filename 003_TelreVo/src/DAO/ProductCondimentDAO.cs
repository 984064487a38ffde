/*
 * Keeps the local ProductsCondiment links, keyed by a parent and child product pair, in step with
 * a downloaded list, and reads or stamps the "ProductCondiment" sync date. Each method opens its
 * own Controller. Save and UpdateLastSyncDate both return true on success and false after logging
 * an exception.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TelreVo.Common;
using BriraDor;
using TelreVo.DTO;

namespace TelreVo.DAO
{
    public class ProductCondimentDAO : BaseDA
    {
        /// <summary>
        /// Both sync-date methods use this constant, so the read and the update address the same
        /// SyncDetails name.
        /// </summary>
        private const string tableName = "ProductCondiment";
        #region sync date time
        public DateTime GetLastSyncDate()
        {
            // Passes the name and -2 to the base class, which handles them.
            return GetLastSyncDate(tableName, -2);
        }
        public bool UpdateLastSyncDate(DateTime updateSyncDate)
        {
            var bReturn = false;
            using (Controller controller = new Controller())
            {
                try
                {
                    // Both sides are lowered, so a row whose TableName differs only in letter case
                    // is updated too. If no row matches, nothing is written and true is returned.
                    var syncDetails = controller.PTDB.SyncDetails.Where(SyncDetails => SyncDetails.TableName.ToLower() == tableName.ToLower());
                    foreach (var sycnInfo in syncDetails)
                    {
                        sycnInfo.LastSyncDate = updateSyncDate;
                    }
                    controller.PTDB.SaveChanges();
                    bReturn = true;
                }
                catch (Exception ex)
                {
                    AppLog.Error(this.GetType().Name, "UpdateSyncDateTime", ex.ToString(), string.Empty);
                }
            }
            return bReturn;
        }

        #endregion
        #region save

        /// <summary>
        /// Inserts a link for each new pair and overwrites the fields of a stored one, then writes
        /// everything with a single SaveChanges. An exception before or during that call leaves the
        /// batch unsaved.
        /// </summary>
        internal bool Save(IList<ProductCondimentDTO> productCondimentList)
        {
            using (Controller controller = new Controller())
            {
                try
                {
                    foreach (var item in productCondimentList)
                    {
                        // Each lookup queries the database, so a pair added earlier in this loop
                        // is not found yet. A pair that appears twice in the list is added twice.
                        var sdObj = controller.PTDB.ProductsCondiment.FirstOrDefault(m => (m.ParentProduct == item.parentProduct) && (m.ChildProduct == item.childProduct));


                        if (sdObj == null)
                        {
                            BriraDor.ProductsCondiment newProduct = new BriraDor.ProductsCondiment
                            {
                                ParentProduct = item.parentProduct,
                                ChildProduct = item.childProduct,
                                CreatedAt = item.createdAt,
                                UpdatedAt = item.updatedAt,
                                IsDeleted = item.isDeleted

                            };
                            controller.PTDB.ProductsCondiment.Add(newProduct);
                        }
                        else
                        {
                            // The two key fields get the same values they were matched on; the
                            // other fields take the DTO values, createdAt included.
                            sdObj.ParentProduct = item.parentProduct;
                            sdObj.ChildProduct = item.childProduct;
                            sdObj.CreatedAt = item.createdAt;
                            sdObj.UpdatedAt = item.updatedAt;
                            sdObj.IsDeleted = item.isDeleted;
                        }
                    }
                    controller.PTDB.SaveChanges();
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException dBex)
                {
                    foreach (var dbeve in dBex.EntityValidationErrors)
                    {
                        foreach (var dbve in dbeve.ValidationErrors)
                        {
                            AppLog.Error("ProductCondimentDAO", "Save(1)", "Property: " + dbve.PropertyName + ", Error: " + dbve.ErrorMessage ?? "", "");
                        }
                    }
                    // Unlike SaveCondiment and SaveAllProductPrice, this method reports a failure
                    // as false.
                    return false;
                }
                catch (System.Data.Entity.Core.UpdateException dex)
                {
                    AppLog.Error("ProductCondimentDAO", "Save(2)", "Error message : " + dex.ToString(), "");
                    return false;
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    AppLog.Error("ProductCondimentDAO", "Save(3)", "Error message : " + ex.ToString(), "");
                    return false;
                }
                catch (Exception ex)
                {
                    AppLog.Error("ProductCondimentDAO", "Save(4)", "Error message : " + ex.ToString(), "");
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
