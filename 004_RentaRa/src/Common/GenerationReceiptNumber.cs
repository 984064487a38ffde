/*
 * Builds the next receipt number from a prefix and a five-digit counter. The prefix is
 * PosHandler.PosNumber, the server's two-digit year and the culture's two-digit week. The counter
 * is one past the highest stored receipt with that prefix, or 00001 if none exists.
 */
using BriraDor;
using System.Linq;
using System.Threading;

namespace RentaRa.Common
{
    public static class GenerationReceiptNumber
    {
        #region Public Methods

        public static string GetNewReceiptNumber(BaseDA context)
        {
            var currentDate = ApplicationVariables.ServerDateTime;
            var ci = Thread.CurrentThread.CurrentCulture;
            // The week rule and first weekday come from the thread culture, so the same date can
            // yield different weeks.
            var currentWeekNumber = ci.Calendar.GetWeekOfYear(currentDate, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek).ToString("00");

            var substr = PosHandler.PosNumber + currentDate.ToString("yy") + currentWeekNumber;

            var lastReceiptNumber = (from m in context.PTDB.Orders
                                     where m.ReceiptNumber != null && m.ReceiptNumber != string.Empty
                                     where m.ReceiptNumber.Substring(0, 9) == substr
                                     orderby m.ReceiptNumber descending
                                     select m.ReceiptNumber).FirstOrDefault();

            string lastUsedReceiptNumberSequence;

            if (!string.IsNullOrEmpty(lastReceiptNumber))
            {
                // Reads the five characters after the nine-character prefix as the counter, so a
                // last counter of 00041 gives 00042.
                lastUsedReceiptNumberSequence = substr + (int.Parse(lastReceiptNumber.Substring(9, 5)) + 1).ToString().PadLeft(5, '0');
            }
            else
            {
                lastUsedReceiptNumberSequence = substr + "00001";
            }

            return lastUsedReceiptNumberSequence;
        }

        #endregion Public Methods
    }
}
