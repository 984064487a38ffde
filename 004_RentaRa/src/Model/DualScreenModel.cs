/*
 * Loads the active, non-deleted dual-screen records and their detail rows from the database and
 * turns them into view models stored in _listDualScreen. GetDualScreenDetails returns nothing, so
 * callers read _listDualScreen after calling it. The list is replaced only when the dual-screen
 * builder module is active and the query finishes. Database errors are logged rather than thrown.
 */
using RentaRa.Common;
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using System.Linq;
using static RentaRa.Common.CommonSettings;

namespace RentaRa.Model
{
    public class DualScreenModel
    {
        public DualScreenModel()
        {

        }

        /// <summary>
        /// Each call opens and disposes its own BaseDA context, so every call runs the query again.
        /// </summary>
        public void GetDualScreenDetails()
        {
            try
            {               
                using (BaseDA dbContext = new BaseDA())
                {
                    if (ModulesHandler.IsActiveDualScreenBuilder)
                    {
                        // ToList runs the query before the Select below, so the statement-lambda
                        // mapping runs in memory instead of being translated by LINQ to Entities.
                        var dualScreens = dbContext.PTDB.DualScreen.Where(m => m.IsActive == true && m.IsDeleted == false).ToList();
                        if (dualScreens.Any())
                        {

                            // DualScreenDetails is read here while the using block still holds the
                            // context open. Details are ordered by SortOrder, so rows with
                            // SortOrder 3, 1, 2 end up as 1, 2, 3 in ListDualScreenDetails.
                            _listDualScreen = dualScreens.Select(ds =>
                            {
                                return new DualScreenVM
                                {
                                    DualScreenId = ds.DualScreenId,
                                    ScreenName = ds.ScreenName,
                                    ScreenType = ds.ScreenType,
                                    IsActive = ds.IsActive,
                                    IsDeleted = ds.IsDeleted,
                                    FullScreenIntervalInSeconds = ds.FullScreenIntervalInSeconds,
                                    SplitScreen1IntervalInSeconds = ds.SplitScreen1IntervalInSeconds,
                                    SplitScreen2IntervalInSeconds = ds.SplitScreen2IntervalInSeconds,
                                    ListDualScreenDetails = ds.DualScreenDetails.OrderBy(m => m.SortOrder).Select(dsd =>
                                    {
                                        return new DualScreenDetailsVM
                                        {
                                            Id = dsd.Id,
                                            DualScreenId = dsd.DualScreenId,
                                            ScreenImage = dsd.ScreenImage,
                                            InSection = dsd.InSection,
                                            SortOrder = dsd.SortOrder
                                        };
                                    }).ToList()
                                };
                            }).ToList();
                        }
                        else
                        {
                            // An empty result still replaces the list, which clears any screens
                            // loaded by an earlier call.
                            _listDualScreen = new List<DualScreenVM>();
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
                        AppLog.Error("DualScreenModel", "GetDualScreenDetails(1)", " == >Property: " + error.PropertyName + ", Error: " + error.ErrorMessage ?? "");
                    }
                }
            }
            catch (System.Data.Entity.Core.UpdateException ex)
            {
                AppLog.Error("DualScreenModel", "GetDualScreenDetails(2)", ex.ToString());
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                AppLog.Error("DualScreenModel", "GetDualScreenDetails(3)", ex.ToString());
            }
            catch (Exception ex)
            {
                // The catch-all has to come after the specific EF exceptions. On any exception
                // _listDualScreen keeps its old value, because it is assigned only after both
                // ToList calls finish.
                AppLog.Error("DualScreenModel", "GetDualScreenDetails(4)", ex.ToString());
            }
        }
    }
}
