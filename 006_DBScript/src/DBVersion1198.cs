/*
 * Returns one script that adds a bit flag to PosSettings, a nullable money column to
 * CashSettlement and a uniqueidentifier column to both ParkedOrders and HoldOrders. Each addition
 * is wrapped in an IF NOT EXISTS check on sys.columns. On a database that already has a column,
 * that step is skipped.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    public class DBVersion1198 : IDBVersion
    {
        /// <summary>
        /// Builds a new list with a single entry: the int 1, the version label and the script text.
        /// </summary>
        public List<Tuple<int, string, string>> scriptList()
        {
            // The flag is added NOT NULL through a named default WITH VALUES, which writes 0 into
            // every existing row. The default is then dropped, so later inserts must give the flag
            // a value. The other three columns are nullable and start as NULL.
            return new List<Tuple<int, string, string>>
                {
                  
                    new Tuple<int,string,string>
                    (
                        1,
                        "Version 1.1.9.8",

			            @"
                
                GO
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsTipsVippsIntegratedEnabled' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [IsTipsVippsIntegratedEnabled] bit NOT NULL 
                CONSTRAINT DF_IsTipsVippsIntegratedEnabled DEFAULT 0 WITH VALUES 
                ALTER TABLE  PosSettings DROP CONSTRAINT DF_IsTipsVippsIntegratedEnabled 
                END
                GO

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'TipsVippsIntegrated' AND OBJECT_ID = OBJECT_ID(N'CashSettlement')) 
                BEGIN
                ALTER TABLE CashSettlement
                ADD [TipsVippsIntegrated] money NULL;
                END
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
                GO
                "
                    )};
        }
    }
}
