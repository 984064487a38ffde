using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1161 : IDBVersion
    {
        /// <summary>
        /// Each tuple holds a sequence number, a label and the SQL text.
        /// </summary>
        public List<Tuple<int, string, string>> scriptList()
        {
            return new List<Tuple<int, string, string>>() 
            { 
                new Tuple<int, string, string>(1, "Version 1.1.6.1", @"

IF EXISTS(SELECT * FROM sys.columns
WHERE Name = N'ProductsSyncInterval' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'StockSyncInterval' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
EXEC sp_RENAME 'PosSettings.ProductsSyncInterval', 'StockSyncInterval', 'COLUMN';
END
END
GO


")
            };
        }
    }
}
