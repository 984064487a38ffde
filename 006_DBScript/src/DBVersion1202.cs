/*
 * Returns one script that adds a uniqueidentifier column to HoldOrders and a language setting to
 * PosSettings, each only if absent.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    public class DBVersion1202 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The language column keeps its unnamed default, whose constraint gets a
            // system-generated name. Existing rows and later inserts that omit the column
            // therefore get 'no'. The HoldOrders step is skipped where that column already exists.
            return new List<Tuple<int, string,string>>
                        { 
                               new Tuple<int,string,string>
                            (
                                1,
                                "Version 1.2.0.2",

			                @"
                   GO            
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'ConnectedProductParentCartIndexGuid' AND OBJECT_ID = OBJECT_ID(N'HoldOrders')) 
                BEGIN
                ALTER TABLE HoldOrders
                ADD [ConnectedProductParentCartIndexGuid] uniqueidentifier
                END
                GO

                IF NOT EXISTS(
				SELECT * FROM sys.columns
				WHERE Name = N'SystemLanguage' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
				BEGIN
				ALTER TABLE PosSettings 
				ADD [SystemLanguage]  nvarchar(20) NOT NULL DEFAULT 'no'
				END
            "
                            )
                        };
        }
    }
}
