/*
 * Returns one script that adds an integer baud rate setting to PosSettings when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    public class DBVersion1201 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // WITH VALUES fills every existing row with 9600, and the default constraint is then
            // dropped, so new rows must set the column themselves. Without the temporary default,
            // adding a NOT NULL column to a table that has rows would fail.
            return new List<Tuple<int, string,string>>
                        { 
                               new Tuple<int,string,string>
                            (
                                1,
                                "Version 1.2.0.1",

			                @"
                GO
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'BaxiBaudRate' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [BaxiBaudRate] INT NOT NULL 
                CONSTRAINT DF_BaxiBaudRate DEFAULT 9600 WITH VALUES 
                ALTER TABLE  PosSettings DROP CONSTRAINT DF_BaxiBaudRate 
                END
            "
                            )
                        };
        }
    }
}
