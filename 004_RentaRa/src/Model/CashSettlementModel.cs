using System;
using System.Linq;
using BriraDor;
using RentaRa.Common;

namespace RentaRa.Model
{
    /// <summary>
    /// The cash register's counters (CashRegisterCounters) that the next Z report (cash settlement) takes up.
    /// </summary>
    public class CashSettlementModel
    {
        /// <summary>
        /// Adds count and value to the counter of counterCode (a counter the database lacks is started).
        /// </summary>
        public void InsertZReportCounters(string counterCode, int count, int userId, decimal value = 0)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    var counter = baseDA.PTDB.CashRegisterCounters.FirstOrDefault(c => c.CounterCode == counterCode);
                    if (counter == null)
                    {
                        counter = new CashRegisterCounters { CounterCode = counterCode };
                        baseDA.PTDB.CashRegisterCounters.Add(counter);
                    }

                    counter.Counter += count;
                    counter.Value = (counter.Value ?? 0) + value;
                    counter.UpdatedBy = userId;
                    counter.UpdatedDateTime = ApplicationVariables.ServerDateTime;
                    baseDA.PTDB.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CashSettlementModel", "InsertZReportCounters", ex.ToString(), "");
            }
        }
    }
}
