/*
 * Returns one script, numbered 1, that adds a nullable datetime ExpiryDate column to
 * CustomerVoucherCodes.
 */
using System;
using System.Collections.Generic;

namespace DBScript
{
    class DBVersion1208 : IDBVersion
    {
        public List<Tuple<Int32, String, String>> scriptList()
        {
            return new List<Tuple<Int32, String, String>>
            {
                new Tuple<Int32, String, String>(1, "Version 1.2.0.8", @"
                GO
					IF NOT EXISTS (
						SELECT * FROM sys.columns
						WHERE Name = N'ExpiryDate' AND OBJECT_ID = OBJECT_ID(N'CustomerVoucherCodes')
					)
					BEGIN
						ALTER TABLE CustomerVoucherCodes 
						ADD [ExpiryDate] datetime NULL
					END
				GO
			")
            };
        }
    }
}
