using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1157 : IDBVersion 
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // The temporary default fills existing rows with 0 so NOT NULL holds, and once it is
            // dropped, inserts must supply the value.
            return new List<Tuple<int, string, string>>() 
            { 
                new Tuple<int, string, string>(1,
	                "Version 1.1.5.7" , 
	                @"




IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'IsOpenPrice' AND OBJECT_ID = OBJECT_ID(N'Products')) 
BEGIN
ALTER TABLE Products
ADD [IsOpenPrice] bit NOT NULL 
CONSTRAINT DF_IsOpenPrice DEFAULT 0 WITH VALUES
ALTER TABLE  Products DROP CONSTRAINT DF_IsOpenPrice
END
Go


")
            };
        }
    }
}
