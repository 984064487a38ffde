using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1158 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // Existing rows receive 0 through the short-lived default, and after that new rows
            // must set the column themselves.
            return new List<Tuple<int, string, string>>() 
            { 
                new Tuple<int, string, string>(1,
	                "Version 1.1.5.8" , 
	                @"




IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'UsePayPointConnect' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [UsePayPointConnect] bit NOT NULL 
CONSTRAINT DF_UsePayPointConnect DEFAULT 0 WITH VALUES
ALTER TABLE  PosSettings DROP CONSTRAINT DF_UsePayPointConnect
END
Go


")
            };
        }
    }
}
