/*
 * Supplies one database upgrade step as data: a single numbered entry whose text is a T-SQL script
 * that drops and adds columns, creates two tables with their keys, adds a foreign key to Products,
 * and creates or replaces two stored procedures. Nothing runs here; the caller receives the list
 * and runs the script. The script is split into batches by lines reading GO or Go, which SQL
 * Server does not accept as a statement, so the code that runs it has to split on those lines
 * first. Table, column and key changes each sit behind an existence check, so a second run skips
 * them.
 */
using System;

namespace DBScript
{
    /// <summary>
    /// Each NOT NULL bit column added to an existing table is created with a named DEFAULT ... WITH
    /// VALUES so that current rows get 0, or 1 for DisableZReportIfHoldOrder. The constraint is
    /// dropped right after, so later inserts must supply the value themselves. Both foreign keys on
    /// ConnectedProductsDetails point from its ProductId to Products.ProductId, and
    /// ConnectedProductId has no key. HoldOrders has the same columns as the sp_MoveTables table
    /// variable, except that OrderReference and HoldOrderUuid take the place of TableId and
    /// ParkedOrderUuid.
    /// </summary>
    public class DBVersion1134 : IDBVersion
    {
        /// <summary>
        /// The class has no fields, so this constructor adds nothing beyond the base constructor,
        /// and every instance yields the same script.
        /// </summary>
        public DBVersion1134() : base()
        {
        }

        /// <summary>
        /// Builds a new list on each call holding one tuple: step number 1, the version label and
        /// the full script. Each procedure in the script is first created as an empty stub when
        /// absent and then always replaced by ALTER PROCEDURE, so the ALTER succeeds on both new
        /// and upgraded databases. sp_GetHoldOrders lists one POS's held orders, newest first. It
        /// returns one row per order reference, customer, creator, time and HoldOrderUuid, and
        /// OrderTotal sums SubTotal only over rows whose ComboParentProductId is null. For example,
        /// lines of 10 and 5 plus a combo child of 2 give 15.
        /// </summary>
        public System.Collections.Generic.List<System.Tuple<int, string, string>> scriptList()
        {
            // sp_MoveTables works in one transaction and returns 1 through @IsSuccess and a
            // SELECT, or 0 after the CATCH rolls back. It finds the open source order in
            // ParkedOrders and ServerParkedOrders. It keeps copies of the source rows, and of an
            // occupied destination's, marked deleted and unsynced and dated a day back. It then
            // moves the live rows to the destination under a new NEWID uuid. If the destination's
            // highest LineNumber is 3, five rows across both tables are numbered 4 to 8, and a
            // number past 255 overflows tinyint and everything rolls back. On an occupied
            // destination its customer wins, otherwise the source's.
            return new System.Collections.Generic.List<System.Tuple<int, string, string>>()
            {
                new System.Tuple<int, string, string>(1, "Version 1.1.3.4",
                    @"USE [SelviNix]


GO

-- Drop Comments column in DepartmentDetails Table
IF EXISTS(SELECT * FROM sys.columns
WHERE Name = N'Comments' AND OBJECT_ID = OBJECT_ID(N'DepartmentDetails'))

BEGIN
ALTER TABLE DepartmentDetails
DROP COLUMN Comments
END

-- Drop ReceiptText column in DepartmentDetails Table
IF EXISTS(SELECT * FROM sys.columns
WHERE Name = N'ReceiptText' AND OBJECT_ID = OBJECT_ID(N'DepartmentDetails'))

BEGIN
ALTER TABLE DepartmentDetails
DROP COLUMN ReceiptText
END

GO
/****** Object:  Table [dbo].[HoldOrders]    Script Date: 17-03-2017 12:20:45 ******/
IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[HoldOrders]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[HoldOrders](
	[HoldOrderId] [int] IDENTITY(1,1) NOT NULL,
	[OrderReference] [nvarchar](max) NULL,
	[LineNumber] [tinyint] NOT NULL,
	[ProductId] [int] NOT NULL,
	[ProductName] [nvarchar](150) NOT NULL,
	[Quantity] [decimal](10, 2) NOT NULL,
	[ProductPriceInclVat] [money] NOT NULL,
	[ProductPriceExclVat] [money] NOT NULL,
	[TotalProductPriceInclVat] [money] NOT NULL,
	[TotalProductPriceExclVat] [money] NOT NULL,
	[VatRateMultiplier] [float] NOT NULL,
	[VatRatePercent] [decimal](10, 2) NULL,
	[TotalVatAmount] [money] NOT NULL,
	[DiscountPercentage] [real] NULL,
	[ProductDiscount] [money] NULL,
	[TotalProductDiscount] [money] NULL,
	[PurchasePrice] [money] NULL,
	[SubTotal] [money] NOT NULL,
	[HoldOrderUuid] [uniqueidentifier] NOT NULL,
	[CustomerId] [int] NULL,
	[PosId] [int] NOT NULL,
	[CreatedDateTime] [datetime] NOT NULL,
	[CreatedBy] [int] NOT NULL,
	[UpdatedDateTime] [datetime] NULL,
	[UpdatedBy] [int] NULL,
	[IsActive] [bit] NOT NULL,
	[IsDeleted] [bit] NOT NULL,
	[IsTakeAway] [bit] NOT NULL,
	[IsPriceChanged] [bit] NOT NULL,
	[FailSyncAttemptCount] [tinyint] NULL,
	[IsSyncSuccess] [bit] NOT NULL,
	[SyncAttemptDate] [datetime] NULL,
	[IsLocked] [bit] NOT NULL,
	[IsBonged] [bit] NOT NULL,
	[IsPaymentDone] [bit] NOT NULL,
	[NormalPriceInclVat] [money] NULL,
	[NormalPriceExclVat] [money] NULL,
	[TakeAwayPriceInclVat] [money] NULL,
	[TakeAwayPriceExclVat] [money] NULL,
	[RowNumberUuid] [uniqueidentifier] NOT NULL,
	[Comment] [nvarchar](max) NULL,
	[IsCombo] [bit] NOT NULL,
	[ComboParentProductId] [int] NULL,
	[CartIndexUuid] [uniqueidentifier] NOT NULL,
	[OldProductPriceInclVat] [money] NULL,
	[OldProductPriceExclVat] [money] NULL,
	[SpecialProductPriceInclVat] [money] NULL,
	[SpecialProductPriceExclVat] [money] NULL,
	[IsCampaign] [bit] NULL,
	[IsConnectedProduct] [bit] NOT NULL,
	[HasConnectedProduct] [bit] NOT NULL,
	[IsPerUnit] [bit] NULL,
	[IsForce] [bit] NULL,
	[IsEditable] [bit] NULL,
	[WeightUnit] [nvarchar](100) NULL,
 CONSTRAINT [PK_HoldOrders] PRIMARY KEY CLUSTERED 
(
	[HoldOrderId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
END
GO

-- New SP:: sp_GetUserTurnover
IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND OBJECT_ID = OBJECT_ID('dbo.sp_GetHoldOrders'))
   exec('CREATE PROCEDURE [dbo].[sp_GetHoldOrders] AS BEGIN SET NOCOUNT ON; END')
GO
ALTER PROCEDURE [dbo].[sp_GetHoldOrders] @pos_id int
AS
BEGIN
  -- SET NOCOUNT ON added to prevent extra result sets from
  SET NOCOUNT ON;

SELECT DISTINCT ho.OrderReference, ho.CustomerId,c.CustomerName, ho.CreatedBy,u.UserName, ho.CreatedDateTime,ho.HoldOrderUuid, SUM(ho.SubTotal) AS OrderTotal FROM dbo.HoldOrders ho
LEFT JOIN dbo.Customers c ON ho.CustomerId = c.CustomerId
JOIN dbo.Users u ON ho.CreatedBy = u.UserId
WHERE ho.PosId = @pos_id AND ho.ComboParentProductId is null
GROUP BY ho.OrderReference, ho.CustomerId,c.CustomerName, ho.CreatedBy,u.UserName, ho.CreatedDateTime,ho.HoldOrderUuid
ORDER BY ho.CreatedDateTime DESC

END
Go	


--Create table ConnectedProductsDetails
IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[ConnectedProductsDetails]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[ConnectedProductsDetails](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[ProductId] [int] NOT NULL,
	[ConnectedProductId] [int] NOT NULL,
	[IsPerUnit] [bit] NOT NULL,
	[IsForce] [bit] NOT NULL,
	[IsEditable] [bit] NOT NULL,
	[IsDeleted] [bit] NOT NULL,
	[CreatedAt] [datetime] NULL,
	[UpdatedAt] [datetime] NULL,
	[CreatedBy] [int] NULL,
	[UpdatedBy] [int] NULL,
 CONSTRAINT [PK_ConnectedProductsDetails] PRIMARY KEY CLUSTERED 
(
	[Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]

ALTER TABLE [dbo].[ConnectedProductsDetails]  WITH CHECK ADD  CONSTRAINT [FK_ConnectedProductsDetails_ConnectedProductsDetails] FOREIGN KEY([ProductId])
REFERENCES [dbo].[Products] ([ProductId])

ALTER TABLE [dbo].[ConnectedProductsDetails] CHECK CONSTRAINT [FK_ConnectedProductsDetails_ConnectedProductsDetails]

ALTER TABLE [dbo].[ConnectedProductsDetails]  WITH CHECK ADD  CONSTRAINT [FK_ConnectedProductsDetails_Products] FOREIGN KEY([ProductId])
REFERENCES [dbo].[Products] ([ProductId])

ALTER TABLE [dbo].[ConnectedProductsDetails] CHECK CONSTRAINT [FK_ConnectedProductsDetails_Products]
END
GO


-- Add FK to Product Table
-- Product table WeightUnitID -> ProductUnitID(Product Unit table)(FK_Products_WeightUnit)
IF (OBJECT_ID('FK_Products_WeightUnit') IS NULL)
BEGIN
ALTER TABLE [dbo].[Products]  WITH CHECK ADD  CONSTRAINT [FK_Products_WeightUnit] FOREIGN KEY([WeightUnitID])
REFERENCES [dbo].[ProductUnit] ([ProductUnitID])

ALTER TABLE [dbo].[Products] CHECK CONSTRAINT [FK_Products_WeightUnit]
END
GO

-- Add WeightMachineAvailable in PosSettings table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'WeightMachineAvailable' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [WeightMachineAvailable] bit not NULL
CONSTRAINT DF_WeightMachineAvailable DEFAULT 0 WITH VALUES -- add with default constraint

ALTER TABLE  PosSettings DROP CONSTRAINT DF_WeightMachineAvailable -- remove default constraint
END

Go
-- Add WeightMachineComPort in PosSettings table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'WeightMachineComPort' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [WeightMachineComPort] nvarchar(10) NULL;
END

Go
-- Add WeightUnit in OrderDetails table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'WeightUnit' AND OBJECT_ID = OBJECT_ID(N'OrderDetails')) 
BEGIN
ALTER TABLE OrderDetails
ADD [WeightUnit] nvarchar(100) NULL;
END

-- Add UseOsk in PosSettings table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'UseOsk' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [UseOsk] bit not NULL
CONSTRAINT DF_UseOsk DEFAULT 0 WITH VALUES -- add with default constraint

ALTER TABLE  PosSettings DROP CONSTRAINT DF_UseOsk -- remove default constraint
END
--////////////////
GO
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsConnectedProduct' AND OBJECT_ID = OBJECT_ID(N'ParkedOrders')) 
BEGIN
ALTER TABLE ParkedOrders
ADD [IsConnectedProduct] bit not NULL
CONSTRAINT DF_PO_IsConnectedProduct DEFAULT 0 WITH VALUES -- add with default constraint

ALTER TABLE  ParkedOrders DROP CONSTRAINT DF_PO_IsConnectedProduct -- remove default constraint
END

GO
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'HasConnectedProduct' AND OBJECT_ID = OBJECT_ID(N'ParkedOrders')) 
BEGIN
ALTER TABLE ParkedOrders
ADD [HasConnectedProduct] bit not NULL
CONSTRAINT DF_PO_HasConnectedProduct DEFAULT 0 WITH VALUES -- add with default constraint

ALTER TABLE  ParkedOrders DROP CONSTRAINT DF_PO_HasConnectedProduct -- remove default constraint
END

Go
-- Add IsPerUnit in ParkedOrders table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsPerUnit' AND OBJECT_ID = OBJECT_ID(N'ParkedOrders')) 
BEGIN
ALTER TABLE ParkedOrders
ADD [IsPerUnit] bit NULL;
END

Go
-- Add IsForce in ParkedOrders table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsForce' AND OBJECT_ID = OBJECT_ID(N'ParkedOrders')) 
BEGIN
ALTER TABLE ParkedOrders
ADD [IsForce] bit NULL;
END

Go
-- Add IsEditable in ParkedOrders table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsEditable' AND OBJECT_ID = OBJECT_ID(N'ParkedOrders')) 
BEGIN
ALTER TABLE ParkedOrders
ADD [IsEditable] bit NULL;
END

Go
-- Add WeightUnit in ParkedOrders table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'WeightUnit' AND OBJECT_ID = OBJECT_ID(N'ParkedOrders')) 
BEGIN
ALTER TABLE ParkedOrders
ADD [WeightUnit] nvarchar(100) NULL;
END

--////////////////
GO
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsConnectedProduct' AND OBJECT_ID = OBJECT_ID(N'ServerParkedOrders')) 
BEGIN
ALTER TABLE ServerParkedOrders
ADD [IsConnectedProduct] bit not NULL
CONSTRAINT DF_SPO_IsConnectedProduct DEFAULT 0 WITH VALUES -- add with default constraint

ALTER TABLE  ServerParkedOrders DROP CONSTRAINT DF_SPO_IsConnectedProduct -- remove default constraint
END

GO
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'HasConnectedProduct' AND OBJECT_ID = OBJECT_ID(N'ServerParkedOrders')) 
BEGIN
ALTER TABLE ServerParkedOrders
ADD [HasConnectedProduct] bit not NULL
CONSTRAINT DF_SPO_HasConnectedProduct DEFAULT 0 WITH VALUES -- add with default constraint

ALTER TABLE  ServerParkedOrders DROP CONSTRAINT DF_SPO_HasConnectedProduct -- remove default constraint
END

Go
-- Add IsPerUnit in ServerParkedOrders table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsPerUnit' AND OBJECT_ID = OBJECT_ID(N'ServerParkedOrders')) 
BEGIN
ALTER TABLE ServerParkedOrders
ADD [IsPerUnit] bit NULL;
END

Go
-- Add IsForce in ServerParkedOrders table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsForce' AND OBJECT_ID = OBJECT_ID(N'ServerParkedOrders')) 
BEGIN
ALTER TABLE ServerParkedOrders
ADD [IsForce] bit NULL;
END

Go
-- Add IsEditable in ServerParkedOrders table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsEditable' AND OBJECT_ID = OBJECT_ID(N'ServerParkedOrders')) 
BEGIN
ALTER TABLE ServerParkedOrders
ADD [IsEditable] bit NULL;
END

Go
-- Add WeightUnit in ServerParkedOrders table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'WeightUnit' AND OBJECT_ID = OBJECT_ID(N'ServerParkedOrders')) 
BEGIN
ALTER TABLE ServerParkedOrders
ADD [WeightUnit] nvarchar(100) NULL;
END

-- SP change:: sp_MoveTables
IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND OBJECT_ID = OBJECT_ID('dbo.sp_MoveTables'))
   exec('CREATE PROCEDURE [dbo].[sp_MoveTables] AS BEGIN SET NOCOUNT ON; END')
GO
ALTER PROCEDURE [dbo].[sp_MoveTables] @from_table_id int,
@to_table_id int,
@user_id int,
@pos_id int,
@IsSuccess int OUTPUT
AS
BEGIN

  DECLARE @i int;
  DECLARE @to_parked_order_uuid uniqueidentifier;
  DECLARE @from_parked_order_uuid uniqueidentifier;
  DECLARE @new_parked_order_uuid uniqueidentifier;
  DECLARE @to_customer_id int;
  DECLARE @from_customer_id int;
  DECLARE @customer_id int = NULL;
  DECLARE @current_datetime datetime = GetDate();
  DECLARE @previous_datetime datetime = DATEADD(DAY, -1, GETDATE());
  --DECLARE @tempCount int;

  --:::: Created Temporary table variable to save old data of parked orders (source and destination tables)
  DECLARE @TempExistingParkedOrderTable TABLE (
    [TableId] int,
    [LineNumber] [tinyint] NOT NULL,
    [ProductId] [int] NOT NULL,
    [ProductName] [nvarchar](150) NOT NULL,
    [Quantity] [decimal](10, 2) NOT NULL,
    [ProductPriceInclVat] [money] NOT NULL,
    [ProductPriceExclVat] [money] NOT NULL,
    [TotalProductPriceInclVat] [money] NOT NULL,
    [TotalProductPriceExclVat] [money] NOT NULL,
    [VatRateMultiplier] [float] NOT NULL,
    [VatRatePercent] [decimal](10, 2) NULL,
    [TotalVatAmount] [money] NOT NULL,
    [DiscountPercentage] [real] NULL,
    [ProductDiscount] [money] NULL,
    [TotalProductDiscount] [money] NULL,
    [PurchasePrice] [money] NULL,
    [SubTotal] [money] NOT NULL,
    [ParkedOrderUuid] [uniqueidentifier] NOT NULL,
    [CustomerId] [int] NULL,
    [PosId] [int] NOT NULL,
    [CreatedDateTime] [datetime] NOT NULL,
    [CreatedBy] [int] NOT NULL,
    [UpdatedDateTime] [datetime] NULL,
    [UpdatedBy] [int] NULL,
    [IsActive] [bit] NOT NULL,
    [IsDeleted] [bit] NOT NULL,
    [IsTakeAway] [bit] NOT NULL,
    [IsPriceChanged] [bit] NOT NULL,
    [FailSyncAttemptCount] [tinyint] NULL,
    [IsSyncSuccess] [bit] NOT NULL,
    [SyncAttemptDate] [datetime] NULL,
    [IsLocked] [bit] NOT NULL,
    [IsBonged] [bit] NOT NULL,
    [IsPaymentDone] [bit] NOT NULL,
    [NormalPriceInclVat] [money] NULL,
    [NormalPriceExclVat] [money] NULL,
    [TakeAwayPriceInclVat] [money] NULL,
    [TakeAwayPriceExclVat] [money] NULL,
    [RowNumberUuid] [uniqueidentifier] NOT NULL,
	[Comment] [nvarchar](max) NULL,
	[IsCombo] [bit]NOT NULL,
	[ComboParentProductId] [int] NULL,
	[CartIndexUuid] [uniqueidentifier] NOT NULL,
	[OldProductPriceInclVat] [money] NULL,
	[OldProductPriceExclVat] [money] NULL,
	[SpecialProductPriceInclVat] [money] NULL,
	[SpecialProductPriceExclVat] [money] NULL,
	[IsCampaign] [bit] NULL,
	[IsConnectedProduct] [bit] NOT NULL,
	[HasConnectedProduct] [bit] NOT NULL,
	[IsPerUnit] [bit] NULL,
	[IsForce] [bit] NULL,
	[IsEditable] [bit] NULL,
	[WeightUnit] [nvarchar](100) NULL
  )


  BEGIN TRANSACTION;

    BEGIN TRY
      SET NOCOUNT ON;

      BEGIN

        --:::: set new parked order uuid to set for destination table
        SET @new_parked_order_uuid = NEWID();

        --:::: Save fromParkedOrderUuid(source table uuid) and customer id in variable
        SELECT TOP 1
          @from_parked_order_uuid = a.ParkedOrderUuid,
          @from_customer_id = ISNULL(a.CustomerId, 0)
        FROM --dbo.ParkedOrders po
        (SELECT
          po.IsDeleted,
          po.IsPaymentDone,
          po.ParkedOrderUuid,
          po.TableId,
          po.CustomerId
        FROM dbo.ParkedOrders po
        UNION ALL
        SELECT
          spo.IsDeleted,
          spo.IsPaymentDone,
          spo.ParkedOrderUuid,
          spo.TableId,
          spo.CustomerId
        FROM dbo.ServerParkedOrders spo) a
        WHERE a.TableId = @from_table_id
        AND a.IsDeleted = 0
        AND a.IsPaymentDone = 0

        --:::: save old(existing) fromParkedOrderUuid(source table uuid) records(from both parked orders tables) in temporaray table
        --:::: with IsDeleted=True, IsSync = False, CreatedDateTime = Previous day(so records sync first)
        INSERT @TempExistingParkedOrderTable (TableId,
        LineNumber,
        ProductId,
        ProductName,
        Quantity,
        ProductPriceInclVat,
        ProductPriceExclVat,
        TotalProductPriceInclVat,
        TotalProductPriceExclVat,
        VatRateMultiplier,
        VatRatePercent,
        TotalVatAmount,
        DiscountPercentage,
        ProductDiscount,
        TotalProductDiscount,
        PurchasePrice,
        SubTotal,
        ParkedOrderUuid,
        CustomerId,
        PosId,
        CreatedDateTime,
        CreatedBy,
        UpdatedDateTime,
        UpdatedBy,
        IsActive,
        IsDeleted,
        IsTakeAway,
        IsPriceChanged,
        FailSyncAttemptCount,
        IsSyncSuccess,
        SyncAttemptDate,
        IsLocked,
        IsBonged,
        IsPaymentDone,
        NormalPriceInclVat,
        NormalPriceExclVat,
        TakeAwayPriceInclVat,
        TakeAwayPriceExclVat,
        RowNumberUuid,
		Comment,
		IsCombo,
		ComboParentProductId,
		CartIndexUuid,
		OldProductPriceInclVat,
		OldProductPriceExclVat,
		SpecialProductPriceInclVat,
		SpecialProductPriceExclVat,
		IsCampaign,
		IsConnectedProduct,
	    HasConnectedProduct,
	    IsPerUnit,
	    IsForce,
	    IsEditable,
	    WeightUnit)
          SELECT
            po.TableId,
            po.LineNumber,
            po.ProductId,
            po.ProductName,
            po.Quantity,
            po.ProductPriceInclVat,
            po.ProductPriceExclVat,
            po.TotalProductPriceInclVat,
            po.TotalProductPriceExclVat,
            po.VatRateMultiplier,
            po.VatRatePercent,
            po.TotalVatAmount,
            po.DiscountPercentage,
            po.ProductDiscount,
            po.TotalProductDiscount,
            po.PurchasePrice,
            po.SubTotal,
            po.ParkedOrderUuid,
            po.CustomerId,
            po.PosId,
            @previous_datetime,
            po.CreatedBy,
            @current_datetime,--po.UpdatedDateTime,
            po.UpdatedBy,
            po.IsActive,
            1,
            po.IsTakeAway,
            po.IsPriceChanged,
            0,
            0,
            po.SyncAttemptDate,
            po.IsLocked,
            po.IsBonged,
            po.IsPaymentDone,
            po.NormalPriceInclVat,
            po.NormalPriceExclVat,
            po.TakeAwayPriceInclVat,
            po.TakeAwayPriceExclVat,
            po.RowNumberUuid,
			po.Comment,
			po.IsCombo,
			po.ComboParentProductId,
			po.CartIndexUuid,
			po.OldProductPriceInclVat,
			po.OldProductPriceExclVat,
			po.SpecialProductPriceInclVat,
			po.SpecialProductPriceExclVat,
			po.IsCampaign,
			po.IsConnectedProduct,
			po.HasConnectedProduct,
			po.IsPerUnit,
			po.IsForce,
			po.IsEditable,
			po.WeightUnit
          FROM dbo.ParkedOrders po
          WHERE po.ParkedOrderUuid = @from_parked_order_uuid
          AND po.IsDeleted = 0
          AND po.IsPaymentDone = 0


        INSERT @TempExistingParkedOrderTable (TableId,
        LineNumber,
        ProductId,
        ProductName,
        Quantity,
        ProductPriceInclVat,
        ProductPriceExclVat,
        TotalProductPriceInclVat,
        TotalProductPriceExclVat,
        VatRateMultiplier,
        VatRatePercent,
        TotalVatAmount,
        DiscountPercentage,
        ProductDiscount,
        TotalProductDiscount,
        PurchasePrice,
        SubTotal,
        ParkedOrderUuid,
        CustomerId,
        PosId,
        CreatedDateTime,
        CreatedBy,
        UpdatedDateTime,
        UpdatedBy,
        IsActive,
        IsDeleted,
        IsTakeAway,
        IsPriceChanged,
        FailSyncAttemptCount,
        IsSyncSuccess,
        SyncAttemptDate,
        IsLocked,
        IsBonged,
        IsPaymentDone,
        NormalPriceInclVat,
        NormalPriceExclVat,
        TakeAwayPriceInclVat,
        TakeAwayPriceExclVat,
        RowNumberUuid,
		Comment,
		IsCombo,
		ComboParentProductId,
		CartIndexUuid,
		OldProductPriceInclVat,
		OldProductPriceExclVat,
		SpecialProductPriceInclVat,
		SpecialProductPriceExclVat,
		IsCampaign,
		IsConnectedProduct,
		HasConnectedProduct,
		IsPerUnit,
		IsForce,
		IsEditable,
		WeightUnit)
          SELECT
            po.TableId,
            po.LineNumber,
            po.ProductId,
            po.ProductName,
            po.Quantity,
            po.ProductPriceInclVat,
            po.ProductPriceExclVat,
            po.TotalProductPriceInclVat,
            po.TotalProductPriceExclVat,
            po.VatRateMultiplier,
            po.VatRatePercent,
            po.TotalVatAmount,
            po.DiscountPercentage,
            po.ProductDiscount,
            po.TotalProductDiscount,
            po.PurchasePrice,
            po.SubTotal,
            po.ParkedOrderUuid,
            po.CustomerId,
            po.PosId,
            @previous_datetime,
            po.CreatedBy,
            @current_datetime,--po.UpdatedDateTime,
            po.UpdatedBy,
            po.IsActive,
            1,
            po.IsTakeAway,
            po.IsPriceChanged,
            0,
            0,
            po.SyncAttemptDate,
            po.IsLocked,
            po.IsBonged,
            po.IsPaymentDone,
            po.NormalPriceInclVat,
            po.NormalPriceExclVat,
            po.TakeAwayPriceInclVat,
            po.TakeAwayPriceExclVat,
            po.RowNumberUuid,
			po.Comment,
			po.IsCombo,
			po.ComboParentProductId,
			po.CartIndexUuid,
			po.OldProductPriceInclVat,
			po.OldProductPriceExclVat,
			po.SpecialProductPriceInclVat,
			po.SpecialProductPriceExclVat,
			po.IsCampaign,
			po.IsConnectedProduct,
			po.HasConnectedProduct,
			po.IsPerUnit,
			po.IsForce,
			po.IsEditable,
			po.WeightUnit
          FROM dbo.ServerParkedOrders po
          WHERE po.ParkedOrderUuid = @from_parked_order_uuid
          AND po.IsDeleted = 0
          AND po.IsPaymentDone = 0


        --select @tempCount=count( *) from @TempExistingParkedOrderTable;
        --PRINT 'Count temp 1 ::' + cast(@tempCount AS varchar(20));

        --:::: check if destination table is empty or parked, if already parked then save toParkedOrderUuid and Customer Id
        IF EXISTS (SELECT
            1
          FROM --dbo.ParkedOrders po
          (SELECT
            po.IsDeleted,
            po.IsPaymentDone,
            po.ParkedOrderUuid,
            po.TableId
          FROM dbo.ParkedOrders po
          UNION ALL
          SELECT
            spo.IsDeleted,
            spo.IsPaymentDone,
            spo.ParkedOrderUuid,
            spo.TableId
          FROM dbo.ServerParkedOrders spo) a
          WHERE a.TableId = @to_table_id
          AND a.IsDeleted = 0
          AND a.IsPaymentDone = 0)
        BEGIN
          SELECT TOP 1
            @i = ISNULL(MAX(a.LineNumber), 0) + 1,
            @to_parked_order_uuid = a.ParkedOrderUuid,
            @to_customer_id = ISNULL(a.CustomerId, 0)
          FROM --dbo.ParkedOrders po
          (SELECT
            po.IsDeleted,
            po.LineNumber,
            po.CustomerId,
            po.IsPaymentDone,
            po.ParkedOrderUuid,
            po.TableId
          FROM dbo.ParkedOrders po
          UNION ALL
          SELECT
            spo.IsDeleted,
            spo.LineNumber,
            spo.CustomerId,
            spo.IsPaymentDone,
            spo.ParkedOrderUuid,
            spo.TableId
          FROM dbo.ServerParkedOrders spo) a
          WHERE a.TableId = @to_table_id
          AND a.IsDeleted = 0
          AND a.IsPaymentDone = 0
          GROUP BY a.ParkedOrderUuid,
                   a.CustomerId;



          -- Save toParkedOrderUuid in variable
          --SELECT
          --  @from_parked_order_uuid = po.ParkedOrderUuid
          --FROM dbo.ParkedOrders po
          --WHERE po.TableId = @from_table_id
          --AND po.IsDeleted = 0
          --AND po.IsPaymentDone = 0
          --PRINT 'destination table parked'

          --:::: save old(existing) toParkedOrderUuid(destination table uuid) records(from both parked orders tables) in temporaray table
          --:::: with IsDeleted=True, IsSync = False, CreatedDateTime = Previous day(so records sync first)
          INSERT @TempExistingParkedOrderTable (TableId,
          LineNumber,
          ProductId,
          ProductName,
          Quantity,
          ProductPriceInclVat,
          ProductPriceExclVat,
          TotalProductPriceInclVat,
          TotalProductPriceExclVat,
          VatRateMultiplier,
          VatRatePercent,
          TotalVatAmount,
          DiscountPercentage,
          ProductDiscount,
          TotalProductDiscount,
          PurchasePrice,
          SubTotal,
          ParkedOrderUuid,
          CustomerId,
          PosId,
          CreatedDateTime,
          CreatedBy,
          UpdatedDateTime,
          UpdatedBy,
          IsActive,
          IsDeleted,
          IsTakeAway,
          IsPriceChanged,
          FailSyncAttemptCount,
          IsSyncSuccess,
          SyncAttemptDate,
          IsLocked,
          IsBonged,
          IsPaymentDone,
          NormalPriceInclVat,
          NormalPriceExclVat,
          TakeAwayPriceInclVat,
          TakeAwayPriceExclVat,
          RowNumberUuid,
		  Comment,
		  IsCombo,
		  ComboParentProductId,
		  CartIndexUuid,
		  OldProductPriceInclVat,
		  OldProductPriceExclVat,
		  SpecialProductPriceInclVat,
		  SpecialProductPriceExclVat,
		  IsCampaign,
		  IsConnectedProduct,
		  HasConnectedProduct,
		  IsPerUnit,
		  IsForce,
		  IsEditable,
		  WeightUnit)
            SELECT
              po.TableId,
              po.LineNumber,
              po.ProductId,
              po.ProductName,
              po.Quantity,
              po.ProductPriceInclVat,
              po.ProductPriceExclVat,
              po.TotalProductPriceInclVat,
              po.TotalProductPriceExclVat,
              po.VatRateMultiplier,
              po.VatRatePercent,
              po.TotalVatAmount,
              po.DiscountPercentage,
              po.ProductDiscount,
              po.TotalProductDiscount,
              po.PurchasePrice,
              po.SubTotal,
              po.ParkedOrderUuid,
              po.CustomerId,
              po.PosId,
              @previous_datetime,
              po.CreatedBy,
              @current_datetime,--po.UpdatedDateTime,
              po.UpdatedBy,
              po.IsActive,
              1,
              po.IsTakeAway,
              po.IsPriceChanged,
              0,
              0,
              po.SyncAttemptDate,
              po.IsLocked,
              po.IsBonged,
              po.IsPaymentDone,
              po.NormalPriceInclVat,
              po.NormalPriceExclVat,
              po.TakeAwayPriceInclVat,
              po.TakeAwayPriceExclVat,
              po.RowNumberUuid,
			  po.Comment,
			  po.IsCombo,
			  po.ComboParentProductId,
			  po.CartIndexUuid,
			  po.OldProductPriceInclVat,
			  po.OldProductPriceExclVat,
			  po.SpecialProductPriceInclVat,
			  po.SpecialProductPriceExclVat,
			  po.IsCampaign,
			  po.IsConnectedProduct,
			  po.HasConnectedProduct,
			  po.IsPerUnit,
			  po.IsForce,
			  po.IsEditable,
			  po.WeightUnit
            FROM dbo.ParkedOrders po
            WHERE po.ParkedOrderUuid = @to_parked_order_uuid
            AND po.IsDeleted = 0
            AND po.IsPaymentDone = 0


          INSERT @TempExistingParkedOrderTable (TableId,
          LineNumber,
          ProductId,
          ProductName,
          Quantity,
          ProductPriceInclVat,
          ProductPriceExclVat,
          TotalProductPriceInclVat,
          TotalProductPriceExclVat,
          VatRateMultiplier,
          VatRatePercent,
          TotalVatAmount,
          DiscountPercentage,
          ProductDiscount,
          TotalProductDiscount,
          PurchasePrice,
          SubTotal,
          ParkedOrderUuid,
          CustomerId,
          PosId,
          CreatedDateTime,
          CreatedBy,
          UpdatedDateTime,
          UpdatedBy,
          IsActive,
          IsDeleted,
          IsTakeAway,
          IsPriceChanged,
          FailSyncAttemptCount,
          IsSyncSuccess,
          SyncAttemptDate,
          IsLocked,
          IsBonged,
          IsPaymentDone,
          NormalPriceInclVat,
          NormalPriceExclVat,
          TakeAwayPriceInclVat,
          TakeAwayPriceExclVat,
          RowNumberUuid,
		  Comment,
		  IsCombo,
		  ComboParentProductId,
		  CartIndexUuid,
		  OldProductPriceInclVat,
		  OldProductPriceExclVat,
		  SpecialProductPriceInclVat,
		  SpecialProductPriceExclVat,
		  IsCampaign,
		  IsConnectedProduct,
		  HasConnectedProduct,
		  IsPerUnit,
		  IsForce,
		  IsEditable,
		  WeightUnit)
            SELECT
              po.TableId,
              po.LineNumber,
              po.ProductId,
              po.ProductName,
              po.Quantity,
              po.ProductPriceInclVat,
              po.ProductPriceExclVat,
              po.TotalProductPriceInclVat,
              po.TotalProductPriceExclVat,
              po.VatRateMultiplier,
              po.VatRatePercent,
              po.TotalVatAmount,
              po.DiscountPercentage,
              po.ProductDiscount,
              po.TotalProductDiscount,
              po.PurchasePrice,
              po.SubTotal,
              po.ParkedOrderUuid,
              po.CustomerId,
              po.PosId,
              @previous_datetime,
              po.CreatedBy,
              @current_datetime,--po.UpdatedDateTime,
              po.UpdatedBy,
              po.IsActive,
              1,
              po.IsTakeAway,
              po.IsPriceChanged,
              0,
              0,
              po.SyncAttemptDate,
              po.IsLocked,
              po.IsBonged,
              po.IsPaymentDone,
              po.NormalPriceInclVat,
              po.NormalPriceExclVat,
              po.TakeAwayPriceInclVat,
              po.TakeAwayPriceExclVat,
              po.RowNumberUuid,
			  po.Comment,
			  po.IsCombo,
			  po.ComboParentProductId,
			  po.CartIndexUuid,
			  po.OldProductPriceInclVat,
			  po.OldProductPriceExclVat,
			  po.SpecialProductPriceInclVat,
			  po.SpecialProductPriceExclVat,
			  po.IsCampaign,
			  po.IsConnectedProduct,
			  po.HasConnectedProduct,
			  po.IsPerUnit,
			  po.IsForce,
			  po.IsEditable,
			  po.WeightUnit
            FROM dbo.ServerParkedOrders po
            WHERE po.ParkedOrderUuid = @to_parked_order_uuid
            AND po.IsDeleted = 0
            AND po.IsPaymentDone = 0

        END
        ELSE
        BEGIN
          SET @to_customer_id = -1;
        END

        IF (@to_customer_id = 0
          AND @from_customer_id = 0)
        BEGIN
          SET @customer_id = NULL;
        END
        ELSE
        IF (@to_customer_id = 0
          AND @from_customer_id > 0)
        BEGIN
          --PRINT 'customer id condition'
          SET @customer_id = @from_customer_id;

          --:::: update records of destination tables with updated customer id and new guid
          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.CustomerId = @customer_id, -- int
              dbo.ParkedOrders.PosId = @pos_id, -- int
              dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, -- uniqueidentifier
              dbo.ParkedOrders.UpdatedDateTime = @current_datetime, -- datetime
              dbo.ParkedOrders.UpdatedBy = @user_id -- int
          WHERE dbo.ParkedOrders.TableId = @to_table_id
          AND dbo.ParkedOrders.IsDeleted = 0
          AND dbo.ParkedOrders.IsPaymentDone = 0

          UPDATE dbo.ServerParkedOrders
          SET dbo.ServerParkedOrders.CustomerId = @customer_id, -- int
              dbo.ServerParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, -- uniqueidentifier
              dbo.ServerParkedOrders.PosId = @pos_id, -- int
              dbo.ServerParkedOrders.UpdatedDateTime = @current_datetime, -- datetime
              dbo.ServerParkedOrders.UpdatedBy = @user_id -- int
          WHERE dbo.ServerParkedOrders.TableId = @to_table_id
          AND dbo.ServerParkedOrders.IsDeleted = 0
          AND dbo.ServerParkedOrders.IsPaymentDone = 0

        END
        ELSE
        IF (@to_customer_id > 0
          AND @from_customer_id > 0)
        BEGIN
          SET @customer_id = @to_customer_id;
        END
        ELSE
        IF (@to_customer_id > 0
          AND @from_customer_id = 0)
        BEGIN
          SET @customer_id = @to_customer_id;
        END

        --:::: if destination table is empty
        IF (@to_customer_id = -1)
        BEGIN
          --PRINT 'if destination table is empty'
          --:::: update records of source tables with new guid and new table id(destination tableid)
          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.TableId = @to_table_id, -- int
              dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, -- uniqueidentifier
              dbo.ParkedOrders.UpdatedDateTime = @current_datetime, -- datetime
              dbo.ParkedOrders.UpdatedBy = @user_id, -- int
              dbo.ParkedOrders.FailSyncAttemptCount = 0, -- tinyint
              dbo.ParkedOrders.IsSyncSuccess = 1 -- bit
          WHERE dbo.ParkedOrders.TableId = @from_table_id
          AND dbo.ParkedOrders.IsDeleted = 0
          AND dbo.ParkedOrders.IsPaymentDone = 0


          UPDATE dbo.ServerParkedOrders
          SET dbo.ServerParkedOrders.TableId = @to_table_id, -- int
              dbo.ServerParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, -- uniqueidentifier
              dbo.ServerParkedOrders.UpdatedDateTime = @current_datetime, -- datetime
              dbo.ServerParkedOrders.UpdatedBy = @user_id, -- int
              dbo.ServerParkedOrders.FailSyncAttemptCount = 0, -- tinyint
              dbo.ServerParkedOrders.IsSyncSuccess = 1 -- bit
          WHERE dbo.ServerParkedOrders.TableId = @from_table_id
          AND dbo.ServerParkedOrders.IsDeleted = 0
          AND dbo.ServerParkedOrders.IsPaymentDone = 0

          --:::: insert records from server parked orders to main parked orders for SYNC
          INSERT dbo.ParkedOrders (
          --ParkedOrderId - this column value is auto-generated
          TableId,
          LineNumber,
          ProductId,
          ProductName,
          Quantity,
          ProductPriceInclVat,
          ProductPriceExclVat,
          TotalProductPriceInclVat,
          TotalProductPriceExclVat,
          VatRateMultiplier,
          VatRatePercent,
          TotalVatAmount,
          DiscountPercentage,
          ProductDiscount,
          TotalProductDiscount,
          PurchasePrice,
          SubTotal,
          ParkedOrderUuid,
          CustomerId,
          PosId,
          CreatedDateTime,
          CreatedBy,
          UpdatedDateTime,
          UpdatedBy,
          IsActive,
          IsDeleted,
          IsTakeAway,
          IsPriceChanged,
          FailSyncAttemptCount,
          IsSyncSuccess,
          SyncAttemptDate,
          IsLocked,
          IsBonged,
          IsPaymentDone,
          NormalPriceInclVat,
          NormalPriceExclVat,
          TakeAwayPriceInclVat,
          TakeAwayPriceExclVat,
          RowNumberUuid,
		  Comment,
		  IsCombo,
		  ComboParentProductId,
		  CartIndexUuid,
		  OldProductPriceInclVat,
		  OldProductPriceExclVat,
		  SpecialProductPriceInclVat,
		  SpecialProductPriceExclVat,
		  IsCampaign,
		  IsConnectedProduct,
		  HasConnectedProduct,
		  IsPerUnit,
		  IsForce,
		  IsEditable,
		  WeightUnit)
            SELECT
              TableId,
              LineNumber,
              ProductId,
              ProductName,
              Quantity,
              ProductPriceInclVat,
              ProductPriceExclVat,
              TotalProductPriceInclVat,
              TotalProductPriceExclVat,
              VatRateMultiplier,
              VatRatePercent,
              TotalVatAmount,
              DiscountPercentage,
              ProductDiscount,
              TotalProductDiscount,
              PurchasePrice,
              SubTotal,
              ParkedOrderUuid,
              CustomerId,
              PosId,
              CreatedDateTime,
              CreatedBy,
              UpdatedDateTime,
              UpdatedBy,
              IsActive,
              IsDeleted,
              IsTakeAway,
              IsPriceChanged,
              FailSyncAttemptCount,
              IsSyncSuccess,
              SyncAttemptDate,
              IsLocked,
              IsBonged,
              IsPaymentDone,
              NormalPriceInclVat,
              NormalPriceExclVat,
              TakeAwayPriceInclVat,
              TakeAwayPriceExclVat,
              RowNumberUuid,
			  Comment,
			  IsCombo,
			  ComboParentProductId,
			  CartIndexUuid,
			  OldProductPriceInclVat,
			  OldProductPriceExclVat,
			  SpecialProductPriceInclVat,
		      SpecialProductPriceExclVat,
		      IsCampaign,
			  IsConnectedProduct,
			  HasConnectedProduct,
			  IsPerUnit,
			  IsForce,
			  IsEditable,
			  WeightUnit
            FROM dbo.ServerParkedOrders spo
            WHERE spo.ParkedOrderUuid = @new_parked_order_uuid
            AND NOT EXISTS (SELECT 1 FROM dbo.ParkedOrders po WHERE po.RowNumberUuid = spo.RowNumberUuid)

          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.IsSyncSuccess = 0 -- bit
          WHERE dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid

        END
        ELSE
        --:::: if destination table is NOT empty and already parked
        BEGIN
          --PRINT 'if destination table is NOT empty and already parked'
          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.TableId = @to_table_id, -- int
              dbo.ParkedOrders.LineNumber = @i,
              @i = @i + 1, -- tinyint
              dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, -- uniqueidentifier
              -- dbo.ParkedOrders.ParkedOrderUuid = @to_parked_order_uuid, -- uniqueidentifier
              dbo.ParkedOrders.CustomerId = @customer_id, -- int
              dbo.ParkedOrders.PosId = @pos_id, -- int
              dbo.ParkedOrders.UpdatedDateTime = @current_datetime, -- datetime
              dbo.ParkedOrders.UpdatedBy = @user_id, -- int
              dbo.ParkedOrders.FailSyncAttemptCount = 0, -- tinyint
              dbo.ParkedOrders.IsSyncSuccess = 1 -- bit
          WHERE (dbo.ParkedOrders.TableId = @from_table_id
          OR dbo.ParkedOrders.TableId = @to_table_id)
          AND dbo.ParkedOrders.IsDeleted = 0
          AND dbo.ParkedOrders.IsPaymentDone = 0


          UPDATE dbo.ServerParkedOrders
          SET dbo.ServerParkedOrders.TableId = @to_table_id, -- int
              dbo.ServerParkedOrders.LineNumber = @i,
              @i = @i + 1, -- tinyint
              dbo.ServerParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, -- uniqueidentifier
              --dbo.ServerParkedOrders.ParkedOrderUuid = @to_parked_order_uuid, -- uniqueidentifier
              dbo.ServerParkedOrders.CustomerId = @customer_id, -- int
              dbo.ServerParkedOrders.PosId = @pos_id, -- int
              dbo.ServerParkedOrders.UpdatedDateTime = @current_datetime, -- datetime
              dbo.ServerParkedOrders.UpdatedBy = @user_id, -- int
              dbo.ServerParkedOrders.FailSyncAttemptCount = 0, -- tinyint
              dbo.ServerParkedOrders.IsSyncSuccess = 1 -- bit
          WHERE (dbo.ServerParkedOrders.TableId = @from_table_id
          OR dbo.ServerParkedOrders.TableId = @to_table_id)
          AND dbo.ServerParkedOrders.IsDeleted = 0
          AND dbo.ServerParkedOrders.IsPaymentDone = 0

          --:::: insert records from server parked orders to main parked orders for SYNC
          INSERT dbo.ParkedOrders (
          --ParkedOrderId - this column value is auto-generated
          TableId,
          LineNumber,
          ProductId,
          ProductName,
          Quantity,
          ProductPriceInclVat,
          ProductPriceExclVat,
          TotalProductPriceInclVat,
          TotalProductPriceExclVat,
          VatRateMultiplier,
          VatRatePercent,
          TotalVatAmount,
          DiscountPercentage,
          ProductDiscount,
          TotalProductDiscount,
          PurchasePrice,
          SubTotal,
          ParkedOrderUuid,
          CustomerId,
          PosId,
          CreatedDateTime,
          CreatedBy,
          UpdatedDateTime,
          UpdatedBy,
          IsActive,
          IsDeleted,
          IsTakeAway,
          IsPriceChanged,
          FailSyncAttemptCount,
          IsSyncSuccess,
          SyncAttemptDate,
          IsLocked,
          IsBonged,
          IsPaymentDone,
          NormalPriceInclVat,
          NormalPriceExclVat,
          TakeAwayPriceInclVat,
          TakeAwayPriceExclVat,
          RowNumberUuid,
		  Comment,
		  IsCombo,
		  ComboParentProductId,
		  CartIndexUuid,
		  OldProductPriceInclVat,
		  OldProductPriceExclVat,
		  SpecialProductPriceInclVat,
		  SpecialProductPriceExclVat,
		  IsCampaign,
		  IsConnectedProduct,
	      HasConnectedProduct,
		  IsPerUnit,
		  IsForce,
		  IsEditable,
		  WeightUnit)
            SELECT
              TableId,
              LineNumber,
              ProductId,
              ProductName,
              Quantity,
              ProductPriceInclVat,
              ProductPriceExclVat,
              TotalProductPriceInclVat,
              TotalProductPriceExclVat,
              VatRateMultiplier,
              VatRatePercent,
              TotalVatAmount,
              DiscountPercentage,
              ProductDiscount,
              TotalProductDiscount,
              PurchasePrice,
              SubTotal,
              ParkedOrderUuid,
              CustomerId,
              PosId,
              CreatedDateTime,
              CreatedBy,
              @current_datetime,--po.UpdatedDateTime,
              UpdatedBy,
              IsActive,
              IsDeleted,
              IsTakeAway,
              IsPriceChanged,
              FailSyncAttemptCount,
              IsSyncSuccess,
              SyncAttemptDate,
              IsLocked,
              IsBonged,
              IsPaymentDone,
              NormalPriceInclVat,
              NormalPriceExclVat,
              TakeAwayPriceInclVat,
              TakeAwayPriceExclVat,
              RowNumberUuid,
			  Comment,
			  IsCombo,
			  ComboParentProductId,
			  CartIndexUuid,
			  OldProductPriceInclVat,
		      OldProductPriceExclVat,
		      SpecialProductPriceInclVat,
		      SpecialProductPriceExclVat,
		      IsCampaign,
			  IsConnectedProduct,
			  HasConnectedProduct,
			  IsPerUnit,
			  IsForce,
			  IsEditable,
			  WeightUnit
            FROM dbo.ServerParkedOrders spo
            WHERE spo.ParkedOrderUuid = @new_parked_order_uuid
            AND NOT EXISTS (SELECT 1 FROM dbo.ParkedOrders po WHERE po.RowNumberUuid = spo.RowNumberUuid)


          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.IsSyncSuccess = 0 -- bit
          WHERE dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid

        END

        --:::: insert temp table records in parkedOrders table
        INSERT dbo.ParkedOrders (TableId,
        LineNumber,
        ProductId,
        ProductName,
        Quantity,
        ProductPriceInclVat,
        ProductPriceExclVat,
        TotalProductPriceInclVat,
        TotalProductPriceExclVat,
        VatRateMultiplier,
        VatRatePercent,
        TotalVatAmount,
        DiscountPercentage,
        ProductDiscount,
        TotalProductDiscount,
        PurchasePrice,
        SubTotal,
        ParkedOrderUuid,
        CustomerId,
        PosId,
        CreatedDateTime,
        CreatedBy,
        UpdatedDateTime,
        UpdatedBy,
        IsActive,
        IsDeleted,
        IsTakeAway,
        IsPriceChanged,
        FailSyncAttemptCount,
        IsSyncSuccess,
        SyncAttemptDate,
        IsLocked,
        IsBonged,
        IsPaymentDone,
        NormalPriceInclVat,
        NormalPriceExclVat,
        TakeAwayPriceInclVat,
        TakeAwayPriceExclVat,
        RowNumberUuid,
		Comment,
		IsCombo,
		ComboParentProductId,
		CartIndexUuid,
		OldProductPriceInclVat,
		OldProductPriceExclVat,
		SpecialProductPriceInclVat,
		SpecialProductPriceExclVat,
		IsCampaign,
		IsConnectedProduct,
		HasConnectedProduct,
		IsPerUnit,
		IsForce,
		IsEditable,
		WeightUnit)
          SELECT
            tepot.*
          FROM @TempExistingParkedOrderTable tepot

        --:::: Delete temp table records
        DELETE FROM @TempExistingParkedOrderTable
      --select @tempCount=count( *) from @TempExistingParkedOrderTable;
      --PRINT 'Count temp 2 ::' + cast(@tempCount AS varchar(20));

      COMMIT TRANSACTION



      --  DELETE FROM @TempExistingParkedOrderTable
      SET @IsSuccess = 1
    END

  END TRY

  BEGIN CATCH
    ROLLBACK TRANSACTION;

    SET @IsSuccess = 0
  END CATCH;

  SELECT
    @IsSuccess
END


-- Finish update on Test Server <<<<<<<<<< >>>>>>>>>>>>

-- ===============================================================
-- ===============================================================
-- Changes for Live Server - Start 19 April 2017
-- ===============================================================
-- ===============================================================

GO

-- Add DisableZReportIfHoldOrder in PosSettings table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'DisableZReportIfHoldOrder' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [DisableZReportIfHoldOrder] bit NOT NULL 
CONSTRAINT DF_DisableZReportIfHoldOrder DEFAULT 1 WITH VALUES -- add with default constraint
ALTER TABLE  PosSettings DROP CONSTRAINT DF_DisableZReportIfHoldOrder -- remove default constraint
END


-- Create Comment Column in OrderDetails and GiftCards tables
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'Comment' AND OBJECT_ID = OBJECT_ID(N'OrderDetails')) 
BEGIN
ALTER TABLE OrderDetails
ADD [Comment] nvarchar(max) NULL;
END

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'Comment' AND OBJECT_ID = OBJECT_ID(N'GiftCards')) 
BEGIN
ALTER TABLE GiftCards
ADD [Comment] nvarchar(max) NULL;
END

-- Create CashDrawerName Column in PosSettings table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'CashDrawerName' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [CashDrawerName] nvarchar(50) NULL;
END

-- Create DrawerConnectionType Column in PosSettings table
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'DrawerConnectionType' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [DrawerConnectionType] nvarchar(50) NULL;
END

-- ===============================================================
-- ===============================================================
-- Changes for Live Server - Finish 19 April 2017
-- ===============================================================
-- ===============================================================



")
            };
        }
    }
}
