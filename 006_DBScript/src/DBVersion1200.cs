/*
 * Returns one script that adds a nullable uniqueidentifier column to ParkedOrders and to
 * HoldOrders, each guarded by a sys.columns check.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    public class DBVersion1200 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // Where these columns already exist, the guards leave the database unchanged. Each
            // table is checked on its own, so one table can gain the column while the other
            // already had it.
            return new List<Tuple<int, string, string>>
                {
                  
                    new Tuple<int,string,string>
                    (
                        1,
                        "Version 1.2.0.0",

			            @"
                GO
                
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'ConnectedProductParentCartIndexGuid' AND OBJECT_ID = OBJECT_ID(N'ParkedOrders')) 
                BEGIN
                ALTER TABLE ParkedOrders
                ADD [ConnectedProductParentCartIndexGuid] uniqueidentifier
                END
                GO
                
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'ConnectedProductParentCartIndexGuid' AND OBJECT_ID = OBJECT_ID(N'HoldOrders')) 
                BEGIN
                ALTER TABLE HoldOrders
                ADD [ConnectedProductParentCartIndexGuid] uniqueidentifier
                END
                "
                    )};
        }
    }
}
