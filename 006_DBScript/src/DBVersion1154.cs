using System;
using System.Collections.Generic;

namespace DBScript
{
    /// <summary>
    /// Holds no state, so each call to scriptList builds a new list.
    /// </summary>
    public class DBVersion1154 : IDBVersion
    {
        /// <summary>
        /// Returns a single tuple holding the number 1, the version label and the script text.
        /// Batches are split by GO lines, which SQL Server tools treat as batch separators rather
        /// than T-SQL. Whatever runs the script has to split on them, and without regard to case,
        /// since both Go and GO appear.
        /// </summary>
        public List<Tuple<int, string, string>> scriptList()
        {
            // Column additions check sys.columns and table creations check sys.objects with type
            // U, so each is skipped when the object is already there. The counter insert checks
            // CounterCode, which keeps it to one row. The procedure is first created as an empty
            // stub in its own batch and then altered, because a CREATE or ALTER PROCEDURE must
            // start its batch. This lets the same ALTER body work whether or not the procedure
            // existed before.
            List<Tuple<int, string, string>> scriptList = new List<Tuple<int, string, string>>()
            {
                new Tuple<int,string,string>(1,"Version 1.1.5.4", 
                @"

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'VoucherValue' AND OBJECT_ID = OBJECT_ID(N'Customers')) 
BEGIN
ALTER TABLE Customers
ADD [VoucherValue] money NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'CreatedDateTimeServer' AND OBJECT_ID = OBJECT_ID(N'Customers')) 
BEGIN
ALTER TABLE Customers
ADD [CreatedDateTimeServer] datetime NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'UpdatedDateTimeServer' AND OBJECT_ID = OBJECT_ID(N'Customers')) 
BEGIN
ALTER TABLE Customers
ADD [UpdatedDateTimeServer] datetime NULL;
END
Go

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[CustomerVoucherCodes]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[CustomerVoucherCodes](
	[CustomerVoucherCodeId] [int] IDENTITY(1,1) NOT NULL,
	[CustomerId] [int] NOT NULL,
	[VoucherCode] [nvarchar](107) NOT NULL,
	[IsActive] [bit] NOT NULL,
	[IsDeleted] [bit] NOT NULL,
	[CreatedDateTime] [datetime] NULL,
	[CreatedBy] [int] NULL,
 CONSTRAINT [PK_CustomerVoucherCodes] PRIMARY KEY CLUSTERED 
(
	[CustomerVoucherCodeId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]

ALTER TABLE [dbo].[CustomerVoucherCodes]  WITH CHECK ADD  CONSTRAINT [FK_CustomerVoucherCodes_Customers] FOREIGN KEY([CustomerId])
REFERENCES [dbo].[Customers] ([CustomerId])

ALTER TABLE [dbo].[CustomerVoucherCodes] CHECK CONSTRAINT [FK_CustomerVoucherCodes_Customers]

END
Go

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[VoucherPrefill]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[VoucherPrefill](
	[VoucherPrefillId] [int] IDENTITY(1,1) NOT NULL,
	[OrderId] [int] NOT NULL,
	[CustomerId] [int] NOT NULL,
	[VoucherCode] [nvarchar](107) NOT NULL,
	[PrefillValue] [money] NOT NULL,
	[CreatedDateTime] [datetime] NOT NULL,
	[CreatedBy] [int] NOT NULL,
 CONSTRAINT [PK_VocuherPrefill] PRIMARY KEY CLUSTERED 
(
	[VoucherPrefillId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]

ALTER TABLE [dbo].[VoucherPrefill]  WITH CHECK ADD  CONSTRAINT [FK_VoucherPrefill_Customers] FOREIGN KEY([CustomerId])
REFERENCES [dbo].[Customers] ([CustomerId])

ALTER TABLE [dbo].[VoucherPrefill] CHECK CONSTRAINT [FK_VoucherPrefill_Customers]

ALTER TABLE [dbo].[VoucherPrefill]  WITH CHECK ADD  CONSTRAINT [FK_VoucherPrefill_Orders] FOREIGN KEY([OrderId])
REFERENCES [dbo].[Orders] ([OrderId])

ALTER TABLE [dbo].[VoucherPrefill] CHECK CONSTRAINT [FK_VoucherPrefill_Orders]

END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'VoucherCode' AND OBJECT_ID = OBJECT_ID(N'Payments')) 
BEGIN
ALTER TABLE Payments
ADD [VoucherCode] nvarchar(107) NULL;
END
Go

IF NOT EXISTS (SELECT CounterCode FROM CashRegisterCounters WHERE CounterCode = N'NumberOfPrefillVouchersValue')
BEGIN
Set NOCOUNT ON; INSERT [dbo].[CashRegisterCounters] ([CounterCode], [Counter]) VALUES (N'NumberOfPrefillVouchersValue', 0)
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'PrefillVouchersValue' AND OBJECT_ID = OBJECT_ID(N'CashSettlement')) 
BEGIN
ALTER TABLE CashSettlement
ADD [PrefillVouchersValue] money NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'PrefillVouchersTransactions' AND OBJECT_ID = OBJECT_ID(N'CashSettlement')) 
BEGIN
ALTER TABLE CashSettlement
ADD [PrefillVouchersTransactions] int NULL;
END
Go


IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND OBJECT_ID = OBJECT_ID('dbo.sp_GetGiftCardsAndCreditNotes'))
   exec('CREATE PROCEDURE [dbo].[sp_GetGiftCardsAndCreditNotes] AS BEGIN SET NOCOUNT ON; END')
GO
ALTER PROCEDURE [dbo].[sp_GetGiftCardsAndCreditNotes] @p_Start datetime,
@p_End datetime,
@pos_id int
AS
BEGIN
  SET NOCOUNT ON;

  SELECT
  IssuedGiftCards=(SELECT 
    IsNULL(SUM(gc.OriginalAmount),0) AS IssuedGiftCards	
    FROM GiftCards gc
	inner join Orders ord
	on gc.OrderId = ord.OrderId
    WHERE ord.OrderDateTime BETWEEN @p_Start
    AND @p_End
	AND ord.PosId = @pos_id),

				  IssuedGiftCardsCount=(SELECT 
   count(gc.GiftCardId) as IssuedGiftCardsCount
    FROM GiftCards gc
	inner join Orders ord
	on gc.OrderId = ord.OrderId
    WHERE ord.OrderDateTime BETWEEN @p_Start
    AND @p_End
	AND ord.PosId = @pos_id),

	  IssuedCreditnotes=(SELECT 
    IsNull(SUM(cn.OriginalAmount),0) AS IssuedCreditnotes	
    FROM CreditNotes cn
	inner join Orders ord
	on cn.OrderId = ord.OrderId
    WHERE ord.OrderDateTime BETWEEN @p_Start
    AND @p_End
	AND ord.PosId = @pos_id),

	 IssuedCreditnotesCount=(SELECT 
   count(cn.CreditNoteId) as IssuedCreditnotesCount
    FROM CreditNotes cn
	inner join Orders ord
	on cn.OrderId = ord.OrderId
    WHERE ord.OrderDateTime BETWEEN @p_Start
    AND @p_End
	AND ord.PosId = @pos_id),

		  PrefillVouchersValue=(SELECT 
    IsNull(SUM(om.Amount),0) AS PrefillVouchersValue	
    FROM OrderMisc om
	inner join Orders ord
	on om.OrderId = ord.OrderId
    WHERE ord.OrderDateTime BETWEEN @p_Start
    AND @p_End
	AND ord.PosId = @pos_id AND om.Type ='CV'),

		 PrefillVouchersTransactions=(SELECT 
   count(om.OrderMiscId) as PrefillVouchersTransactions
    FROM OrderMisc om
	inner join Orders ord
	on om.OrderId = ord.OrderId
    WHERE ord.OrderDateTime BETWEEN @p_Start
    AND @p_End
	AND ord.PosId = @pos_id AND om.Type ='CV')
END
Go


UPDATE dbo.Waste
SET dbo.Waste.IsSyncSuccess = 1 
	WHERE dbo.Waste.ProductId = 0

Go




")
            };

            // In the procedure, orders are filtered by PosId and by OrderDateTime BETWEEN the two
            // dates, which includes both ends. The SELECT has only scalar subqueries and no FROM,
            // so it always returns exactly one row. ISNULL turns an empty sum into 0, and COUNT
            // already gives 0, so a window with no orders returns one row of zeros. The final
            // Waste update has no guard, but a rerun only sets IsSyncSuccess to 1 again on rows
            // whose ProductId is 0.
            return scriptList;
        }
    }
}
