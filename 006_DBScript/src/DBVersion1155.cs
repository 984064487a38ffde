using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1155 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // WITH VALUES gives existing rows 'DefaultTheme', and the default is then dropped, so
            // new rows get NULL.
            return new List<Tuple<int, string, string>>() 
            { 
                new Tuple<int, string, string>(1, "Version 1.1.5.5", @"

IF NOT EXISTS(SELECT * FROM sys.columns
WHERE Name = N'PosTheme' AND OBJECT_ID = OBJECT_ID(N'PosSettings')) 
BEGIN
ALTER TABLE PosSettings
ADD [PosTheme] nvarchar(50) NULL
CONSTRAINT DF_PosTheme DEFAULT 'DefaultTheme' WITH VALUES
ALTER TABLE  PosSettings DROP CONSTRAINT DF_PosTheme
END
Go




")
            };
            }
        }
    }
