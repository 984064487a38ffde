using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1173 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // Both steps check sys.columns first, so a rerun leaves the schema as it is. Existing
            // rows receive 10 through the temporary named default, which is then dropped so that
            // later inserts must supply the value themselves.
            List<Tuple<int, string, string>> listTuple = new List<Tuple<int, string, string>>()
              {
                   new Tuple<int,string , string>
                (   1,"Version 1.1.7.3",@"
                GO
                IF EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'DelayForKitchenPrinter' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                DROP COLUMN [DelayForKitchenPrinter]  
                END
                Go


                IF NOT EXISTS(SELECT * FROM sys.columns
                WHERE Name = N'DelayKitchenPrinterSeconds' AND OBJECT_ID = OBJECT_ID(N'PosSettings'))
                BEGIN
                ALTER TABLE PosSettings 
                ADD [DelayKitchenPrinterSeconds] int NOT NULL 
                CONSTRAINT DF_DelayKitchenPrinterSeconds DEFAULT 10 WITH VALUES  
                ALTER TABLE  PosSettings DROP CONSTRAINT DF_DelayKitchenPrinterSeconds 
                END
                Go

            
            ")      

              };
            return listTuple;
        }


    }
}
