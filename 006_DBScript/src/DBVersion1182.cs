/*
 * Supplies a database upgrade step as a single tuple whose third item is a T-SQL script that
 * replaces the stored procedure sp_MoveTables. The procedure moves the open, unpaid parked order
 * of one table onto another. It merges into the target's open order when the target has one, and
 * otherwise simply relabels the source rows. It works on ParkedOrders and ServerParkedOrders
 * together, reading the open rows of a table through a UNION ALL of both. Before anything changes,
 * it snapshots the affected rows into a table variable and writes them back at the end as
 * soft-deleted copies, all inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    /// <summary>
    /// Implements IDBVersion and holds no state, so the only thing it contributes is the list that
    /// scriptList builds fresh on each call.
    /// </summary>
    public class DBVersion1182 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The customer is chosen from ISNULL-ed ids. Both 0 gives NULL. Source only gives the
            // source customer, and the target's rows also get the new order uuid at once. A target
            // customer, when present, wins. When the target has an open order, every open row of
            // either table moves to the target with the new uuid, and the SET list writes @i into
            // LineNumber and advances it per row, continuing across both tables. For example, a
            // target maximum line number of 3 gives @i 4, so rows are numbered 4, 5, 6 onward.
            // Server rows absent from ParkedOrders by RowNumberUuid are then copied in and flagged
            // IsSyncSuccess 0. The GO lines are client batch separators, not T-SQL.
            return new List<Tuple<int, string, string>>()
            {
                new Tuple<int, string, string>(1, "Version 1.1.8.2", @"
                
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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
	[WeightUnit] [nvarchar](100) NULL,
	[PriceRuleId] [int] NULL,
	[PriceRuleName] [nvarchar](150) NULL,
	[CustomerGroupId] [int] NULL,
	[IsProductCondiment] [bit] NOT NULL,
	[ParentRowNumberUuid] [uniqueidentifier] NULL
  )


  BEGIN TRANSACTION;

    BEGIN TRY
      SET NOCOUNT ON;

      BEGIN

        SET @new_parked_order_uuid = NEWID();

        SELECT TOP 1
          @from_parked_order_uuid = a.ParkedOrderUuid,
          @from_customer_id = ISNULL(a.CustomerId, 0)
        FROM 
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
	    WeightUnit,
		PriceRuleId,
		PriceRuleName,
		CustomerGroupId,
		IsProductCondiment,
		ParentRowNumberUuid)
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
            @current_datetime,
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
			po.WeightUnit,
			po.PriceRuleId,
			po.PriceRuleName,
			po.CustomerGroupId,
			po.IsProductCondiment,
			po.ParentRowNumberUuid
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
		WeightUnit,
		PriceRuleId,
		PriceRuleName,
		CustomerGroupId,
		IsProductCondiment,
		ParentRowNumberUuid)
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
            @pos_id, 
            @previous_datetime,
            po.CreatedBy,
            @current_datetime,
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
			po.WeightUnit,
			po.PriceRuleId,
			po.PriceRuleName,
			po.CustomerGroupId,
			po.IsProductCondiment,
			po.ParentRowNumberUuid
          FROM dbo.ServerParkedOrders po
          WHERE po.ParkedOrderUuid = @from_parked_order_uuid
          AND po.IsDeleted = 0
          AND po.IsPaymentDone = 0


        IF EXISTS (SELECT
            1
          FROM 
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
          FROM 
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
		  WeightUnit,
		  PriceRuleId,
		  PriceRuleName,
		  CustomerGroupId,
		  IsProductCondiment,
		  ParentRowNumberUuid)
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
              @current_datetime,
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
			  po.WeightUnit,
			  po.PriceRuleId,
			  po.PriceRuleName,
			  po.CustomerGroupId,
			  po.IsProductCondiment,
			  po.ParentRowNumberUuid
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
		  WeightUnit,
		  PriceRuleId,
		  PriceRuleName,
		  CustomerGroupId,
		  IsProductCondiment,
		  ParentRowNumberUuid)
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
              @pos_id, 
              @previous_datetime,
              po.CreatedBy,
              @current_datetime,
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
			  po.WeightUnit,
			  po.PriceRuleId,
			  po.PriceRuleName,
			  po.CustomerGroupId,
			  po.IsProductCondiment,
			  po.ParentRowNumberUuid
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
          SET @customer_id = @from_customer_id;

          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.CustomerId = @customer_id, 
              dbo.ParkedOrders.PosId = @pos_id, 
              dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, 
              dbo.ParkedOrders.UpdatedDateTime = @current_datetime, 
              dbo.ParkedOrders.UpdatedBy = @user_id 
          WHERE dbo.ParkedOrders.TableId = @to_table_id AND dbo.ParkedOrders.IsDeleted = 0 AND dbo.ParkedOrders.IsPaymentDone = 0

          UPDATE dbo.ServerParkedOrders
          SET dbo.ServerParkedOrders.CustomerId = @customer_id, 
              dbo.ServerParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, 
              dbo.ServerParkedOrders.PosId = @pos_id, 
              dbo.ServerParkedOrders.UpdatedDateTime = @current_datetime, 
              dbo.ServerParkedOrders.UpdatedBy = @user_id 
          WHERE dbo.ServerParkedOrders.TableId = @to_table_id AND dbo.ServerParkedOrders.IsDeleted = 0 AND dbo.ServerParkedOrders.IsPaymentDone = 0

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

        IF (@to_customer_id = -1)
        BEGIN
          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.TableId = @to_table_id, 
			  dbo.ParkedOrders.PosId = @pos_id, 
              dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, 
              dbo.ParkedOrders.UpdatedDateTime = @current_datetime, 
              dbo.ParkedOrders.UpdatedBy = @user_id, 
              dbo.ParkedOrders.FailSyncAttemptCount = 0, 
              dbo.ParkedOrders.IsSyncSuccess = 1 
          WHERE dbo.ParkedOrders.TableId = @from_table_id AND dbo.ParkedOrders.IsDeleted = 0 AND dbo.ParkedOrders.IsPaymentDone = 0


          UPDATE dbo.ServerParkedOrders
          SET dbo.ServerParkedOrders.TableId = @to_table_id, 
		      dbo.ServerParkedOrders.PosId = @pos_id, 
              dbo.ServerParkedOrders.ParkedOrderUuid = @new_parked_order_uuid,
              dbo.ServerParkedOrders.UpdatedDateTime = @current_datetime, 
              dbo.ServerParkedOrders.UpdatedBy = @user_id, 
              dbo.ServerParkedOrders.FailSyncAttemptCount = 0,
              dbo.ServerParkedOrders.IsSyncSuccess = 1 
          WHERE dbo.ServerParkedOrders.TableId = @from_table_id AND dbo.ServerParkedOrders.IsDeleted = 0 AND dbo.ServerParkedOrders.IsPaymentDone = 0

          INSERT dbo.ParkedOrders (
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
		  WeightUnit,
		  PriceRuleId,
	      PriceRuleName,
		  CustomerGroupId,
		  IsProductCondiment,
		  ParentRowNumberUuid)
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
			  WeightUnit,
			  PriceRuleId,
			  PriceRuleName,
			  CustomerGroupId,
			  IsProductCondiment,
			  ParentRowNumberUuid
            FROM dbo.ServerParkedOrders spo
            WHERE spo.ParkedOrderUuid = @new_parked_order_uuid
            AND NOT EXISTS (SELECT 1 FROM dbo.ParkedOrders po WHERE po.RowNumberUuid = spo.RowNumberUuid)

          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.IsSyncSuccess = 0 
          WHERE dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid

        END
        ELSE
        BEGIN
          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.TableId = @to_table_id, 
              dbo.ParkedOrders.LineNumber = @i,
              @i = @i + 1, 
              dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, 
              dbo.ParkedOrders.CustomerId = @customer_id, 
              dbo.ParkedOrders.PosId = @pos_id, 
              dbo.ParkedOrders.UpdatedDateTime = @current_datetime, 
              dbo.ParkedOrders.UpdatedBy = @user_id, 
              dbo.ParkedOrders.FailSyncAttemptCount = 0, 
              dbo.ParkedOrders.IsSyncSuccess = 1 
          WHERE (dbo.ParkedOrders.TableId = @from_table_id
          OR dbo.ParkedOrders.TableId = @to_table_id) AND dbo.ParkedOrders.IsDeleted = 0 AND dbo.ParkedOrders.IsPaymentDone = 0


          UPDATE dbo.ServerParkedOrders
          SET dbo.ServerParkedOrders.TableId = @to_table_id,
              dbo.ServerParkedOrders.LineNumber = @i,
              @i = @i + 1, 
              dbo.ServerParkedOrders.ParkedOrderUuid = @new_parked_order_uuid, 
              dbo.ServerParkedOrders.CustomerId = @customer_id, 
              dbo.ServerParkedOrders.PosId = @pos_id, 
              dbo.ServerParkedOrders.UpdatedDateTime = @current_datetime, 
              dbo.ServerParkedOrders.UpdatedBy = @user_id, 
              dbo.ServerParkedOrders.FailSyncAttemptCount = 0,
              dbo.ServerParkedOrders.IsSyncSuccess = 1 
          WHERE (dbo.ServerParkedOrders.TableId = @from_table_id
          OR dbo.ServerParkedOrders.TableId = @to_table_id) AND dbo.ServerParkedOrders.IsDeleted = 0 AND dbo.ServerParkedOrders.IsPaymentDone = 0

          INSERT dbo.ParkedOrders (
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
		  WeightUnit,
		  PriceRuleId,
		  PriceRuleName,
		  CustomerGroupId,
		  IsProductCondiment,
		  ParentRowNumberUuid)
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
              @current_datetime,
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
			  WeightUnit,
			  PriceRuleId,
			  PriceRuleName,
			  CustomerGroupId,
			  IsProductCondiment,
			  ParentRowNumberUuid
            FROM dbo.ServerParkedOrders spo
            WHERE spo.ParkedOrderUuid = @new_parked_order_uuid
            AND NOT EXISTS (SELECT 1 FROM dbo.ParkedOrders po WHERE po.RowNumberUuid = spo.RowNumberUuid)


          UPDATE dbo.ParkedOrders
          SET dbo.ParkedOrders.IsSyncSuccess = 0 
          WHERE dbo.ParkedOrders.ParkedOrderUuid = @new_parked_order_uuid

        END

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
		WeightUnit,
		PriceRuleId,
		PriceRuleName,
		CustomerGroupId,
		IsProductCondiment,
		ParentRowNumberUuid)
          SELECT
            tepot.*
          FROM @TempExistingParkedOrderTable tepot

        DELETE FROM @TempExistingParkedOrderTable

      COMMIT TRANSACTION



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
                Go

            ")
            };
        }
    }
}
