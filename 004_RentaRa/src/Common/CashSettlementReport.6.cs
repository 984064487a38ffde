using BriraDor;
using System;
using System.Collections.Generic;

namespace RentaRa.Common
{
    /// <summary>
    /// Defines the <see cref="CashSettlementReport" />
    /// </summary>
    internal partial class CashSettlementReport : Receipt
    {
        private void AddNettoVatV400m(Verifone.Vim.Api.Parameters.PrintParameters.Builder builder, List<NetTurnover> listNettoVatTurnover, CashSettlement cashSettlementDetails, int padding1 = 6, int padding2 = 9, int padding3 = 14)
        {
            if (listNettoVatTurnover == null || listNettoVatTurnover.Count <= 0)
            {
                return;
            }

            var vat = cashSettlementDetails.SumNetVat ?? 0;
            var turnover = (cashSettlementDetails.SumNetTurnover ?? 0) + vat;

            builder.AddPrintElement(new Verifone.Vim.Api.Common.Print.TextPrintElement.Builder()
                .TextAlignment(Verifone.Vim.Api.Common.TextFormatting.TextAlignment.Center)
                .TextStyle(Verifone.Vim.Api.Common.TextFormatting.TextStyle.Bold)
                .TextWidth(Verifone.Vim.Api.Common.TextFormatting.TextWidth.Stretched)
                .TextHeight(Verifone.Vim.Api.Common.TextFormatting.TextHeight.Normal)
                .Text("Salg netto")
                .EndOfLineFlag(true)
                .Build());

            AddMVAHeaderV400m(builder, padding1, padding2, padding3);
            AddNettoLinesV400m(builder, listNettoVatTurnover, padding1, padding2, padding3);
            AddMVASumV400m(builder, vat.ToString("0.00"), turnover.ToString("0.00"), padding1, padding2, padding3, null);
        }

        public void AddNettoLinesV400m(Verifone.Vim.Api.Parameters.PrintParameters.Builder builder, List<NetTurnover> listNettoVatTurnover,int padding1, int padding2, int padding3)
        {
            foreach (var item in listNettoVatTurnover)
            {
                var vat = Math.Round((double)item.Vat.Value, 2);
                var turnover = Math.Round((double)item.Turnover.Value, 2) + vat;

                builder.AddPrintElement(new Verifone.Vim.Api.Common.Print.TextPrintElement.Builder()
                    .TextAlignment(Verifone.Vim.Api.Common.TextFormatting.TextAlignment.Left)
                    .TextStyle(Verifone.Vim.Api.Common.TextFormatting.TextStyle.Regular)
                    .TextWidth(Verifone.Vim.Api.Common.TextFormatting.TextWidth.Normal)
                    .TextHeight(Verifone.Vim.Api.Common.TextFormatting.TextHeight.Normal)
                    .Text(item.VatRatePercent.ToString("0.00").PadRight(padding1) + vat.ToString("0.00").PadLeft(padding2) + turnover.ToString("0.00").PadLeft(padding3))
                    .EndOfLineFlag(true)
                    .Build());
            }
        }
    }
}
