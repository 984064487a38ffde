/*
 * Adds a Z-report's operation name, previous report time and per-provider rows to the terminal
 * header.
 */
using System.Collections.Generic;

namespace RentaRa.Model
{
    public class TerminalZReportInfoVerifone : VerifoneTerminalInfo
    {
        public string OperationName { get; set; }
        public string PreviousReportDateTime { get; set; }
        public List<CardProviderZReportVerifoneInfo> CardProviderInfos { get; set; }
    }
}
