using System;
using System.Collections.Generic;

namespace DBScript
{
    public class DBVersion1185 : IDBVersion
    {
        public List<Tuple<int, string, string>> scriptList()
        {
            // Each ALTER COLUMN runs only if sys.columns finds the column, and it restates NULL so
            // the column stays nullable after the type change.
            List<Tuple<int, string, string>> listTuple = new List<Tuple<int, string, string>>()
              {
                   new Tuple<int,string , string>
                (   1,"Version 1.1.8.5",@"
                GO
               
	IF EXISTS(SELECT * FROM sys.columns WHERE Name = N'SmartWavesKey' AND OBJECT_ID = OBJECT_ID(N'DepartmentDetails'))
	BEGIN
		ALTER TABLE [DepartmentDetails]
		ALTER COLUMN [SmartWavesKey]  nvarchar(100) NULL 
	END

	IF EXISTS(SELECT * FROM sys.columns WHERE Name = N'SmartWavesSecret' AND OBJECT_ID = OBJECT_ID(N'DepartmentDetails'))
	BEGIN
		ALTER TABLE [DepartmentDetails]
		ALTER COLUMN [SmartWavesSecret]  nvarchar(100) NULL 
	END

                GO
            ")      

              };
            return listTuple;
        }


    }
}
