using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1160 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // DepartmentNumber first gets 'TestDepartmentNumber' to satisfy NOT NULL, and then the
            // unguarded UPDATE overwrites every row with DepartmentId converted to text, on each
            // run. The LastSyncDate copy also runs each time, and if there is no Products row the
            // subquery yields NULL. StockSyncInterval is stored as text, and existing rows start
            // at '30'.
            return new List<Tuple<int, string, string>>() 
            { 
                new Tuple<int, string, string>(1, "Version 1.1.6.0", @"

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'DepartmentNumber' AND OBJECT_ID = OBJECT_ID(N'DepartmentDetails')) 
BEGIN
ALTER TABLE DepartmentDetails
ADD [DepartmentNumber] nvarchar(50) NOT NULL 
CONSTRAINT DF_DepartmentNumber DEFAULT 'TestDepartmentNumber' WITH VALUES 
ALTER TABLE  DepartmentDetails DROP CONSTRAINT DF_DepartmentNumber 
END
Go

UPDATE DepartmentDetails
SET DepartmentNumber = DepartmentId
Go



IF NOT EXISTS(SELECT 1 FROM [SyncDetails] WHERE TableName = 'AllProductPrice')
   INSERT [dbo].[SyncDetails] ([GroupName], [SyncOrder], [TableName], [LastSyncDate]) VALUES (N'Products', 15, N'AllProductPrice', NULL)
GO

UPDATE dbo.SyncDetails
SET
    dbo.SyncDetails.LastSyncDate = (SELECT dsd.LastSyncDate FROM dbo.SyncDetails dsd WHERE dsd.TableName = 'Products')
	WHERE dbo.SyncDetails.TableName = 'AllProductPrice'
GO

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'CustomerDisplayNameForPP1453' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [CustomerDisplayNameForPP1453] nvarchar(50) NULL;
END
Go

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'StockSyncInterval' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [StockSyncInterval] nvarchar(50) NOT NULL
CONSTRAINT DF_StockSyncInterval DEFAULT '30' WITH VALUES 
ALTER TABLE  PosSettings DROP CONSTRAINT DF_StockSyncInterval 
END
Go


")
            };
        }
    }
}
