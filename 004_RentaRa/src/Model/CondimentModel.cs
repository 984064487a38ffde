/*
 * Loads the condiments that are active and not deleted into lightweight CondimentVM items, ordered
 * by name. Any exception is logged and swallowed, so the caller gets null instead of an error.
 */
using RentaRa.Model.VM;
using System.Collections.Generic;
using System.Linq;
using RentaRa.Common;
using System.Data.Entity.Validation;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;

namespace RentaRa.Model
{
    public class CondimentModel
    {
        public CondimentModel()
        {
        }
        public List<CondimentVM> GetAllCondiments()
        {
            // Stays null if the query throws, while no matching rows gives an empty list, so
            // callers must tell the two apart.
            List<CondimentVM> condimentVMlList = null;
            try
            {
                // ToList must run inside this using block because the query is deferred, and the
                // context is disposed when the block ends.
                using (BaseDA baseDA = new BaseDA())
                {
                    // The final OrderBy on CondimentName decides the returned order. For example,
                    // ids 1 "Salt" and 2 "Mustard" come back as Mustard, Salt.
                    condimentVMlList = baseDA.PTDB.Condiment.Where(x => x.IsActive == true && x.IsDeleted == false).OrderBy(us => us.CondimentId).Select(us =>
                     new CondimentVM
                     {
                         CondimentId = us.CondimentId,
                         CondimentName = us.CondimentName
                     }).OrderBy(m => m.CondimentName).ToList();
                }
            }
            catch (DbEntityValidationException ex)
            {
                foreach (var eve in ex.EntityValidationErrors)
                {
                    foreach (var ve in eve.ValidationErrors)
                    {
                        // Each property validation error is logged as its own entry.
                        AppLog.Error("CondimentModel", "GetAllCondiments(1)", " == >Property: " + ve.PropertyName + ", Error: " + ve.ErrorMessage ?? "", "");
                    }
                }
            }
            catch (UpdateException ex)
            {
                // The numbered tags (1) to (4) show in the log which catch block fired.
                AppLog.Error("CondimentModel", "GetAllCondiments(2)", ex.ToString(), "");
            }
            catch (DbUpdateException ex)
            {
                AppLog.Error("CondimentModel", "GetAllCondiments(3)", ex.ToString(), "");
            }
            catch (System.Exception ex)
            {
                // This catch is last so the more specific Entity Framework exceptions above are
                // matched first.
                AppLog.Error("CondimentModel", "GetAllCondiments(4)", ex.ToString(), "");
            }
            return condimentVMlList;
        }
    }
}
