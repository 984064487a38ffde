/*
 * Turns the plain-text printout of a Verifone card terminal into reconciliation and Z-report
 * objects. GetTerminalInfoStrings splits the printout into non-blank lines, and that list is then
 * given to ConvertListOfStringsToTerminalReconciliationInfoVerifone or
 * ConvertListOfStringsToTerminalZReportInfo. Each converter reads header fields from fixed line
 * positions and cuts out the card-provider section. A Separate… helper splits that section into
 * per-provider blocks, and a matching Get…Info helper maps each block. Parsing depends on the
 * printout layout: values after a colon or after the first space, and a 20-character column width.
 * Lines that break these positions can throw index or range exceptions.
 */
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.Model
{
    /// <summary>
    /// Holds no state, so one instance can parse any number of printouts.
    /// </summary>
    public class InfoFromVerifoneParser
    {
        /// <summary>
        /// Method that deletes all empty elements from a string and returns only the filled ones into a List
        /// </summary>
        /// <param name="plainTextPrint"></param>
        /// <returns></returns>
        public List<string> GetTerminalInfoStrings(string plainTextPrint)
        {
            // Splitting on both '\r' and '\n' with RemoveEmptyEntries drops the empty piece that a
            // "\r\n" pair would otherwise leave between them. A null printout throws here.
            List<string> responseInList = plainTextPrint.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            for (int i = 0; i < responseInList.Count; i++)
            {
                // Lines made only of spaces survive the split, so they are removed here. After
                // RemoveAt, i is stepped back because the following line has shifted into slot i
                // and must still be checked.
                if (string.IsNullOrWhiteSpace(responseInList[i]))
                {
                    responseInList.RemoveAt(i);
                    i--;
                }
            }
            return responseInList;
        }

        /// <summary>
        /// Method that creates TerminalReconciliationInfoVerifone object from a List of strings - list is created from the return result of the Verifone terminal
        /// </summary>
        /// <param name="terminalResponse"></param>
        /// <returns></returns>
        public TerminalReconciliationInfoVerifone ConvertListOfStringsToTerminalReconciliationInfoVerifone(List<string> terminalResponse)
        {
            TerminalReconciliationInfoVerifone response = new TerminalReconciliationInfoVerifone()
            {
                Department = terminalResponse[0],
                Address = terminalResponse[1],
                City = terminalResponse[2],
                Phone = terminalResponse[3].Substring(terminalResponse[3].IndexOf(':') + 1).Trim(),
                OrganisationNumber = terminalResponse[4].Substring(terminalResponse[4].IndexOf(':') + 1).Trim(),
                BaxNumber = terminalResponse[5].Substring(terminalResponse[5].IndexOf(':') + 1).Trim(),
                Date = terminalResponse[6].Substring(0, 10).Trim(),
                Time = terminalResponse[6].Substring(terminalResponse[6].IndexOf(' ') + 1).Trim(),
                Currency = terminalResponse[7].Substring(terminalResponse[7].IndexOf(':') + 1).Trim()
            };
            // The first line holding 20 asterisks ends the provider section and starts the totals.
            // If there is none, FindIndex returns -1 and the GetRange below throws.
            int indexOfFirstStars = terminalResponse.FindIndex(x => x.Contains(new string('*', 20)));
            List<string> providersInfo = terminalResponse.GetRange(8, indexOfFirstStars - 8);
            List<List<string>> separatedProvidersInfoListOfLists = SeparateProvidersReconciliation(providersInfo);
            response.CardProvidersInfos = GetCardProvidersReconciliationInfo(separatedProvidersInfoListOfLists);
            // The two totals sit in the lines right after the asterisk line, with the value
            // starting at character 20. A shorter line throws.
            response.TotalAmount = terminalResponse[indexOfFirstStars + 1].Substring(20).Trim();
            response.TotalCount = terminalResponse[indexOfFirstStars + 2].Substring(20).Trim();
            response.Comment = terminalResponse.GetRange(indexOfFirstStars + 3, terminalResponse.Count - (indexOfFirstStars + 3)).Aggregate((x, y) => x + " " + y);

            return response;
        }
        /// <summary>
        /// Method that creates list of CardProviderReconciliationVerifoneInfo from a list of List of strings and returns it.
        /// Default List of List of strings is already created and separated from the whole result created from the Verifone terminal.
        /// </summary>
        /// <param name="providersLists"></param>
        /// <returns>List<CardProviderReconciliationVerifoneInfo>.</returns>
        private List<CardProviderReconciliationVerifoneInfo> GetCardProvidersReconciliationInfo(List<List<string>> providersLists)
        {
            List<CardProviderReconciliationVerifoneInfo> response = new List<CardProviderReconciliationVerifoneInfo>();
            foreach (var providerInfoLines in providersLists)
            {
                CardProviderReconciliationVerifoneInfo providerInfo = new CardProviderReconciliationVerifoneInfo();
                // Each block is the three lines built by SeparateProvidersReconciliation: the
                // session number after the colon, then a line holding the provider name and count,
                // then a line whose amount starts at character 20.
                providerInfo.SessionNumber = providerInfoLines[0].Substring(providerInfoLines[0].IndexOf(':') + 1).Trim();
                // The first 20 characters form the name column and the rest the count, so the line
                // must be at least 20 characters long.
                providerInfo.ProviderName = providerInfoLines[1].Substring(0, 20).Trim();
                providerInfo.ProviderCount = providerInfoLines[1].Substring(20).Trim();
                providerInfo.ProviderNOK = providerInfoLines[2].Substring(20).Trim();
                response.Add(providerInfo);
            }
            return response;
        }
        /// <summary>
        /// Separates Provider
        /// </summary>
        /// <param name="providerInfoList"></param>
        /// <returns></returns>
        private List<List<string>> SeparateProvidersReconciliation(List<string> providerInfoList)
        {
            List<List<string>> providersList = new List<List<string>>();
            for (int i = 0; i < providerInfoList.Count; i++)
            {
                // A block starts at any line containing "SESJON:" and takes that line plus the
                // next two; lines between blocks are skipped. The index is not advanced past the
                // block, so the next two lines are also tested for the marker. A marker in one of
                // the last two lines throws, since i + 1 or i + 2 is out of range.
                if (providerInfoList[i].Contains("SESJON:"))
                {
                    List<string> currentProvider = new List<string>();
                    currentProvider.Add(providerInfoList[i]);
                    currentProvider.Add(providerInfoList[i + 1]);
                    currentProvider.Add(providerInfoList[i + 2]);
                    providersList.Add(currentProvider);
                }
            }
            return providersList;
        }


        /// <summary>
        /// Method that creates TerminalZReportInfoVerifone object from a List of strings - list is created from the return result of the Verifone terminal
        /// </summary>
        /// <param name="terminalResponse"></param>
        /// <returns></returns>
        public TerminalZReportInfoVerifone ConvertListOfStringsToTerminalZReportInfo(List<string> terminalResponse)
        {
            TerminalZReportInfoVerifone response = new TerminalZReportInfoVerifone();

            // The header length varies, so the "Z Rapport" line is the anchor: the date/time line
            // sits just before it, and the previous-report and currency lines sit after it. If it
            // is missing, FindIndex gives -1 and reading at indexOfZRaport - 1 throws.
            int indexOfZRaport = terminalResponse.FindIndex(x => x.Contains("Z Rapport"));
            response.Department = terminalResponse[0];
            response.Address = terminalResponse[1];
            response.City = terminalResponse[2];

            // Lines between the city and the anchor are matched by label, so the phone,
            // organisation and BAX lines may come in any order. A missing label leaves its
            // property unset. Because of the else-if chain, a line is assigned only to the first
            // label it contains.
            for (int i = 3; i < indexOfZRaport; i++)
            {
                if (terminalResponse[i].Contains("BAX:"))
                {
                    response.BaxNumber = terminalResponse[i].Substring(terminalResponse[i].IndexOf(':') + 1).Trim();
                }
                else if (terminalResponse[i].Contains("Tlf.:"))
                {
                    response.Phone = terminalResponse[i].Substring(terminalResponse[i].IndexOf(':') + 1).Trim();
                }
                else if (terminalResponse[i].Contains("Org. Nr:"))
                {
                    response.OrganisationNumber = terminalResponse[i].Substring(terminalResponse[i].IndexOf(':') + 1).Trim();
                }
            }

            // As in the reconciliation report, the date is the first 10 characters and the time is
            // the text after the first space.
            response.Date = terminalResponse[indexOfZRaport - 1].Substring(0, 10).Trim();
            response.Time = terminalResponse[indexOfZRaport - 1].Substring((terminalResponse[indexOfZRaport - 1].IndexOf(' ') + 1)).Trim();
            response.OperationName = terminalResponse[indexOfZRaport].Trim();
            // The previous report's date and time start at character 20 of the line after the
            // anchor.
            response.PreviousReportDateTime = terminalResponse[indexOfZRaport + 1].Substring(20).Trim();

            List<string> providerInfoLines;
            // The currency line is optional; when it is present, the provider section starts one
            // line later.
            if (terminalResponse[indexOfZRaport + 2].Contains("VALUTA:"))
            {
                response.Currency = terminalResponse[indexOfZRaport + 2].Substring(terminalResponse[indexOfZRaport + 2].IndexOf(':') + 1).Trim();
                providerInfoLines = terminalResponse.GetRange(indexOfZRaport + 3, terminalResponse.Count - (indexOfZRaport + 3));
            }
            else
            {
                providerInfoLines = terminalResponse.GetRange(indexOfZRaport + 2, terminalResponse.Count - (indexOfZRaport + 2));
            }
            List<List<string>> separatedProviderInfoListOfLists = SeparateProvidersZReport(providerInfoLines);
            response.CardProviderInfos = GetCardProvidersZReportInfo(separatedProviderInfoListOfLists);


            return response;
        }
        /// <summary>
        /// Method that creates list of CardProviderZReportVerifoneInfo from a list of List of strings and returns it.
        /// Default List of List of strings is already created and separated from the whole result created from the Verifone terminal.
        /// </summary>
        /// <param name="providersLists"></param>
        /// <returns>List<CardProviderZReportVerifoneInfo>.</returns>
        private List<CardProviderZReportVerifoneInfo> GetCardProvidersZReportInfo(List<List<string>> providersLists)
        {
            List<CardProviderZReportVerifoneInfo> response = new List<CardProviderZReportVerifoneInfo>();
            foreach (var providerInfoLines in providersLists)
            {
                CardProviderZReportVerifoneInfo providerInfo = new CardProviderZReportVerifoneInfo();
                providerInfo.Name = providerInfoLines[0];
                // List.Contains compares whole lines, so these flags are true only when some line
                // equals exactly "NoCVM" or "Pin". A line that merely includes the word does not
                // count.
                bool isDoubleCVM = providerInfoLines.Contains("NoCVM") && providerInfoLines.Contains("Pin");
                bool isPinCVM = providerInfoLines.Contains("Pin");
                // The block's line count, separator line included, selects its layout. Counts are
                // read after the first colon of a line, and amounts after the first space of the
                // line that follows.
                switch (providerInfoLines.Count)
                {
                    // A four-line block carries no transactions, so the totals are set to zero
                    // strings.
                    case 4:
                        providerInfo.CountOfLines = 4;
                        providerInfo.IsDoubleCVM = false;
                        providerInfo.Total = "0";
                        providerInfo.TotalNOK = "0.00";
                        break;
                    // Eight lines hold returns only: returns at 2–3 and totals at 5–6.
                    case 8:
                        providerInfo.CountOfLines = 8;
                        providerInfo.IsDoubleCVM = false;
                        providerInfo.AmountOfReturns = providerInfoLines[2].Substring(providerInfoLines[2].IndexOf(':') + 1).Trim();
                        providerInfo.ReturnNOK = providerInfoLines[3].Substring(providerInfoLines[3].IndexOf(' ') + 1).Trim();
                        providerInfo.Total = providerInfoLines[5].Substring(providerInfoLines[5].IndexOf(':') + 1).Trim();
                        providerInfo.TotalNOK = providerInfoLines[6].Substring(providerInfoLines[6].IndexOf(' ') + 1).Trim();
                        break;
                    // Twelve lines hold purchases only, with totals at 5–6 and a single CVM pair
                    // at 9–10. That pair is stored as Pin when a line equals "Pin", and as NoCVM
                    // otherwise.
                    case 12:
                        providerInfo.CountOfLines = 12;
                        providerInfo.IsDoubleCVM = false;
                        providerInfo.AmountOfPurchases = providerInfoLines[2].Substring(providerInfoLines[2].IndexOf(':') + 1).Trim();
                        providerInfo.PurchaseNOK = providerInfoLines[3].Substring(providerInfoLines[3].IndexOf(' ') + 1).Trim();
                        providerInfo.Total = providerInfoLines[5].Substring(providerInfoLines[5].IndexOf(':') + 1).Trim();
                        providerInfo.TotalNOK = providerInfoLines[6].Substring(providerInfoLines[6].IndexOf(' ') + 1).Trim();
                        if (isPinCVM)
                        {
                            providerInfo.PinCVM = providerInfoLines[9].Substring(providerInfoLines[9].IndexOf(':') + 1).Trim();
                            providerInfo.PinCVMNOK = providerInfoLines[10].Substring(providerInfoLines[10].IndexOf(' ') + 1).Trim();
                        }
                        else
                        {
                            providerInfo.NoCVM = providerInfoLines[9].Substring(providerInfoLines[9].IndexOf(':') + 1).Trim();
                            providerInfo.NoCVMNOK = providerInfoLines[10].Substring(providerInfoLines[10].IndexOf(' ') + 1).Trim();
                        }
                        break;
                    case 14:
                        // Fourteen lines fit two layouts. With both CVM lines, it is purchases
                        // plus Pin at 9–10 and NoCVM at 11–12. Otherwise it is purchases and
                        // returns, with totals at 7–8 and one CVM pair at 11–12.
                        if (isDoubleCVM)
                        {
                            providerInfo.CountOfLines = 14;
                            providerInfo.IsDoubleCVM = true;
                            providerInfo.AmountOfPurchases = providerInfoLines[2].Substring(providerInfoLines[2].IndexOf(':') + 1).Trim();
                            providerInfo.PurchaseNOK = providerInfoLines[3].Substring(providerInfoLines[3].IndexOf(' ') + 1).Trim();
                            providerInfo.Total = providerInfoLines[5].Substring(providerInfoLines[5].IndexOf(':') + 1).Trim();
                            providerInfo.TotalNOK = providerInfoLines[6].Substring(providerInfoLines[6].IndexOf(' ') + 1).Trim();
                            providerInfo.PinCVM = providerInfoLines[9].Substring(providerInfoLines[9].IndexOf(':') + 1).Trim();
                            providerInfo.PinCVMNOK = providerInfoLines[10].Substring(providerInfoLines[10].IndexOf(' ') + 1).Trim();
                            providerInfo.NoCVM = providerInfoLines[11].Substring(providerInfoLines[11].IndexOf(':') + 1).Trim();
                            providerInfo.NoCVMNOK = providerInfoLines[12].Substring(providerInfoLines[12].IndexOf(' ') + 1).Trim();
                        }
                        else if (!isDoubleCVM)
                        {
                            providerInfo.CountOfLines = 14;
                            providerInfo.IsDoubleCVM = false;
                            providerInfo.AmountOfPurchases = providerInfoLines[2].Substring(providerInfoLines[2].IndexOf(':') + 1).Trim();
                            providerInfo.PurchaseNOK = providerInfoLines[3].Substring(providerInfoLines[3].IndexOf(' ') + 1).Trim();
                            providerInfo.AmountOfReturns = providerInfoLines[4].Substring(providerInfoLines[4].IndexOf(':') + 1).Trim();
                            providerInfo.ReturnNOK = providerInfoLines[5].Substring(providerInfoLines[5].IndexOf(' ') + 1).Trim();
                            providerInfo.Total = providerInfoLines[7].Substring(providerInfoLines[7].IndexOf(':') + 1).Trim();
                            providerInfo.TotalNOK = providerInfoLines[8].Substring(providerInfoLines[8].IndexOf(' ') + 1).Trim();
                            if (isPinCVM)
                            {
                                providerInfo.PinCVM = providerInfoLines[11].Substring(providerInfoLines[11].IndexOf(':') + 1).Trim();
                                providerInfo.PinCVMNOK = providerInfoLines[12].Substring(providerInfoLines[12].IndexOf(' ') + 1).Trim();
                            }
                            else
                            {
                                providerInfo.NoCVM = providerInfoLines[11].Substring(providerInfoLines[11].IndexOf(':') + 1).Trim();
                                providerInfo.NoCVMNOK = providerInfoLines[12].Substring(providerInfoLines[12].IndexOf(' ') + 1).Trim();
                            }
                        }
                        break;
                    // Sixteen lines hold purchases, returns, totals at 7–8, Pin at 11–12 and NoCVM
                    // at 13–14. IsDoubleCVM is set without consulting the flags.
                    case 16:
                        providerInfo.CountOfLines = 16;
                        providerInfo.IsDoubleCVM = true;
                        providerInfo.AmountOfPurchases = providerInfoLines[2].Substring(providerInfoLines[2].IndexOf(':') + 1).Trim();
                        providerInfo.PurchaseNOK = providerInfoLines[3].Substring(providerInfoLines[3].IndexOf(' ') + 1).Trim();
                        providerInfo.AmountOfReturns = providerInfoLines[4].Substring(providerInfoLines[4].IndexOf(':') + 1).Trim();
                        providerInfo.ReturnNOK = providerInfoLines[5].Substring(providerInfoLines[5].IndexOf(' ') + 1).Trim();
                        providerInfo.Total = providerInfoLines[7].Substring(providerInfoLines[7].IndexOf(':') + 1).Trim();
                        providerInfo.TotalNOK = providerInfoLines[8].Substring(providerInfoLines[8].IndexOf(' ') + 1).Trim();
                        providerInfo.PinCVM = providerInfoLines[11].Substring(providerInfoLines[11].IndexOf(':') + 1).Trim();
                        providerInfo.PinCVMNOK = providerInfoLines[12].Substring(providerInfoLines[12].IndexOf(' ') + 1).Trim();
                        providerInfo.NoCVM = providerInfoLines[13].Substring(providerInfoLines[13].IndexOf(':') + 1).Trim();
                        providerInfo.NoCVMNOK = providerInfoLines[14].Substring(providerInfoLines[14].IndexOf(' ') + 1).Trim();
                        break;
                    // These lengths fill only Name and leave CountOfLines at its default, yet the
                    // object is still added to the result.
                    case 13:
                        break;
                    case 15:
                        break;
                    default:
                        break;
                }
                response.Add(providerInfo);
            }
            return response;
        }

        /// <summary>
        /// Method makes dictionary of keys and values, where keys are indexes of the beginnings of provider info blocks,
        /// and values are indexes of the last element of provider info blocks and separates the blocks of strings that represent
        /// the verifone card provider result into List of List of strings 
        /// </summary>
        /// <param name="providerInfoList"></param>
        /// <returns></returns>
        private List<List<string>> SeparateProvidersZReport(List<string> providerInfoList)
        {
            // Maps each block's start index to the index of the separator line that closes it.
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            int index = 0;
            int lastIndex = 0;
            bool nextIsStart = false;
            for (int i = 0; i < providerInfoList.Count; i++)
            {
                // The line after a separator starts the next block. This check runs before the
                // separator test, so each separator stays in the block it closes.
                if (nextIsStart)
                {
                    index = lastIndex = lastIndex + 1;
                    nextIsStart = false;
                }
                // Trace: separators at 3 and 11 give entries (0,3) and (4,11), which are blocks of
                // 4 and 8 lines. Start keys only increase, so Dictionary.Add never meets a
                // duplicate key.
                if (providerInfoList[i].Contains("======================"))
                {
                    lastIndex = i;
                    dictionary.Add(index, lastIndex);
                    nextIsStart = true;
                }
            }

            List<List<string>> providersListOfLists = new List<List<string>>();
            // Lines after the last separator belong to no entry and are dropped.
            foreach (var item in dictionary)
            {
                // Value - Key + 1 makes the range include the separator, which is why the layout
                // counts in GetCardProvidersZReportInfo include it.
                List<string> currentProviderInfo = providerInfoList.GetRange(item.Key, item.Value - item.Key + 1);
                providersListOfLists.Add(currentProviderInfo);
            }

            return providersListOfLists;
        }
    }
}
