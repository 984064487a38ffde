using System;
using System.Linq;

namespace TelreVo.Common
{
    public class BaseDA
    {
        /// <summary>
        /// Last sync date of a table (SyncDetails), moved by the given hours so that the changes made while the last sync ran are fetched again;
        /// the default date when the table was never synchronised.
        /// </summary>
        protected DateTime GetLastSyncDate(string tableName, int hoursToAdd)
        {
            using (Controller controller = new Controller())
            {
                var lastSyncDate = controller.PTDB.SyncDetails.Where(p => p.TableName == tableName).Select(p => p.LastSyncDate).FirstOrDefault();
                return lastSyncDate.HasValue ? lastSyncDate.Value.AddHours(hoursToAdd) : CoreHelper.DefaultDateTime;
            }
        }
    }
}
