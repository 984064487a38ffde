/*
 * Saves a batch of support contact records as an insert-or-update against the data context that
 * the Controller exposes. The method reads every existing key once, turns each incoming DTO into
 * an entity, and adds it when the key is new or copies its fields onto the stored row when the key
 * already exists. All pending changes are then written in one save. Any exception is caught,
 * logged and reported to the caller through the boolean result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriraDor;
using TelreVo.Common;
using TelreVo.DTO;
using System.Data.Entity.Validation;

namespace TelreVo.DAO
{
    public class SupportContactDetailDAO : BaseDA
    {   
        /// <summary>
        /// Returns true if an exception was caught and logged, false otherwise. An empty list
        /// changes nothing and returns false.
        /// </summary>
        public bool SaveSupportContactDetails(IList<SupportContactDetailDTO> supportContactDetailData)
        {
            SupportContactDetails supportContactDetail = null;
            bool bErr = false;
            // Holds the key of the item being processed and is used only in the error log lines.
            int SupportContactID = 0;

            using (Controller _controller = new Controller())
            {
                // A snapshot of all stored keys, taken once before the loop. Keys added during the
                // loop are not added to it.
                int[] SupportContactIDs = _controller.PTDB.SupportContactDetails.Select(m => (m.SupportContactDetailsId)).ToArray();
                
                try
                {                    
                    // ToList maps all DTOs to entities before the loop starts.
                    foreach (SupportContactDetails supportContactDetailNew in supportContactDetailData.Select(supportContactDetailDto => new SupportContactDetails
                                        { 
                                            SupportContactDetailsId = supportContactDetailDto.id,
                                            SupportName = supportContactDetailDto.name,
                                            Email = supportContactDetailDto.email,
                                            Phone = supportContactDetailDto.phoneNumber
                                        }).ToList<SupportContactDetails>())
                    {
                        SupportContactID = supportContactDetailNew.SupportContactDetailsId;                        
                        // Example: if keys 1 and 2 are stored and the input has keys 2 and 5, key
                        // 2 takes the update branch and key 5 is added.
                        if (!SupportContactIDs.Contains(supportContactDetailNew.SupportContactDetailsId))
                        {
                            _controller.PTDB.SupportContactDetails.Add(supportContactDetailNew);
                        }
                        else
                        {                          
                            // Loads the stored row through the context, so the context picks up
                            // the property changes below when it saves.
                            supportContactDetail = _controller.PTDB.SupportContactDetails.Where(m => m.SupportContactDetailsId == supportContactDetailNew.SupportContactDetailsId).FirstOrDefault();    
                            if (supportContactDetail != null)
                            {
                                supportContactDetail.SupportContactDetailsId = supportContactDetailNew.SupportContactDetailsId;
                                supportContactDetail.SupportName = supportContactDetailNew.SupportName;
                                supportContactDetail.Email = supportContactDetailNew.Email;
                                supportContactDetail.Phone = supportContactDetailNew.Phone;
                            }                           
                        }
                    }
                    // Adds and updates are held by the context until this single call writes them
                    // all.
                    _controller.PTDB.SaveChanges();
                }
                #region catch
                catch (DbEntityValidationException ex)
                {
                    // Writes one log line for each failing property of each failing entity.
                    foreach (var validationErrors in ex.EntityValidationErrors)
                    {
                        foreach (var validationError in validationErrors.ValidationErrors)
                        {
                            // Because the save runs after the loop, the key logged here is the
                            // last item mapped, which may not be the entity that failed.
                            AppLog.Error("SupportContactDetailDAO", "SaveSupportContactDetails(1)", "Error in record - SupportContactID: " + SupportContactID + ", " + "== " + ">" + "Property: " + validationError.PropertyName + ", Error: " + validationError.ErrorMessage + "", "");
                        }
                    }
                    bErr = true;
                }
                catch (System.Data.Entity.Core.UpdateException ex)
                {
                    AppLog.Error("SupportContactDetailDAO", "SaveSupportContactDetails(2)", "Error in record - SupportContactID: " + SupportContactID + ", Error Message: " + ex.ToString() + "", "");
                    bErr = true;
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    AppLog.Error("SupportContactDetailDAO", "SaveSupportContactDetails(3)", "Error in record - SupportContactID: " + SupportContactID + ", Error Message: " + ex.ToString() + "", "");
                    bErr = true;
                }
                catch (Exception e)
                {
                    bErr = true;
                    AppLog.Error("SupportContactDetailDAO", "SaveSupportContactDetails(4)", "Error in record - SupportContactID: " + SupportContactID + ", Error Message: " + e.ToString() + "", "");
                }
                #endregion
            }
            // Still false only when the save completed without throwing.
            return bErr;
        }
    }
}
