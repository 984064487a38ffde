/*
 * Reads unsynced cash settlements for one POS through Entity Framework and records the outcome of
 * each attempt to send one. GetCashSettlementByPosId picks the candidate rows, ordered by
 * settlement date: either one just-inserted settlement, or rows that are under the retry limit or
 * whose cooldown has passed. It turns each into a DTO with its breakdown lists attached.
 * UpdateCashSettlementSyncStatus then writes back either success, with the server's id, or a
 * bumped failure counter. It stamps SyncAttemptDate, which the first method's cooldown check
 * reads. Both methods catch exceptions and log them through AppLog instead of letting them reach
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TelreVo.Common;
using TelreVo.DTO;
using BriraDor;

namespace TelreVo.DAO
{
    /// <summary>
    /// Each method creates and disposes its own Controller, so no database context or tracked
    /// entity outlives a single call.
    /// </summary>
    public class CashSettlementDAO : BaseDA
    {
        /// <summary>
        /// totalCashSettlementToSync caps how many rows are returned, and syncAttemptInHours is the
        /// cooldown for rows at the retry limit. A positive insertedCashSettlementId replaces the
        /// retry rules with a match on that one id. The container is returned even when the query
        /// fails, with its list left unassigned.
        /// </summary>
        public CashSettlementListClass GetCashSettlementByPosId(int posId, int totalCashSettlementToSync, int maximumFailSyncAttemptCount, int syncAttemptInHours, int insertedCashSettlementId)
        {
            CashSettlementListClass cashSettlementData = new CashSettlementListClass();
            IList<CashSettlementDTO> totalCashSettlementList = null;
            using (Controller _context = new Controller())
            {
                try
                {
                    // Example with maximum 3 and 2 hours: rows with 0 to 2 failures always pass,
                    // and a row with exactly 3 passes only once 2 hours have gone by since
                    // SyncAttemptDate. When insertedCashSettlementId is positive, only that row
                    // can match, whatever its failure count, but it must still be unsynced and
                    // belong to posId. AsEnumerable after OrderBy keeps the filter and sort in SQL
                    // and moves the projection into memory, where JsonConvert and the TimeSpan
                    // construction run. Each child list is then its own query per settlement. Take
                    // comes after AsEnumerable, so the limit is applied in memory; because the
                    // sequence is lazy, child lists are built only for the rows taken.
                    totalCashSettlementList = _context.PTDB.CashSettlement.Where(p => p.IsSyncSuccess == false && p.PosId == posId)
                        .Where(cs => (insertedCashSettlementId > 0) ? cs.CashSettlementId == insertedCashSettlementId : cs.FailSyncAttemptCount < maximumFailSyncAttemptCount || (cs.FailSyncAttemptCount == maximumFailSyncAttemptCount && DateTime.Now >= System.Data.Entity.DbFunctions.AddHours(cs.SyncAttemptDate, syncAttemptInHours)))
                       .OrderBy(cs => cs.CashSettlementDate).AsEnumerable().Select(cs => new CashSettlementDTO
                       {
                           cashSettlementId = cs.CashSettlementId,
                           cashSettlementNumber = cs.CashSettlementNumber,
                           openingBalance = cs.OpeningBalance,
                           calculatedCashBalance = cs.CalculatedCashBalance,
                           countedCash = cs.CountedCash,
                           differenceInCashBalance = cs.DifferenceInCashBalance,
                           nightSafeCash = cs.NightSafeCash,
                           remainingCash = cs.RemainingCash,
                           cashWithdraw = cs.CashWithdraw,
                           issuedGiftCards = cs.IssuedGiftCards,
                           issuedGiftCardsTransactions = cs.IssuedGiftCardsTransactions,
                           issuedCreditNotesTransactions = cs.IssuedCreditNotesTransactions,
                           issuedCreditNotes = cs.IssuedCreditNotes,
                           signDate = cs.SignDate == null ? null : cs.SignDate.Value.Date.ToString("yyyy-MM-dd"),
                           signTime = new TimeSpan(cs.SignTime == null ? 0 : cs.SignTime.Value.Hours, cs.SignTime == null ? 0 : cs.SignTime.Value.Minutes, cs.SignTime == null ? 0 : cs.SignTime.Value.Seconds),
                           cashSettlementDate = cs.CashSettlementDate,
                           createdDateTime = cs.CreatedDateTime,
                           comments = cs.Comments,
                           posId = cs.PosId,
                           posUserId = cs.UserId,
                           userName = cs.UserName,
                           totalRoundOff = cs.TotalRoundOff,
                           sumTerminal = cs.SumTerminal,
                           sumTerminalManual = cs.SumTerminalManual,
                           tipsCashManual = cs.TipsCashManual,
                           tipsManualTerminalManual = cs.TipsManualTerminalManual,
                           tipsIntegratedTerminalManual = cs.TipsIntegratedTerminalManual,
                           tipsVippsIntegrated = cs.TipsVippsIntegrated,
                           sumTurnover = cs.SumTurnover,
                           sumVat = cs.SumVat,
                           sumReturnTurnover = cs.SumReturnTurnover,
                           sumReturnVat = cs.SumReturnVat,
                           terminalResponse = cs.TerminalResponse,
                           IsZReport = cs.IsZReport,
                           grandTotalSales = cs.GrandTotalSales,
                           grandTotalReturns = cs.GrandTotalReturns,
                           grandTotalNet = cs.GrandTotalNet,
                           sumNetTurnover = cs.SumNetTurnover,
                           sumNetVat = cs.SumNetVat,
                           totalCashWithdrawTransactionsAmount = cs.TotalCashWithdrawTransactionsAmount,
                           totalCashWithdrawTransactionsCount = cs.TotalCashWithdrawTransactionsCount,
                           totalCashDepositTransactionsAmount = cs.TotalCashDepositTransactionsAmount,
                           totalCashDepositTransactionsCount = cs.TotalCashDepositTransactionsCount,
                           prefillVouchersValue = cs.PrefillVouchersValue,
                           prefillVouchersTransactions = cs.PrefillVouchersTransactions,
                           linkedOrders = cs.LinkedOrders != null?JsonConvert.DeserializeObject<List<Guid>>(cs.LinkedOrders):null,

                           category_turnover = _context.PTDB.CategoryTurnover.Where(ct => ct.CashSettlementId == cs.CashSettlementId).Select(ct => new CategoryTurnoverDTO
                           {
                               cashSettlementId = ct.CashSettlementId,
                               categoryId = (int?)ct.CategoryId,
                               categoryName = ct.CategoryName,
                               vatRatePercent = ct.VatRatePercent ?? 0,
                               turnoverExclVat = ct.Turnover,
                               vat = ct.Vat,
                               totalProducts = ct.TotalProducts
                           }).ToList(),

                           category_wise_product_sales = _context.PTDB.CategoryWiseProductSales.Where(ct => ct.CashSettlementId == cs.CashSettlementId).Select(ct => new CategoryWiseProductSalesDTO
                           {
                               cashSettlementId = ct.CashSettlementId,
                               categoryId = (int?)ct.CategoryId,
                               categoryName = ct.CategoryName,
                               productId = (int?)ct.ProductId,
                               productName = ct.ProductName,
                               vatRatePercent = (float)ct.VatRatePercent,
                               turnoverExclVat = ct.Turnover,
                               vat = ct.Vat,
                               totalProducts = ct.TotalProducts,
                               sumTurnoverExclVat = ct.SumTurnover,
                               sumTotalProducts = ct.SumTotalProducts

                           }).ToList(),


                           payment_method_turnover = _context.PTDB.PaymentMethodTurnover.Where(pt => pt.CashSettlementId == cs.CashSettlementId).Select(pt => new PaymentMethodTurnoverDTO
                           {
                               cashSettlementId = pt.CashSettlementId,
                               paymentTypeId = pt.PaymentTypeId,
                               paymentType = pt.PaymentType,
                               amount = pt.Amount,
                               numberOfTransactions = pt.NumberOfTransactions
                           }).ToList(),

                           vat_turnover = _context.PTDB.VatTurnover.Where(vt => vt.CashSettlementId == cs.CashSettlementId).Select(vt => new VatTurnoverDTO
                           {
                               cashSettlementId = vt.CashSettlementId,
                               vatRateTitle = vt.VatRateTitle,
                               vatRatePercent = (float)vt.VatRatePercent,
                               turnoverExclVat = vt.Turnover,
                               vat = vt.Vat
                           }).ToList(),

                           return_vat_turnover = _context.PTDB.ReturnVatTurnover.Where(rvt => rvt.CashSettlementId == cs.CashSettlementId).Select(rvt => new ReturnVatTurnoverDTO
                           {
                               cashSettlementId = rvt.CashSettlementId,
                               vatRateTitle = rvt.VatRateTitle,
                               vatRatePercent = (float)rvt.VatRatePercent,
                               turnoverExclVat = rvt.Turnover,
                               vat = rvt.Vat,
                               totalProducts = rvt.TotalProducts
                           }).ToList(),

                           zreport_counters = _context.PTDB.ZReportCounters.Where(zrc => zrc.CashSettlementId == cs.CashSettlementId).Select(zrc => new ZReportCounterDTO
                           {
                               cashSettlementId = zrc.CashSettlementId,
                               counterCode = zrc.CounterCode,
                               counter = zrc.Counter,
                               value = zrc.Value
                           }).ToList(),

                           user_turnover = _context.PTDB.UserTurnover.Where(ut => ut.CashSettlementId == cs.CashSettlementId).Select(ut => new UserTurnoverDTO
                           {
                               cashSettlementId = ut.CashSettlementId,
                               userId = ut.UserId,
                               name = ut.Name,
                               turnoverExclVat = ut.Turnover,
                               vat = ut.Vat
                           }).ToList(),

                           net_turnover = _context.PTDB.NetTurnover.Where(nt => nt.CashSettlementId == cs.CashSettlementId).Select(nt => new NetTurnoverDTO
                           {
                               cashSettlementId = nt.CashSettlementId,
                               vatRateTitle = nt.VatRateTitle,
                               vatRatePercent = (float)nt.VatRatePercent,
                               turnoverExclVat = nt.Turnover,
                               vat = nt.Vat
                           }).ToList(),

                           cash_transactions = _context.PTDB.CashTransactions.Where(ct => ct.CashSettlementId == cs.CashSettlementId).Select(ct => new CashTransactionsDTO
                           {
                               cashSettlementId = ct.CashSettlementId,
                               amount = (decimal?)ct.Amount,
                               description = ct.Description,
                               createdDateTime = ct.CreatedDateTime,
                               userId = ct.UserId
                           }).ToList(),

                           card_provider_transations = _context.PTDB.CardProviders.Where(cp => cp.CashSettlementId == cs.CashSettlementId).Select(cp => new CardProvidersDTO
                           {
                               cashSettlementId = cp.CashSettlementId,
                               amount = cp.Amount,
                               cardProviderName = cp.CardProviderName,
                               numberOfTransactions = cp.NumberOfTransactions,
                           }).ToList()

                       }).Take(totalCashSettlementToSync).ToList();
                    if (totalCashSettlementList != null)
                    {
                        // The list is assigned only on success. Any exception above skips this
                        // line and leaves the container as it was first created.
                        cashSettlementData.cashSettlementData = totalCashSettlementList;
                    }
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException e)
                {
                    // Validation errors are logged one entry per failing property, each carrying
                    // the property name and message.
                    foreach (var eve in e.EntityValidationErrors)
                    {
                        foreach (var ve in eve.ValidationErrors)
                        {
                            AppLog.Error("CashSettlementDAO", "GetCashSettlementByPosId(1)", " == >" + "Property: " + ve.PropertyName + ", Error: " + ve.ErrorMessage ?? "", "");
                        }
                    }
                }
                catch (System.Data.Entity.Core.UpdateException ex)
                {
                    // The numeric suffixes (1) to (4) in the method tag tell which catch handled
                    // the failure when reading the log.
                    AppLog.Error("CashSettlementDAO", "GetCashSettlementByPosId(2)",ex.ToString(), "");
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    AppLog.Error("CashSettlementDAO", "GetCashSettlementByPosId(3)",ex.ToString(), "");
                }
                catch (Exception ex)
                {
                    AppLog.Error("CashSettlementDAO", "GetCashSettlementByPosId(4)", ex.ToString(), "");
                }
            }
            // Returned whether or not the query succeeded, so callers must check the contained
            // list rather than the container.
            return cashSettlementData;
        }

        /// <summary>
        /// Returns true whenever no exception occurred, including when no row has cashSettlementId,
        /// in which case nothing is written. Returns false only after a logged exception, and then
        /// no change is saved.
        /// </summary>
        public Boolean UpdateCashSettlementSyncStatus(CashSettlementReponse syncCashSettlementResponse, int cashSettlementId, int maxAttempt)
        {
            Boolean isSynced = false;
            using (Controller _context = new Controller())
            {
                try
                {
                    // SingleOrDefault throws if more than one row shares the id; that failure is
                    // caught below and returns false.
                    var cashSettlement = _context.PTDB.CashSettlement.Where(cs => cs.CashSettlementId == cashSettlementId).SingleOrDefault();
                    if (cashSettlement != null)
                    {
                        if (syncCashSettlementResponse.status)
                        {
                            // Setting IsSyncSuccess removes the row from
                            // GetCashSettlementByPosId's filter, so it is not sent again.
                            cashSettlement.IsSyncSuccess = true;
                            cashSettlement.ServerCashSettlementId = syncCashSettlementResponse.cashSettlementId;
                        }
                        else
                        {
                            // Reaching the limit resets the counter to 1 instead of going past it.
                            // With maxAttempt 3, a failed attempt at count 3 (allowed after the
                            // cooldown) sets 1, and later failures move it to 2 and then 3. So
                            // each cooldown opens three more attempts before the row waits again.
                            // This only works if maxAttempt matches the limit the query uses.
                            if (cashSettlement.FailSyncAttemptCount == maxAttempt)
                            {
                                cashSettlement.FailSyncAttemptCount = 1;
                            }
                            else
                            {
                                // Convert.ToByte throws once the count would pass 255. The catch
                                // then returns false, and the attempt date is not saved.
                                cashSettlement.FailSyncAttemptCount = Convert.ToByte((cashSettlement.FailSyncAttemptCount) + 1);
                            }
                        }
                        // Stamped on both success and failure; the cooldown in
                        // GetCashSettlementByPosId is measured from this time.
                        cashSettlement.SyncAttemptDate = DateTime.Now;
                        // One SaveChanges persists the status or counter together with the attempt
                        // date, so they change together or not at all.
                        _context.PTDB.SaveChanges();
                    }
                    // Reached only when nothing above threw, including the case where no matching
                    // row was found.
                    isSynced = true;
                }
                catch (Exception ex)
                {
                    AppLog.Error("CashSettlementDAO", "UpdateCashSettlementSyncStatus", ex.ToString(), "");
                }
            }
            return isSynced;
        }
    }
}
