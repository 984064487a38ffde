/*
 * Reads and stamps the sync date of the "AllProductPrice" row in SyncDetails, and copies
 * downloaded price fields onto products that already exist locally. Each method opens its own
 * Controller and works through its PTDB context. The two write methods report in opposite ways:
 * SaveAllProductPrice returns true once an error has been logged, while UpdateSyncDateTime returns
 * true when it succeeded.
 */
using TelreVo.Common;
using TelreVo.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using BriraDor;
using System.Data.Entity.Infrastructure;
using System.Collections.Concurrent;

namespace TelreVo.DAO
{
    public class AllProductPriceDAO
    {
        
        /// <summary>
        /// Returns CoreHelper.DefaultDateTime when no row is named "AllProductPrice" or its
        /// LastSyncDate is null. SingleOrDefault throws if two rows share that name, and that
        /// exception is not caught here.
        /// </summary>
        public DateTime GetAllProductPriceLastSyncDate()
        {
            using (Controller controller = new Controller())
            {
                var lastSyncDate = controller.PTDB.SyncDetails.Where(p => p.TableName == "AllProductPrice").Select(p => p.LastSyncDate).SingleOrDefault();
                return lastSyncDate.HasValue ? Convert.ToDateTime(lastSyncDate) : CoreHelper.DefaultDateTime;
            }
        }

        /// <summary>
        /// Only updates products whose ProductId is already stored; price rows for unknown ids are
        /// skipped and no product is created. Returns false when the batch is saved, and true after
        /// any exception has been logged.
        /// </summary>
        public bool SaveAllProductPrice(IList<ProductPriceDTO> allProductPriceData)
        {
            // Holds the id of the item being processed for the log messages. When SaveChanges
            // fails, this is the last item in the list, not necessarily the row that failed.
            int ProductID = 0;
            bool bReturn = false;

            try
            {
                using (Controller controller = new Controller())
                {
                    controller.PTDB.Configuration.AutoDetectChangesEnabled = false;
                    foreach (var allProductPrice in allProductPriceData)
                    {
                        ProductID = allProductPrice.productId;
                        // Any followed by Where costs two queries per price row.
                        if (controller.PTDB.Products.Any(p => p.ProductId.Equals(ProductID)))
                        {
                            var productsObj = controller.PTDB.Products.Where(p => p.ProductId == ProductID).FirstOrDefault();
                            if (productsObj != null)
                            {
                                productsObj.ProductId = ProductID;
                                productsObj.PriceInclVat = allProductPrice.productPriceInclVat;
                                productsObj.PriceExclVat = allProductPrice.productPriceExclVat;
                                productsObj.TakeAwayPriceExclVat = allProductPrice.takeawayPriceExclVat;
                                productsObj.TakeAwayPriceInclVat = allProductPrice.takeawayPriceInclVat;
                            }
                        }
                    }
                    // Change detection is off while the loop edits tracked products. Turning it
                    // back on before SaveChanges lets the context detect those edits as it saves,
                    // so this order must be kept.
                    controller.PTDB.Configuration.AutoDetectChangesEnabled = true;
                    controller.PTDB.SaveChanges();
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException dBex)
            {
                foreach (var dbeve in dBex.EntityValidationErrors)
                {
                    foreach (var dbve in dbeve.ValidationErrors)
                    {
                        AppLog.Error("AllProductPriceDAO", "SaveAllProductPrice(1)", "Error in record - ProductID: " + ProductID + ", == >Property: " + dbve.PropertyName + ", Error: " + dbve.ErrorMessage ?? "", "");
                    }
                }
                bReturn = true;
            }
            catch (System.Data.Entity.Core.UpdateException dex)
            {
                AppLog.Error("AllProductPriceDAO", "SaveAllProductPrice(2)", "Error in record - ProductID: " + ProductID + ", Error Message: " + dex.ToString(), "");
                bReturn = true;
            }
            catch (DbUpdateException ex)
            {
                AppLog.Error("AllProductPriceDAO", "SaveAllProductPrice(3)", "Error in record - ProductID: " + ProductID + ", Error Message: " + ex.ToString(), "");
                bReturn = true;
            }
            catch (Exception ex)
            {
                bReturn = true;
                AppLog.Error("AllProductPriceDAO", "SaveAllProductPrice(4)", "Error in record - ProductID: " + ProductID + ", Error Message: " + ex.ToString(), "");
            }

            return bReturn;
        }

        public bool UpdateSyncDateTime(DateTime updateSyncDate)
        {
            var bReturn = false;

            try
            {
                using (Controller controller = new Controller())
                {
                    // Every row named "AllProductPrice" gets the new date. If there is no such
                    // row, nothing is written and the method still returns true.
                    var syncDetails = controller.PTDB.SyncDetails.Where(SyncDetails => SyncDetails.TableName == "AllProductPrice");
                    foreach (var sycnInfo in syncDetails)
                    {
                        sycnInfo.LastSyncDate = updateSyncDate;
                    }
                    controller.PTDB.SaveChanges();
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("AllProductPriceDAO", "UpdateSyncDateTime", ex.ToString(), string.Empty);
            }
            return bReturn;
        }
    }
}
