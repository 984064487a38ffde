/*
 * Adds reconciliation totals and per-provider rows to the shared terminal header.
 */
using System.Collections.Generic;

namespace RentaRa.Model
{
    public class TerminalReconciliationInfoVerifone : VerifoneTerminalInfo
    {
        public string TotalCount { get; set; }
        public string TotalAmount { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until assigned.
        /// </summary>
        public List<CardProviderReconciliationVerifoneInfo> CardProvidersInfos { get; set; }
    }
}
