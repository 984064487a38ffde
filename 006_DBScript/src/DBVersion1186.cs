using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1186 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // Existing rows are filled with 0 through a named default that is dropped right after,
            // leaving the column with no default for later inserts.
            List<Tuple<int, string, string>> listTuple = new List<Tuple<int, string, string>>()
              {
                   new Tuple<int,string , string>
                (   1,"Version 1.1.8.6",@"
                GO

                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'IsSimplerOrderNumber' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                    ALTER TABLE PosSettings 
                    ADD IsSimplerOrderNumber bit NOT NULL 
                    CONSTRAINT DF_IsSimplerOrderNumber DEFAULT 0 WITH VALUES 
                    ALTER TABLE PosSettings DROP CONSTRAINT DF_IsSimplerOrderNumber 
                END

                GO
            ")      

              };
            return listTuple;
        }


    }
}
