using System;
using System.Collections.Generic;
using System.Linq;
using Verifone.Vim.Api.Common.Print;
using Verifone.Vim.Api.Common.TextFormatting;
using Verifone.Vim.Api.Parameters.PrintParameters;
using RentaRa.Model.VM;
using BriraDor;
using RentaRa.ViewModel.ViewModel;

namespace RentaRa.Common
{
    internal partial class CashSettlementReport : Receipt
    {
        private LanguageDataViewModel _langDataVM;

        private void AddMiscellaneousVatV500m(Builder builder, CashSettlement cashSettlementDetails)
        {
            if (cashSettlementDetails == null)
            {
                return;
            }

            if ((!(cashSettlementDetails.IssuedCreditNotesTransactions > 0))&&
                (!(cashSettlementDetails.IssuedGiftCardsTransactions > 0))&&
                (!(cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0)) &&
                (!(cashSettlementDetails.TotalCashDepositTransactionsCount > 0))&&
                (!(cashSettlementDetails.PrefillVouchersTransactions > 0))
                )
            {
                return;
            }

            builder.AddPrintElement(
            new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                    "Miscellaneous").EndOfLineFlag(true).Build());
            

                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                        .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            "Miscell.".PadRight(9) + "Antall".PadLeft(6) + "Beløp".PadLeft(14)).EndOfLineFlag(
                            true).Build());

                if (cashSettlementDetails.IssuedCreditNotesTransactions > 0)
                {
                    string cashLinetext =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("CreditNotePaymentTypeRpt", "Tilgodelapp") + "(" + 
                                                                      _langDataVM.GetLangDictValue("Sold", "Sold") + ")", 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            cashLinetext.PadRight(9) + cashSettlementDetails.IssuedCreditNotesTransactions.ToString().PadLeft(6) + cashSettlementDetails.IssuedCreditNotes.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

                if (cashSettlementDetails.IssuedGiftCardsTransactions > 0)
                {
                    string kortLineText =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("GiftCardPaymentTypeRpt", "Gavekort") + "(" + 
                                                                                    _langDataVM.GetLangDictValue("Sold", "Sold") + ")", 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            kortLineText.PadRight(9) + cashSettlementDetails.IssuedGiftCardsTransactions.ToString().PadLeft(6) + cashSettlementDetails.IssuedGiftCards.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

                if (cashSettlementDetails.TotalCashWithdrawTransactionsCount > 0)
                {
                    string kortLineText =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("CashWithdraw", "Cash Withdraw"), 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            kortLineText.PadRight(9) + cashSettlementDetails.TotalCashWithdrawTransactionsCount.ToString().PadLeft(6) + cashSettlementDetails.TotalCashWithdrawTransactionsAmount.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

                if (cashSettlementDetails.TotalCashDepositTransactionsCount > 0)
                {
                    string kortLineText =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("CashDeposit", "Cash Deposit"), 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            kortLineText.PadRight(9) + cashSettlementDetails.TotalCashDepositTransactionsCount.ToString().PadLeft(6) + cashSettlementDetails.TotalCashDepositTransactionsAmount.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

                if (cashSettlementDetails.PrefillVouchersTransactions > 0)
                {
                    string kortLineText =  CutStringToVerifonePrinterLine(_langDataVM.GetLangDictValue("PrefillVoucher", "Påfylling kundekort"), 9);

                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            kortLineText.PadRight(9) + cashSettlementDetails.PrefillVouchersTransactions.ToString().PadLeft(6) + cashSettlementDetails.PrefillVouchersValue.Value.ToString("0.00").PadLeft(14)).EndOfLineFlag(
                            true).Build());
                }

        }



        private void AddSellerVatV400m(Builder builder,
            List<UserTurnover> listUserTurnover)
        {

            if (listUserTurnover == null || listUserTurnover.Count <= 0)
            {
                return;
            }

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Brukere").EndOfLineFlag(true).Build());

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        "Brukere".PadRight(9) + "MVA".PadLeft(9) + "Total+MVA".PadLeft(11)).EndOfLineFlag(
                        true).Build());

            foreach (var sellerLine in listUserTurnover)
            {
                string sellerName = CutStringToVerifonePrinterLine(sellerLine.Name, 9);


                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        sellerName.PadRight(9)
                        + Math.Round(sellerLine.Vat.Value, 2).ToString("0.00").PadLeft(9)
                        + (Math.Round(sellerLine.Turnover.Value, 2) + Math.Round(sellerLine.Vat.Value, 2))
                        .ToString("0.00").PadLeft(11)).EndOfLineFlag(
                        true).Build());
            }

        }



        private void AddCategoryVatV400m(Builder builder,
            List<CategoryTurnover> listCategoryTurnOverDetails)
        {
            if (listCategoryTurnOverDetails == null || listCategoryTurnOverDetails.Count <= 0)
            {
                return;
            }


            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Kategori").EndOfLineFlag(true).Build());

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        "Kategori".PadRight(9) + "MVA".PadLeft(9) + "Total+MVA".PadLeft(11)).EndOfLineFlag(
                        true).Build());

            foreach (var categoryLine in listCategoryTurnOverDetails)
            {
                string catName = CutStringToVerifonePrinterLine(categoryLine.CategoryName, 9);
                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        catName.PadRight(9)
                        + Math.Round(categoryLine.Vat.Value, 2).ToString("0.00").PadLeft(9)
                        + (Math.Round(categoryLine.Turnover.Value, 2) + Math.Round(categoryLine.Vat.Value, 2))
                        .ToString("0.00").PadLeft(11)).EndOfLineFlag(
                        true).Build());

                if (categoryLine.VatRatePercent != null)
                {
                    builder.AddPrintElement(
                        new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                            TextStyle(TextStyle.Normal).TextWidth(
                                TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                            ("(" + Convert.ToDouble(categoryLine.VatRatePercent).ToString("0.00") + ")").PadRight(9)+
                            ("(" + categoryLine.TotalProducts + ")").PadLeft(9)
                        ).EndOfLineFlag(
                            true).Build());
                }
            }

        }




        private void AddPaymentTypesInfoV400m(Builder builder,
            List<PaymentMethodTurnover> listPaymentWiseTurnover)
        {
            if (listPaymentWiseTurnover == null || listPaymentWiseTurnover.Count <= 0)
            {
                return;
            }

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Betalings").EndOfLineFlag(true).Build());

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        "Betaling".PadRight(9) + "Antall".PadLeft(6) + "Beløp".PadLeft(14)).EndOfLineFlag(
                        true).Build());

            foreach (var payment in listPaymentWiseTurnover)
            {

                if (payment.PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("TerminalPaymentTypeRpt", "Terminal");
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("CashPaymentTypeRpt", "Kontant"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.GiftVoucherPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("GiftCardPaymentTypeRpt", "Gavekort"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.CreditNotePaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentTypeRpt", "Tilgodelapp"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("Invoice", "Faktura"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.CustomerVoucherPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("VoucherCode", "CUSTOMER VOUCHER"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.TipsPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("Tips", "Tips"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.TipsCashPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("TipsCash", "Tips (Cash)"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.TipsManualTerminalPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("TipsManualTerminal", "Tips (Manual Terminal)"); ;
                }
                else if (payment.PaymentTypeId == PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId)
                {
                    payment.PaymentType = _langDataVM.GetLangDictValue("TipsIntegratedTerminal", "Tips (Integrated Terminal)"); ;
                }
                else if (ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == payment.PaymentTypeId).Any())
                {
                    payment.PaymentType = ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == payment.PaymentTypeId).Select(x => x.PaymentMethodName).FirstOrDefault();
                }
                var numOfTra = payment.NumberOfTransactions.HasValue ? payment.NumberOfTransactions.Value.ToString().PadLeft(6) : string.Empty.PadLeft(6);
                var amount = payment.Amount.HasValue ? payment.Amount.Value.ToString("0.00").PadLeft(14) : string.Empty.PadLeft(14);
                payment.PaymentType = CutStringToVerifonePrinterLine(payment.PaymentType, 9);


                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        payment.PaymentType.PadRight(9) + numOfTra + amount)
                        .EndOfLineFlag(
                            true).Build());
            }

        }




        private void AddReturnVatV400m(Builder builder, List<ReturnVatTurnover> listReturnVatTurnover,
            CashSettlement cashSettlementDetails, int padding1 = 9, int padding2 = 10, int padding3 = 10)
        {
            if (listReturnVatTurnover == null || listReturnVatTurnover.Count <= 0)
            {
                return;
            }

            var totalVatValue = cashSettlementDetails.SumReturnVat ?? 0;
            var totalTurnover = (cashSettlementDetails.SumReturnTurnover ?? 0) + totalVatValue;

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Returer").EndOfLineFlag(true).Build());

            AddMVAHeaderV400m(builder, padding1, padding2, padding3);

            AddReturnLinesV400m(builder, listReturnVatTurnover, padding1, padding2, padding3);

            AddMVAReturnSumV400m(builder, totalVatValue.ToString("0.00"), totalTurnover.ToString("0.00"),
                string.Format("SUM({0})", GetTotalProductsReturnAmount(listReturnVatTurnover)), padding1, padding2,
                padding3);
        }


        private int GetTotalProductsReturnAmount(List<ReturnVatTurnover> listReturnVatTurnover)
        {
            return listReturnVatTurnover.Sum(mva => mva.TotalProducts ?? 0);
        }

        private void AddReturnLinesV400m(Builder builder, List<ReturnVatTurnover> listReturnVatTurnover, int padding1,
            int padding2, int padding3)
        {

            foreach (var mvaLine in listReturnVatTurnover)
            {

                double vatRoundedValue = Math.Round((double)(double)mvaLine.Vat.Value, 2);
                double turnoverRoundedVValue = Math.Round((double)(double)mvaLine.Turnover.Value, 2) + vatRoundedValue;

                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        mvaLine.VatRatePercent.ToString("0.00").PadRight(padding1) +
                        vatRoundedValue.ToString("0.00").PadLeft(padding2) +
                        turnoverRoundedVValue.ToString("0.00").PadLeft(padding3)).EndOfLineFlag(
                        true).Build());
            }

        }

        private void AddMVAHeaderV400m(Builder builder, int padding1, int padding2, int padding3)
        {

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        "MVA(%)".PadRight(padding1) + "MVA".PadLeft(padding2) +
                        "Total+MVA".PadLeft(padding3)).EndOfLineFlag(
                        true).Build());
        }


        private void AddBruttoVatV400m(Builder builder, List<VatTurnover> listBruttoVatTurnover,
            CashSettlement cashSettlementDetails, int padding1 = 6, int padding2 = 9, int padding3 = 14)
        {
            if (listBruttoVatTurnover == null || listBruttoVatTurnover.Count <= 0)
            {
                return;
            }

            var totalVatValue = cashSettlementDetails.SumVat ?? 0;
            var totalTurnover = (cashSettlementDetails.SumTurnover ?? 0) + totalVatValue;

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Center).TextStyle(TextStyle.Bold)
                    .TextWidth(TextWidth.Double).TextHeight(TextHeight.Normal).Text(
                        "Salg").EndOfLineFlag(true).Build());

            AddMVAHeaderV400m(builder, padding1, padding2, padding3);

            AddBruttoLinesV400m(builder, listBruttoVatTurnover, padding1, padding2, padding3);


            AddMVASumV400m(
                builder,
                totalVatValue.ToString("0.00"),
                totalTurnover.ToString("0.00"),
                padding1, padding2, padding3);

        }

        private void AddMVAReturnSumV400m(Builder builder, string totalVatValue, string totalTurnover,
            string yourOwnSumText, int padding1 = 5, int padding2 = 10, int padding3 = 14)
        {

            var lineCaption = string.Format("{0}"
                , yourOwnSumText.PadRight(padding1) +
                  totalVatValue.PadLeft(padding2) +
                  totalTurnover.PadLeft(padding3)
            );

            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                    TextStyle(TextStyle.Bold).TextWidth(
                        TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                    lineCaption).EndOfLineFlag(
                    true).Build());
        }


        private void AddMVASumV400m(Builder builder, string totalVatValue, string totalTurnover,
            int padding1, int padding2, int padding3, string yourOwnSumText = null)
        {
            var lineCaption = string.Format("{0}"
                , "SUM".PadRight(padding1) +
                  totalVatValue.PadLeft(padding2) +
                  totalTurnover.PadLeft(padding3)
            );
            if (yourOwnSumText != null)
                lineCaption = string.Format("{0}"
                    , yourOwnSumText.PadRight(padding1) +
                      totalVatValue.PadLeft(padding2) +
                      totalTurnover.PadLeft(padding3)
                );
            builder.AddPrintElement(
                new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                    TextStyle(TextStyle.Bold).TextWidth(
                        TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                    lineCaption).EndOfLineFlag(
                    true).Build());
        }



        private void AddBruttoLinesV400m(Builder builder,
            List<VatTurnover> listBruttoVatTurnover, int padding1,
            int padding2, int padding3)
        {

            foreach (var mvaLine in listBruttoVatTurnover.ToList())
            {

                double vatRoundedValue = Math.Round((double)(double)mvaLine.Vat.Value, 2);
                double turnoverRoundedVValue = Math.Round((double)(double)mvaLine.Turnover.Value, 2) + vatRoundedValue;

                builder.AddPrintElement(
                    new TextPrintElement.Builder().TextAlignment(TextAlignment.Left).
                        TextStyle(TextStyle.Normal).TextWidth(
                            TextWidth.Normal).TextHeight(TextHeight.Normal).Text(
                        mvaLine.VatRatePercent.ToString("0.00").PadRight(padding1) +
                        vatRoundedValue.ToString("0.00").PadLeft(padding2) +
                        turnoverRoundedVValue.ToString("0.00").PadLeft(padding3)).EndOfLineFlag(
                        true).Build());
            }

        }
    }
}
