/*
 * Inserts or updates local Condiment rows from a list of CondimentDTO values, matching them by
 * CondimentId, and exposes the Condiment sync date through the inherited GetLastSyncDate.
 * SaveCondiment returns false when every item was saved, and true after it logs any exception.
 */
using TelreVo.Common;
using TelreVo.DTO;
using BriraDor;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace TelreVo.DAO
{
    public class CondimentDAO : BaseDA
    {
        public TelreVoClass _syncClass = new TelreVoClass();
        /// <summary>
        /// Passes the table name "Condiment" and the value -2 to the base class, which handles
        /// both.
        /// </summary>
        public DateTime GetCondimentLastSyncDate()
        {
            return GetLastSyncDate("Condiment", -2);
        }


        public bool SaveCondiment(IList<CondimentDTO> condimentData)
        {
            // Starts at CommonConstants.NegativeOne, so an error raised before the first item logs
            // that value instead of a real id.
            int condimentId = CommonConstants.NegativeOne;
            bool bReturn = false;

            using (var controller = new Controller())
            {

                try
                {
                    foreach (var condiment in condimentData)
                    {
                        var condObj = controller.PTDB.Condiment.Where(m => m.CondimentId == condiment.condimentId).FirstOrDefault();

                        condimentId = condiment.condimentId;
                        if (condObj == null)
                        {
                            BriraDor.Condiment _newCondiment = new BriraDor.Condiment
                            {
                                CondimentId = condiment.condimentId,
                                CondimentName = condiment.condimentName,
                                IsActive = condiment.isActive,
                                IsDeleted = condiment.isDeleted
                            };

                            // A new condiment is saved at once, so it stays persisted even if a
                            // later item fails. This SaveChanges also writes any edits made to
                            // existing condiments earlier in the loop.
                            controller.PTDB.Condiment.Add(_newCondiment);
                            controller.PTDB.SaveChanges();
                            condimentId = _newCondiment.CondimentId;
                        }
                        else
                        {
                            // The loaded row is tracked, so assigning the DTO values is enough;
                            // the next SaveChanges call writes them.
                            condObj.CondimentId = condiment.condimentId;
                            condObj.CondimentName = condiment.condimentName;
                            condObj.IsActive = condiment.isActive;
                            condObj.IsDeleted = condiment.isDeleted;
                        }
                    }

                    // Writes the edits left after the last insert. An empty list changes nothing
                    // and returns false.
                    controller.PTDB.SaveChanges();
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException dBex)
                {
                    foreach (var dbeve in dBex.EntityValidationErrors)
                    {
                        foreach (var dbve in dbeve.ValidationErrors)
                        {
                            AppLog.Error("CondimentDAO", "SaveCondiment(1)", "Error in record - CondimentId: " + condimentId + ", == >Property: " + dbve.PropertyName + ", Error: " + dbve.ErrorMessage ?? "", "");
                        }
                    }
                    bReturn = true;
                }
                catch (System.Data.Entity.Core.UpdateException dex)
                {
                    AppLog.Error("CondimentDAO", "SaveCondiment(2)", "Error in record - CondimentId: " + condimentId + ", error message : " + dex.ToString(), "");
                    bReturn = true;
                }
                catch (DbUpdateException ex)
                {
                    AppLog.Error("CondimentDAO", "SaveCondiment(3)", "Error in record - CondimentId: " + condimentId + ", error message : " + ex.ToString(), "");
                    bReturn = true;
                }
                catch (Exception ex)
                {
                    bReturn = true;
                    AppLog.Error("CondimentDAO", "SaveCondiment(4)", "Error in record - CondimentId: " + condimentId + ", error message : " + ex.ToString(), "");
                }

                return bReturn;
            }
        }
    }

}
