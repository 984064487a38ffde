using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1162 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The three foreign keys sit inside the same BEGIN block as CREATE TABLE, so they are
            // added only along with a new, still empty table, which WITH CHECK then validates. The
            // procedure is created as an empty stub through exec, because CREATE PROCEDURE must
            // start its own batch and cannot sit under IF. ALTER then writes the real body, so
            // reruns update it without a drop.
            return new List<Tuple<int, string, string>>()
            {
                new Tuple<int, string, string>(1, "Version 1.1.6.2", @"

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[CategoryWiseProductSales]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[CategoryWiseProductSales](
	[CategoryWiseProductSalesId] [int] IDENTITY(1,1) NOT NULL,
	[CashSettlementId] [int] NOT NULL,
	[CategoryId] [int] NOT NULL,
	[CategoryName] [nvarchar](100) NOT NULL,
	[ProductId] [int] NOT NULL,
	[ProductName] [nvarchar](150) NOT NULL,
	[VatRatePercent] [float] NULL,
	[Turnover] [money] NULL,
	[Vat] [money] NULL,
	[TotalProducts] [int] NULL,
	[SumTurnover] [money] NULL,
	[SumTotalProducts] [int] NULL,
 CONSTRAINT [PK_CategoryWiseProductSales] PRIMARY KEY CLUSTERED 
(
	[CategoryWiseProductSalesId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]

ALTER TABLE [dbo].[CategoryWiseProductSales]  WITH CHECK ADD  CONSTRAINT [FK_CategoryWiseProductSales_CashSettlement] FOREIGN KEY([CashSettlementId])
REFERENCES [dbo].[CashSettlement] ([CashSettlementId])

ALTER TABLE [dbo].[CategoryWiseProductSales] CHECK CONSTRAINT [FK_CategoryWiseProductSales_CashSettlement]

ALTER TABLE [dbo].[CategoryWiseProductSales]  WITH CHECK ADD  CONSTRAINT [FK_CategoryWiseProductSales_Categories] FOREIGN KEY([CategoryId])
REFERENCES [dbo].[Categories] ([CategoryId])

ALTER TABLE [dbo].[CategoryWiseProductSales] CHECK CONSTRAINT [FK_CategoryWiseProductSales_Categories]

ALTER TABLE [dbo].[CategoryWiseProductSales]  WITH CHECK ADD  CONSTRAINT [FK_CategoryWiseProductSales_Products] FOREIGN KEY([ProductId])
REFERENCES [dbo].[Products] ([ProductId])

ALTER TABLE [dbo].[CategoryWiseProductSales] CHECK CONSTRAINT [FK_CategoryWiseProductSales_Products]

END
Go


IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IncludeProductSalesInCashSettlement' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [IncludeProductSalesInCashSettlement] bit NOT NULL 
CONSTRAINT DF_IncludeProductSalesInCashSettlement DEFAULT 0 WITH VALUES 
ALTER TABLE  PosSettings DROP CONSTRAINT DF_IncludeProductSalesInCashSettlement 
END
Go


IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND OBJECT_ID = OBJECT_ID('dbo.sp_GetCategoryWiseProductSales'))
   exec('CREATE PROCEDURE [dbo].[sp_GetCategoryWiseProductSales] AS BEGIN SET NOCOUNT ON; END')
GO
ALTER PROCEDURE [dbo].[sp_GetCategoryWiseProductSales] @p_Start datetime,
@p_End datetime,
@pos_id int
AS
BEGIN
  SET NOCOUNT ON;
  SELECT
    t2.ProductNumber,
	t2.ProductName,
	t2.ProductId,
    t1.CategoryName,
    t1.CategoryId,
	t3.VatRateMultiplier,cast((t3.VatRateMultiplier*100) as decimal(10,2)) - 100 as VatRatePercent ,
    ROUND(SUM((t3.TotalProductPriceExclVat)), 2) AS TurnoverExclVat,	
    ROUND(SUM(t3.TotalProductPriceInclVat), 2) AS [TurnoverInclVat],		
    ROUND(SUM(t3.TotalVatAmount), 2) AS TurnoverVat,
    (SELECT
      ROUND(SUM(RoundOff), 2)
    FROM Orders
    WHERE OrderDateTime BETWEEN @p_Start
    AND @p_End

    AND PosId = @pos_id)
    AS [TotalRoundOff],		
    COUNT(t3.OrderId) AS OrderCount,
	SUM(t3.Quantity) AS TotalProducts													
  FROM Categories t1
  INNER JOIN Products t2
    ON (t1.CategoryId = t2.CategoryId)
  INNER JOIN OrderDetails t3
    ON (t2.ProductId = t3.ProductID)
  INNER JOIN Orders t4
    ON (t3.OrderID = t4.OrderId)
  WHERE t4.OrderDateTime BETWEEN @p_Start
  AND @p_End
  AND t4.PosId = @pos_id
  AND t3.IsCombo = 0
  GROUP BY 	
  t1.CategoryName, t1.CategoryId, t2.ProductNumber, t2.ProductName, t2.ProductId, t3.VatRateMultiplier
  ORDER BY t1.CategoryId, t2.ProductNumber, t2.ProductId

END
Go

")
            };
        }
    }
}
