using System;
using System.Collections.Generic;
using System.Globalization;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.Model
{
    /// <summary>
    /// The electronic journal of the POS (Journal): every event of the sales screen, with the user and the time.
    /// </summary>
    public class JournalModel
    {
        public void InsertJournalEvent(string eventCode, string eventText, int userId)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    baseDA.PTDB.Journal.Add(new Journal
                    {
                        EventCode = eventCode,
                        EventText = eventText,
                        UserId = userId,
                        PosId = PosHandler.PosId,
                        CreatedDateTime = ApplicationVariables.ServerDateTime
                    });
                    baseDA.PTDB.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("JournalModel", "InsertJournalEvent", ex.ToString(), "");
            }
        }

        /// <summary>
        /// One journal event per basket line that an operation moved (for example "Inserted to" "Hold orders").
        /// </summary>
        public void JournalProductsOperationEventsInsertion(string place, string operation, int userId, List<TilesVM> tiles)
        {
            foreach (var tile in tiles)
            {
                InsertJournalEvent("Other", operation + " " + place + ": Product Id: " + tile.ProductId + ", Product Name: " + tile.ProductName +
                    ", Quantity: " + tile.Quantity.ToString("G29", CultureInfo.CurrentCulture), userId);
            }
        }
    }
}
