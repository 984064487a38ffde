using System;
using System.Collections.Generic;

namespace DBScript
{
    /// <summary>
    /// Holds no state; its only member builds and returns a fresh list on each call. NOT NULL flag
    /// columns are added with a DEFAULT ... WITH VALUES constraint that is dropped straight after.
    /// Existing rows get the default (1 for IsBarcodeOnReceipt, 0 for
    /// IsCustomLayoutForBoardConfig), but later inserts that omit the column fail rather than
    /// defaulting. Each procedure is first created as an empty stub only if absent, then replaced
    /// by ALTER PROCEDURE. The ALTER must open its own batch, which the GO line before it marks.
    /// </summary>
    public class DBVersion1153 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The list has one tuple: 1, the version label, then the script. sp_GetTablesByRoom
            // first sums SubTotal per table, order and customer. It counts only lines that are
            // unpaid, not deleted and have no ComboParentProductId, taken from both order tables;
            // UNION drops lines identical in both. It lists the room's tables that are active and
            // undeleted, or that still carry an open order. For each table it keeps only the order
            // with the highest total (rn = 1) and returns at most 50 rows, ordered by TableNumber.
            // LastModifiedTime is the newest UpdatedDateTime among that table's open orders.
            return new List<Tuple<int, string, string>>() {
        new Tuple<int, string, string>(1, "Version 1.1.5.3", @"




IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsBarcodeOnReceipt' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [IsBarcodeOnReceipt] bit NOT NULL 
CONSTRAINT DF_IsBarcodeOnReceipt DEFAULT 1 WITH VALUES 
ALTER TABLE  PosSettings DROP CONSTRAINT DF_IsBarcodeOnReceipt
END
Go

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[CustomObjectShapes]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[CustomObjectShapes](
	[CustomObjectShapeId] [int] NOT NULL,
	[CustomObjectShapeCode] [nvarchar](60) NOT NULL,
	[CustomObjectShapeName] [nvarchar](100) NOT NULL,
	[Comments] [nvarchar](max) NULL,
	[CustomAvailableObjectShapeImageName] [nvarchar](254) NOT NULL,
	[CustomParkedObjectShapeImageName] [nvarchar](254) NULL,
	[CustomObjectIsTable] [bit] NOT NULL,
	[IsActive] [bit] NOT NULL,
	[IsDeleted] [bit] NOT NULL,
 CONSTRAINT [PK_CustomObjectShapes] PRIMARY KEY CLUSTERED 
(
	[CustomObjectShapeId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

END
Go

IF  NOT EXISTS (SELECT * FROM sys.objects 
WHERE object_id = OBJECT_ID(N'[dbo].[TempCustomObjectShapes]') AND type in (N'U'))
BEGIN
CREATE TABLE [dbo].[TempCustomObjectShapes](
	[CustomObjectShapeId] [int] NOT NULL,
	[CustomObjectShapeCode] [nvarchar](60) NOT NULL,
	[CustomObjectShapeName] [nvarchar](100) NOT NULL,
	[Comments] [nvarchar](max) NULL,
	[CustomAvailableObjectShapeImageName] [nvarchar](254) NOT NULL,
	[CustomParkedObjectShapeImageName] [nvarchar](254) NULL,
	[CustomObjectIsTable] [bit] NOT NULL,
	[IsActive] [bit] NOT NULL,
	[IsDeleted] [bit] NOT NULL,
 CONSTRAINT [PK_TempCustomObjectShapes] PRIMARY KEY CLUSTERED 
(
	[CustomObjectShapeId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

END
Go


ALTER TABLE Tables
ALTER COLUMN TableNumber int NULL
Go

ALTER TABLE TempTables
ALTER COLUMN TableNumber int NULL
Go


IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'CustomObjectShapeId' AND OBJECT_ID = OBJECT_ID(N'Tables')) 
BEGIN
ALTER TABLE Tables
ADD [CustomObjectShapeId] int NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'PositionX' AND OBJECT_ID = OBJECT_ID(N'Tables')) 
BEGIN
ALTER TABLE Tables
ADD [PositionX] int NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'PositionY' AND OBJECT_ID = OBJECT_ID(N'Tables')) 
BEGIN
ALTER TABLE Tables
ADD [PositionY] int NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'CustomObjectShapeId' AND OBJECT_ID = OBJECT_ID(N'TempTables')) 
BEGIN
ALTER TABLE TempTables
ADD [CustomObjectShapeId] int NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'PositionX' AND OBJECT_ID = OBJECT_ID(N'TempTables')) 
BEGIN
ALTER TABLE TempTables
ADD [PositionX] int NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'PositionY' AND OBJECT_ID = OBJECT_ID(N'TempTables')) 
BEGIN
ALTER TABLE TempTables
ADD [PositionY] int NULL;
END
Go


IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND OBJECT_ID = OBJECT_ID('dbo.sp_CopyRoomsTablesData'))
   exec('CREATE PROCEDURE [dbo].[sp_CopyRoomsTablesData] AS BEGIN SET NOCOUNT ON; END')
GO
ALTER PROCEDURE [dbo].[sp_CopyRoomsTablesData] @IsSuccess INT OUTPUT
AS
BEGIN
	BEGIN TRANSACTION;

	BEGIN TRY
		SET NOCOUNT ON;

		BEGIN
			SELECT *
			INTO #TmpTable
			FROM TempTables

			DECLARE @RowNumTable INT
				,@TableId NCHAR(5)

			SELECT @TableId = MAX(TableId)
			FROM #TmpTable 

			SELECT @RowNumTable = Count(*)
			FROM #TmpTable 

			WHILE @RowNumTable > 0 
			BEGIN
				IF EXISTS (
						SELECT 1
						FROM [Tables]
						WHERE TableId = @TableId
						)
				BEGIN
					UPDATE t1
					SET t1.TableId = t2.TableId
						,t1.TableNumber = t2.TableNumber
						,t1.RoomId = t2.RoomId
						,t1.CustomObjectShapeId = t2.CustomObjectShapeId
						,t1.PositionX = t2.PositionX
						,t1.PositionY = t2.PositionY
						,t1.IsActive = t2.IsActive
						,t1.IsDeleted = t2.IsDeleted
					FROM [Tables] t1
						,#TmpTable t2
					WHERE t2.TableId = t1.TableId
				END
				ELSE
				BEGIN
					INSERT INTO [Tables]
					SELECT *
					FROM #TmpTable
					WHERE TableId = @TableId;
				END

				SELECT TOP 1 @TableId = TableId
				FROM #TmpTable
				WHERE TableId < @TableId
				ORDER BY TableId DESC 

				SET @RowNumTable = @RowNumTable - 1
			END

			UPDATE tb
			SET tb.IsDeleted = 1
			FROM [tables] AS tb
			LEFT JOIN #TmpTable AS ttb ON tb.TableId = ttb.TableId
			WHERE ttb.TableId IS NULL;

			DELETE
			FROM [Tables]
			WHERE [Tables].IsDeleted = 1
				AND NOT EXISTS (
					SELECT 1
					FROM ParkedOrders po
					WHERE po.TableId = [Tables].TableId
					
					UNION ALL
					
					SELECT 1
					FROM ServerParkedOrders po
					WHERE po.TableId = [Tables].TableId
					);

			SELECT *
			INTO #TmpCustomObjectShape
			FROM TempCustomObjectShapes

			DECLARE @RowNumObjectShape INT
				,@CustomObjectShapeId NCHAR(5)

			SELECT @CustomObjectShapeId = MAX(CustomObjectShapeId)
			FROM #TmpCustomObjectShape

			SELECT @RowNumObjectShape = Count(*)
			FROM #TmpCustomObjectShape

			WHILE @RowNumObjectShape > 0 
			BEGIN
				IF EXISTS (
						SELECT 1
						FROM [CustomObjectShapes]
						WHERE CustomObjectShapeId = @CustomObjectShapeId
						)
				BEGIN
					UPDATE t1
					SET t1.CustomObjectShapeId = t2.CustomObjectShapeId
						,t1.CustomObjectShapeCode = t2.CustomObjectShapeCode
						,t1.CustomObjectShapeName = t2.CustomObjectShapeName
						,t1.Comments = t2.Comments
						,t1.CustomAvailableObjectShapeImageName = t2.CustomAvailableObjectShapeImageName
						,t1.CustomParkedObjectShapeImageName = t2.CustomParkedObjectShapeImageName
						,t1.CustomObjectIsTable = t2.CustomObjectIsTable
						,t1.IsActive = t2.IsActive
						,t1.IsDeleted = t2.IsDeleted
					FROM [CustomObjectShapes] t1
						,#TmpCustomObjectShape t2
					WHERE t2.CustomObjectShapeId = t1.CustomObjectShapeId
				END
				ELSE
				BEGIN
					INSERT INTO [CustomObjectShapes]
					SELECT *
					FROM #TmpCustomObjectShape
					WHERE CustomObjectShapeId = @CustomObjectShapeId;
				END

				SELECT TOP 1 @CustomObjectShapeId = CustomObjectShapeId
				FROM #TmpCustomObjectShape
				WHERE CustomObjectShapeId < @CustomObjectShapeId
				ORDER BY CustomObjectShapeId DESC

				SET @RowNumObjectShape = @RowNumObjectShape - 1
			END

			UPDATE tb
			SET tb.IsDeleted = 1
			FROM [CustomObjectShapes] AS tb
			LEFT JOIN #TmpCustomObjectShape AS ttb ON tb.CustomObjectShapeId = ttb.CustomObjectShapeId
			WHERE ttb.CustomObjectShapeId IS NULL;

			DELETE
			FROM [CustomObjectShapes]
			WHERE [CustomObjectShapes].IsDeleted = 1
				AND NOT EXISTS (
					SELECT 1
					FROM ParkedOrders po
					INNER JOIN [Tables] tb
					LEFT JOIN CustomObjectShapes cos ON tb.CustomObjectShapeId = cos.CustomObjectShapeId ON po.TableId = tb.TableId WHERE tb.CustomObjectShapeId = CustomObjectShapes.CustomObjectShapeId
					
					UNION ALL
					
					SELECT 1
					FROM ServerParkedOrders po
					INNER JOIN [Tables] tb
					LEFT JOIN CustomObjectShapes cos ON tb.CustomObjectShapeId = cos.CustomObjectShapeId ON po.TableId = tb.TableId WHERE tb.CustomObjectShapeId = CustomObjectShapes.CustomObjectShapeId
					);


			SELECT *
			INTO #TmpRoom
			FROM TempRooms

			DECLARE @RowNum INT
				,@RoomId NCHAR(5)

			SELECT @RoomId = MAX(RoomId)
			FROM #TmpRoom 

			SELECT @RowNum = Count(*)
			FROM #TmpRoom 

			WHILE @RowNum > 0
			BEGIN
				IF EXISTS (
						SELECT 1
						FROM Rooms
						WHERE RoomId = @RoomId
						)
				BEGIN
					UPDATE t1
					SET t1.RoomId = t2.RoomId
						,t1.RoomName = t2.RoomName
						,t1.SortOrder = t2.SortOrder
						,t1.IsActive = t2.IsActive
						,t1.IsDeleted = t2.IsDeleted
					FROM Rooms t1
						,#TmpRoom t2
					WHERE t2.RoomId = t1.RoomId
				END
				ELSE
				BEGIN
					INSERT INTO Rooms
					SELECT *
					FROM #TmpRoom
					WHERE RoomId = @RoomId;
				END

				SELECT TOP 1 @RoomId = RoomId
				FROM #TmpRoom
				WHERE RoomId < @RoomId
				ORDER BY RoomId DESC

				SET @RowNum = @RowNum - 1
			END

			UPDATE rm
			SET rm.IsDeleted = 1
			FROM Rooms AS rm
			LEFT JOIN #TmpRoom AS trm ON rm.RoomId = trm.RoomId
			WHERE trm.RoomId IS NULL;

			DELETE
			FROM Rooms
			WHERE Rooms.IsDeleted = 1
				AND NOT EXISTS (
					SELECT 1
					FROM ParkedOrders po
					INNER JOIN [Tables] tb
					INNER JOIN rooms rm ON tb.RoomId = rm.RoomId ON po.TableId = tb.TableId WHERE tb.RoomId = Rooms.RoomId
					
					UNION ALL
					
					SELECT 1
					FROM ServerParkedOrders po
					INNER JOIN [Tables] tb
					INNER JOIN rooms rm ON tb.RoomId = rm.RoomId ON po.TableId = tb.TableId WHERE tb.RoomId = Rooms.RoomId
					);

			DROP TABLE #TmpRoom

			DROP TABLE #TmpCustomObjectShape

			DROP TABLE #TmpTable

			COMMIT TRANSACTION;

			SET @IsSuccess = 1
		END
	END TRY

	BEGIN CATCH
		ROLLBACK TRANSACTION;

		SET @IsSuccess = 0
	END CATCH;

	SELECT @IsSuccess
END
Go


IF NOT EXISTS(SELECT 1 FROM [SyncDetails] WHERE TableName = 'CustomObjectShapes')
   INSERT [dbo].[SyncDetails] ([GroupName], [SyncOrder], [TableName], [LastSyncDate]) VALUES (N'SOH', 5, N'CustomObjectShapes', NULL)
GO




IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsCustomLayoutForBoardConfig' AND OBJECT_ID = OBJECT_ID(N'ClientDetails')) 
BEGIN
ALTER TABLE ClientDetails
ADD [IsCustomLayoutForBoardConfig] bit NOT NULL 
CONSTRAINT DF_IsCustomLayoutForBoardConfig DEFAULT 0 WITH VALUES 
ALTER TABLE  ClientDetails DROP CONSTRAINT DF_IsCustomLayoutForBoardConfig
END
Go

IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND OBJECT_ID = OBJECT_ID('dbo.sp_GetTablesByRoom'))
   exec('CREATE PROCEDURE [dbo].[sp_GetTablesByRoom] AS BEGIN SET NOCOUNT ON; END')
GO

ALTER PROCEDURE [dbo].[sp_GetTablesByRoom] @room_id int
AS
BEGIN
  SET NOCOUNT ON;


  DECLARE @TempParkedOrderTable TABLE (
    TableId int,
    ParkedOrderUuid uniqueidentifier,
    CustomerId int,
    CustomerName nvarchar(90),
    Total money
  )

  INSERT INTO @TempParkedOrderTable (TableId, ParkedOrderUuid, CustomerId, CustomerName, Total)

    SELECT
      trt.TableId,
      trt.ParkedOrderUuid,
      trt.CustomerId,
      trt.CustomerName,
      SUM(trt.SubTotal) AS Total
    FROM (
	
	SELECT
      po.TableId,
      po.RowNumberUuid,
      po.CustomerId,
      po.SubTotal,
      po.ParkedOrderUuid,
	  '' AS CustomerName
    FROM dbo.ParkedOrders po 
	INNER JOIN [Tables] tb(NOLOCK) ON po.TableId = tb.TableId and tb.RoomId = @room_id
    WHERE po.IsPaymentDone = 0 AND po.ComboParentProductId is null
    AND po.IsDeleted = 0 

    UNION
    SELECT
      spo.TableId,
      spo.RowNumberUuid,
      spo.CustomerId,
      spo.SubTotal,
      spo.ParkedOrderUuid,
	  '' AS CustomerName
    FROM dbo.ServerParkedOrders spo
	INNER JOIN [Tables] tb(NOLOCK) ON spo.TableId = tb.TableId and tb.RoomId = @room_id
    WHERE spo.IsPaymentDone = 0 AND spo.ComboParentProductId is null
    AND spo.IsDeleted = 0
	
	) AS trt
    GROUP BY trt.TableId,
             trt.ParkedOrderUuid,
             trt.CustomerId,
             trt.CustomerName


  SELECT TOP 50
    *
  FROM (
  
  SELECT
    tb.TableId,
    tb.TableNumber,
    tb.RoomId,
	tb.CustomObjectShapeId,
	tb.PositionX,
	tb.PositionY,
	cos.CustomAvailableObjectShapeImageName,
	cos.CustomParkedObjectShapeImageName,
    po.ParkedOrderUuid,
    po.Total AS TotalToPay,
    po.CustomerId,
    po.CustomerName,
    (
	
	SELECT
      MAX(UpdatedDateTime)
    FROM (SELECT
      po2.UpdatedDateTime
    FROM dbo.ParkedOrders po2
    WHERE po2.TableId = tb.tableId AND po2.IsDeleted =0 and po2.IsPaymentDone=0
    UNION ALL
    SELECT 
       po3.UpdatedDateTime
    FROM ServerParkedOrders po3
    WHERE po3.TableId = tb.tableid AND po3.IsDeleted =0 and po3.IsPaymentDone=0
	
	) AS LastModifiedTime
	
	)
    AS LastModifiedTime
	,
    ROW_NUMBER() OVER (PARTITION BY tb.TableId ORDER BY po.Total DESC) rn

  FROM [tables](NOLOCK) tb
  LEFT JOIN @TempParkedOrderTable po
    ON tb.TableId = po.TableId
	  LEFT JOIN CustomObjectShapes cos
    ON cos.CustomObjectShapeId = tb.CustomObjectShapeId
  WHERE tb.RoomId = @room_id
  AND ((tb.IsActive = 1
  AND tb.IsDeleted = 0) OR (po.TableId is not NULL))
  GROUP BY tb.TableId,
           tb.TableNumber,
           tb.RoomId,
		   tb.CustomObjectShapeId,
		   tb.PositionX,
		   tb.PositionY,
		   cos.CustomAvailableObjectShapeImageName,
	       cos.CustomParkedObjectShapeImageName,
           po.ParkedOrderUuid,
           po.Total,
           po.CustomerId,
           po.CustomerName
  
  ) a
  WHERE rn = 1
  ORDER BY TableNumber




END
Go






")};
        }
    }
}
