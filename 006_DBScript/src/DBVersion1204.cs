/*
 * Returns one script that adds a NOT NULL bit flag to PosDetails if it is missing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    public class DBVersion1204 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The named default exists only long enough for WITH VALUES to set 0 in current rows.
            // After it is dropped, inserts into PosDetails must supply the flag.
            return new List<Tuple<int, string, string>>
                        {
                            new Tuple<int,string,string>
                            (
                                1,
                                "Version 1.2.0.4",

			                @"
                GO
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsVippsOrderGenerator' AND OBJECT_ID = OBJECT_ID(N'PosDetails'))
                BEGIN
                ALTER TABLE PosDetails 
                ADD [IsVippsOrderGenerator] bit NOT NULL 
                CONSTRAINT DF_IsVippsOrderGenerator DEFAULT 0 WITH VALUES 
                ALTER TABLE PosDetails DROP CONSTRAINT DF_IsVippsOrderGenerator 
                END
            "
                            )
                        };
        }
    }
}
