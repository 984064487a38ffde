using System;
using System.Collections.Generic;

namespace DBScript
{
    class DBVersion1209 : IDBVersion
    {
        public List<Tuple<Int32, String, String>> scriptList()
        {
            // The sys.columns check runs the drop only while the column exists, so a rerun does
            // not fail.
            return new List<Tuple<Int32, String, String>>
            {
                new Tuple<Int32, String, String>(1, "Version 1.2.0.9", @"
               		GO
					IF EXISTS (
					SELECT * FROM sys.columns WHERE Name = N'ExpiryDate' AND OBJECT_ID = OBJECT_ID(N'CustomerVoucherCodes')
					)
					BEGIN
					ALTER TABLE dbo.CustomerVoucherCodes 
					DROP COLUMN ExpiryDate
					END
					GO
			")
            };
        }
    }
}
