/*
 * Adds a QR code image name column to both the staging table TempTables and the live table Tables,
 * then redefines sp_CopyRoomsTablesData. That procedure copies staged tables, custom object shapes
 * and rooms into their live tables inside one transaction. The column goes into both tables in
 * earlier batches because INSERT ... SELECT * matches columns by position and the procedure's
 * UPDATE names the new column. For each kind, the procedure upserts the staged rows, flags live
 * rows missing from staging as deleted, and removes flagged rows that no parked order still uses.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    /// <summary>
    /// Each kind follows the same walk. Staging rows are copied into a temp table, and the key
    /// variable starts at the MAX of the NCHAR(5) key. Each pass picks the next smaller key with
    /// TOP 1 ... ORDER BY DESC, for Count(*) passes. Keys compare as strings, so staged keys
    /// '00010', '00002' and '00001' are visited in that order. An existing key leads to an update,
    /// and a new one to an insert from the temp copy.
    /// </summary>
    public class DBVersion1205 : IDBVersion
    {
        /// <summary>
        /// Deletion runs in two steps. First, live rows whose key is absent from the staging copy
        /// get IsDeleted = 1. Then rows with IsDeleted = 1, whether flagged here or staged that
        /// way, are deleted only if no ParkedOrders or ServerParkedOrders row points at them.
        /// Tables are checked by TableId, while shapes and rooms are checked through [Tables],
        /// which by then holds the synced tables. An empty staging table skips the loop and flags
        /// every live row of that kind.
        /// </summary>
        public List<Tuple<int,string,string>> scriptList()
        {
            // On success, the procedure drops the three temp tables, commits and sets @IsSuccess
            // to 1. An error raised inside TRY jumps to CATCH, which rolls back the work done on
            // all three kinds and sets @IsSuccess to 0. The value comes back both through the
            // OUTPUT parameter and as a one-column result set from the final SELECT. The closing
            // GO ends the procedure's batch.
            return new List<Tuple<int, string,string>>
                        {
                            new Tuple<int,string,string>
                                (
                                    1,
                                    "Version 1.2.0.5",
				@"                       
                GO
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'TableQrCodeImageNameForVipps' AND OBJECT_ID = OBJECT_ID(N'TempTables')) 
                BEGIN
                ALTER TABLE TempTables
                ADD [TableQrCodeImageNameForVipps] nvarchar(100)
                END

                GO
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'TableQrCodeImageNameForVipps' AND OBJECT_ID = OBJECT_ID(N'Tables')) 
                BEGIN
                ALTER TABLE Tables
                ADD [TableQrCodeImageNameForVipps] nvarchar(100)
                END

				GO
				SET ANSI_NULLS ON
				GO
				SET QUOTED_IDENTIFIER ON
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
						,t1.TableQrCodeImageNameForVipps = t2.TableQrCodeImageNameForVipps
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
GO
            "
                                )};
        }
    }
}
