/*
 * Returns one single-batch script that adds a NOT NULL bit flag to PosSettings only when the
 * column is missing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBScript
{
    public class DBVersion1199 : IDBVersion
    {
        /// <summary>
        /// Existing rows get 0 from the temporary default constraint. That constraint is dropped in
        /// the same block, which leaves no default for later inserts.
        /// </summary>
        public List<Tuple<int, string, string>> scriptList()
        {
            return new List<Tuple<int, string, string>>
                {
                  
                    new Tuple<int,string,string>
                    (
                        1,
                        "Version 1.1.9.9",

			            @"
                
                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsVippsIntegratedEnabled' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [IsVippsIntegratedEnabled] bit NOT NULL 
                CONSTRAINT DF_IsVippsIntegratedEnabled DEFAULT 0 WITH VALUES 
                ALTER TABLE  PosSettings DROP CONSTRAINT DF_IsVippsIntegratedEnabled
                END
            "
                    )};
        }
    }
}
